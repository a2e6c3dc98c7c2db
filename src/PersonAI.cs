/*
 * Drives a wandering person. Every 3 to 6 seconds UpdateState scans for nearby enemies and houses,
 * picks flee, seekHouse or idle, and places a private tempTarget object at the chosen spot. Each
 * frame the matching Update method hands that tempTarget to the CharacterMovementAgent. Update
 * also measures how long the agent has pushed forward without moving, and FixedUpdate turns three
 * such seconds into an upward velocity kick. The tempTarget is created lazily and destroyed along
 * with the person.
 */
using UnityEngine;

public class PersonAI : MonoBehaviour {
	private CharacterMovementAgent moveAgent;
	public Transform target;
	public Vector3 targetPosition;
	public float minHeartbeat = 3.0f, maxHeartbeat = 6.0f;
	float nextHeartbeatTime;
	public float jumpSpeed = 10.0f;
	public float returnSpeed = 3.0f;
	public float stuckTime = 0.0f;
	public enum State {idle, seekHuman, seekHouse, flee};
	public State state;

	// radius for scanning for enemies (last added building or robots)
	public float enemyScanRadius = 10.0f;
	
	// radius for scanning for houses
	public float waypointScanRadius = 100.0f;
	
	public LayerMask enemyLayerMask;
	
	public LayerMask waypointLayerMask;

	public Transform tempTarget;
	
	// Use this for initialization
	void Start () {
		moveAgent = GetComponent<CharacterMovementAgent>();
	}
	
	// Update is called once per frame
	void Update () {
		if( Time.time >= nextHeartbeatTime ) {
			nextHeartbeatTime = Time.time + Random.Range(minHeartbeat, maxHeartbeat);		
			UpdateState();
		}
		
		// Counts time spent with moveAgent.vertical above 0.5 while actualSpeed stays below 0.5;
		// any frame that breaks either condition resets the count to zero.
		if( moveAgent.actualSpeed < 0.5f && moveAgent.vertical > 0.5f ) {
			stuckTime += Time.deltaTime;
		}
		else {
			stuckTime = 0.0f;
		}
		
		// Freezes rotation on X and Z every frame, so the body can only turn about its vertical
		// axis.
		rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;

		
		if( state == State.flee ) { UpdateFlee(); }
		else if( state == State.seekHouse ) { UpdateSeekHouse(); }
		else if( state == State.idle ) { UpdateIdle(); }
	}

	void FixedUpdate() {
		// handle jump if stuck
		if( stuckTime > 3.0f ) {
			// Resetting before the kick gives one jump per three stuck seconds rather than one per
			// physics step.
			stuckTime = 0.0f;
			Vector3 v = rigidbody.velocity;
			v.y += jumpSpeed;
			rigidbody.velocity = v;
			Debug.Log("Jump");
		}

	}


	/// <summary>
	/// Wraps a point that leaves the map to the far side: x at or past ±15 jumps to ∓10, and z at
	/// or past ±30 jumps to ∓20, so (16, 0, 5) becomes (-10, 0, 5).
	/// </summary>
	Vector3 StayInBounds(Vector3 position) {
			// keep the position on the map
		if(position.x <= -15) { position.x = 10; }
		if(position.x >= 15) { position.x = -10; }
		if(position.z >= 30) { position.z = -20; }
		if(position.z <= -30) { position.z = 20; }
		
		return position;
	}
	
	
	void UpdateState() {
		target = FindNearestTargetInRadius(enemyScanRadius, enemyLayerMask);
	
		// Drawn up front but read only by the idle branch, as an offset of up to 5 units.
		Vector2 randomVec = Random.insideUnitCircle * 5.0f;
	
		if( target != null ) {
			state = State.flee;
			
			// flee approach
			Vector3 flee = transform.position - target.position;
			// For example, a person at the origin with an enemy at (3,0,4) gets direction
			// (-0.6,0,-0.8); with y forced to 0.5 and scaled by 10, the goal is (-6,5,-8).
			flee = flee.normalized;
			flee.y = 0.5f;
			targetPosition = transform.position + flee * 10.0f;
			
			EnsureTempTarget();
			tempTarget.position = StayInBounds(targetPosition);
			target = tempTarget;
		}
		else {
			target = FindNearestTargetInRadius(waypointScanRadius, waypointLayerMask);
			
			// When a house is in range it is chosen 70% of the time; otherwise the person wanders
			// near its current spot.
			if( target != null && Random.value < 0.7f ) {
				state = State.seekHouse;
					
				targetPosition = target.position;
	
				EnsureTempTarget();
				// move into bounds
				this.tempTarget.position = this.StayInBounds( targetPosition );
				target = tempTarget;
					
			}
			else {
				state = State.idle;
				
				EnsureTempTarget();
				this.targetPosition = this.StayInBounds( transform.position + new Vector3(randomVec.x, 0.0f, randomVec.y) );
				tempTarget.position = this.targetPosition;
				this.target = tempTarget;

			}
		}
	}
			
	Transform FindNearestTargetInRadius(float radius, LayerMask targetLayerMask) {
		// Calculate distance from me to any given target
		Vector3 position = this.transform.position;
	
		// Find targets
		Collider[] cols = Physics.OverlapSphere(transform.position, radius, targetLayerMask);
		
		// pick nearest target
		Collider nearest = null;
		// Starting at infinity lets the first collider always win; an empty overlap result leaves
		// nearest null, so the method returns null.
		float nearestDist = Mathf.Infinity;
		foreach(Collider col in cols) {
			float dist = Vector3.Distance(position, col.transform.position);
			
			if( dist < nearestDist ) {
				nearest = col;
				nearestDist = dist;
			}
		}
				
		// return target
		if( nearest != null ) { return nearest.transform; }
		
		// or null if we don't have one
		return null;
	}
	
	void UpdateFlee() {
		moveAgent.target = tempTarget;
	}
	
	void EnsureTempTarget() {
			if( this.tempTarget == null ) {
				GameObject obj = new GameObject("TempTarget");
				this.tempTarget = obj.transform;
			}
	}
	
	void OnDestroy() {
		if( this.tempTarget != null ) { Destroy(this.tempTarget.gameObject); }
	}
	
	void UpdateSeekHouse() {
		moveAgent.target = tempTarget;
	}

	void UpdateIdle() {
		moveAgent.target = tempTarget;
	}
}
