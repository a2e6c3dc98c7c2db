/*
 * Holds a life value. On the first frame it is at or below zero, it emits a death burst,
 * deactivates the object and queues its destruction a second later.
 */
using UnityEngine;

public class LifeMeter : MonoBehaviour
{
	public float life;
	public float maxLife;

	public ParticleSystem deathEffect;
	public int deathEmissionCount = 100;
	
	private void Start() {
		
	}
	
	private void Update() {
		if (life <= 0) {
			if (deathEffect != null) {
				deathEffect.transform.position = transform.position;
				deathEffect.Emit(deathEmissionCount);
			}
			
			Destroy(gameObject, 1.0f);
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Unity also calls a method named Reset in the editor when the component is added or reset.
	/// </summary>
	public void Reset() {
		life = maxLife;
	}

	public void DeltaLife(float delta) {
		life += delta;
		
		if (deathEffect != null && delta < 0) {
			// Example: a delta of -2.3 emits 3 particles. Healing adds life with no cap at
			// maxLife.
			int emissionCount = Mathf.CeilToInt(Mathf.Abs(delta));
			
			deathEffect.transform.position = transform.position;
			deathEffect.Emit(emissionCount);
		}
	}
}
