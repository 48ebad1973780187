// Stand-in for the Unity engine: plain physics. Colliders are boxes, spheres and capsules placed
// by their transform; rigidbodies move by their velocity and forces, stopped only by static
// colliders; triggers report OnTriggerEnter when they start to overlap another collider.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	[Flags]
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

	public struct LayerMask
	{
		// The engine's built-in layers and the game's own.
		public static int NameToLayer(string layerName)
		{
			// Layer names come from this fixed table, not from the project's layer settings as in
			// Unity. A name missing here, such as Unity's built-in UI layer, gives -1.
			switch (layerName)
			{
				case "Default": return 0;
				case "TransparentFX": return 1;
				case "Ignore Raycast": return 2;
				case "Water": return 4;
				case "Enemy": return 8;
				case "Cullable": return 9;
				default: return -1;
			}
		}
	}

	public struct RaycastHit
	{
		private Vector3 pointValue;
		private Vector3 normalValue;
		private float distanceValue;
		private Collider colliderValue;

		internal RaycastHit(Vector3 point, Vector3 normal, float distance, Collider collider)
		{
			pointValue = point;
			normalValue = normal;
			distanceValue = distance;
			colliderValue = collider;
		}

		public Vector3 point { get { return pointValue; } }
		public Vector3 normal { get { return normalValue; } }
		public float distance { get { return distanceValue; } }
		public Collider collider { get { return colliderValue; } }

		public Rigidbody rigidbody
		{
			get { return (object)colliderValue == null ? null : colliderValue.attachedRigidbody; }
		}

		// The rigidbody's transform if there is one, else the collider's.
		public Transform transform
		{
			get
			{
				if ((object)colliderValue == null)
					return null;
				Rigidbody body = colliderValue.attachedRigidbody;
				return (object)body != null ? body.transform : colliderValue.transform;
			}
		}
	}

	public abstract class Collider : Component
	{
		[SerializeField]
		private bool enabledFlag = true;
		[SerializeField]
		private bool trigger;

		public bool enabled
		{
			get { return enabledFlag; }
			set { enabledFlag = value; }
		}

		public bool isTrigger
		{
			get { return trigger; }
			set { trigger = value; }
		}

		// The rigidbody on this object or the nearest parent.
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; (object)t != null; t = t.parent)
				{
					Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
					if ((object)body != null)
						return body;
				}
				return null;
			}
		}

		// The world axis-aligned box round the shape.
		public abstract Bounds bounds { get; }

		internal abstract bool Contains(Vector3 point);
		internal abstract bool MeetsSphere(Vector3 center, float radius);
		internal abstract bool Raycast(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal);

		// Enabled, on an active live object.
		internal bool Usable
		{
			get { return !destroyed && enabledFlag && owner.activeSelf; }
		}

		internal static bool RaySphere(Vector3 origin, Vector3 direction, Vector3 center, float radius, out float distance)
		{
			distance = 0f;
			Vector3 oc = origin - center;
			float b = Vector3.Dot(oc, direction);
			float c = oc.sqrMagnitude - radius * radius;
			float disc = b * b - c;
			if (disc < 0f)
				return false;
			distance = -b - (float)Math.Sqrt(disc);
			return distance >= 0f;
		}
	}

	public class BoxCollider : Collider
	{
		[SerializeField]
		private Vector3 centerValue = Vector3.zero;
		[SerializeField]
		private Vector3 sizeValue = Vector3.one;

		public Vector3 center { get { return centerValue; } set { centerValue = value; } }
		public Vector3 size { get { return sizeValue; } set { sizeValue = value; } }

		private Vector3 WorldCenter { get { return transform.TransformPoint(centerValue); } }
		private Vector3 HalfSize { get { return Vector3.Abs(Vector3.Mul(sizeValue * 0.5f, transform.LossyScale())); } }

		public override Bounds bounds
		{
			get
			{
				Quaternion r = transform.rotation;
				Vector3 half = HalfSize;
				Vector3 extents = Vector3.Abs(r * new Vector3(half.x, 0f, 0f)) + Vector3.Abs(r * new Vector3(0f, half.y, 0f)) + Vector3.Abs(r * new Vector3(0f, 0f, half.z));
				return new Bounds(WorldCenter, extents * 2f);
			}
		}

		private Vector3 ToBox(Vector3 point)
		{
			return Quaternion.Inverse(transform.rotation) * (point - WorldCenter);
		}

		internal override bool Contains(Vector3 point)
		{
			Vector3 p = ToBox(point);
			Vector3 half = HalfSize;
			return Math.Abs(p.x) <= half.x && Math.Abs(p.y) <= half.y && Math.Abs(p.z) <= half.z;
		}

		internal override bool MeetsSphere(Vector3 center, float radius)
		{
			Vector3 p = ToBox(center);
			Vector3 half = HalfSize;
			Vector3 nearest = new Vector3(Mathf.Clamp(p.x, -half.x, half.x), Mathf.Clamp(p.y, -half.y, half.y), Mathf.Clamp(p.z, -half.z, half.z));
			return (p - nearest).sqrMagnitude <= radius * radius;
		}

		internal override bool Raycast(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			distance = 0f;
			normal = Vector3.zero;
			Quaternion inverse = Quaternion.Inverse(transform.rotation);
			Vector3 o = inverse * (origin - WorldCenter);
			Vector3 d = inverse * direction;
			Vector3 half = HalfSize;
			float[] os = { o.x, o.y, o.z };
			float[] ds = { d.x, d.y, d.z };
			float[] hs = { half.x, half.y, half.z };
			float near = float.NegativeInfinity;
			float far = float.PositiveInfinity;
			int axis = 0;
			float side = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ds[i]) < 1e-8f)
				{
					if (Math.Abs(os[i]) > hs[i])
						return false;
					continue;
				}
				float t1 = (-hs[i] - os[i]) / ds[i];
				float t2 = (hs[i] - os[i]) / ds[i];
				float enter = Math.Min(t1, t2);
				float exit = Math.Max(t1, t2);
				if (enter > near)
				{
					near = enter;
					axis = i;
					side = ds[i] > 0f ? -1f : 1f;
				}
				far = Math.Min(far, exit);
				if (near > far)
					return false;
			}
			if (near < 0f)
				return false;
			distance = near;
			Vector3 local = axis == 0 ? new Vector3(side, 0f, 0f) : axis == 1 ? new Vector3(0f, side, 0f) : new Vector3(0f, 0f, side);
			normal = transform.rotation * local;
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		[SerializeField]
		private Vector3 centerValue = Vector3.zero;
		[SerializeField]
		private float radiusValue = 0.5f;

		public Vector3 center { get { return centerValue; } set { centerValue = value; } }
		public float radius { get { return radiusValue; } set { radiusValue = value; } }

		private Vector3 WorldCenter { get { return transform.TransformPoint(centerValue); } }

		private float WorldRadius
		{
			get
			{
				Vector3 s = Vector3.Abs(transform.LossyScale());
				return radiusValue * Math.Max(s.x, Math.Max(s.y, s.z));
			}
		}

		public override Bounds bounds
		{
			get { return new Bounds(WorldCenter, Vector3.one * (WorldRadius * 2f)); }
		}

		internal override bool Contains(Vector3 point)
		{
			return (point - WorldCenter).sqrMagnitude <= WorldRadius * WorldRadius;
		}

		internal override bool MeetsSphere(Vector3 center, float radius)
		{
			float r = WorldRadius + radius;
			return (center - WorldCenter).sqrMagnitude <= r * r;
		}

		internal override bool Raycast(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			normal = Vector3.zero;
			if (!RaySphere(origin, direction, WorldCenter, WorldRadius, out distance))
				return false;
			normal = (origin + direction * distance - WorldCenter).normalized;
			return true;
		}
	}

	public class CapsuleCollider : Collider
	{
		[SerializeField]
		private Vector3 centerValue = Vector3.zero;
		[SerializeField]
		private float radiusValue = 0.5f;
		[SerializeField]
		private float heightValue = 2f;
		[SerializeField]
		private int directionValue = 1;

		public Vector3 center { get { return centerValue; } set { centerValue = value; } }
		public float radius { get { return radiusValue; } set { radiusValue = value; } }
		public float height { get { return heightValue; } set { heightValue = value; } }
		public int direction { get { return directionValue; } set { directionValue = value; } }   // 0 x, 1 y, 2 z

		// The world segment between the centres of the two end spheres, and their radius.
		private void Shape(out Vector3 a, out Vector3 b, out float r)
		{
			Vector3 s = Vector3.Abs(transform.LossyScale());
			float along = directionValue == 0 ? s.x : directionValue == 2 ? s.z : s.y;
			float across = directionValue == 0 ? Math.Max(s.y, s.z) : directionValue == 2 ? Math.Max(s.x, s.y) : Math.Max(s.x, s.z);
			r = radiusValue * across;
			float half = Math.Max(heightValue * along / 2f - r, 0f);
			Vector3 axis = directionValue == 0 ? Vector3.right : directionValue == 2 ? Vector3.forward : Vector3.up;
			axis = transform.rotation * axis;
			Vector3 c = transform.TransformPoint(centerValue);
			a = c - axis * half;
			b = c + axis * half;
		}

		private static float DistanceToSegment(Vector3 p, Vector3 a, Vector3 b)
		{
			Vector3 ab = b - a;
			float l = ab.sqrMagnitude;
			float t = l > 0f ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / l) : 0f;
			return (p - (a + ab * t)).magnitude;
		}

		public override Bounds bounds
		{
			get
			{
				Vector3 a;
				Vector3 b;
				float r;
				Shape(out a, out b, out r);
				return new Bounds((a + b) * 0.5f, Vector3.Abs(b - a) + Vector3.one * (r * 2f));
			}
		}

		internal override bool Contains(Vector3 point)
		{
			Vector3 a;
			Vector3 b;
			float r;
			Shape(out a, out b, out r);
			return DistanceToSegment(point, a, b) <= r;
		}

		internal override bool MeetsSphere(Vector3 center, float radius)
		{
			Vector3 a;
			Vector3 b;
			float r;
			Shape(out a, out b, out r);
			return DistanceToSegment(center, a, b) <= r + radius;
		}

		internal override bool Raycast(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
		{
			Vector3 a;
			Vector3 b;
			float r;
			Shape(out a, out b, out r);
			distance = float.PositiveInfinity;
			normal = Vector3.zero;

			// The side of the cylinder between the end spheres.
			Vector3 ba = b - a;
			Vector3 oa = origin - a;
			float baba = Vector3.Dot(ba, ba);
			float bard = Vector3.Dot(ba, direction);
			float baoa = Vector3.Dot(ba, oa);
			float k2 = baba - bard * bard;
			float k1 = baba * Vector3.Dot(oa, direction) - baoa * bard;
			float k0 = baba * Vector3.Dot(oa, oa) - baoa * baoa - r * r * baba;
			float h = k1 * k1 - k2 * k0;
			if (baba > 1e-8f && k2 > 1e-8f && h >= 0f)
			{
				float t = (-k1 - (float)Math.Sqrt(h)) / k2;
				float y = baoa + t * bard;
				if (t >= 0f && y > 0f && y < baba)
					distance = t;
			}

			// The end spheres.
			float ts;
			if (RaySphere(origin, direction, a, r, out ts) && ts < distance)
				distance = ts;
			if (RaySphere(origin, direction, b, r, out ts) && ts < distance)
				distance = ts;
			if (float.IsPositiveInfinity(distance))
				return false;
			Vector3 hit = origin + direction * distance;
			Vector3 ab = b - a;
			float along = ab.sqrMagnitude > 0f ? Mathf.Clamp01(Vector3.Dot(hit - a, ab) / ab.sqrMagnitude) : 0f;
			normal = (hit - (a + ab * along)).normalized;
			return true;
		}
	}

	public class Rigidbody : Component
	{
		[SerializeField]
		private float massValue = 1f;
		[SerializeField]
		private float dragValue = 0f;
		[SerializeField]
		private float angularDragValue = 0.05f;
		[SerializeField]
		private bool gravity = true;
		[SerializeField]
		private bool kinematic;
		[SerializeField]
		private RigidbodyConstraints constraintsValue = RigidbodyConstraints.None;

		private Vector3 velocityValue;
		private Vector3 angularVelocityValue;
		private Vector3 pushAcceleration;   // Force and Acceleration, applied over a step
		private Vector3 pushVelocity;       // Impulse and VelocityChange, applied at once
		private Vector3 turnAcceleration;
		private Vector3 turnVelocity;

		public Vector3 velocity { get { return velocityValue; } set { velocityValue = value; } }
		public Vector3 angularVelocity { get { return angularVelocityValue; } set { angularVelocityValue = value; } }
		public float mass { get { return massValue; } set { massValue = value; } }
		public float drag { get { return dragValue; } set { dragValue = value; } }
		public bool useGravity { get { return gravity; } set { gravity = value; } }
		public bool isKinematic { get { return kinematic; } set { kinematic = value; } }
		public RigidbodyConstraints constraints { get { return constraintsValue; } set { constraintsValue = value; } }

		public void AddForce(Vector3 force)
		{
			AddForce(force, ForceMode.Force);
		}

		// Applied in the next physics step.
		public void AddForce(Vector3 force, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: pushAcceleration += force / massValue; break;
				case ForceMode.Acceleration: pushAcceleration += force; break;
				case ForceMode.Impulse: pushVelocity += force / massValue; break;
				case ForceMode.VelocityChange: pushVelocity += force; break;
			}
		}

		// The force at a point also turns the body round its position (a unit inertia per mass).
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			AddForce(force, mode);
			// Unity divides torque by the body's inertia tensor, which it derives from the
			// colliders. Here the torque is divided by mass alone.
			Vector3 torque = Vector3.Cross(position - transform.position, force);
			switch (mode)
			{
				case ForceMode.Force: turnAcceleration += torque / massValue; break;
				case ForceMode.Acceleration: turnAcceleration += torque; break;
				case ForceMode.Impulse: turnVelocity += torque / massValue; break;
				case ForceMode.VelocityChange: turnVelocity += torque; break;
			}
		}

		internal void Step(float dt)
		{
			if (kinematic)
			{
				ClearForces();
				return;
			}
			Vector3 v = velocityValue + pushAcceleration * dt + pushVelocity;
			if (gravity)
				v += Physics.gravity * dt;
			v *= Math.Max(0f, 1f - dragValue * dt);
			if ((constraintsValue & RigidbodyConstraints.FreezePositionX) != 0)
				v.x = 0f;
			if ((constraintsValue & RigidbodyConstraints.FreezePositionY) != 0)
				v.y = 0f;
			if ((constraintsValue & RigidbodyConstraints.FreezePositionZ) != 0)
				v.z = 0f;
			velocityValue = v;

			Vector3 w = angularVelocityValue + turnAcceleration * dt + turnVelocity;
			w *= Math.Max(0f, 1f - angularDragValue * dt);
			if (w.magnitude > 7f)
				w = w.normalized * 7f;
			if ((constraintsValue & RigidbodyConstraints.FreezeRotationX) != 0)
				w.x = 0f;
			if ((constraintsValue & RigidbodyConstraints.FreezeRotationY) != 0)
				w.y = 0f;
			if ((constraintsValue & RigidbodyConstraints.FreezeRotationZ) != 0)
				w.z = 0f;
			angularVelocityValue = w;
			ClearForces();

			Transform t = transform;
			if (v.sqrMagnitude > 0f)
				t.position += Physics.Unblocked(this, v * dt);
			if (w.sqrMagnitude > 0f)
				t.rotation = Quaternion.AngleAxis(w.magnitude * dt * Mathf.Rad2Deg, w) * t.rotation;
		}

		private void ClearForces()
		{
			pushAcceleration = Vector3.zero;
			pushVelocity = Vector3.zero;
			turnAcceleration = Vector3.zero;
			turnVelocity = Vector3.zero;
		}
	}

	public static class Physics
	{
		/// <summary>
		/// Gravity is fixed and internal here. In Unity, Physics.gravity is a public property that
		/// scripts can set.
		/// </summary>
		internal static readonly Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		private const int DefaultRaycastLayers = ~(1 << 2);
		private static HashSet<long> touching = new HashSet<long>();

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			return Raycast(origin, direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			return Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers);
		}

		// The nearest hit on an enabled, non-trigger collider of an active object in the layers,
		// leaving out colliders the ray starts inside.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 d = direction.normalized;
			if (d.sqrMagnitude == 0f)
				return false;
			float best = distance;
			bool found = false;
			foreach (Collider c in Engine.colliders)
			{
				// Trigger colliders are always skipped here. With Unity's default settings, a
				// raycast also hits triggers.
				if (!c.Usable || c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0)
					continue;
				if (c.Contains(origin))
					continue;
				float t;
				Vector3 normal;
				if (c.Raycast(origin, d, out t, out normal) && t <= best)
				{
					best = t;
					found = true;
					hitInfo = new RaycastHit(origin + d * t, normal, t, c);
				}
			}
			return found;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return OverlapSphere(position, radius, -1);
		}

		// Enabled colliders of active objects in the layers that meet the sphere, triggers too.
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Engine.colliders)
			{
				if (c.Usable && (layerMask & (1 << c.gameObject.layer)) != 0 && c.MeetsSphere(position, radius))
					found.Add(c);
			}
			return found.ToArray();
		}

		internal static void Reset()
		{
			touching.Clear();
		}

		// The body's move less its x or z part where that would take one of its colliders into a
		// static one (non-trigger, no rigidbody) it was not in: walls stop bodies, which slide along.
		internal static Vector3 Unblocked(Rigidbody body, Vector3 move)
		{
			// Only static colliders block movement here, and only along x and z, tested on
			// axis-aligned bounds. Vertical motion is never stopped, and bodies pass through each
			// other. Unity resolves contacts on every axis, including contacts between
			// rigidbodies.
			foreach (Collider own in Engine.colliders)
			{
				if (!own.Usable || own.isTrigger || own.attachedRigidbody != body)
					continue;
				Bounds b = own.bounds;
				foreach (Collider wall in Engine.colliders)
				{
					if (!wall.Usable || wall.isTrigger || (object)wall.attachedRigidbody != null || wall.bounds.Intersects(b))
						continue;
					if (wall.bounds.Intersects(new Bounds(b.center + new Vector3(move.x, 0f, 0f), b.size)))
						move.x = 0f;
					if (wall.bounds.Intersects(new Bounds(b.center + new Vector3(move.x, 0f, move.z), b.size)))
						move.z = 0f;
				}
			}
			return move;
		}

		// One physics step: move the bodies, then the triggers.
		internal static void Step(float dt)
		{
			foreach (Rigidbody body in Engine.rigidbodies.ToArray())
			{
				if (!body.destroyed && body.gameObject.activeSelf)
					body.Step(dt);
			}
			CheckTriggers();
		}

		// OnTriggerEnter on both objects when a trigger and another collider (one of the two
		// with a rigidbody) start to overlap.
		private static void CheckTriggers()
		{
			List<Collider> live = new List<Collider>();
			List<Bounds> boxes = new List<Bounds>();
			List<bool> bodies = new List<bool>();
			foreach (Collider c in Engine.colliders)
			{
				if (!c.Usable)
					continue;
				live.Add(c);
				boxes.Add(c.bounds);
				bodies.Add((object)c.attachedRigidbody != null);
			}
			HashSet<long> now = new HashSet<long>();
			List<Collider[]> entered = new List<Collider[]>();
			for (int i = 0; i < live.Count; i++)
			{
				if (!live[i].isTrigger)
					continue;
				for (int j = 0; j < live.Count; j++)
				{
					if (i == j || (live[j].isTrigger && j < i))
						continue;
					if (!bodies[i] && !bodies[j])
						continue;
					// Overlap is tested on the axis-aligned bounds, not on the shapes, so a sphere
					// or rotated box can report an overlap it does not have. Unity tests the
					// actual shapes.
					if (!boxes[i].Intersects(boxes[j]))
						continue;
					long key = PairKey(live[i], live[j]);
					now.Add(key);
					if (!touching.Contains(key))
						entered.Add(new Collider[] { live[i], live[j] });
				}
			}
			touching = now;
			// Only OnTriggerEnter is sent. Unity also sends OnTriggerStay and OnTriggerExit, plus
			// collision messages for solid contacts, and this stub produces none of those.
			foreach (Collider[] pair in entered)
			{
				SendTrigger(pair[0], pair[1]);
				SendTrigger(pair[1], pair[0]);
			}
		}

		private static long PairKey(Collider a, Collider b)
		{
			long x = a.GetInstanceID();
			long y = b.GetInstanceID();
			return x < y ? (x << 32) | y : (y << 32) | x;
		}

		private static void SendTrigger(Collider receiver, Collider other)
		{
			if (receiver.destroyed || !receiver.gameObject.activeSelf)
				return;
			foreach (Component c in receiver.gameObject.components.ToArray())
			{
				if (c is MonoBehaviour && c.awoken && !c.destroyed)
					Engine.Call((MonoBehaviour)c, "OnTriggerEnter", new object[] { other });
			}
		}
	}
}
