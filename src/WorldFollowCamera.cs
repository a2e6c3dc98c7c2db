/*
 * Moves the camera smoothly toward a point offset from the target and turns it to face the target.
 * The offset is followVector scaled three ways: by a user zoom from the scroll wheel or the Z/X
 * keys, by codeZoom, and by a speed zoom that grows as the smoothed target speed rises.
 */
using UnityEngine;

public class WorldFollowCamera : MonoBehaviour {
	public Transform target;
	public Vector3 followVector = new Vector3(0.0f, 20.0f, -10.0f);
	public Vector3 zoomOutFollowVector = new Vector3(0.0f, 20.0f, -10.0f);
	public float scale = 1.0f;
	public float followLerpRate = 10.0f;
	public float lookAtLerpRate = 1.0f;
	public float zoomRate = 1.0f;
	public float codeZoom = 1.5f;
	float realScale;
	public float targetSpeedLerpRate = 0.5f;
	public float targetSpeedMinZoom = 0.5f;
	public float targetSpeedMaxZoom = 1.5f;
	public float maxTargetSpeed = 20.0f;
	
	Vector3 oldTargetPosition;
	float targetSpeed;

	// Use this for initialization
	void Start () {
		this.realScale = this.scale;
	}
	
	// Update is called once per frame
	void Update () {
		
		// calculate current gameplay speed
		float speed = 0.0f;
		if( target != null ) {
			// Speed is measured from the target's frame-to-frame movement, then smoothed below.
			speed = Vector3.Distance(target.position, oldTargetPosition) / Time.deltaTime;
			oldTargetPosition = target.position;
		}
		
		targetSpeed = Mathf.Lerp(targetSpeed, speed, targetSpeedLerpRate * Time.deltaTime);
		
		// MANUAL ZOOM
		float zoomDelta = Input.GetAxis("Mouse ScrollWheel");
		
		// While held, Z and X replace the scroll wheel input.
		if( Input.GetKey(KeyCode.Z) ) { zoomDelta = 0.1f * Time.deltaTime; }
		else if( Input.GetKey(KeyCode.X) ) { zoomDelta = -0.1f * Time.deltaTime; }
		
		// zoom factor based on speed
		float speedZoom = Mathf.Lerp(targetSpeedMinZoom, targetSpeedMaxZoom, targetSpeed / maxTargetSpeed);
		
		scale += zoomDelta * zoomRate;
		scale = Mathf.Clamp(scale, 0.5f, 2.0f);
		realScale = Mathf.Lerp(realScale, this.scale, 3.0f * Time.deltaTime);
	
		
		if( target != null ) {
			// With scale 1, speedZoom 1 and the defaults, the goal offset is 1.5 × (0,20,-10) =
			// (0,30,-15).
			transform.position = Vector3.Lerp(transform.position, target.position + realScale * codeZoom * speedZoom * followVector, followLerpRate * Time.deltaTime);
			
			Quaternion r = Quaternion.LookRotation( Vector3.Normalize(target.position - transform.position) );
			transform.rotation = Quaternion.Slerp(transform.rotation, r, lookAtLerpRate * Time.deltaTime);
		}
	}
}
