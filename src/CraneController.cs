/*
 * Moves a gantry crane and its magnet from player input. Update stores the movement axes and the
 * Magnet button, and FixedUpdate uses them: the vertical truss slides along z, and the attachment
 * point slides along x and follows the truss's z. While the button is held, rigidbodies listed by
 * the magnet's InfluenceZone are pulled toward the magnet, and robots among them build up
 * magnetization. The eye materials show whether the magnet is on.
 */
using UnityEngine;

public class CraneController : MonoBehaviour {
	public float speed = 10;
	public Transform verticalTruss; // Truss actually moves (two collinear trusses can be twice as massive as three)
	public Transform attachmentPoint;
	public Transform magnet;
	public LayerMask metalLayerMask;
	
	public float maxHorizontalPosition = 45;
	public float maxVerticalPosition = 20;
	
	public float pullForce = 5; // N
	public float pullDistance = 20;
	public float maxMassPull = 5; // kg
	
	public float forceVelocityLerp = 0.5f;

	public Material magnetOffEyeMaterial;
	public Material magnetOnEyeMaterial;
	public MeshRenderer[] eyes;
	
	private Rigidbody verticalTrussRigidbody;
	private Rigidbody attachmentPointRigidbody;
	private Rigidbody magnetRigidbody;
	
	private InfluenceZone magnetInfluenceZone;
	
	private float h;
	private float v;
	
	private bool magnetEnabled;
	
	// Use this for initialization
	void Start () {
		verticalTrussRigidbody = verticalTruss.rigidbody;
		attachmentPointRigidbody = attachmentPoint.rigidbody;
		magnetRigidbody = magnet.rigidbody;
		
		magnetInfluenceZone = magnet.GetComponentInChildren<InfluenceZone>();
	}
	
	// Update is called once per frame
	void Update () {
		h = Input.GetAxis("Horizontal");
		v = Input.GetAxis("Vertical");
		
		magnetEnabled = Input.GetButton("Magnet");
	}
	
	void FixedUpdate() {
		UpdateCraneMovement();
		UpdateMagnet();
	}
	
	void UpdateCraneMovement() {
		Vector3 verticalTrussPosition = verticalTrussRigidbody.position;
		verticalTrussPosition.z += v * speed * Time.deltaTime;
		// v moves the truss along z within plus or minus maxHorizontalPosition, and h below moves
		// the attachment along x within plus or minus maxVerticalPosition.
		verticalTrussPosition.z = Mathf.Clamp(verticalTrussPosition.z, -maxHorizontalPosition, maxHorizontalPosition);
		verticalTrussRigidbody.position = verticalTrussPosition;
		
		Vector3 attachmentPosition = attachmentPointRigidbody.position;
		attachmentPosition.x += h * speed * Time.deltaTime;
		attachmentPosition.x = Mathf.Clamp(attachmentPosition.x, -maxVerticalPosition, maxVerticalPosition);
		// Copying z keeps the attachment point on the truss as it moves.
		attachmentPosition.z = verticalTrussPosition.z;
		attachmentPointRigidbody.position = attachmentPosition;
	}

	void UpdateMagnet() {
		if (!magnetEnabled) {
			foreach (MeshRenderer eye in eyes) {
				if (eye.sharedMaterial != magnetOffEyeMaterial) eye.sharedMaterial = magnetOffEyeMaterial;
			}
			return;
		}
		else {
			foreach (MeshRenderer eye in eyes) {
				if (eye.sharedMaterial != magnetOnEyeMaterial) eye.sharedMaterial = magnetOnEyeMaterial;
			}
		}
		Vector3 center = magnetRigidbody.position;
		float totalMass = 0;
		// Each collider in the zone needs an attached Rigidbody.
		foreach (Collider collider in magnetInfluenceZone.inside) {
			Rigidbody colliderRigidbody = collider.attachedRigidbody;
			Vector3 closestPoint = collider.ClosestPointOnBounds(center);
			Vector3 targetVector = center - closestPoint;
			float distance = targetVector.magnitude;
			if (distance < pullDistance) {
			    // Direction to pull
				Vector3 direction = targetVector.normalized;
			    // Power of case
				float power = pullForce * Mathf.Pow((pullDistance - distance) / pullDistance, 4);
				// Final force.
				Vector3 force = direction * power;
				
				// The force is used as a target velocity that is blended toward, not applied as a
				// force, so an object's mass does not change how fast it is pulled.
				colliderRigidbody.velocity = Vector3.Lerp(colliderRigidbody.velocity, force, forceVelocityLerp * Time.deltaTime);
				totalMass += colliderRigidbody.mass;
				
				RobotAI robotAI = collider.GetComponent<RobotAI>();
				if (robotAI) {
					// Magnetization rises by deltaTime times closeness and is capped at 3.
					robotAI.magnetization = Mathf.Min(3, robotAI.magnetization + Time.deltaTime * ((pullDistance - distance) / pullDistance));
				}
			}
			
			// Does not do a good job. Looking for a more elegant way.
			if (totalMass > maxMassPull) break;
		}
	}
}
