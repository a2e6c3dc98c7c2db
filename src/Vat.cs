/*
 * Melts objects on the meltMask layers that enter its trigger. It emits splash particles scaled by
 * the body's mass, marks any LifeMeter dead and decrements the robot count for robots. A coroutine
 * then removes the object in two half-second steps.
 */
using UnityEngine;
using System.Collections;

public class Vat : MonoBehaviour {
	public LayerMask meltMask;
	public ParticleSystem splashEffect;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnTriggerEnter(Collider hit) {
		if( (meltMask.value  & (1 << hit.gameObject.layer)) != 0) {
			LifeMeter l = hit.GetComponent<LifeMeter>();
			// Setting life to -10 below makes a second entry skip this block.
			if( l == null || l.life > 0 ) { // avoid doing this twice
				
				this.splashEffect.transform.position = hit.transform.position;
				// The particle count is the mass truncated, so a mass of 2.7 emits 2 particles.
				this.splashEffect.Emit((int)hit.attachedRigidbody.mass);
				
				Debug.Log("vat melting: " + hit.name );
				StartCoroutine(DelayedDestroy(hit));
				
				if( l != null ) {
					l.life = -10.0f;
					
					// decrement count of robots if we can
					if( hit.GetComponent<RobotAI>() != null ) {
						RobotCounter.instance.robots--;
					}
				}
				
			}
		}
	}

	IEnumerator DelayedDestroy(Collider hit) {
		hit.enabled = false;
		yield return new WaitForSeconds(0.5f);
		
		// The object is moved far off the map first, then deactivated half a second later.
		hit.transform.position = new Vector3(-10000.0f, -10000.0f, -10000.0f);
		
		yield return new WaitForSeconds(0.5f);
		
		if( hit.gameObject.activeSelf ) {
			hit.gameObject.SetActive(false);
		}
	}
	
}
