// Stand-in for Unity's physics, kept plain: rigidbodies integrate velocity and spin each fixed
// step, colliders are world-space boxes, raycasts and sphere overlaps test those boxes, and a new
// overlap sends OnTriggerEnter or OnCollisionEnter. Joints keep their settings; nothing simulates them.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic;
		public bool freezeRotation;
		public bool detectCollisions = true;
		public float maxAngularVelocity = 7f;
		public RigidbodyInterpolation interpolation;
		public CollisionDetectionMode collisionDetectionMode;
		Vector3 force, torque;
		bool sleeping;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		/// <summary>
		/// This stub uses the transform's position; Unity works the centre of mass out from the
		/// attached colliders.
		/// </summary>
		public Vector3 worldCenterOfMass { get { return transform.position; } }

		public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }

		public void AddForce(Vector3 f, ForceMode mode)
		{
			if (isKinematic) return;
			sleeping = false;
			switch (mode)
			{
				case ForceMode.Force: force += f / mass; break;
				case ForceMode.Acceleration: force += f; break;
				case ForceMode.Impulse: velocity += f / mass; break;
				default: velocity += f; break;
			}
		}

		public void AddRelativeForce(Vector3 f) { AddForce(transform.TransformDirection(f), ForceMode.Force); }
		public void AddRelativeForce(Vector3 f, ForceMode mode) { AddForce(transform.TransformDirection(f), mode); }

		public void AddTorque(Vector3 t) { AddTorque(t, ForceMode.Force); }

		public void AddTorque(Vector3 t, ForceMode mode)
		{
			// In this stub, torque is divided by mass and a sleeping body is not woken. Unity
			// divides torque by the inertia tensor and wakes the body.
			if (isKinematic) return;
			switch (mode)
			{
				case ForceMode.Force: torque += t / mass; break;
				case ForceMode.Acceleration: torque += t; break;
				case ForceMode.Impulse: angularVelocity += t / mass; break;
				default: angularVelocity += t; break;
			}
		}

		public void AddForceAtPosition(Vector3 f, Vector3 position) { AddForceAtPosition(f, position, ForceMode.Force); }

		public void AddForceAtPosition(Vector3 f, Vector3 position, ForceMode mode)
		{
			AddForce(f, mode);
			AddTorque(Vector3.Cross(position - worldCenterOfMass, f), mode);
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
			AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force);
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
		{
			AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force);
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
			Vector3 d = worldCenterOfMass - from;
			float distance = d.magnitude;
			if (explosionRadius > 0 && distance > explosionRadius) return;
			float falloff = explosionRadius > 0 ? 1f - distance / explosionRadius : 1f;
			Vector3 dir = distance > 0 ? d / distance : Vector3.up;
			AddForce(dir * explosionForce * falloff, mode);
		}

		/// <summary>
		/// The body moves at once in this stub; Unity applies MovePosition and MoveRotation during
		/// the next physics step.
		/// </summary>
		public void MovePosition(Vector3 p) { transform.position = p; }
		public void MoveRotation(Quaternion r) { transform.rotation = r; }
		public void Sleep() { sleeping = true; velocity = angularVelocity = Vector3.zero; }
		public void WakeUp() { sleeping = false; }
		public bool IsSleeping() { return sleeping; }

		internal void Integrate(float dt)
		{
			if (isKinematic || sleeping) { force = torque = Vector3.zero; return; }
			if (useGravity) velocity += Physics.gravity * dt;
			velocity += force * dt;
			velocity *= Mathf.Clamp01(1f - drag * dt);
			if (!freezeRotation)
			{
				angularVelocity += torque * dt;
				angularVelocity *= Mathf.Clamp01(1f - angularDrag * dt);
				if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
			}
			force = torque = Vector3.zero;
			transform.position += velocity * dt;
			float degrees = angularVelocity.magnitude * Mathf.Rad2Deg * dt;
			if (degrees > 0) transform.rotation = Quaternion.AngleAxis(degrees, angularVelocity.normalized) * transform.rotation;
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial material, sharedMaterial;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody r = t.GetComponent<Rigidbody>();
					if (r != null) return r;
				}
				return null;
			}
		}

		/// <summary>The local box the collider fills, before the transform's scale and rotation.</summary>
		internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.one); } }

		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBox;
				Vector3 e = Vector3.Scale(local.extents, transform.lossyScale);
				Quaternion r = transform.rotation;
				Vector3 ax = r * new Vector3(e.x, 0, 0), ay = r * new Vector3(0, e.y, 0), az = r * new Vector3(0, 0, e.z);
				Vector3 ext = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x), Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
				return new Bounds(transform.TransformPoint(local.center), ext * 2f);
			}
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			if (!Physics.IntersectRay(bounds, ray, out float d) || d > distance) return false;
			// The hit's normal stays zero here, where Unity gives the surface normal.
			hitInfo = new RaycastHit { collider = this, distance = d, point = ray.GetPoint(d) };
			return true;
		}

		internal bool InWorld { get { return enabled && !isDestroyed && gameObject.activeSelf && gameObject.IsLive; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Bounds LocalBox { get { return new Bounds(center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		/// <summary>
		/// Spheres and capsules are handled as their enclosing box for overlaps and raycasts,
		/// unlike Unity, which tests their real shapes.
		/// </summary>
		internal override Bounds LocalBox { get { return new Bounds(center, Vector3.one * radius * 2f); } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;

		internal override Bounds LocalBox
		{
			get
			{
				Vector3 size = Vector3.one * radius * 2f;
				size[direction] = Mathf.Max(height, radius * 2f);
				return new Bounds(center, size);
			}
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		public bool convex;
		internal override Bounds LocalBox { get { return sharedMesh != null ? sharedMesh.bounds : base.LocalBox; } }
	}

	public class PhysicMaterial : Object
	{
		public float bounciness, dynamicFriction, staticFriction;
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
		public Vector3 relativeVelocity { get; internal set; }
		public Rigidbody rigidbody { get; internal set; }
		public Collider collider { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
		public Vector3 impactForceSum { get; internal set; }
		public Transform transform { get { return collider.transform; } }
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public const int AllLayers = ~0;
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();

		internal static void ResetState()
		{
			gravity = new Vector3(0, -9.81f, 0);
			touching.Clear();
			ignoredLayers.Clear();
		}

		public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			if (ignore) { ignoredLayers.Add((layer1, layer2)); ignoredLayers.Add((layer2, layer1)); }
			else { ignoredLayers.Remove((layer1, layer2)); ignoredLayers.Remove((layer2, layer1)); }
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return ignoredLayers.Contains((layer1, layer2)); }

		static List<Collider> Colliders()
		{
			return Engine.SceneObjects().Where(g => g.activeSelf).SelectMany(g => g.GetComponents<Collider>()).Where(c => c.InWorld).ToList();
		}

		internal static void Step(float dt)
		{
			foreach (Rigidbody body in Engine.SceneObjects().Where(g => g.activeSelf).SelectMany(g => g.GetComponents<Rigidbody>()).ToList())
				if (!body.isDestroyed) body.Integrate(dt);

			List<Collider> all = Colliders();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((ra == null && rb == null) || ra == rb) continue;
					if (ignoredLayers.Contains((a.gameObject.layer, b.gameObject.layer))) continue;
					if ((ra != null && !ra.detectCollisions) || (rb != null && !rb.detectCollisions)) continue;
					if (!a.bounds.Intersects(b.bounds)) continue;
					now.Add((a, b));
					// Only the first step of an overlap sends a message; there are no Stay or Exit
					// messages and no collision response, so bodies pass through each other. Unity
					// also sends no OnCollisionEnter between two kinematic bodies, which this
					// check still allows.
					if (!touching.Contains((a, b))) Contact(a, b, ra, rb);
				}
			touching.Clear();
			touching.UnionWith(now);
		}

		static void Contact(Collider a, Collider b, Rigidbody ra, Rigidbody rb)
		{
			if (a.isTrigger || b.isTrigger)
			{
				Send(a, ra, "OnTriggerEnter", b);
				Send(b, rb, "OnTriggerEnter", a);
				return;
			}
			Vector3 va = ra != null ? ra.velocity : Vector3.zero, vb = rb != null ? rb.velocity : Vector3.zero;
			Vector3 point = (a.bounds.center + b.bounds.center) * 0.5f;
			Vector3 normal = (a.bounds.center - b.bounds.center).normalized;
			float mass = ra != null && !ra.isKinematic ? ra.mass : rb != null ? rb.mass : 1f;
			Send(a, ra, "OnCollisionEnter", new Collision
			{
				collider = b, rigidbody = rb, relativeVelocity = va - vb, impactForceSum = (va - vb) * mass,
				contacts = new[] { new ContactPoint { point = point, normal = normal, thisCollider = a, otherCollider = b } }
			});
			Send(b, rb, "OnCollisionEnter", new Collision
			{
				collider = a, rigidbody = ra, relativeVelocity = vb - va, impactForceSum = (vb - va) * mass,
				contacts = new[] { new ContactPoint { point = point, normal = -normal, thisCollider = b, otherCollider = a } }
			});
		}

		static void Send(Collider self, Rigidbody body, string message, object argument)
		{
			if (!self.InWorld) return;
			foreach (Component c in self.gameObject.components.ToArray()) Engine.CallWith(c, message, argument);
			if (body != null && body.gameObject != self.gameObject && body.gameObject.activeSelf)
				foreach (Component c in body.gameObject.components.ToArray()) Engine.CallWith(c, message, argument);
		}

		internal static bool IntersectRay(Bounds box, Ray ray, out float distance)
		{
			float tMin = 0f, tMax = float.MaxValue;
			distance = 0;
			for (int i = 0; i < 3; i++)
			{
				float o = ray.origin[i], d = ray.direction[i], min = box.min[i], max = box.max[i];
				if (Mathf.Abs(d) < 1e-8f)
				{
					if (o < min || o > max) return false;
					continue;
				}
				float t1 = (min - o) / d, t2 = (max - o) / d;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				tMin = Mathf.Max(tMin, t1);
				tMax = Mathf.Min(tMax, t2);
				if (tMin > tMax) return false;
			}
			distance = tMin;
			return true;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		}

		public static bool Raycast(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(ray, out RaycastHit _, distance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			var ray = new Ray(origin, direction);
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in Colliders())
			{
				// As in Unity, a collider that holds the ray's origin is not hit.
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || c.bounds.Contains(origin)) continue;
				if (!IntersectRay(c.bounds, ray, out float d) || d > distance || (found && d >= hitInfo.distance)) continue;
				// The normal points back along the ray, where Unity gives the surface normal.
				hitInfo = new RaycastHit { collider = c, distance = d, point = ray.GetPoint(d), normal = -ray.direction };
				found = true;
			}
			return found;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(origin, direction, out RaycastHit _, distance, layerMask);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in Colliders())
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out RaycastHit hit, distance)) hits.Add(hit);
			return hits.ToArray();
		}

		static Vector3 Closest(Bounds b, Vector3 p)
		{
			return new Vector3(Mathf.Clamp(p.x, b.min.x, b.max.x), Mathf.Clamp(p.y, b.min.y, b.max.y), Mathf.Clamp(p.z, b.min.z, b.max.z));
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			return Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && (Closest(c.bounds, position) - position).sqrMagnitude <= radius * radius).ToArray();
		}
	}

	public struct JointSpring
	{
		public float spring, damper, targetPosition;
	}

	public struct JointLimits
	{
		public float min, max, minBounce, maxBounce;
	}

	public struct JointMotor
	{
		public float targetVelocity, force;
		public bool freeSpin;
	}

	public class Joint : Component
	{
		public Rigidbody connectedBody;
		public Vector3 axis = Vector3.right;
		public Vector3 anchor;
		public Vector3 connectedAnchor;
		public float breakForce = Mathf.Infinity;
		public float breakTorque = Mathf.Infinity;
	}

	public class HingeJoint : Joint
	{
		public JointSpring spring;
		public JointLimits limits;
		public JointMotor motor;
		public bool useSpring, useLimits, useMotor;
		/// <summary>
		/// Always 0 in this stub, where Unity reports the joint's current angle and velocity.
		/// </summary>
		public float angle { get { return 0f; } }
		public float velocity { get { return 0f; } }
	}
}
