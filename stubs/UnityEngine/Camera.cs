// Stand-in for the Unity engine (UnityEngine): not the engine, no part of the game; a camera that renders
// nothing but projects points like the engine's (perspective or orthographic, looking along its transform's
// forward, the whole screen as its viewport), and its frustum planes.
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;  // vertical, degrees
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;  // half the view's height in world units
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public int cullingMask { get; set; } = -1;

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        /// <summary>Half width and half height of the view at `depth` along the camera's forward.</summary>
        Vector2 HalfExtents(float depth)
        {
            float h = orthographic ? orthographicSize : MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depth;
            return new Vector2(h * aspect, h);
        }

        /// <summary>x, y from 0,0 (bottom left) to 1,1 (top right); z the distance along forward.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtents(p.z);
            return new Vector3(0.5f + p.x / (2f * half.x), 0.5f + p.y / (2f * half.y), p.z);
        }

        /// <summary>x, y in pixels from the bottom left; z the distance along forward.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtents(position.z);
            Vector3 p = new Vector3((position.x / pixelWidth - 0.5f) * 2f * half.x, (position.y / pixelHeight - 0.5f) * 2f * half.y, position.z);
            return transform.position + transform.rotation * p;
        }

        /// <summary>The six planes bounding the view, normals pointing inward: left, right, bottom, top, near, far.</summary>
        internal Plane[] FrustumPlanes()
        {
            Vector3[] n, at;
            if (orthographic)
            {
                Vector2 half = HalfExtents(0);
                n = new[] { Vector3.right, Vector3.left, Vector3.up, Vector3.down };
                at = new[] { new Vector3(-half.x, 0, 0), new Vector3(half.x, 0, 0), new Vector3(0, -half.y, 0), new Vector3(0, half.y, 0) };
            }
            else
            {
                Vector2 slope = HalfExtents(1);
                n = new[] { new Vector3(1, 0, slope.x), new Vector3(-1, 0, slope.x), new Vector3(0, 1, slope.y), new Vector3(0, -1, slope.y) };
                at = new[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
            }
            Quaternion rot = transform.rotation;
            Vector3 pos = transform.position;
            var planes = new Plane[6];
            for (int i = 0; i < 4; i++) planes[i] = new Plane(rot * n[i], pos + rot * at[i]);
            planes[4] = new Plane(rot * Vector3.forward, pos + rot * new Vector3(0, 0, nearClipPlane));
            planes[5] = new Plane(rot * Vector3.back, pos + rot * new Vector3(0, 0, farClipPlane));
            return planes;
        }
    }

    public static class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera) { return camera.FrustumPlanes(); }
    }
}
