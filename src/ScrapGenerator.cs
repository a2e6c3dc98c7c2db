/*
 * Scatters a random number of scrap pieces around this object at startup. Each piece is a random
 * prefab with a random rotation, parented here and given the level's debris death effect.
 */
using UnityEngine;

public class ScrapGenerator : MonoBehaviour {
	public Transform[] scrapPrefabs;
	public int minAmount = 10, maxAmount = 10;
	public Vector3 extents = new Vector3(5.0f, 5.0f, 5.0f);
	public static ScrapGenerator instance;
	
	void Awake() {
		ScrapGenerator.instance = this;
	}
	
	// Use this for initialization
	void Start () {
		Generate( Random.Range(minAmount,maxAmount) );
	}
	
	public void Generate(int amount) {
		Vector3 c = this.transform.position;
		
		// Each piece spawns 0.25 units higher than the last, so ten pieces rise from 0 to 2.25
		// units above the centre.
		for(int i=0; i<amount; i++) {
			// Generate a random point within the bounds
			Vector3 p = c + new Vector3(
				Random.Range(-extents.x, extents.x),
				i*0.25f,
				Random.Range(-extents.z, extents.z));
			
			Quaternion r = Random.rotation;
			
			
			Transform piece =
				Instantiate(this.scrapPrefabs[Random.Range(0,this.scrapPrefabs.Length)], p, r) 
				as Transform;
			
			piece.parent = this.transform;
			// Every prefab needs a LifeMeter, since the result is used without a null check.
			LifeMeter meter = piece.GetComponent<LifeMeter>();
			
			meter.deathEffect = LevelController.instance.debrisSystem;
		}
	}
	
	// Update is called once per frame
	void Update () {	
	}
}
