// Stand-in for the Unity engine's physics: colliders, rigidbodies, queries, contacts and
// triggers. Written from what the game's scripts call; not the engine's code. Kept plain: one
// friction for every contact, no bounce, no rotation dynamics (a body turns only by MoveRotation
// or its transform), contacts resolved by moving bodies apart along the least overlap;
// IgnoreCollision and IgnoreLayerCollision concern solid contacts, not triggers or queries. As
// in the engine, a trigger pair gets OnTriggerExit only when the two part while both are
// enabled: none when one is disabled, deactivated or destroyed inside (enabled again while they
// overlap, it gets a new OnTriggerEnter).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force, Impulse, VelocityChange }

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezeRotation = 112,
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public class Collision
	{
		public Collider collider;
		public Vector3 relativeVelocity;
	}

	public class ControllerColliderHit
	{
		public Collider collider;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public class Mesh : Object
	{
		public Bounds bounds;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body) return body;
				}
				return null;
			}
		}
		/// The world-space box around the collider.
		public Bounds bounds
		{
			get
			{
				Shape shape;
				return GetShape(out shape) ? shape.bounds : new Bounds(transform.position, Vector3.zero);
			}
		}

		/// The collider's world shape, by its transform's pose and lossy scale.
		internal virtual bool GetShape(out Shape shape)
		{
			shape = new Shape();
			return false;
		}

		/// A capsule along the transform's y axis.
		internal Shape Capsule(Vector3 center, float radius, float height)
		{
			Vector3 scale = transform.lossyScale;
			float r = radius * Math.Max(Math.Abs(scale.z), Math.Abs(scale.x));
			float h = Math.Max(0f, height * 0.5f * Math.Abs(scale.y) - r);
			Vector3 c = transform.TransformPoint(center);
			Vector3 a = transform.rotation * Vector3.up * h;
			return Shape.Segment(c - a, c + a, r);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override bool GetShape(out Shape shape)
		{
			shape = Shape.Box(transform.TransformPoint(center), transform.rotation, Vector3.Scale(size * 0.5f, transform.lossyScale));
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;

		internal override bool GetShape(out Shape shape)
		{
			Vector3 s = transform.lossyScale;
			float scale = Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			Vector3 c = transform.TransformPoint(center);
			shape = Shape.Segment(c, c, radius * scale);
			return true;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;

		internal override bool GetShape(out Shape shape)
		{
			shape = Capsule(center, radius, height);
			return true;
		}
	}

	/// Collides as the box of its mesh's bounds.
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		internal override bool GetShape(out Shape shape)
		{
			shape = new Shape();
			if (sharedMesh == null) return false;
			Bounds b = sharedMesh.bounds;
			shape = Shape.Box(transform.TransformPoint(b.center), transform.rotation, Vector3.Scale(b.extents, transform.lossyScale));
			return true;
		}
	}

	/// An upright capsule (radius 0.5, height 2, centred on its transform) moved only by Move,
	/// which slides it along the solids it meets.
	public class CharacterController : Collider
	{
		public bool isGrounded;

		internal override bool GetShape(out Shape shape)
		{
			shape = Capsule(Vector3.zero, 0.5f, 2f);
			return true;
		}

		public void Move(Vector3 motion) { Physics.MoveController(this, motion); }
	}

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public bool useGravity = true;
		public bool isKinematic;
		public RigidbodyConstraints constraints;

		[NonSerialized] Vector3 mAcceleration, mVelocityChange;
		[NonSerialized] Vector3? mMovePosition;
		[NonSerialized] Quaternion? mMoveRotation;
		[NonSerialized] bool mSleeping, mPushed;
		[NonSerialized] int mStillSteps;
		[NonSerialized] Vector3 mRestPosition;

		public Vector3 position { get { return transform.position; } }
		public Quaternion rotation { get { return transform.rotation; } }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (mode == ForceMode.Force) mAcceleration += force / mass;
			else if (mode == ForceMode.Impulse) mVelocityChange += force / mass;
			else mVelocityChange += force;
			if (force != Vector3.zero) mPushed = true;
		}
		/// Moves the body there in the next physics step; a kinematic body then has the velocity
		/// of that step.
		public void MovePosition(Vector3 position) { mMovePosition = position; }
		public void MoveRotation(Quaternion rotation) { mMoveRotation = rotation; }
		public bool IsSleeping() { return mSleeping; }
		internal void WakeUp() { mSleeping = false; mStillSteps = 0; }
		internal bool Dynamic { get { return !isKinematic; } }

		/// Sweeps the body's colliders along the direction; the nearest solid they would touch.
		public bool SweepTest(Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Physics.Sweep(this, direction.normalized, maxDistance, out hitInfo);
		}

		public Vector3 GetPointVelocity(Vector3 worldPoint)
		{
			return velocity + Vector3.Cross(angularVelocity, worldPoint - transform.position);
		}

		/// Moves, forces and integration of one step.
		internal void Step(float dt)
		{
			if (mMovePosition.HasValue || mMoveRotation.HasValue || mPushed) WakeUp();
			if (isKinematic)
			{
				velocity = angularVelocity = Vector3.zero;
				if (mMovePosition.HasValue)
				{
					velocity = (mMovePosition.Value - transform.position) / dt;
					transform.position = mMovePosition.Value;
				}
				if (mMoveRotation.HasValue)
				{
					Quaternion delta = mMoveRotation.Value * Quaternion.Inverse(transform.rotation);
					if (delta.w < 0f) delta = new Quaternion(-delta.x, -delta.y, -delta.z, -delta.w);
					float angle = 2f * (float)Math.Acos(Mathf.Clamp(delta.w, -1f, 1f));
					angularVelocity = new Vector3(delta.x, delta.y, delta.z).normalized * (angle / dt);
					transform.rotation = mMoveRotation.Value;
				}
			}
			else
			{
				if (mSleeping && (velocity.sqrMagnitude > 0.01f || transform.position != mRestPosition)) WakeUp();
				if (!mSleeping)
				{
					if (useGravity) velocity += Physics.gravity * dt;
					velocity += mAcceleration * dt + mVelocityChange;
					if (mMovePosition.HasValue) transform.position = mMovePosition.Value;
					else transform.position += velocity * dt;
					if (mMoveRotation.HasValue) transform.rotation = mMoveRotation.Value;
				}
				mStillSteps = mPushed || mMovePosition.HasValue ? -1 : mStillSteps;
			}
			mAcceleration = mVelocityChange = Vector3.zero;
			mMovePosition = null;
			mMoveRotation = null;
			mPushed = false;
		}

		/// After the contacts: a body that stays still for a while falls asleep.
		internal void Settle()
		{
			if (isKinematic || mSleeping) return;
			mStillSteps = velocity.sqrMagnitude < 0.01f ? mStillSteps + 1 : 0;
			if (mStillSteps < 10) return;
			mSleeping = true;
			velocity = Vector3.zero;
			mRestPosition = transform.position;
		}
	}

	/// Keeps its values only: the joint is held, not simulated (it neither binds its bodies nor
	/// breaks).
	public class FixedJoint : Component
	{
		public Rigidbody connectedBody;
		public Vector3 anchor, connectedAnchor;
		public float breakForce = float.PositiveInfinity;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		/// Solids this close count as touching, so a resting contact stays one contact.
		const float SKIN = 0.01f;
		/// Friction of the default material, for every contact.
		const float FRICTION = 0.6f;
		/// A character controller's longest move between contact passes: half its radius.
		const float CONTROLLER_STEP = 0.25f;

		static readonly bool[,] mIgnoredLayers = new bool[32, 32];
		static readonly HashSet<long> mIgnoredPairs = new HashSet<long>();
		static Dictionary<long, Collider[]> mContacts = new Dictionary<long, Collider[]>();
		static Dictionary<long, Collider[]> mTriggers = new Dictionary<long, Collider[]>();

		internal static void Reset()
		{
			gravity = new Vector3(0f, -9.81f, 0f);
			Array.Clear(mIgnoredLayers, 0, mIgnoredLayers.Length);
			mIgnoredPairs.Clear();
			mContacts.Clear();
			mTriggers.Clear();
		}

		static long Key(Collider a, Collider b)
		{
			long x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? (x << 32) | (uint)y : (y << 32) | (uint)x;
		}

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			mIgnoredLayers[layer1 & 31, layer2 & 31] = mIgnoredLayers[layer2 & 31, layer1 & 31] = ignore;
		}
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if (ignore) mIgnoredPairs.Add(Key(collider1, collider2));
			else mIgnoredPairs.Remove(Key(collider1, collider2));
		}
		/// Whether two solids pass through each other (ignored layers or pair).
		static bool Ignored(Collider a, Collider b)
		{
			return mIgnoredLayers[a.gameObject.layer & 31, b.gameObject.layer & 31] || mIgnoredPairs.Contains(Key(a, b));
		}

		/// Enabled colliders on active objects, with their shapes.
		static List<KeyValuePair<Collider, Shape>> Colliders(bool triggers)
		{
			List<KeyValuePair<Collider, Shape>> list = new List<KeyValuePair<Collider, Shape>>();
			foreach (Collider c in World.All<Collider>())
			{
				Shape shape;
				if (c.enabled && (triggers || !c.isTrigger) && c.GetShape(out shape)) list.Add(new KeyValuePair<Collider, Shape>(c, shape));
			}
			return list;
		}

		// ---------- queries ----------

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
		{
			RaycastHit hitInfo;
			return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo)
		{
			return Raycast(origin, direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Cast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Cast(origin, Math.Max(radius, 0f), direction, out hitInfo, maxDistance, layerMask);
		}

		/// The nearest solid (not trigger) in the mask that the ray or sphere meets; colliders it
		/// starts inside are not hit.
		static bool Cast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			hitInfo.distance = float.PositiveInfinity;
			Vector3 d = direction.normalized;
			if (d == Vector3.zero) return false;
			foreach (KeyValuePair<Collider, Shape> pair in Colliders(false))
			{
				RaycastHit hit;
				if ((layerMask & (1 << (pair.Key.gameObject.layer & 31))) == 0) continue;
				if (!pair.Value.Cast(origin, d, Math.Min(maxDistance, hitInfo.distance), radius, out hit)) continue;
				if (hit.distance >= hitInfo.distance) continue;
				hit.collider = pair.Key;
				hitInfo = hit;
			}
			if (hitInfo.collider != null) return true;
			hitInfo = new RaycastHit();
			return false;
		}

		/// The first solid the body's colliders would touch moving along the direction.
		internal static bool Sweep(Rigidbody body, Vector3 direction, float maxDistance, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			List<KeyValuePair<Collider, Shape>> all = Colliders(false);
			List<KeyValuePair<Collider, Shape>> own = all.FindAll(p => p.Key.attachedRigidbody == body);
			all.RemoveAll(p => p.Key.attachedRigidbody == body);
			int steps = Math.Max(1, (int)Math.Ceiling(maxDistance / 0.02f));
			for (int i = 1; i <= steps; i++)
			{
				Vector3 offset = direction * (maxDistance * i / steps);
				foreach (KeyValuePair<Collider, Shape> mine in own)
				{
					Shape moved = mine.Value;
					moved.center += offset;
					moved.a += offset;
					moved.b += offset;
					foreach (KeyValuePair<Collider, Shape> other in all)
					{
						Vector3 n;
						if (Ignored(mine.Key, other.Key) || moved.Overlap(other.Value, out n) <= 0f) continue;
						hitInfo.collider = other.Key;
						hitInfo.normal = n;
						hitInfo.distance = maxDistance * (i - 1) / steps;
						hitInfo.point = other.Value.ClosestPoint(moved.isBox ? moved.center : moved.a);
						return true;
					}
				}
			}
			return false;
		}

		// ---------- the step ----------

		/// One physics step, after the FixedUpdate of that step: moves and forces, contacts with
		/// OnCollisionEnter, then trigger messages.
		internal static void Simulate(float dt)
		{
			foreach (Rigidbody body in World.All<Rigidbody>()) body.Step(dt);
			Contacts();
			foreach (Rigidbody body in World.All<Rigidbody>()) body.Settle();
			Triggers();
		}

		/// Pushes moving bodies out of the solids they overlap, along the least overlap; the
		/// lighter body yields more, and each loses its velocity into the other.
		static void Contacts()
		{
			List<KeyValuePair<Collider, Shape>> all = Colliders(false);
			int count = all.Count;
			Rigidbody[] bodies = new Rigidbody[count];
			Vector3[] before = new Vector3[count];
			for (int i = 0; i < count; i++)
			{
				bodies[i] = all[i].Key.attachedRigidbody;
				if (bodies[i]) before[i] = bodies[i].velocity;
			}
			Dictionary<long, Collider[]> touching = new Dictionary<long, Collider[]>();
			List<Collision[]> entered = new List<Collision[]>();
			for (int pass = 0; pass < 4; pass++)
			{
				for (int i = 0; i < count; i++)
				{
					for (int j = i + 1; j < count; j++)
					{
						Rigidbody bi = bodies[i], bj = bodies[j];
						bool di = bi && bi.Dynamic, dj = bj && bj.Dynamic;
						if ((!di && !dj) || (bi && bi == bj)) continue;
						Collider ci = all[i].Key, cj = all[j].Key;
						if (Ignored(ci, cj)) continue;
						Shape si, sj;
						ci.GetShape(out si);
						cj.GetShape(out sj);
						Bounds bi2 = si.bounds, bj2 = sj.bounds;
						if (Math.Abs(bi2.center.x - bj2.center.x) > bi2.extents.x + bj2.extents.x + SKIN
							|| Math.Abs(bi2.center.y - bj2.center.y) > bi2.extents.y + bj2.extents.y + SKIN
							|| Math.Abs(bi2.center.z - bj2.center.z) > bi2.extents.z + bj2.extents.z + SKIN) continue;
						Vector3 n;
						float depth = si.Overlap(sj, out n);
						if (pass == 0 && depth > -SKIN)
						{
							// A body resting on something that moves wakes up.
							if (di && bi.IsSleeping() && bj && bj.velocity != Vector3.zero) bi.WakeUp();
							if (dj && bj.IsSleeping() && bi && bi.velocity != Vector3.zero) bj.WakeUp();
							long key = Key(ci, cj);
							touching[key] = new Collider[] { ci, cj };
							if (!mContacts.ContainsKey(key))
							{
								Vector3 relative = (bi ? before[i] : Vector3.zero) - (bj ? before[j] : Vector3.zero);
								entered.Add(new Collision[]
								{
									new Collision { collider = cj, relativeVelocity = relative },
									new Collision { collider = ci, relativeVelocity = -relative },
								});
							}
						}
						if (depth <= 0f) continue;
						float wi = di ? 1f / bi.mass : 0f, wj = dj ? 1f / bj.mass : 0f;
						Push(bi, n * (depth * wi / (wi + wj)));
						Push(bj, -n * (depth * wj / (wi + wj)));
						Vector3 vi = bi ? bi.velocity : Vector3.zero, vj = bj ? bj.velocity : Vector3.zero;
						float into = Vector3.Dot(vi - vj, n);
						if (into >= 0f) continue;
						// Friction takes the sliding speed down by at most FRICTION times the speed
						// lost into the contact.
						Vector3 slide = vi - vj - n * into;
						float slip = slide.magnitude;
						Vector3 stop = slip > 1e-6f ? slide * (Math.Min(slip, FRICTION * -into) / slip) : Vector3.zero;
						if (di) bi.velocity -= (n * into + stop) * (wi / (wi + wj));
						if (dj) bj.velocity += (n * into + stop) * (wj / (wi + wj));
					}
				}
			}
			mContacts = touching;
			foreach (Collision[] pair in entered)
			{
				Send(pair[1].collider, "OnCollisionEnter", pair[0]);
				Send(pair[0].collider, "OnCollisionEnter", pair[1]);
			}
		}

		static void Push(Rigidbody body, Vector3 offset)
		{
			if (!body || !body.Dynamic) return;
			if (offset.sqrMagnitude < 1e-12f) return;
			body.transform.position += offset;
			if (body.IsSleeping() && offset.sqrMagnitude > 1e-8f) body.WakeUp();
		}

		/// Sends an engine message to the collider's object and, when another, its body's.
		static void Send(Collider to, string message, object arg)
		{
			if (!to) return;
			World.Message(to.gameObject, message, arg, true);
			Rigidbody body = to.attachedRigidbody;
			if (body && body.gameObject != to.gameObject) World.Message(body.gameObject, message, arg, true);
		}

		/// Whether the collider is still in the world: not destroyed, enabled, its object active.
		static bool Present(Collider c)
		{
			return c && c.enabled && c.gameObject.activeInHierarchy;
		}

		/// Triggers overlapping a body's collider (rigidbody or character controller): Enter on a
		/// new overlap, Stay while it lasts, Exit once they part while both are present.
		static void Triggers()
		{
			List<KeyValuePair<Collider, Shape>> all = Colliders(true);
			Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
			foreach (KeyValuePair<Collider, Shape> t in all)
			{
				if (!t.Key.isTrigger) continue;
				Rigidbody tb = t.Key.attachedRigidbody;
				foreach (KeyValuePair<Collider, Shape> c in all)
				{
					Collider other = c.Key;
					if (other == t.Key || other.gameObject == t.Key.gameObject) continue;
					if (other.isTrigger && other.GetInstanceID() < t.Key.GetInstanceID()) continue;
					Rigidbody cb = other.attachedRigidbody;
					if (!tb && !cb && !(other is CharacterController)) continue;
					if (tb && tb == cb) continue;
					Vector3 n;
					if (t.Value.Overlap(c.Value, out n) > 0f) now[Key(t.Key, other)] = new Collider[] { t.Key, other };
				}
			}
			Dictionary<long, Collider[]> before = mTriggers;
			mTriggers = now;
			foreach (KeyValuePair<long, Collider[]> pair in now)
			{
				string message = before.ContainsKey(pair.Key) ? "OnTriggerStay" : "OnTriggerEnter";
				Send(pair.Value[0], message, pair.Value[1]);
				Send(pair.Value[1], message, pair.Value[0]);
			}
			foreach (KeyValuePair<long, Collider[]> pair in before)
			{
				if (now.ContainsKey(pair.Key) || !Present(pair.Value[0]) || !Present(pair.Value[1])) continue;
				Send(pair.Value[0], "OnTriggerExit", pair.Value[1]);
				Send(pair.Value[1], "OnTriggerExit", pair.Value[0]);
			}
		}

		/// Moves a character controller, sliding it along the solids it meets.
		internal static void MoveController(CharacterController controller, Vector3 motion)
		{
			Transform tf = controller.transform;
			bool grounded = false;
			List<Collider> hits = new List<Collider>();
			List<KeyValuePair<Collider, Shape>> all = Colliders(false);
			all.RemoveAll(p => p.Key.gameObject == controller.gameObject || Ignored(p.Key, controller));
			int steps = Math.Clamp((int)Math.Ceiling(motion.magnitude / CONTROLLER_STEP), 1, 50);
			for (int s = 0; s < steps; s++)
			{
				tf.position += motion / steps;
				for (int pass = 0; pass < 3; pass++)
				{
					foreach (KeyValuePair<Collider, Shape> other in all)
					{
						Shape mine, theirs;
						controller.GetShape(out mine);
						other.Key.GetShape(out theirs);
						Vector3 n;
						float depth = mine.Overlap(theirs, out n);
						if (depth <= 0f) continue;
						tf.position += n * depth;
						if (n.y > 0.7f) grounded = true;
						if (!hits.Contains(other.Key)) hits.Add(other.Key);
					}
				}
			}
			controller.isGrounded = grounded;
			foreach (Collider hit in hits)
			{
				World.Message(controller.gameObject, "OnControllerColliderHit", new ControllerColliderHit { collider = hit }, true);
			}
		}
	}
}
