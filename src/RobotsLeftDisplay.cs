using UnityEngine;

public class RobotsLeftDisplay : MonoBehaviour {
	private GUIText text;
	private float nextUpdate;
	
	// Use this for initialization
	void Start () {
		text = GetComponent<GUIText>();
	}
	
	// Update is called once per frame
	void Update () {
		// Refreshes the robot count text at most twice a second.
		if( Time.time > nextUpdate ) {
			int robots = RobotCounter.instance.robots;
			text.text = ""+robots;
			nextUpdate = Time.time + 0.5f;
		}
	}
}
