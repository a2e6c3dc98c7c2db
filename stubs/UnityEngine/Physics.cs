// Stand-in for the Unity engine: rigidbodies, box colliders, trigger messages and the queries the
// scripts make. Bodies fall, rest on top of static solid colliders and touch nothing else.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public struct LayerMask {
		public int value;

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}

	[Flags]
	public enum RigidbodyConstraints { None = 0, FreezeRotationX = 16, FreezeRotationZ = 64 }

	public struct RaycastHit {
		public float distance;
		public Collider collider;
	}

	public struct Bounds {
		public Vector3 min, max;

		public Vector3 ClosestPoint(Vector3 point) {
			return new Vector3(Mathf.Clamp(point.x, min.x, max.x), Mathf.Clamp(point.y, min.y, max.y), Mathf.Clamp(point.z, min.z, max.z));
		}

		public bool Intersects(Bounds other) {
			// Strict comparisons mean that boxes which only share a face do not intersect here,
			// whereas Unity's Bounds.Intersects counts touching boxes as intersecting.
			return min.x < other.max.x && other.min.x < max.x && min.y < other.max.y && other.min.y < max.y && min.z < other.max.z && other.min.z < max.z;
		}
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
		public float mass = 1F;
		public bool isKinematic;
		public bool useGravity = true;
		/// <summary>
		/// These flags are only stored. Step never rotates a body, so they change nothing here,
		/// unlike Unity, where they lock rotation about those axes.
		/// </summary>
		public RigidbodyConstraints constraints;

		public Vector3 position {
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation {
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		/// <summary>
		/// Sets the position at once, whereas Unity applies MovePosition during the next physics
		/// step.
		/// </summary>
		public void MovePosition(Vector3 position) {
			this.position = position;
		}

		public void MoveRotation(Quaternion rotation) {
			this.rotation = rotation;
		}
	}

	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;

		public virtual Bounds bounds {
			get { return new Bounds { min = transform.position, max = transform.position }; }
		}

		public Rigidbody attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody body = t.rigidbody;
					if (body != null) {
						return body;
					}
				}
				return null;
			}
		}

		public Vector3 ClosestPointOnBounds(Vector3 position) {
			return bounds.ClosestPoint(position);
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center;
		public Vector3 size = Vector3.one;

		// Axis-aligned: the box turns with nothing, only its center does.
		public override Bounds bounds {
			get {
				Vector3 middle = transform.TransformPoint(center), extents = Vector3.Scale(size, transform.lossyScale) / 2;
				extents = new Vector3(Mathf.Abs(extents.x), Mathf.Abs(extents.y), Mathf.Abs(extents.z));
				return new Bounds { min = middle - extents, max = middle + extents };
			}
		}
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3(0, -9.81F, 0);
		internal static HashSet<KeyValuePair<Collider, Collider>> contacts = new HashSet<KeyValuePair<Collider, Collider>>();

		static List<Collider> Colliders(int layerMask = -1) {
			return Engine.Live<Collider>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0).ToList();
		}

		internal static void Step() {
			float dt = Time.deltaTime;
			List<Collider> colliders = Colliders();
			List<Collider> solids = colliders.Where(c => !c.isTrigger).ToList();
			// Solid colliders by the body they move with; those with none are the static ground.
			ILookup<Rigidbody, Collider> solidsOf = solids.ToLookup(c => c.attachedRigidbody);
			List<Bounds> ground = solidsOf[null].Select(c => c.bounds).ToList();
			foreach (Rigidbody body in Engine.Live<Rigidbody>().Where(b => !b.isKinematic)) {
				if (body.useGravity) {
					body.velocity += gravity * dt;
				}
				body.position += body.velocity * dt;
				foreach (Collider solid in solidsOf[body]) {
					foreach (Bounds floor in ground.Where(g => g.Intersects(solid.bounds))) {
						body.position += new Vector3(0, floor.max.y - solid.bounds.min.y, 0);
						body.velocity = new Vector3(body.velocity.x, Mathf.Max(0, body.velocity.y), body.velocity.z);
					}
				}
			}
			// Bounds are taken once, after the bodies have moved, for every pair to test against.
			Dictionary<Collider, Bounds> box = colliders.ToDictionary(c => c, c => c.bounds);
			HashSet<KeyValuePair<Collider, Collider>> touching = new HashSet<KeyValuePair<Collider, Collider>>();
			// Only trigger-against-solid pairs are tested, so two overlapping triggers never
			// message each other, unlike Unity, where they do when one of them has a Rigidbody.
			foreach (Collider trigger in colliders.Where(c => c.isTrigger)) {
				Rigidbody triggerBody = trigger.attachedRigidbody;
				foreach (Collider solid in solids) {
					if (box[trigger].Intersects(box[solid]) && triggerBody != solid.attachedRigidbody) {
						KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(trigger, solid);
						touching.Add(pair);
						Send(pair, contacts.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
					}
				}
			}
			// Colliders that were disabled or deactivated get no exit, as in Unity.
			foreach (KeyValuePair<Collider, Collider> pair in contacts.Where(p => !touching.Contains(p) && box.ContainsKey(p.Key) && box.ContainsKey(p.Value))) {
				Send(pair, "OnTriggerExit");
			}
			contacts = touching;
		}

		static void Send(KeyValuePair<Collider, Collider> pair, string message) {
			Notify(pair.Key, pair.Value, message);
			Notify(pair.Value, pair.Key, message);
		}

		static void Notify(Collider self, Collider other, string message) {
			List<GameObject> targets = new List<GameObject> { self.gameObject };
			Rigidbody body = self.attachedRigidbody;
			if (body != null && body.gameObject != self.gameObject) {
				targets.Add(body.gameObject);
			}
			foreach (GameObject target in targets.Where(t => t.activeInHierarchy)) {
				foreach (MonoBehaviour behaviour in target.components.OfType<MonoBehaviour>().ToList()) {
					behaviour.SendMessage(message, other);
				}
			}
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) {
			return Colliders(layerMask).Where(c => Vector3.Distance(c.ClosestPointOnBounds(position), position) <= radius).ToArray();
		}

		/// <summary>The sphere is swept as its center against each box grown by the radius.</summary>
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = new RaycastHit { distance = float.PositiveInfinity };
			direction = direction.normalized;
			foreach (Collider collider in Colliders(layerMask).Where(c => !c.isTrigger)) {
				Bounds box = collider.bounds;
				float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
				for (int axis = 0; axis < 3; axis++) {
					float start = Component(origin, axis), step = Component(direction, axis);
					float low = Component(box.min, axis) - radius, high = Component(box.max, axis) + radius;
					if (Math.Abs(step) < 1e-6F) {
						if (start < low || start > high) {
							exit = float.NegativeInfinity;
						}
						continue;
					}
					float t1 = (low - start) / step, t2 = (high - start) / step;
					enter = Math.Max(enter, Math.Min(t1, t2));
					exit = Math.Min(exit, Math.Max(t1, t2));
				}
				if (enter >= 0 && enter <= exit && enter <= maxDistance && enter < hitInfo.distance) {
					hitInfo = new RaycastHit { distance = enter, collider = collider };
				}
			}
			return hitInfo.collider != null;
		}

		static float Component(Vector3 v, int axis) {
			return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
		}
	}
}
