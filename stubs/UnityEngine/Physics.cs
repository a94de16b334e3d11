// Stand-in for the Unity engine's physics: colliders as boxes (their bounds), ray tests and trigger messages.
// No rigid-body simulation: the host's part sends OnCollisionEnter with a Collision it fills. Not Unity itself.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		bool isEnabled = true;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		public bool isTrigger;

		// The world box around the collider's local box (centre, size), turned and scaled by its transform.
		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalSize { get { return Vector3.one; } }
		public Bounds bounds
		{
			get
			{
				Vector3 e = Vector3.Scale(LocalSize, transform.lossyScale) * 0.5f;
				Quaternion q = transform.rotation;
				Vector3 ax = q * Vector3.right, ay = q * Vector3.up, az = q * Vector3.forward;
				var extents = new Vector3(
					Mathf.Abs(ax.x * e.x) + Mathf.Abs(ay.x * e.y) + Mathf.Abs(az.x * e.z),
					Mathf.Abs(ax.y * e.x) + Mathf.Abs(ay.y * e.y) + Mathf.Abs(az.y * e.z),
					Mathf.Abs(ax.z * e.x) + Mathf.Abs(ay.z * e.y) + Mathf.Abs(az.z * e.z));
				return new Bounds(transform.TransformPoint(LocalCenter), extents * 2f);
			}
		}
		/// <summary>
		/// Looks only on this collider's own GameObject. Unity also finds a Rigidbody on any of the
		/// collider's parents.
		/// </summary>
		public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			float d;
			if (!bounds.IntersectRay(ray, out d) || d > distance) return false;
			// The hit's normal is left at zero. Unity fills in the surface normal at the hit
			// point.
			hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = this };
			return true;
		}

		internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return size; } }
	}

	// A box of the capsule's height and width. Move slides it, stands it on what is under it (a step up, or what
	// its centre is above) and stops it at walls.
	public class CharacterController : Collider
	{
		public float height = 2f, radius = 0.5f, stepOffset = 0.3f;
		public Vector3 center;
		[NonSerialized] bool grounded;
		[NonSerialized] Vector3 lastVelocity;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return new Vector3(radius * 2f, height, radius * 2f); } }
		public bool isGrounded { get { return grounded; } }
		public Vector3 velocity { get { return lastVelocity; } }

		public void Move(Vector3 motion)
		{
			Vector3 start = transform.position;
			transform.position = start + motion;
			grounded = false;
			foreach (Collider c in Physics.Solid().Where(c => c != this && !Physics.Ignored(this, c)).ToList())
			{
				Bounds me = bounds, other = c.bounds;
				if (!me.Intersects(other)) continue;
				float rise = other.max.y - me.min.y;
				Vector3 point;
				if (motion.y <= 0f && (rise <= stepOffset - motion.y || me.center.y >= other.max.y))
				{
					transform.position += new Vector3(0f, rise, 0f);
					grounded = true;
					point = new Vector3(transform.position.x, other.max.y, transform.position.z);
				}
				else
				{
					transform.position = new Vector3(start.x, transform.position.y, start.z);
					point = other.center;
				}
				SendMessage("OnControllerColliderHit", new ControllerColliderHit { controller = this, collider = c, point = point, moveDirection = motion.normalized }, SendMessageOptions.DontRequireReceiver);
			}
			lastVelocity = Time.deltaTime > 0f ? (transform.position - start) / Time.deltaTime : Vector3.zero;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1f;
		public bool useGravity = true, isKinematic, detectCollisions = true;
		/// <summary>
		/// Changes velocity even when isKinematic is set. In Unity, AddForce has no effect on a
		/// kinematic body. The enum below also lacks Unity's Acceleration and VelocityChange modes.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			velocity += mode == ForceMode.Impulse ? force / mass : force * Time.fixedDeltaTime / mass;
		}
	}
	public enum ForceMode { Force = 0, Impulse = 1 }

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
		public Collider thisCollider, otherCollider;
	}

	// Filled by the host's part, which sends OnCollisionEnter with it.
	public class Collision
	{
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts = new ContactPoint[0];
		public Collider collider;
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
	}

	public class ControllerColliderHit
	{
		public CharacterController controller;
		public Collider collider;
		public Vector3 point, moveDirection;
	}

	public static class Physics
	{
		static HashSet<Tuple<Collider, Collider>> ignored = new HashSet<Tuple<Collider, Collider>>();
		static HashSet<Tuple<Collider, Collider>> touching = new HashSet<Tuple<Collider, Collider>>();

		internal static IEnumerable<Collider> All() { return Engine.objects.SelectMany(g => g.components).OfType<Collider>().Where(c => c.Live); }
		internal static IEnumerable<Collider> Solid() { return All().Where(c => !c.isTrigger); }
		internal static bool Ignored(Collider a, Collider b) { return ignored.Contains(Tuple.Create(a, b)) || ignored.Contains(Tuple.Create(b, a)); }

		public static void IgnoreCollision(Collider collider1, Collider collider2) { IgnoreCollision(collider1, collider2, true); }
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if (ignore) ignored.Add(Tuple.Create(collider1, collider2));
			else { ignored.Remove(Tuple.Create(collider1, collider2)); ignored.Remove(Tuple.Create(collider2, collider1)); }
		}

		// Nearest solid collider on the ray (triggers are not hit); one that holds the ray's start is not hit.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, -1); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Raycast(origin, direction, out hitInfo, distance, -1); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			var ray = new Ray(origin, direction);
			// The mask tests only bit 0, so any mask with bit 0 set hits every solid collider and
			// any other mask hits none. Unity tests each collider's own layer. Triggers are also
			// skipped here, while Unity's raycasts hit triggers unless queriesHitTriggers is
			// turned off.
			foreach (Collider c in Solid().Where(c => (layerMask & 1) != 0).ToList())
			{
				RaycastHit hit;
				if (c.Raycast(ray, out hit, distance) && (!found || hit.distance < hitInfo.distance)) { hitInfo = hit; found = true; }
			}
			return found;
		}

		// After each fixed step: OnTriggerEnter/Stay/Exit for a trigger and a collider whose boxes start, keep or
		// stop overlapping, when one of them has a Rigidbody or is a CharacterController (as in Unity).
		internal static void Step()
		{
			var now = new HashSet<Tuple<Collider, Collider>>();
			List<Collider> all = All().ToList();
			foreach (Collider a in all)
				foreach (Collider b in all)
					if (a.isTrigger && a.gameObject != b.gameObject && (!b.isTrigger || a.GetInstanceID() < b.GetInstanceID())
						&& (Moves(a) || Moves(b)) && !Ignored(a, b) && a.bounds.Intersects(b.bounds))
						now.Add(Tuple.Create(a, b));
			foreach (var p in now) Tell(p, touching.Contains(p) ? "OnTriggerStay" : "OnTriggerEnter");
			foreach (var p in touching.Where(p => !now.Contains(p) && p.Item1.Live && p.Item2.Live)) Tell(p, "OnTriggerExit");
			touching = now;
		}
		static bool Moves(Collider c) { return c.attachedRigidbody != null || c is CharacterController; }
		static void Tell(Tuple<Collider, Collider> p, string message)
		{
			if (p.Item1.Live) p.Item1.SendMessage(message, p.Item2, SendMessageOptions.DontRequireReceiver);
			if (p.Item2.Live) p.Item2.SendMessage(message, p.Item1, SendMessageOptions.DontRequireReceiver);
		}
	}

	// Joint settings GameInput gives a carried object; there is no simulation to use them.
	public class ConfigurableJoint : Component
	{
		public Rigidbody connectedBody;
		public ConfigurableJointMotion xMotion, yMotion, zMotion;
		public SoftJointLimit linearLimit;
		public JointDrive xDrive, yDrive, zDrive, angularXDrive, angularYZDrive;
		public JointProjectionMode projectionMode;
		public float projectionDistance, projectionAngle;
	}
	public enum ConfigurableJointMotion { Locked, Limited, Free }
	public enum JointDriveMode { None, Position, Velocity, PositionAndVelocity }
	public enum JointProjectionMode { None, PositionAndRotation }
	public struct SoftJointLimit { public float limit, bounciness, spring, damper; }
	public struct JointDrive { public JointDriveMode mode; public float positionSpring, positionDamper, maximumForce; }
}
