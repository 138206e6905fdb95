// Stand-in for the engine's physics: box, sphere and capsule colliders in world space from their
// transform (scale ignored), ray, sphere and capsule casts and sphere overlaps by layer mask, and
// rigidbodies that fall under gravity and move by their velocity (no collision response).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Ray
	{
		public Vector3 origin;
		Vector3 dir;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
		public Vector3 direction { get { return dir; } set { dir = value.normalized; } }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1;
		public bool isKinematic;
		public bool useGravity = true;
		public RigidbodyConstraints constraints;

		public void AddForce(Vector3 force) { velocity += force / mass * Time.fixedDeltaTime; }
	}

	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.gameObject.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}

		/// <summary>
		/// Entry distance of a ray, or of a sphere of radius grow swept along it, into this
		/// collider; false when it misses or starts inside.
		/// </summary>
		internal abstract bool Cast(Vector3 origin, Vector3 dir, float grow, out float distance, out Vector3 normal);

		/// <summary>Distance from a point to this collider's surface; 0 inside.</summary>
		internal abstract float DistanceTo(Vector3 point);

		internal Vector3 ToLocal(Vector3 p, Vector3 center) => Quaternion.Inverse(transform.rotation) * (p - transform.position) - center;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override bool Cast(Vector3 origin, Vector3 dir, float grow, out float distance, out Vector3 normal)
		{
			Quaternion inv = Quaternion.Inverse(transform.rotation);
			Vector3 o = ToLocal(origin, center), d = inv * dir;
			// A swept sphere is tested against the box grown by grow on every axis, which keeps
			// square edges and corners. Near an edge or corner it therefore reports a hit earlier,
			// or where none happens, unlike Unity, whose SphereCast sweeps the round sphere. For
			// example, a size-1 box cast with radius 0.5 acts as a 2-unit cube.
			Vector3 h = size * 0.5f + new Vector3(grow, grow, grow);
			float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
			int axis = -1;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { h.x, h.y, h.z };
			distance = 0;
			normal = Vector3.zero;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ds[i]) < 1e-9f)
				{
					if (os[i] < -hs[i] || os[i] > hs[i]) return false;
					continue;
				}
				float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > enter) { enter = t1; axis = i; }
				if (t2 < exit) exit = t2;
			}
			if (enter > exit || enter < 0 || axis < 0) return false;
			Vector3 n = Vector3.zero;
			float sign = ds[axis] > 0 ? -1 : 1;
			if (axis == 0) n.x = sign; else if (axis == 1) n.y = sign; else n.z = sign;
			normal = transform.rotation * n;
			distance = enter;
			return true;
		}

		internal override float DistanceTo(Vector3 point)
		{
			Vector3 p = ToLocal(point, center), h = size * 0.5f;
			Vector3 q = new Vector3(Math.Max(Math.Abs(p.x) - h.x, 0), Math.Max(Math.Abs(p.y) - h.y, 0), Math.Max(Math.Abs(p.z) - h.z, 0));
			return q.magnitude;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal Vector3 WorldCenter => transform.position + transform.rotation * center;

		internal override bool Cast(Vector3 origin, Vector3 dir, float grow, out float distance, out Vector3 normal)
		{
			return Shapes.CastSphere(origin, dir, WorldCenter, radius + grow, out distance, out normal);
		}

		internal override float DistanceTo(Vector3 point) => Math.Max((point - WorldCenter).magnitude - radius, 0);
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2;
		/// <summary>The axis of the capsule: 0 = x, 1 = y, 2 = z.</summary>
		public int direction = 1;

		void Segment(out Vector3 a, out Vector3 b)
		{
			Vector3 axis = direction == 0 ? Vector3.right : (direction == 2 ? Vector3.forward : Vector3.up);
			float half = Math.Max(height * 0.5f - radius, 0);
			Vector3 c = transform.position + transform.rotation * center, w = transform.rotation * axis;
			a = c - w * half;
			b = c + w * half;
		}

		internal override bool Cast(Vector3 origin, Vector3 dir, float grow, out float distance, out Vector3 normal)
		{
			Segment(out Vector3 a, out Vector3 b);
			return Shapes.CastCapsule(origin, dir, a, b, radius + grow, out distance, out normal);
		}

		internal override float DistanceTo(Vector3 point)
		{
			Segment(out Vector3 a, out Vector3 b);
			return Math.Max((point - Shapes.Closest(a, b, point)).magnitude - radius, 0);
		}
	}

	static class Shapes
	{
		internal static Vector3 Closest(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a;
			float len = ab.sqrMagnitude;
			float t = len < 1e-12f ? 0 : Mathf.Clamp01(Vector3.Dot(p - a, ab) / len);
			return a + ab * t;
		}

		internal static bool CastSphere(Vector3 o, Vector3 d, Vector3 c, float r, out float distance, out Vector3 normal)
		{
			distance = 0;
			normal = Vector3.zero;
			Vector3 m = o - c;
			float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r;
			if (cc <= 0) return false;
			float disc = b * b - cc;
			if (b > 0 || disc < 0) return false;
			distance = -b - (float)Math.Sqrt(disc);
			normal = (o + d * distance - c).normalized;
			return true;
		}

		/// <summary>Ray against the capsule a-b of radius r: the cylinder between the ends, then the end spheres.</summary>
		internal static bool CastCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float r, out float distance, out Vector3 normal)
		{
			distance = float.PositiveInfinity;
			normal = Vector3.zero;
			if ((o - Closest(a, b, o)).sqrMagnitude <= r * r) return false;
			Vector3 axis = b - a;
			float len = axis.magnitude;
			if (len > 1e-6f)
			{
				Vector3 w = axis / len;
				Vector3 dp = d - w * Vector3.Dot(d, w), op = (o - a) - w * Vector3.Dot(o - a, w);
				float qa = Vector3.Dot(dp, dp), qb = 2 * Vector3.Dot(dp, op), qc = Vector3.Dot(op, op) - r * r;
				float disc = qb * qb - 4 * qa * qc;
				if (qa > 1e-12f && disc >= 0)
				{
					float t = (-qb - (float)Math.Sqrt(disc)) / (2 * qa);
					float s = Vector3.Dot(o + d * t - a, w);
					if (t >= 0 && s >= 0 && s <= len)
					{
						distance = t;
						normal = (o + d * t - (a + w * s)).normalized;
					}
				}
			}
			foreach (Vector3 end in new[] { a, b })
			{
				if (CastSphere(o, d, end, r, out float t, out Vector3 n) && t < distance)
				{
					distance = t;
					normal = n;
				}
			}
			return !float.IsPositiveInfinity(distance);
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);

		static IEnumerable<Collider> Colliders(int layerMask)
		{
			foreach (GameObject go in EngineHost.objects)
			{
				if (go.destroyed || !go.activeInHierarchy || ((1 << go.layer) & layerMask) == 0) continue;
				foreach (Component c in go.components)
					if (c is Collider col && col.enabled && !col.destroyed) yield return col;
			}
		}

		static bool Cast(Vector3 origin, Vector3 dir, float radius, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = new RaycastHit();
			dir = dir.normalized;
			float best = maxDistance;
			foreach (Collider c in Colliders(layerMask))
			{
				if (c.Cast(origin, dir, radius, out float t, out Vector3 n) && t <= best)
				{
					best = t;
					hit.collider = c;
					hit.distance = t;
					hit.normal = n;
					hit.point = origin + dir * t - n * radius;
				}
			}
			return hit.collider != null;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Cast(ray.origin, ray.direction, 0, out hitInfo, maxDistance, layerMask);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Cast(origin, direction, 0, out hitInfo, maxDistance, layerMask);

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Cast(ray.origin, ray.direction, radius, out hitInfo, maxDistance, layerMask);

		/// <summary>The capsule is swept as spheres spaced along its segment; the nearest hit wins.</summary>
		public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			hitInfo = new RaycastHit();
			// Unity's CapsuleCast sweeps the whole capsule, but here the body is sampled as
			// overlapping spheres. With a 2-unit segment and radius 0.5, steps is 4, so five
			// spheres are cast 0.5 apart. Between two centres the union is about 0.07 thinner than
			// the capsule, so a surface there can be hit later or missed.
			int steps = Math.Max(1, (int)Math.Ceiling((point2 - point1).magnitude / Math.Max(radius, 0.05f)));
			bool any = false;
			for (int i = 0; i <= steps; i++)
			{
				Vector3 p = Vector3.Lerp(point1, point2, (float)i / steps);
				if (Cast(p, direction, radius, out RaycastHit h, maxDistance, layerMask) && (!any || h.distance < hitInfo.distance))
				{
					hitInfo = h;
					any = true;
				}
			}
			return any;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
		{
			var list = new List<Collider>();
			foreach (Collider c in Colliders(layerMask))
				if (c.DistanceTo(position) <= radius) list.Add(c);
			return list.ToArray();
		}

		/// <summary>One fixed step for every body that is not kinematic.</summary>
		internal static void Step(float dt)
		{
			foreach (GameObject go in EngineHost.objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				Rigidbody rb = go.GetComponent<Rigidbody>();
				if (rb == null || rb.isKinematic) continue;
				if (rb.useGravity) rb.velocity += gravity * dt;
				// Velocity moves the body on every axis, whatever constraints holds. In Unity, the
				// FreezePosition flags keep physics from moving the body along those world axes.
				go.transform.position += rb.velocity * dt;
			}
		}
	}
}
