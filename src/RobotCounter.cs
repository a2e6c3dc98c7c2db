using UnityEngine;

/// <summary>
/// Holds the robot count other scripts change, such as Vat when a robot melts; it does no counting
/// itself.
/// </summary>
public class RobotCounter: MonoBehaviour {
	public int robots;
	public static RobotCounter instance;

	void Awake() {
		RobotCounter.instance = this;
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
