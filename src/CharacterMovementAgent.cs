/*
 * Moves a character along a NavMesh path while using the agent only to plan the route: the agent's
 * own position and rotation updates are turned off, and FixedUpdate steers the rigidbody toward
 * the agent's nextPosition. Update sets a new destination when the target changes or a random 1 to
 * 2 second timer runs out, and measures smoothed real speed from how far the transform moved.
 * FixedUpdate turns heading error and forward drive into rigidbody rotation and velocity, then
 * passes smoothed values to the animator. Start must have fetched the agent and animator before
 * Update and FixedUpdate use them.
 */
using UnityEngine;

public class CharacterMovementAgent : MonoBehaviour {
	public Transform target;
	private Transform oldTarget;
	public float speed = 5f;
	public float turnRate = 180f;
	private NavMeshAgent navMeshAgent;
	private Vector3 targetPosition;
	
	public float horizontal = 0f;
	public float vertical = 0f;
	
	private float animHorizontalLerpRate = 5f;
	private float animVerticalLerpRate = 15f;
	public Animator animator = null;
	
	private float nextPathSeek = 0f;
	
	private Vector3 oldPosition;
	public float actualSpeed = 0f;
	
	private float horizontalVelocity = 0f;
	
	private float animHorizontal = 0f;
	private float animVertical = 0f;
	
	void Start () {
		animator = GetComponentInChildren<Animator>();
		
		navMeshAgent = GetComponent<NavMeshAgent>();
		// With both off the agent only plans, and UpdateMotion moves the body through the
		// rigidbody, so the agent and physics don't both set the transform.
		navMeshAgent.updatePosition = false;
		navMeshAgent.updateRotation = false;
		
		oldPosition = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		// Only update the path when the movement target has changed
		// or the next path seek time has passed.
		if (target != oldTarget || Time.time > nextPathSeek)
		{
			if (target == null)
			{
				navMeshAgent.enabled = false;
			}
			else
			{
				try {
					// Speed and turn rate are copied from the agent on every re-plan, so values
					// set on this component are overwritten.
					speed = navMeshAgent.speed;
					turnRate = navMeshAgent.angularSpeed;
					targetPosition = target.position;
					navMeshAgent.enabled = true;
					navMeshAgent.SetDestination(targetPosition);
				}
				catch (System.Exception e) {
					Debug.LogWarning(e.Message);
				}
			}
			
			// The random 1 to 2 second delay means a moving target is followed without calling
			// SetDestination every frame.
			nextPathSeek = Time.time + Random.Range(1f, 2f);
			oldTarget = target;
		}
		
		Vector3 speedVector = transform.position - oldPosition;
		// Converts movement per frame into units per second: 0.1 units in a 0.02 s frame gives 5.
		speedVector /= Time.deltaTime;
		float measuredSpeed = speedVector.magnitude;
		
		actualSpeed = Mathf.Lerp(actualSpeed, measuredSpeed, 10f * Time.deltaTime);
		
		oldPosition = transform.position;
	}
	
	public void FixedUpdate() {
		UpdateMotion();
		UpdateAnimations();
	}
	
	private void UpdateMotion() {
		// The character stops when the agent is off, has no path, is still planning, or is inside
		// stopping distance; vertical eases down instead of snapping to zero.
		if (!navMeshAgent.enabled || !navMeshAgent.hasPath || navMeshAgent.pathPending || navMeshAgent.remainingDistance < navMeshAgent.stoppingDistance) {
			vertical = Mathf.Lerp(vertical, 0, Time.deltaTime * 10);
			horizontal = 0;
			return;
		}
				
		Vector3 desiredVelocity = navMeshAgent.nextPosition - rigidbody.position;
		float desiredHeading = Mathf.Atan2(desiredVelocity.x, desiredVelocity.z) * Mathf.Rad2Deg;
		Vector3 currentAngles = rigidbody.rotation.eulerAngles;
		float currentHeading = currentAngles.y;
		float newHeading = Mathf.MoveTowardsAngle(currentHeading, desiredHeading, turnRate * Time.deltaTime);
		// Fraction of this tick's maximum turn that was used, from -1 to 1: with turnRate 180 and
		// deltaTime 0.02 the limit is 3.6 degrees, so a 1.8 degree turn gives 0.5.
		horizontal = Mathf.DeltaAngle(currentHeading, newHeading) / (turnRate * Time.deltaTime);
		
		rigidbody.MoveRotation(Quaternion.Euler(0, newHeading, 0));
		
		vertical = Mathf.Lerp(vertical, 1, Time.deltaTime * 10);
		
		Vector3 velocity = transform.forward * speed * vertical;
		// Keeps the existing vertical velocity so gravity still acts on the body.
		velocity.y = rigidbody.velocity.y;
		rigidbody.velocity = velocity;
	}
	
	private void UpdateAnimations() {
		animHorizontal = Mathf.Lerp(animHorizontal, horizontal, animHorizontalLerpRate * Time.deltaTime);
		animVertical = Mathf.Lerp(animVertical, vertical, animVerticalLerpRate * Time.deltaTime);
		
		animator.SetFloat("horizontal", animHorizontal);
		animator.SetFloat("vertical", animVertical);
		animator.SetFloat("actual_speed", actualSpeed);
	}
}
