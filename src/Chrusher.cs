/*
 * Runs a press through the cycle open, closing, closed, opening, with one coroutine driving the
 * jaws. A collider whose layer is in triggerLayerMask that stays in the trigger while open sets a
 * flag, and Update then starts StartTrigger. While closed, OnTriggerStay kills bodies with a
 * LifeMeter or removes debris, adding each body's mass to scrapMass. After closedDuration,
 * CreateScrap turns that mass into one cube and clears it. The eyes show a material chosen by the
 * current state.
 */
using UnityEngine;
using System.Collections;

public class Chrusher : MonoBehaviour {
	public enum State { open, closing, closed, opening }; // Stateful? I know...

	public Transform jaw1;
	public Transform jaw2;
	public Vector3 jaw1Open;
	public Vector3 jaw1Closed;
	public Vector3 jaw2Open;
	public Vector3 jaw2Closed;
	public float openDuration;
	public float closingDuration;
	public float closedDuration;
	public float openingDuration;
	
	public LayerMask triggerLayerMask;
	
	public Transform compressedCubePrefab;
	public Transform scrapsContainer;
	
	public State state = State.open;
	
	public float initialTriggerDelay = 0;
	
	public MeshRenderer[] eyes;
	public Material[] eyeStateMaterials;
	
	public float scrapMass = 0;
	
	private bool triggered = false;
	
	public Transform scrapSpawnPosition;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if (triggered && state == State.open) {
			StopAllCoroutines();
			StartCoroutine(StartTrigger());
		}

		// Indexed by enum order: open 0, closing 1, closed 2, opening 3, so the array needs four
		// entries in that order.
		Material material = eyeStateMaterials[(int)state];
		foreach (MeshRenderer eye in eyes) {
			if (eye.sharedMaterial != material) eye.sharedMaterial = material;
		}
	}
	
	void OnTriggerStay(Collider collider) {
		// Layer bit test: a collider on layer 8 checks bit value 256 of the mask.
		if ((triggerLayerMask.value & (1 << collider.gameObject.layer)) != 0) {
			// If open and not already triggered, transition to triggered state
			if (state == State.open && triggered == false) {
				triggered = true;
			}

			// If closed, crush all the things!
			else if (state == State.closed) {
				LifeMeter lifeMeter = collider.GetComponent<LifeMeter>();
				// Bodies already at zero life or below are skipped, so setting life to -10 below
				// stops the same body adding its mass again on later stays.
				if (lifeMeter != null && lifeMeter.life <= 0) return;
				Debug.Log("crush melting: " + collider.name);
				
				if (lifeMeter != null) {
					lifeMeter.life = -10;
					if (collider.GetComponent<RobotAI>() != null) { // Yeah, this is ugly
						RobotCounter.instance.robots -= 1;
					}
				} else {
					// Debris with no LifeMeter has nothing to mark it; its collider is disabled at
					// once, so its mass is taken only once.
					StartCoroutine(DelayedDestroy(collider));
				}
				
				// Needs a Rigidbody attached to the collider.
				scrapMass += collider.attachedRigidbody.mass;
			}
		}
	}
	
	IEnumerator StartTrigger() {
		// Setting closing before the delay means Update sees the state is no longer open and won't
		// restart the coroutine.
		state = State.closing;
		yield return new WaitForSeconds(initialTriggerDelay);
		
		float startTime = Time.time;
		float endTime = startTime + closingDuration;
		while (Time.time < endTime) {
			float factor = (Time.time - startTime) / closingDuration;
			jaw1.localPosition = Vector3.Lerp(jaw1Open, jaw1Closed, factor);
			jaw2.localPosition = Vector3.Lerp(jaw2Open, jaw2Closed, factor);
			yield return 0;
		}
		state = State.closed;
		// The loop ends with factor below 1, so the closed positions are set exactly here.
		jaw1.localPosition = jaw1Closed;
		jaw2.localPosition = jaw2Closed;
		
		yield return new WaitForSeconds(closedDuration);
		
		CreateScrap();
		
		state = State.opening;
		
		startTime = Time.time;
		endTime = startTime + openingDuration;
		while (Time.time < endTime) {
			float factor = (Time.time - startTime) / openingDuration;
			jaw1.localPosition = Vector3.Lerp(jaw1Closed, jaw1Open, factor);
			jaw2.localPosition = Vector3.Lerp(jaw2Closed, jaw2Open, factor);
			yield return 0;
		}
		jaw1.localPosition = jaw1Open;
		jaw2.localPosition = jaw2Open;
		// Cleared only once fully open, so a body still inside sets it again on its next stay and
		// starts a new cycle.
		triggered = false;
		
		state = State.open;
	}
	
	void CreateScrap() {
		if (scrapMass > 0.2f) {
			Transform scrapInstance = Instantiate(compressedCubePrefab, scrapSpawnPosition.transform.position, Quaternion.identity) as Transform;
			// Roughly a cube root: scrapMass 8 gives a size of about 1.99, mass 6 and maxLife 80.
			// Size is capped at 20 and mass at 400. At 0.2 or less no cube is made, but the mass
			// is still cleared.
			float diam = Mathf.Pow(scrapMass, 0.33f);
			diam = Mathf.Min(20f, diam);
			scrapInstance.localScale = Vector3.one * diam;
			float newMass = scrapMass * 0.75f;
			newMass = Mathf.Min(400, newMass);
			scrapInstance.rigidbody.mass = newMass;
			scrapInstance.parent = scrapsContainer;
		
			LifeMeter lifeMeter = scrapInstance.GetComponent<LifeMeter>();
			float maxLife = scrapMass * 10f;
			lifeMeter.maxLife = maxLife;
			lifeMeter.Reset();
			lifeMeter.deathEffect = LevelController.instance.debrisSystem;
		}
		scrapMass = 0;
	}
	
	IEnumerator DelayedDestroy(Collider hit) {
		hit.enabled = false;
		yield return new WaitForSeconds(0.5f);
		// The object is moved far away first and deactivated another half second later; the
		// activeSelf check stops the robot count dropping for an object that is already inactive.
		hit.transform.position = new Vector3(-10000, -10000, -10000);
		yield return new WaitForSeconds(0.5f);
		if (hit.gameObject.activeSelf) {
			if (hit.GetComponent<RobotAI>() != null) { // Yeah, this is ugly
				RobotCounter.instance.robots -= 1;
			}
			hit.gameObject.SetActive(false);
		}
	}
}
