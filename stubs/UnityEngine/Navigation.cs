// Stand-in for the Unity engine: navigation over open ground with no obstacles, where every path is
// the straight line to the destination, and an Animator that keeps its parameters.
using System.Collections.Generic;

namespace UnityEngine {
	public class NavMeshAgent : Behaviour {
		public float speed = 3.5F;
		public float angularSpeed = 120F;
		public float stoppingDistance;
		public bool updatePosition = true;
		public bool updateRotation = true;
		public bool pathPending { get { return false; } }
		[System.NonSerialized] Vector3? destination;

		public bool hasPath {
			get { return enabled && destination != null; }
		}

		public bool SetDestination(Vector3 target) {
			destination = target;
			return true;
		}

		Vector3 Flat(Vector3 v) {
			return new Vector3(v.x, 0, v.z);
		}

		public float remainingDistance {
			get { return hasPath ? Flat(destination.Value - transform.position).magnitude : 0; }
		}

		public Vector3 nextPosition {
			get {
				if (!hasPath) {
					return transform.position;
				}
				Vector3 way = Flat(destination.Value - transform.position);
				return transform.position + way.normalized * Mathf.Min(way.magnitude, speed * Time.deltaTime);
			}
		}
	}

	public class Animator : Behaviour {
		[System.NonSerialized] Dictionary<string, float> floats = new Dictionary<string, float>();

		public void SetFloat(string name, float value) {
			floats[name] = value;
		}

		public float GetFloat(string name) {
			return floats.TryGetValue(name, out float value) ? value : 0F;
		}
	}
}
