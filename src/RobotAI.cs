using UnityEngine;

/// <summary>
/// Hunts people in range, otherwise wanders near houses, and hurts cuttable objects it touches.
/// </summary>
public class RobotAI : MonoBehaviour {
	private CharacterMovementAgent moveAgent;
	public Transform target;
	public Vector3 targetPosition;
	public float minHeartbeat = 3.0f, maxHeartbeat = 6.0f;
	public float magnetization;
	public enum State {idle, seekHuman, seekHouse};
	public State state;

	float nextHeartbeatTime;

	// robots will go after any of these hman objects
	public LayerMask enemyLayerMask;
	bool attacking;
	
	// robots will go after any of these waypoint objects
	public LayerMask waypointLayerMask;
	
	// temporary target if we need to wander somewhere
	Transform tempTarget;
	
	// Layer of things we can cut when bumping into
	public LayerMask cuttableLayerMask;

	// radius for scanning for humans (last added building or robots)
	public float enemyScanRadius = 30.0f;
	
	// radius for scanning for activity zones (houses)
	public float waypointScanRadius = 100.0f;

	float groundedTime;

	// Damage per second when we bump into cuttable objects
	public float damageRate = 10.0f;

	// Use this for initialization	
	void Start () {
		moveAgent = GetComponent<CharacterMovementAgent>();
	}
	
	// Update is called once per frame
	void Update () {
		if( Time.time >= nextHeartbeatTime ) {
			nextHeartbeatTime = Time.time + Random.Range(minHeartbeat, maxHeartbeat);		
		
			// Every a few seconds, reconsider our goal
			UpdateState();
		}
	
		// Decay the magnetization over time
		magnetization -= Time.deltaTime * 0.5f;	
		// Magnetization drops 0.5 per second and never goes below zero.
		if( magnetization < 0.0f ) { magnetization = 0.0f; }
	
	
		// Mark if we have been on the ground for a while
		bool grounded = magnetization < 0.25f;
		if( grounded ) {
			this.groundedTime += Time.deltaTime;
		}
		else {
			this.groundedTime = 0.0f;
		}

		// If we haven't been grounded, make sure we dont' move
		if( groundedTime > 2.0f ) {
			// While grounded, tilt on X and Z is locked; otherwise all constraints are cleared so
			// the body can tumble freely.
			rigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;

			// Update our AI			
			if( state == State.seekHuman ) { UpdateSeekHuman();	}
			else if( state == State.seekHouse ) {	UpdateSeekHouse(); }
			else if( state == State.idle ) { UpdateIdle();	}
		}
		else {
			// Stop moving
			moveAgent.target = null;
			rigidbody.constraints = 0;
		}
		
		// A robot that is almost stopped counts as attacking.
		attacking = moveAgent.actualSpeed < 0.5f;
	}
		
	void UpdateState() {
		// A person in range ends the choice at once; the robot chases the person's own transform,
		// not a temp target.
		target = FindNearestTargetInRadius(enemyScanRadius, enemyLayerMask);
		
		if( target != null ) {
			state = State.seekHuman;
			return;
		}
		

		Vector2 randomVec = Random.insideUnitCircle * 10.0f;		
		
		target = FindNearestTargetInRadius(waypointScanRadius, waypointLayerMask);

		
		if( target != null ) {
			state = State.seekHouse;
			// The wander point is scattered up to 10 units around the house, so robots don't all
			// pile onto one spot.
			targetPosition = target.position + new Vector3(randomVec.x, 0.0f, randomVec.y);
						
			EnsureTempTarget();
			tempTarget.position = targetPosition;
			target = tempTarget;
		}
		else {
			state = State.idle;
			
			EnsureTempTarget();
			targetPosition = transform.position + new Vector3(randomVec.x, 0.0f, randomVec.y);
			tempTarget.position = targetPosition;
			target = tempTarget;
		}
	}
			
	Transform FindNearestTargetInRadius(float radius, LayerMask targetLayerMask) {
		// Calculate distance from me to any given target
		Vector3 position = this.transform.position;
	
		// Find targets
		Collider[] cols = Physics.OverlapSphere(transform.position, radius, targetLayerMask);
		
		// pick nearest target
		Collider nearest = null;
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

	void UpdateSeekHuman() {
		moveAgent.target = target;
	}

	/// <summary>
	/// Made once per robot and reused; later calls only move it.
	/// </summary>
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
		this.moveAgent.target = this.tempTarget;
	}
	
	void OnTriggerStay(Collider other) {
		// Checks the other object's layer bit against cuttableLayerMask.
		if( (1 << other.gameObject.layer & this.cuttableLayerMask) != 0 ) {
			
			LifeMeter life = other.GetComponent<LifeMeter>();
			if( life != null ) {
				// Contact drains damageRate per second, on top of the one-off damageRate hit on
				// entry.
				life.DeltaLife(-this.damageRate * Time.deltaTime);
			}
		}
	}	
	
	void OnTriggerEnter(Collider other) {
		if( (1 << other.gameObject.layer & this.cuttableLayerMask) != 0 ) {
			
			LifeMeter life = other.GetComponent<LifeMeter>();
			if( life != null ) {
				life.DeltaLife(-this.damageRate);
			}
		}
	}
}
