// Stand-in for the Unity engine's physics (UnityEngine): plain axis-aligned boxes, no rotation; not the engine and no part of the game.
// Every collider is its world bounding box; casts sweep a box (a point for rays) through those boxes, and the
// step after each FixedUpdate moves non-kinematic bodies and sends the collision and trigger messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
	public enum CollisionFlags { None = 0, Above = 2, Below = 4 }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		/// <summary>The nearest rigidbody on the collider's object or above it.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
					if (t.gameObject.rigidbody != null) return t.gameObject.rigidbody;
				return null;
			}
		}

		/// <summary>World box: the local box's centre through the transform, its size scaled (never rotated).</summary>
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.TransformPoint(localCenter), Vector3.Scale(localSize, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))));
			}
		}
		internal virtual Vector3 localCenter { get { return Vector3.zero; } }
		internal virtual Vector3 localSize { get { return Vector3.zero; } }
		internal bool alive { get { return !destroyed && enabled && gameObject.live && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override Vector3 localCenter { get { return center; } }
		internal override Vector3 localSize { get { return size; } }
	}

	/// <summary>Always upright (along Y).</summary>
	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		internal override Vector3 localCenter { get { return center; } }
		internal override Vector3 localSize { get { return new Vector3(2 * radius, Math.Max(height, 2 * radius), 2 * radius); } }
	}

	public class SphereCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
		internal override Vector3 localSize { get { return Vector3.one * (2 * radius); } }
	}

	public class Rigidbody : Component
	{
		internal Vector3 acceleration;  // from forces (mass 1), used up by the next step

		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }  // stored only: bodies don't turn
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public RigidbodyInterpolation interpolation { get; set; }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }

		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
		public void AddForce(Vector3 force) { acceleration += force; }
		public void AddForce(Vector3 force, ForceMode mode) { acceleration += force; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
	}

	public class Collision
	{
		internal Collision(Collider other) { collider = other; }
		/// <summary>The other side's collider and its object.</summary>
		public Collider collider { get; private set; }
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

		/// <summary>Distance within which boxes count as touching rather than apart or overlapping.</summary>
		const float Eps = 1e-4f;

		static Dictionary<long, (Collider a, Collider b)> _touching = new Dictionary<long, (Collider a, Collider b)>(),
			_inside = new Dictionary<long, (Collider a, Collider b)>();

		// ---- queries ---------------------------------------------------------------------------

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Cast(new Bounds(origin, Vector3.zero), direction, maxDistance, layerMask, out hitInfo);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
		{
			RaycastHit hit;
			return Linecast(start, end, out hit, layerMask);
		}
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
		}

		/// <summary>The capsule between the two sphere centres is swept as its bounding box.</summary>
		public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo,
			float maxDistance, int layerMask)
		{
			var shape = new Bounds();
			shape.SetMinMax(Vector3.Min(point1, point2) - Vector3.one * radius, Vector3.Max(point1, point2) + Vector3.one * radius);
			return Cast(shape, direction, maxDistance, layerMask, out hitInfo);
		}

		/// <summary>Colliders whose box reaches into the sphere (the engine also tests bounding volumes here).</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return Colliders().Where(c => OnLayers(c, layerMask) && (Clamp(position, c.bounds) - position).sqrMagnitude <= radius * radius).ToArray();
		}

		static List<Collider> Colliders() { return World.Objects().SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled).ToList(); }
		static bool OnLayers(Collider c, int layerMask) { return (layerMask & (1 << c.gameObject.layer)) != 0; }
		static Vector3 Clamp(Vector3 p, Bounds b) { return Vector3.Min(Vector3.Max(p, b.min), b.max); }
		static float At(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

		/// <summary>Nearest collider (triggers too) that the shape runs into; those it starts inside are skipped.</summary>
		static bool Cast(Bounds shape, Vector3 direction, float maxDistance, int layerMask, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir.sqrMagnitude == 0) return false;
			bool found = false;
			foreach (Collider c in Colliders())
			{
				float d;
				Vector3 n;
				Bounds b = c.bounds;
				if (!OnLayers(c, layerMask) || !Sweep(shape, dir, b, out d, out n) || d > maxDistance || found && d >= hit.distance) continue;
				found = true;
				hit = new RaycastHit { collider = c, distance = d, normal = n, point = Clamp(shape.center + dir * d, b) };
			}
			return found;
		}

		/// <summary>
		/// Moves the box `shape` along the unit `dir` against `target`: the distance at which it first touches and
		/// the face's normal. False when it misses, moves away, only grazes it, or already overlaps it at the start.
		/// </summary>
		static bool Sweep(Bounds shape, Vector3 dir, Bounds target, out float distance, out Vector3 normal)
		{
			distance = 0;
			normal = Vector3.zero;
			Vector3 lo = target.min - shape.extents, hi = target.max + shape.extents;  // the target grown by the shape
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				float c = At(shape.center, i), d = At(dir, i), l = At(lo, i), h = At(hi, i);
				if (Math.Abs(d) < 1e-9f)
				{
					if (c <= l + Eps || c >= h - Eps) return false;
					continue;
				}
				float t1 = (l - c) / d, t2 = (h - c) / d;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > enter) { enter = t1; axis = i; }
				exit = Math.Min(exit, t2);
			}
			if (axis < 0 || enter < -Eps || exit <= enter || exit <= Eps) return false;
			distance = Math.Max(0f, enter);
			float sign = At(dir, axis) > 0 ? -1f : 1f;
			normal = new Vector3(axis == 0 ? sign : 0, axis == 1 ? sign : 0, axis == 2 ? sign : 0);
			return true;
		}

		// ---- the step --------------------------------------------------------------------------

		static long Key(Collider a, Collider b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
		}

		/// <summary>To the collider's object and, when elsewhere, its rigidbody's object.</summary>
		static void Send(Collider to, Collider other, string message, object arg)
		{
			if (!to.alive || !other.alive) return;
			to.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = to.attachedRigidbody;
			if (rb != null && rb.gameObject != to.gameObject && to.alive && other.alive)
				rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>To both sides, each given the other's collider (in a Collision for collision messages).</summary>
		static void SendBoth((Collider a, Collider b) p, string message, bool collision)
		{
			Send(p.a, p.b, message, collision ? new Collision(p.b) : (object)p.b);
			Send(p.b, p.a, message, collision ? new Collision(p.a) : (object)p.a);
		}

		/// <summary>Called by the engine after each FixedUpdate.</summary>
		internal static void Step(float dt)
		{
			List<Collider> all = Colliders();
			var touching = new Dictionary<long, (Collider a, Collider b)>();
			foreach (Rigidbody body in World.Objects().SelectMany(g => g.components).OfType<Rigidbody>().ToList())
			{
				Vector3 v = body.velocity + ((body.useGravity ? gravity : Vector3.zero) + body.acceleration) * dt;
				body.acceleration = Vector3.zero;
				if (body.isKinematic || body.destroyed) continue;
				List<Collider> own = all.Where(c => !c.isTrigger && c.attachedRigidbody == body).ToList();
				List<Collider> others = all.Where(c => !c.isTrigger && c.attachedRigidbody != body).ToList();
				Vector3 move = v * dt;
				// Move to the first contact, lose the motion into the surfaces touched, slide on with the rest.
				for (int pass = 0; pass < 3 && move.sqrMagnitude > 0; pass++)
				{
					float length = move.magnitude, best = length;
					Vector3 dir = move / length;
					var hits = new List<(float d, Collider a, Collider b, Vector3 n)>();
					foreach (Collider mine in own)
					{
						Bounds box = mine.bounds;
						foreach (Collider other in others)
						{
							float d;
							Vector3 n;
							if (!Sweep(box, dir, other.bounds, out d, out n) || d > length) continue;
							hits.Add((d, mine, other, n));
							best = Math.Min(best, d);
						}
					}
					body.transform.position += dir * best;
					move = dir * (length - best);
					if (hits.Count == 0) break;
					foreach (var h in hits)
					{
						if (h.d > best + Eps) continue;
						touching[Key(h.a, h.b)] = (h.a, h.b);
						v -= h.n * Math.Min(0f, Vector3.Dot(v, h.n));
						move -= h.n * Math.Min(0f, Vector3.Dot(move, h.n));
					}
				}
				body.velocity = v;
			}
			// Contacts not hit again this step last while the boxes still touch (a body at rest).
			foreach (var kv in _touching)
			{
				var (a, b) = kv.Value;
				if (touching.ContainsKey(kv.Key) || !a.alive || !b.alive) continue;
				Bounds grown = a.bounds;
				grown.extents += Vector3.one * Eps;
				if (grown.Intersects(b.bounds)) touching[kv.Key] = kv.Value;
			}
			foreach (var kv in touching)
				if (!_touching.ContainsKey(kv.Key)) SendBoth(kv.Value, "OnCollisionEnter", true);
			_touching = touching;

			// Triggers: a trigger and another collider on another object overlap, one of the two with a rigidbody.
			all = Colliders();
			Rigidbody[] bodies = all.Select(c => c.attachedRigidbody).ToArray();
			Bounds[] boxes = all.Select(c => c.bounds).ToArray();
			var inside = new Dictionary<long, (Collider a, Collider b)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					if (!all[i].isTrigger && !all[j].isTrigger || bodies[i] == null && bodies[j] == null || bodies[i] == bodies[j]
						|| all[i].gameObject == all[j].gameObject || !Overlap(boxes[i], boxes[j])) continue;
					inside[Key(all[i], all[j])] = (all[i], all[j]);
				}
			foreach (var kv in inside) SendBoth(kv.Value, _inside.ContainsKey(kv.Key) ? "OnTriggerStay" : "OnTriggerEnter", false);
			foreach (var kv in _inside)
				if (!inside.ContainsKey(kv.Key)) SendBoth(kv.Value, "OnTriggerExit", false);
			_inside = inside;
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 lo = Vector3.Max(a.min, b.min), hi = Vector3.Min(a.max, b.max);
			return lo.x < hi.x && lo.y < hi.y && lo.z < hi.z;
		}
	}
}
