/*
 * Sphere-casts downward each frame from the object's position plus an offset, up to rayDistance,
 * against groundLayerMask. It reports grounded when the hit distance is within groundedDistance.
 */
using UnityEngine;

public class GroundDetector : MonoBehaviour
{
	public LayerMask groundLayerMask;
	public Vector3 rayStartOffset;
	public float rayDistance;
	public float groundedDistance;
	public bool grounded;
	public float actualDistance;
	public float groundCastRadius = 0.05f;
	private Transform myTransform;
	private void Start() {
		myTransform = transform;
	}
	
	private void Update() {
		Vector3 worldRayStart = myTransform.position + rayStartOffset;
		RaycastHit hit;
		
		if (Physics.SphereCast(worldRayStart, groundCastRadius, Vector3.down, out hit, rayDistance, groundLayerMask.value)) {
			actualDistance = hit.distance;
			
			if (actualDistance <= groundedDistance) {
				grounded = true;
			} else {
				grounded = false;
			}
		}
		else {
			// No hit within rayDistance gives infinity, so any check that the distance is below a
			// threshold fails.
			actualDistance = float.PositiveInfinity;
			grounded = false;
		}
	}
}
