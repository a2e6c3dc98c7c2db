/*
 * Queues a test sequence on the sibling CutsceneScheduler when the scene starts: the text is
 * hidden, then messages, a rigidbody move, a camera move and a cube move are scheduled.
 */
using UnityEngine;

public class SampleCutScene : MonoBehaviour {
	public GUIText myGuiText;
	
	public Transform myTransform;
	public Rigidbody myRigidbody;
	private CutsceneScheduler s;
	
	void Awake() {
		s = GetComponent<CutsceneScheduler>();
	}
	
	void Start () {
		ScheduleCutScene();
		ScheduleUICutScene();
	}
	
	void Update () {
		// Space toggles Time.timeScale between 0 and 1, pausing or resuming scaled time.
		if( Input.GetKeyDown(KeyCode.Space) ) { Time.timeScale = (Time.timeScale == 0.0f ? 1.0f : 0.0f); Debug.Log("Timescale: " + Time.timeScale); }
	}
		
	void ScheduleUICutScene() {
	}
	
	void ScheduleCutScene() {
		myGuiText.enabled = false;
		
		s.ResetTimeFromNow(0.0f);
		
		s.Say(myGuiText, "Test message", 2.0f, 0.5f, 0.5f);
		s.MoveNoWait(myRigidbody, "wp_rigid", 3.0f, null);
		s.CamNoWait("wp_cam", 3.0f, Mathf.SmoothStep);
		s.SayNoWait(myGuiText, "Cam", 3.0f, 0.5f, 0.5f);
		s.Move(myTransform, "wp_cube", 3.0f, Mathf.SmoothStep);
		s.Say(myGuiText, "Stay", 2.0f, 0.5f, -1.0f);
	}
}
