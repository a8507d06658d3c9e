// Stand-in for Unity's engine (UnityEngine): colliders, rigidbodies, joints, ray casts, trigger/collision messages and the camera. Not Unity's code; written from the game's calls.
// Plain, not a physics engine: joints hold their settings and are not solved, and a body under another moving body rides with it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Runs the game's physics as a simple fixed-step world. Each step, EngineStep moves every
	/// non-kinematic body that no moving body carries as a child, then pushes it out of static
	/// colliders in up to four passes, cutting its inward velocity. It then sorts all collider
	/// bounds along x to find overlapping pairs, and compares them with the previous step's pairs
	/// to send Enter, Stay and Exit messages. Ray and sphere casts test each active collider's box
	/// or sphere and keep the nearest hit.
	/// </summary>
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
	[Flags]
	public enum ConfigurableJointMotion { Locked, Limited, Free }

	// a collider's shape in world space: an oriented box (c, axes, half extents e) or a sphere (c, r)
	internal struct ColliderShape
	{
		public Vector3 c, ax, ay, az, e;
		public float r;
		public bool sphere;

		public Vector3 Axis(int i) { return i == 0 ? ax : i == 1 ? ay : az; }
		public float Ext(int i) { return i == 0 ? e.x : i == 1 ? e.y : e.z; }
		public Bounds Aabb()
		{
			if (sphere) return new Bounds(c, Vector3.one * (2 * r));
			Vector3 h = Abs(ax) * e.x + Abs(ay) * e.y + Abs(az) * e.z;
			return new Bounds(c, h * 2);
		}
		public float Volume() { return sphere ? 4.18879f * r * r * r : 8 * e.x * e.y * e.z; }
		public Vector3 Closest(Vector3 p)
		{
			Vector3 d = p - c;
			if (sphere) { float m = d.magnitude; return m <= r ? p : c + d / m * r; }
			Vector3 q = c;
			for (int i = 0; i < 3; i++) q += Axis(i) * Mathf.Clamp(Vector3.Dot(d, Axis(i)), -Ext(i), Ext(i));
			return q;
		}
		static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }

		internal static ColliderShape Box(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 s = t.lossyScale;
			Quaternion q = t.rotation;
			return new ColliderShape
			{
				c = t.TransformPoint(center), ax = q * Vector3.right, ay = q * Vector3.up, az = q * Vector3.forward,
				e = new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), Math.Abs(size.z * s.z)) * 0.5f
			};
		}

		// ray (unit d) entering the shape grown by g; no hit when o is inside
		internal bool Ray(Vector3 o, Vector3 d, float g, out float t, out Vector3 n)
		{
			t = 0; n = Vector3.zero;
			if (sphere)
			{
				float R = r + g;
				Vector3 m = o - c;
				float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - R * R;
				if (cc <= 0 || b > 0) return false;
				float disc = b * b - cc;
				if (disc < 0) return false;
				t = -b - (float)Math.Sqrt(disc);
				n = (o + d * t - c).normalized;
				return true;
			}
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = 0; float sign = 1;
			for (int i = 0; i < 3; i++)
			{
				Vector3 a = Axis(i);
				float oi = Vector3.Dot(o - c, a), di = Vector3.Dot(d, a), h = Ext(i) + g;
				if (Math.Abs(di) < 1e-9f) { if (oi < -h || oi > h) return false; continue; }
				float t1 = (-h - oi) / di, t2 = (h - oi) / di;
				if (t1 > t2) { float x = t1; t1 = t2; t2 = x; }
				if (t1 > tmin) { tmin = t1; axis = i; sign = di > 0 ? -1 : 1; }
				if (t2 < tmax) tmax = t2;
			}
			if (tmax < tmin || tmin < 0) return false;
			t = tmin;
			n = Axis(axis) * sign;
			return true;
		}

		// depth of the overlap of a and b, and the axis n pointing from b to a along which it is least
		internal static float Overlap(ColliderShape a, ColliderShape b, out Vector3 n)
		{
			n = Vector3.up;
			if (a.sphere && b.sphere)
			{
				Vector3 d = a.c - b.c;
				float m = d.magnitude;
				if (m > 1e-6f) n = d / m;
				return a.r + b.r - m;
			}
			if (!a.sphere && b.sphere) { float dep = Overlap(b, a, out n); n = -n; return dep; }
			if (a.sphere)
			{
				Vector3 q = b.Closest(a.c), d = a.c - q;
				float m = d.magnitude;
				if (m > 1e-6f) { n = d / m; return a.r - m; }
				float best = float.PositiveInfinity;
				for (int i = 0; i < 3; i++)
				{
					float l = Vector3.Dot(a.c - b.c, b.Axis(i)), pen = b.Ext(i) - Math.Abs(l);
					if (pen < best) { best = pen; n = b.Axis(i) * (l >= 0 ? 1 : -1); }
				}
				return best + a.r;
			}
			float min = float.PositiveInfinity;
			Vector3 D = a.c - b.c;
			for (int k = 0; k < 15; k++)
			{
				Vector3 L = k < 3 ? a.Axis(k) : k < 6 ? b.Axis(k - 3) : Vector3.Cross(a.Axis((k - 6) / 3), b.Axis((k - 6) % 3));
				float len = L.magnitude;
				if (len < 1e-3f) continue;
				L = L / len;
				float ra = 0, rb = 0;
				for (int i = 0; i < 3; i++) { ra += a.Ext(i) * Math.Abs(Vector3.Dot(a.Axis(i), L)); rb += b.Ext(i) * Math.Abs(Vector3.Dot(b.Axis(i), L)); }
				float p = Vector3.Dot(D, L), o = ra + rb - Math.Abs(p);
				if (o < min - 1e-5f) { min = o; n = p >= 0 ? L : -L; }
			}
			return min;
		}
	}

	public class Collider : Component
	{
		bool own_enabled = true;
		public bool enabled { get { return own_enabled; } set { own_enabled = value; } }
		internal override bool is_enabled { get { return own_enabled; } }
		public bool isTrigger { get; set; }
		public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }
		public Bounds bounds { get { return GetShape(out ColliderShape s) ? s.Aabb() : new Bounds(transform.position, Vector3.zero); } }
		internal virtual bool GetShape(out ColliderShape s) { s = default(ColliderShape); return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;
		internal override bool GetShape(out ColliderShape s) { s = ColliderShape.Box(transform, center, size); return true; }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public float radius { get; set; } = 0.5f;
		internal override bool GetShape(out ColliderShape s)
		{
			Vector3 sc = transform.lossyScale;
			s = new ColliderShape { sphere = true, c = transform.TransformPoint(center), r = Math.Abs(radius) * Math.Max(Math.Abs(sc.x), Math.Max(Math.Abs(sc.y), Math.Abs(sc.z))) };
			return true;
		}
	}

	public class MeshCollider : Collider
	{
		Mesh own_mesh;
		public Mesh sharedMesh
		{
			get
			{
				if (own_mesh != null) return own_mesh;
				MeshFilter f = GetComponent<MeshFilter>();
				return f != null ? f.sharedMesh : null;
			}
			set { own_mesh = value; }
		}
		/// <summary>
		/// Contacts and casts use the mesh's bounds as an oriented box, not its triangles as Unity
		/// does.
		/// </summary>
		internal override bool GetShape(out ColliderShape s)
		{
			Mesh m = sharedMesh;
			s = default(ColliderShape);
			if (m == null) return false;
			Bounds b = m.bounds;
			s = ColliderShape.Box(transform, b.center, b.size);
			return true;
		}
	}

	public class Rigidbody : Component
	{
		float own_mass = 1f;
		Vector3 own_velocity, own_angular, com;
		bool com_set;
		internal Vector3 acc, dv, ang_acc, ang_dv, step_velocity;

		public float mass { get { return own_mass; } set { own_mass = Math.Max(value, 1e-7f); } }
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public Vector3 velocity { get { return own_velocity; } set { own_velocity = value; } }
		public Vector3 angularVelocity { get { return own_angular; } set { own_angular = value; } }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float maxAngularVelocity { get; set; } = 7f;
		/// <summary>
		/// The step stores this setting and never reads it, while Unity smooths the drawn transform
		/// between physics steps.
		/// </summary>
		public RigidbodyInterpolation interpolation { get; set; }

		internal IEnumerable<Collider> Colliders()
		{
			return gameObject.GetComponentsInChildren<Collider>().Where(c => c.enabled && c.attachedRigidbody == this);
		}
		public Vector3 centerOfMass
		{
			get
			{
				if (com_set) return com;
				Vector3 sum = Vector3.zero; float w = 0;
				foreach (Collider c in Colliders())
					if (!c.isTrigger && c.GetShape(out ColliderShape s)) { float v = s.Volume() + 1e-6f; sum += s.c * v; w += v; }
				return w > 0 ? transform.InverseTransformPoint(sum / w) : Vector3.zero;
			}
			set { com = value; com_set = true; }
		}
		public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }
		/// <summary>
		/// One scalar, taken from the colliders' combined bounds, is used for every axis, where
		/// Unity uses a per-axis inertia tensor, so here a torque turns a body the same way about
		/// any axis.
		/// </summary>
		internal float Inertia()
		{
			bool any = false; Bounds b = default(Bounds);
			foreach (Collider c in Colliders())
				if (!c.isTrigger && c.GetShape(out ColliderShape s)) { if (!any) b = s.Aabb(); else b.Encapsulate(s.Aabb()); any = true; }
			Vector3 z = any ? b.size : Vector3.one;
			return mass * Math.Max((z.x * z.x + z.y * z.y + z.z * z.z) / 18f, 0.01f);
		}

		/// <summary>
		/// This does nothing, where Unity wakes a sleeping body; no body sleeps in this stub.
		/// </summary>
		public void WakeUp() { }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: acc += force / mass; break;
				case ForceMode.Acceleration: acc += force; break;
				case ForceMode.Impulse: dv += force / mass; break;
				default: dv += force; break;
			}
		}
		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
		public void AddTorque(Vector3 torque, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: ang_acc += torque / Inertia(); break;
				case ForceMode.Acceleration: ang_acc += torque; break;
				case ForceMode.Impulse: ang_dv += torque / Inertia(); break;
				default: ang_dv += torque; break;
			}
		}
		public void AddRelativeTorque(Vector3 torque) { AddTorque(transform.TransformDirection(torque), ForceMode.Force); }
		public void AddRelativeTorque(Vector3 torque, ForceMode mode) { AddTorque(transform.TransformDirection(torque), mode); }
		public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForceAtPosition(force, position, ForceMode.Force); }
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, force), mode);
		}
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force); }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force); }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			Vector3 d = worldCenterOfMass - (explosionPosition - Vector3.up * upwardsModifier);
			float dist = d.magnitude;
			if (explosionRadius > 0 && dist > explosionRadius) return;
			float k = explosionRadius > 0 ? 1f - dist / explosionRadius : 1f;
			AddForce((dist > 1e-6f ? d / dist : Vector3.up) * explosionForce * k, mode);
		}

		// one fixed step: forces, gravity and drag into velocity, velocity into the transform
		internal void Integrate(float dt)
		{
			Vector3 v = own_velocity + acc * dt + dv, w = own_angular + ang_acc * dt + ang_dv;
			if (useGravity) v += Physics.gravity * dt;
			acc = dv = ang_acc = ang_dv = Vector3.zero;
			v *= Math.Max(0f, 1f - drag * dt);
			w *= Math.Max(0f, 1f - angularDrag * dt);
			if (w.magnitude > maxAngularVelocity) w = w.normalized * maxAngularVelocity;
			own_velocity = v; own_angular = w;
			Transform t = transform;
			if (w.sqrMagnitude > 0)
			{
				Vector3 pivot = worldCenterOfMass;
				Quaternion q = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w);
				t.position = pivot + q * (t.position - pivot);
				t.rotation = q * t.rotation;
			}
			t.position += v * dt;
		}
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody { get; set; }
		public Vector3 axis { get; set; } = Vector3.right;
		public Vector3 anchor { get; set; }
		public Vector3 connectedAnchor { get; set; }
		public float breakForce { get; set; } = float.PositiveInfinity;
		public bool enableCollision { get; set; }
	}

	public struct JointMotor { public float targetVelocity, force; public bool freeSpin; }
	public struct JointLimits { public float min, max; }
	public struct JointSpring { public float spring, damper, targetPosition; }
	public struct JointDrive { public float positionSpring, positionDamper, maximumForce; }
	public struct SoftJointLimit { public float limit, bounciness, contactDistance; }
	public struct SoftJointLimitSpring { public float spring, damper; }

	public class HingeJoint : Joint
	{
		public bool useMotor { get; set; }
		public JointMotor motor { get; set; }
		public bool useLimits { get; set; }
		public JointLimits limits { get; set; }
		public bool useSpring { get; set; }
		public JointSpring spring { get; set; }
	}

	public class ConfigurableJoint : Joint
	{
		public ConfigurableJointMotion xMotion { get; set; } = ConfigurableJointMotion.Free;
		public ConfigurableJointMotion yMotion { get; set; } = ConfigurableJointMotion.Free;
		public ConfigurableJointMotion zMotion { get; set; } = ConfigurableJointMotion.Free;
		public ConfigurableJointMotion angularXMotion { get; set; } = ConfigurableJointMotion.Free;
		public ConfigurableJointMotion angularYMotion { get; set; } = ConfigurableJointMotion.Free;
		public ConfigurableJointMotion angularZMotion { get; set; } = ConfigurableJointMotion.Free;
		public Vector3 targetPosition { get; set; }
		public Vector3 targetVelocity { get; set; }
		public Quaternion targetRotation { get; set; } = Quaternion.identity;
		public Vector3 targetAngularVelocity { get; set; }
		public JointDrive xDrive { get; set; }
		public JointDrive yDrive { get; set; }
		public JointDrive zDrive { get; set; }
		public JointDrive angularXDrive { get; set; }
		public JointDrive angularYZDrive { get; set; }
		public JointDrive slerpDrive { get; set; }
		public SoftJointLimit linearLimit { get; set; }
		public SoftJointLimitSpring linearLimitSpring { get; set; }
		public SoftJointLimit lowAngularXLimit { get; set; }
		public SoftJointLimit highAngularXLimit { get; set; }
		public SoftJointLimit angularYLimit { get; set; }
		public SoftJointLimit angularZLimit { get; set; }
		public SoftJointLimitSpring angularXLimitSpring { get; set; }
		public SoftJointLimitSpring angularYZLimitSpring { get; set; }
	}

	public struct RaycastHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform
		{
			get { Rigidbody b = rigidbody; return b != null ? b.transform : collider != null ? collider.transform : null; }
		}
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Collider thisCollider { get; internal set; }
		public Collider otherCollider { get; internal set; }
	}

	public class Collision
	{
		public ContactPoint[] contacts { get; internal set; }
		public Collider collider { get; internal set; }
		public Rigidbody rigidbody { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
		public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
		public Transform transform { get { return gameObject.transform; } }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;

		public static Camera main
		{
			get
			{
				foreach (GameObject g in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera c = g.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		float TanHalf { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f); } }
		float Aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>
		/// The ray starts at the camera's position, while Unity's starts on the near clip plane.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 pos)
		{
			float x = (2f * pos.x / Screen.width - 1f) * TanHalf * Aspect, y = (2f * pos.y / Screen.height - 1f) * TanHalf;
			return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3((l.x / (l.z * TanHalf * Aspect) + 1f) * 0.5f * Screen.width, (l.y / (l.z * TanHalf) + 1f) * 0.5f * Screen.height, l.z);
		}
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
		/// <summary>
		/// One friction value applies to every contact, where Unity takes friction from the
		/// colliders' physic materials.
		/// </summary>
		const float eps = 1e-3f, friction = 0.6f;

		public static bool Raycast(Vector3 origin, Vector3 direction) { return Raycast(origin, direction, out RaycastHit h, float.PositiveInfinity); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { return Raycast(origin, direction, out RaycastHit h, maxDistance); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(origin, direction, out hitInfo, float.PositiveInfinity); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { return Cast(origin, direction, 0f, out hitInfo, maxDistance); }
		public static bool Raycast(Ray ray) { return Raycast(ray.origin, ray.direction); }
		public static bool Raycast(Ray ray, float maxDistance) { return Raycast(ray.origin, ray.direction, maxDistance); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance); }

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo) { return Cast(origin, direction, radius, out hitInfo, float.PositiveInfinity); }
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { return Cast(origin, direction, radius, out hitInfo, maxDistance); }

		static bool Cast(Vector3 origin, Vector3 direction, float radius, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			if (d.sqrMagnitude == 0) return false;
			float best = maxDistance;
			bool got = false;
			foreach (Collider c in Engine.Active<Collider>())
			{
				if (!c.GetShape(out ColliderShape s) || !s.Ray(origin, d, Math.Max(0f, radius - 1e-3f), out float t, out Vector3 n) || t > best) continue;
				best = t; got = true;
				hitInfo = new RaycastHit { collider = c, distance = t, normal = n, point = origin + d * t - n * radius };
			}
			return got;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			var list = new List<Collider>();
			foreach (Collider c in Engine.Active<Collider>())
				if (c.GetShape(out ColliderShape s) && (s.Closest(position) - position).magnitude <= radius) list.Add(c);
			return list.ToArray();
		}

		class Item { public Collider col; public ColliderShape s; public Bounds b; public Rigidbody rb; public float x0, x1; }
		class Group { public Collider a, b; public Rigidbody ra, rb; public List<ContactPoint> contacts = new List<ContactPoint>(); public Vector3 va, vb; }

		static Dictionary<(Collider, Collider), bool> triggers = new Dictionary<(Collider, Collider), bool>();
		static Dictionary<(Object, Object), Group> collisions = new Dictionary<(Object, Object), Group>();

		static bool Moving(Rigidbody b) { return b != null && !b.isKinematic; }
		static bool Alive(Collider c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

		internal static void EngineStep()
		{
			float dt = Time.fixedDeltaTime;
			Collider[] cols = Engine.Active<Collider>().ToArray();
			var rbs = new Dictionary<Collider, Rigidbody>();
			var owned = new Dictionary<Rigidbody, List<Collider>>();
			foreach (Collider c in cols)
			{
				Rigidbody r = rbs[c] = c.attachedRigidbody;
				if (r is null) continue;
				if (!owned.TryGetValue(r, out var l)) owned[r] = l = new List<Collider>();
				l.Add(c);
			}

			// move the free bodies
			var moved = new List<Rigidbody>();
			foreach (Rigidbody b in Engine.Active<Rigidbody>().ToArray())
			{
				b.step_velocity = b.velocity;
				if (b.isKinematic) continue;
				bool under = false;
				for (Transform t = b.transform.parent; t != null && !under; t = t.parent) under = Moving(t.gameObject.GetComponent<Rigidbody>());
				if (under) continue;
				b.Integrate(dt);
				b.step_velocity = b.velocity;
				moved.Add(b);
			}

			// bodies come to rest on static colliders instead of entering them
			var statics = new List<Item>();
			foreach (Collider c in cols)
				if (rbs[c] == null && !c.isTrigger && c.GetShape(out ColliderShape s)) statics.Add(new Item { col = c, s = s, b = s.Aabb() });
			var contacts = new Dictionary<(Collider, Collider), ContactPoint>();
			foreach (Rigidbody b in moved)
			{
				if (!owned.ContainsKey(b)) continue;
				var own = new List<Item>();
				foreach (Collider c in owned[b]) if (!c.isTrigger && c.GetShape(out ColliderShape s)) own.Add(new Item { col = c, s = s });
				if (own.Count == 0) continue;
				for (int iter = 0; iter < 4; iter++)
				{
					Bounds all = own[0].s.Aabb();
					foreach (Item it in own) { it.b = it.s.Aabb(); all.Encapsulate(it.b); }
					Vector3 shift = Vector3.zero;
					foreach (Item st in statics)
					{
						if (!Near(all, st.b)) continue;
						foreach (Item it in own)
						{
							if (!Near(it.b, st.b)) continue;
							float depth = ColliderShape.Overlap(it.s, st.s, out Vector3 n);
							if (depth <= eps) continue;
							contacts[(it.col, st.col)] = new ContactPoint { point = Point(it.s, st.s), normal = n, thisCollider = it.col, otherCollider = st.col };
							foreach (Item o in own) { o.s.c += n * depth; o.b.center += n * depth; }
							shift += n * depth;
							Vector3 v = b.velocity;
							float vn = Vector3.Dot(v, n);
							if (vn < 0)
							{
								v -= n * vn;
								float vt = v.magnitude;
								if (vt > 0) v *= Math.Max(0f, vt + friction * vn) / vt;
								b.velocity = v;
							}
						}
					}
					if (shift == Vector3.zero) break;
					b.transform.position += shift;
				}
			}

			// overlapping pairs
			var items = new List<Item>();
			foreach (Collider c in cols)
				if (c.GetShape(out ColliderShape s))
				{
					Bounds bb = s.Aabb();
					items.Add(new Item { col = c, s = s, b = bb, rb = rbs[c], x0 = bb.min.x, x1 = bb.max.x });
				}
			items.Sort((x, y) => x.x0.CompareTo(y.x0));
			var now_triggers = new Dictionary<(Collider, Collider), bool>();
			for (int i = 0; i < items.Count; i++)
				for (int j = i + 1; j < items.Count && items[j].x0 < items[i].x1; j++)
				{
					Item a = items[i], b = items[j];
					if (ReferenceEquals(a.rb, b.rb) || !Near(a.b, b.b)) continue;
					bool trig = a.col.isTrigger || b.col.isTrigger;
					if (!trig && !Moving(a.rb) && !Moving(b.rb)) continue;
					float depth = ColliderShape.Overlap(a.s, b.s, out Vector3 n);
					if (depth <= eps) continue;
					if (trig) now_triggers[Key(a.col, b.col)] = true;
					else if (!contacts.ContainsKey((a.col, b.col)) && !contacts.ContainsKey((b.col, a.col)))
						contacts[(a.col, b.col)] = new ContactPoint { point = Point(a.s, b.s), normal = n, thisCollider = a.col, otherCollider = b.col };
				}

			var now_collisions = new Dictionary<(Object, Object), Group>();
			foreach (ContactPoint cp in contacts.Values)
			{
				Collider a = cp.thisCollider, b = cp.otherCollider;
				Rigidbody ra = rbs[a], rb = rbs[b];
				Object ka = (Object)ra ?? a, kb = (Object)rb ?? b;
				bool flip = ka.GetInstanceID() > kb.GetInstanceID();
				if (flip) { var t = a; a = b; b = t; var r = ra; ra = rb; rb = r; var k = ka; ka = kb; kb = k; }
				if (!now_collisions.TryGetValue((ka, kb), out Group g))
					now_collisions[(ka, kb)] = g = new Group { a = a, b = b, ra = ra, rb = rb, va = ra != null ? ra.step_velocity : Vector3.zero, vb = rb != null ? rb.step_velocity : Vector3.zero };
				g.contacts.Add(new ContactPoint { point = cp.point, normal = flip ? -cp.normal : cp.normal, thisCollider = a, otherCollider = b });
			}

			// messages
			var old_triggers = triggers; var old_collisions = collisions;
			triggers = now_triggers; collisions = now_collisions;
			foreach (var k in now_triggers.Keys) TriggerMessage(k.Item1, k.Item2, old_triggers.ContainsKey(k) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (var k in old_triggers.Keys)
				if (!now_triggers.ContainsKey(k) && Alive(k.Item1) && Alive(k.Item2)) TriggerMessage(k.Item1, k.Item2, "OnTriggerExit");
			foreach (var kv in now_collisions) CollisionMessage(kv.Value, old_collisions.ContainsKey(kv.Key) ? "OnCollisionStay" : "OnCollisionEnter");
			foreach (var kv in old_collisions)
				if (!now_collisions.ContainsKey(kv.Key) && Alive(kv.Value.a) && Alive(kv.Value.b)) CollisionMessage(kv.Value, "OnCollisionExit");
		}

		static (Collider, Collider) Key(Collider a, Collider b) { return a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a); }
		static bool Near(Bounds a, Bounds b)
		{
			Vector3 a0 = a.min, a1 = a.max, b0 = b.min, b1 = b.max;
			return a0.x < b1.x && b0.x < a1.x && a0.y < b1.y && b0.y < a1.y && a0.z < b1.z && b0.z < a1.z;
		}
		// the contact point: on the bigger shape, nearest the centre of the smaller one
		static Vector3 Point(ColliderShape a, ColliderShape b) { return a.Volume() <= b.Volume() ? b.Closest(a.c) : a.Closest(b.c); }

		static void TriggerMessage(Collider a, Collider b, string method)
		{
			SendTo(a, method, b);
			SendTo(b, method, a);
		}
		static void SendTo(Collider c, string method, Collider other)
		{
			if (!c || !other) return;
			GameObject g = c.gameObject;
			Rigidbody r = c.attachedRigidbody;
			g.SendMessage(method, other, SendMessageOptions.DontRequireReceiver);
			if (r != null && r.gameObject != g) r.gameObject.SendMessage(method, other, SendMessageOptions.DontRequireReceiver);
		}

		static void CollisionMessage(Group g, string method)
		{
			ContactPoint[] ca = g.contacts.ToArray();
			ContactPoint[] cb = ca.Select(c => new ContactPoint { point = c.point, normal = -c.normal, thisCollider = c.otherCollider, otherCollider = c.thisCollider }).ToArray();
			var to_a = new Collision { contacts = ca, collider = g.b, rigidbody = g.rb, relativeVelocity = g.vb - g.va };
			var to_b = new Collision { contacts = cb, collider = g.a, rigidbody = g.ra, relativeVelocity = g.va - g.vb };
			if (!g.a || !g.b) return;
			GameObject ga = g.ra != null ? g.ra.gameObject : g.a.gameObject, gb = g.rb != null ? g.rb.gameObject : g.b.gameObject;
			ga.SendMessage(method, to_a, SendMessageOptions.DontRequireReceiver);
			foreach (GameObject o in ca.Select(c => c.thisCollider.gameObject).Distinct()) if (o != ga && o) o.SendMessage(method, to_a, SendMessageOptions.DontRequireReceiver);
			if (gb) gb.SendMessage(method, to_b, SendMessageOptions.DontRequireReceiver);
			foreach (GameObject o in cb.Select(c => c.thisCollider.gameObject).Distinct()) if (o != gb && o) o.SendMessage(method, to_b, SendMessageOptions.DontRequireReceiver);
		}
	}
}
