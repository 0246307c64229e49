using UnityEngine;

namespace steal.character.controller
{
    /// <summary>
    /// Ballistic helpers; gravity is the downward acceleration as a positive number.
    /// </summary>
    public static class PhysicsUtils
    {
        /// <summary>
        /// Launch velocity from start whose arc peaks maxHeight above start and comes down on end;
        /// pre is that peak. False (zero velocity) when no such arc reaches end.
        /// </summary>
        public static bool trajectory(Vector3 start, Vector3 end, float maxHeight, float gravity,
                                      out Vector3 pre, out Vector3 velocity)
        {
            Vector3 delta = end - start;
            pre = start;
            velocity = Vector3.zero;
            if (maxHeight < 0 || delta.y > maxHeight) {
                return false;
            }

            float up = Mathf.Sqrt(2f * gravity * maxHeight);
            float riseTime = up / gravity;
            float time = riseTime + Mathf.Sqrt(2f * (maxHeight - delta.y) / gravity);
            if (time <= 0) {
                return false;
            }
            velocity = new Vector3(delta.x / time, up, delta.z / time);
            pre = start + new Vector3(velocity.x, 0, velocity.z) * riseTime + Vector3.up * maxHeight;
            return true;
        }

        /// <summary>
        /// Time until a body with vertical speed v0 (up positive) first gets height above its start
        /// (negative: below), and its vertical speed then. False (time 0, speed v0) when it never does.
        /// </summary>
        public static bool timeToReachHeight(float height, float v0, float gravity, out float speed, out float time)
        {
            speed = v0;
            time = 0;
            float d = v0 * v0 - 2f * gravity * height;
            if (d < 0) {
                return false;
            }

            float root = Mathf.Sqrt(d);
            float t = (v0 - root) / gravity;
            if (t < 0) {
                t = (v0 + root) / gravity;
            }
            if (t < 0) {
                return false;
            }

            time = t;
            speed = v0 - gravity * t;
            return true;
        }
    }
}
