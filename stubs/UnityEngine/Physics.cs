// Plain stand-in of Unity 4's physics (rigidbodies, box colliders, contacts, casts, joints), written for these scripts.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	[System.Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public bool isKinematic;
		public bool useGravity = true;
		public RigidbodyConstraints constraints;
		// runtime state, not serialized (as in Unity)
		[System.NonSerialized] public Vector3 velocity;
		[System.NonSerialized] public Vector3 angularVelocity;
		// velocity changes applied at the next step
		[System.NonSerialized] internal Vector3 m_dv, m_dw;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (!isKinematic)
			{
				m_dv += Change(force, mode);
			}
		}

		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (!isKinematic)
			{
				m_dw += Change(torque, mode);
			}
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
		{
			AddForce(force, mode);
			AddTorque(Vector3.Cross(position - transform.position, force), mode);
		}

		Vector3 Change(Vector3 v, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: return v * (Time.fixedDeltaTime / mass);
				case ForceMode.Acceleration: return v * Time.fixedDeltaTime;
				case ForceMode.Impulse: return v / mass;
				default: return v;
			}
		}
	}

	// every collider is an axis-aligned box: transform position and lossyScale times its center and size
	public abstract class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		internal abstract void Local(Vector3 scale, out Vector3 center, out Vector3 half);

		internal void Box(out Vector3 min, out Vector3 max)
		{
			Vector3 c, h;
			Local(transform.lossyScale, out c, out h);
			c += transform.position;
			h = new Vector3(Mathf.Abs(h.x), Mathf.Abs(h.y), Mathf.Abs(h.z));
			min = c - h;
			max = c + h;
		}

		public Bounds bounds
		{
			get
			{
				Vector3 min, max;
				Box(out min, out max);
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		// the rigidbody on this object or the nearest parent
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null)
					{
						return r;
					}
				}
				return null;
			}
		}

		internal bool counted { get { return enabled && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override void Local(Vector3 scale, out Vector3 c, out Vector3 half)
		{
			c = Vector3.Scale(center, scale);
			half = Vector3.Scale(size, scale) * 0.5f;
		}
	}

	// a sphere counts as its bounding box
	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override void Local(Vector3 scale, out Vector3 c, out Vector3 half)
		{
			c = Vector3.Scale(center, scale);
			half = Vector3.one * (radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z))));
		}
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Vector3 normal;
	}

	// what a collider hit, seen from one side: collider/rigidbody/gameObject are the other side's
	public class Collision
	{
		public Collider collider;
		public Rigidbody rigidbody;
		public GameObject gameObject;
		public ContactPoint[] contacts;
		public Vector3 relativeVelocity;
		public Vector3 impactForceSum;
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;

		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform
		{
			get
			{
				Rigidbody r = rigidbody;
				return r != null ? r.transform : collider != null ? collider.transform : null;
			}
		}
	}

	// a joint pulls its connected non-kinematic body to the joint object's position each step
	public class Joint : Component
	{
		public Rigidbody connectedBody;
	}

	public class HingeJoint : Joint
	{
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		const float k_friction = 0.6f;		// speed lost along a contact per speed stopped into it
		const float k_rest = 0.1f;			// slower bodies in contact stop
		const float k_maxSpin = 7f;			// Unity's maxAngularVelocity

		// an unordered pair of colliders, by reference
		struct Pair : System.IEquatable<Pair>
		{
			public Collider a, b;
			public bool Equals(Pair p) { return (ReferenceEquals(a, p.a) && ReferenceEquals(b, p.b)) || (ReferenceEquals(a, p.b) && ReferenceEquals(b, p.a)); }
			public override int GetHashCode() { return RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b); }
		}

		// one counted collider this step
		class Shape
		{
			public Collider c;
			public Rigidbody body;
			public int bodyIndex = -1;	// index among the moving bodies, -1 when static or kinematic
			public Vector3 min, max, move;	// box, and how far its body moved this step
		}

		static bool[] m_ignore = new bool[32 * 32];
		static HashSet<Pair> m_pairs = new HashSet<Pair>();

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			m_ignore[layer1 * 32 + layer2] = m_ignore[layer2 * 32 + layer1] = ignore;
		}

		// a new run: layer matrix, touching pairs and gravity back to the start
		public static void Reset()
		{
			m_ignore = new bool[32 * 32];
			m_pairs.Clear();
			gravity = new Vector3(0f, -9.81f, 0f);
		}

		// one fixed step: move bodies, find new contacts, push bodies out of still things, send messages
		public static void Step()
		{
			float dt = Time.fixedDeltaTime;
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (Rigidbody b in Engine.Live<Rigidbody>())
			{
				if (b.isKinematic)
				{
					b.velocity = b.angularVelocity = b.m_dv = b.m_dw = Vector3.zero;
				}
				else if (b.gameObject.activeInHierarchy)
				{
					bodies.Add(b);
				}
			}
			// parents before children, so that each body is written at its own world pose
			List<int> depth = new List<int>();
			foreach (Rigidbody b in bodies)
			{
				int d = 0;
				for (Transform t = b.transform.parent; t != null; t = t.parent) d++;
				depth.Add(d);
			}
			int n = bodies.Count;
			int[] order = new int[n];
			for (int i = 0; i < n; i++) order[i] = i;
			System.Array.Sort(order, (x, y) => depth[x] != depth[y] ? depth[x].CompareTo(depth[y]) : x.CompareTo(y));
			Dictionary<Rigidbody, int> index = new Dictionary<Rigidbody, int>();
			Vector3[] from = new Vector3[n], to = new Vector3[n];
			Quaternion[] turn = new Quaternion[n];
			for (int i = 0; i < n; i++)
			{
				Rigidbody b = bodies[i];
				index[b] = i;
				from[i] = b.transform.position;
				turn[i] = b.transform.rotation;
				b.velocity += b.m_dv + (b.useGravity ? gravity * dt : Vector3.zero);
				b.angularVelocity += b.m_dw;
				b.m_dv = b.m_dw = Vector3.zero;
				if (b.angularVelocity.magnitude > k_maxSpin) b.angularVelocity = b.angularVelocity.normalized * k_maxSpin;
			}
			foreach (Joint j in Engine.Live<Joint>())
			{
				int k;
				if (j.connectedBody != null && j.gameObject.activeInHierarchy && index.TryGetValue(j.connectedBody, out k))
				{
					bodies[k].velocity = (j.transform.position - from[k]) / dt;
				}
			}
			foreach (int i in order)
			{
				Rigidbody b = bodies[i];
				RigidbodyConstraints c = b.constraints;
				Vector3 v = b.velocity;
				if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0;
				if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0;
				if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0;
				b.velocity = v;
				float spin = b.angularVelocity.magnitude;
				if ((c & RigidbodyConstraints.FreezeRotation) != 0)
				{
					b.angularVelocity = Vector3.zero;
				}
				else if (spin > 0f)
				{
					b.transform.rotation = Quaternion.AngleAxis(spin * dt * Mathf.Rad2Deg, b.angularVelocity / spin) * turn[i];
				}
				to[i] = from[i] + v * dt;
				b.transform.position = to[i];
			}

			// the counted colliders and their boxes
			List<Shape> shapes = new List<Shape>();
			foreach (Collider c in Engine.Live<Collider>())
			{
				if (!c.counted) continue;
				Shape s = new Shape { c = c, body = c.attachedRigidbody };
				int k;
				if (s.body != null && index.TryGetValue(s.body, out k))
				{
					s.bodyIndex = k;
					s.move = to[k] - from[k];
				}
				c.Box(out s.min, out s.max);
				shapes.Add(s);
			}

			// contacts: pairs overlapping now where one side moves; only new ones get messages
			HashSet<Pair> now = new HashSet<Pair>();
			List<(GameObject, string, object)> sends = new List<(GameObject, string, object)>();
			for (int i = 0; i < shapes.Count; i++)
			{
				Shape a = shapes[i];
				if (a.bodyIndex < 0) continue;
				for (int j = 0; j < shapes.Count; j++)
				{
					Shape b = shapes[j];
					if (j == i || (b.bodyIndex >= 0 && j < i) || ReferenceEquals(a.body, b.body)) continue;
					if (m_ignore[a.c.gameObject.layer * 32 + b.c.gameObject.layer] || !Overlap(a.min, a.max, b.min, b.max)) continue;
					Pair p = new Pair { a = a.c, b = b.c };
					now.Add(p);
					if (m_pairs.Contains(p)) continue;
					bool trigger = a.c.isTrigger || b.c.isTrigger;
					Message(a, b, trigger, sends);
					Message(b, a, trigger, sends);
				}
			}
			m_pairs = now;

			// response: a moving body leaves the non-trigger colliders of still things
			Vector3[] shift = new Vector3[n];
			bool[] touch = new bool[n];
			foreach (Shape a in shapes)
			{
				int k = a.bodyIndex;
				if (k < 0 || a.c.isTrigger) continue;
				Transform bt = bodies[k].transform;
				foreach (Shape b in shapes)
				{
					if (b.bodyIndex >= 0 || b.c.isTrigger || m_ignore[a.c.gameObject.layer * 32 + b.c.gameObject.layer] || Rides(b.c.transform, bt)) continue;
					Vector3 min = a.min + shift[k], max = a.max + shift[k];
					if (!Overlap(min, max, b.min, b.max)) continue;
					Vector3 normal;
					shift[k] += Push(min, max, a.min - a.move, a.max - a.move, b.min, b.max, out normal);
					touch[k] = true;
					Rigidbody body = bodies[k];
					Vector3 v = body.velocity;
					float vn = Vector3.Dot(v, normal);
					if (vn < 0f)
					{
						// the speed into b stops; friction takes a share of it from the speed along b
						v -= normal * vn;
						float ts = v.magnitude, loss = -vn * k_friction;
						v = ts <= loss ? Vector3.zero : v * (1f - loss / ts);
					}
					body.velocity = v;
				}
			}
			bool moved = false;
			for (int k = 0; k < n; k++)
			{
				if (!touch[k]) continue;
				moved |= shift[k].sqrMagnitude > 0f;
				Rigidbody body = bodies[k];
				body.angularVelocity *= 0.8f;
				if (body.velocity.magnitude < k_rest) body.velocity = Vector3.zero;
				if (body.angularVelocity.magnitude < k_rest) body.angularVelocity = Vector3.zero;
			}
			if (moved)
			{
				foreach (int i in order)
				{
					bodies[i].transform.position = to[i] + shift[i];
				}
			}

			foreach (var (go, name, arg) in sends)
			{
				Engine.Send(go, name, arg);
			}
		}

		static bool Overlap(Vector3 amin, Vector3 amax, Vector3 bmin, Vector3 bmax)
		{
			return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;
		}

		// true when t is at or below the body's transform: such a collider moves with the body and can't push it
		static bool Rides(Transform t, Transform body)
		{
			for (; t != null; t = t.parent)
			{
				if (ReferenceEquals(t, body)) return true;
			}
			return false;
		}

		// the way out of b: back through the face a came in by this step, else along the axis of least overlap
		static Vector3 Push(Vector3 min, Vector3 max, Vector3 pmin, Vector3 pmax, Vector3 bmin, Vector3 bmax, out Vector3 normal)
		{
			int axis = -1;
			float late = -1f, least = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float gap = pmax[i] <= bmin[i] ? bmin[i] - pmax[i] : pmin[i] >= bmax[i] ? pmin[i] - bmax[i] : -1f;
				if (gap >= 0f)
				{
					float travel = Mathf.Abs(max[i] - pmax[i]);
					float when = travel > 0f ? gap / travel : 0f;
					if (when > late)
					{
						late = when;
						axis = i;
					}
				}
			}
			if (axis < 0)
			{
				for (int i = 0; i < 3; i++)
				{
					float o = Mathf.Min(max[i], bmax[i]) - Mathf.Max(min[i], bmin[i]);
					if (o < least)
					{
						least = o;
						axis = i;
					}
				}
			}
			bool down = late >= 0f ? pmax[axis] <= bmin[axis] : min[axis] + max[axis] < bmin[axis] + bmax[axis];
			Vector3 push = Vector3.zero;
			push[axis] = down ? bmin[axis] - max[axis] : bmax[axis] - min[axis];
			normal = Vector3.zero;
			normal[axis] = down ? -1f : 1f;
			return push;
		}

		// the message for a's side about b: to a's object and to its rigidbody's object when that is another
		static void Message(Shape a, Shape b, bool trigger, List<(GameObject, string, object)> sends)
		{
			object arg = b.c;
			if (!trigger)
			{
				Vector3 lo = Vector3.Max(a.min, b.min), hi = Vector3.Min(a.max, b.max), move = a.move - b.move, normal;
				Push(a.min, a.max, a.min - move, a.max - move, b.min, b.max, out normal);
				Vector3 rel = (b.bodyIndex >= 0 ? b.body.velocity : Vector3.zero) - (a.bodyIndex >= 0 ? a.body.velocity : Vector3.zero);
				ContactPoint cp = new ContactPoint { point = (lo + hi) * 0.5f, normal = normal };
				arg = new Collision
				{
					collider = b.c, rigidbody = b.body, gameObject = b.c.gameObject,
					contacts = new ContactPoint[] { cp }, relativeVelocity = rel, impactForceSum = rel
				};
			}
			string name = trigger ? "OnTriggerEnter" : "OnCollisionEnter";
			sends.Add((a.c.gameObject, name, arg));
			if (a.body != null && !ReferenceEquals(a.body.gameObject, a.c.gameObject))
			{
				sends.Add((a.body.gameObject, name, arg));
			}
		}

		// every counted collider on the mask whose box, widened by the radius, the ray enters within the distance; nearest first
		static List<RaycastHit> Cast(Ray ray, float radius, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 o = ray.origin, d = ray.direction.normalized, r = Vector3.one * radius;
			foreach (Collider c in Engine.Live<Collider>())
			{
				if (!c.counted || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Vector3 min, max;
				c.Box(out min, out max);
				float t;
				if (!new Bounds((min + max) * 0.5f, max - min + r * 2f).IntersectRay(new Ray(o, d), out t) || t > distance) continue;
				Vector3 p = o + d * t;
				Vector3 point = new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
				// the normal of the widened box's face entered (against the ray when starting inside)
				Vector3 normal = -d;
				float best = float.MaxValue;
				for (int i = 0; i < 3 && t > 0f; i++)
				{
					float e = d[i] == 0f ? best : Mathf.Abs(p[i] - (d[i] > 0f ? min[i] - radius : max[i] + radius));
					if (e < best)
					{
						best = e;
						normal = Vector3.zero;
						normal[i] = -Mathf.Sign(d[i]);
					}
				}
				RaycastHit hit = new RaycastHit { point = point, normal = normal, distance = t, collider = c };
				int k = hits.Count;
				while (k > 0 && hits[k - 1].distance > t) k--;
				hits.Insert(k, hit);
			}
			return hits;
		}

		public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return SphereCast(ray, 0f, distance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return SphereCast(ray, 0f, out hitInfo, distance, layerMask);
		}

		public static bool SphereCast(Ray ray, float radius, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray, radius, distance, layerMask).Count > 0;
		}

		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = Cast(ray, radius, distance, layerMask);
			hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}

		public static RaycastHit[] SphereCastAll(Ray ray, float radius, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Cast(ray, radius, distance, layerMask).ToArray();
		}
	}
}
