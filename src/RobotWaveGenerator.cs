/*
 * Spawns robots in timed waves. Generate starts a coroutine that, for each robot, picks a random
 * spawn point, instantiates the prefab as a child of this object, sets it idle and active, gives
 * it the level's debris death effect, then waits interval seconds.
 */
using UnityEngine;
using System.Collections;

public class RobotWaveGenerator : MonoBehaviour {
	public Transform robotPrefab;
	public Transform[] spawnPoints;
	public float radius = 5.0f;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void Generate(int count, float interval) {
		StartCoroutine( DelayedGeneration(count, interval) );
	}
	
	
	IEnumerator DelayedGeneration(int count, float interval) {
		// With count 5 and interval 2, robots appear at 0, 2, 4, 6 and 8 seconds after Generate is
		// called.
		for(int i=0; i<count; i++) {
			Vector3 spawnLocation = this.spawnPoints[Random.Range(0, this.spawnPoints.Length)].position;
			
			Vector2 circle = Random.insideUnitCircle;
			// Adds up to one unit of horizontal jitter and lifts the robot one unit above the
			// spawn point.
			spawnLocation += new Vector3(circle.x, 1.0f, circle.y);
			
			Quaternion spawnRotation = Quaternion.Euler(0.0f, Random.value * 360.0f, 0.0f);
			
			Transform bot = Instantiate(robotPrefab, spawnLocation, spawnRotation) as Transform;
			bot.parent = this.transform;
			bot.GetComponent<RobotAI>().state = RobotAI.State.idle;
			bot.gameObject.SetActive(true);
			bot.GetComponent<LifeMeter>().deathEffect = LevelController.instance.debrisSystem;
			
			yield return new WaitForSeconds(interval);
		}
	}

	Transform FindInactive() {
		int n = this.transform.childCount;
		for(int i=0; i<n; i++) {
			Transform child = transform.GetChild(i);
			if( child.gameObject.activeSelf == false ) {
				return child;
			}
		}
		return null;
	}
}
