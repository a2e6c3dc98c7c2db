/*
 * Runs the title screen. The first mouse click builds a scheduled intro on the CutsceneScheduler
 * that fades out the title texts, shows three subtitles and ends by loading scene index 1.
 * Pressing Escape after the click stops this component's coroutines and loads that scene at once.
 */
using UnityEngine;

public class TitleController : MonoBehaviour {
	
	private CutsceneScheduler s;

	public GUIText title, songCredits, blurb, clickToBegin, subtitle;
	public GUIText escToSkip;

	bool cutsceneStarted;

	
	// Use this for initialization
	void Start () {
		s = GetComponent<CutsceneScheduler>();

	}

	// Update is called once per frame
	void Update () {
		// if we've clicked, start the blurb
		if( !cutsceneStarted && Input.GetMouseButtonDown(0) ) {		
			StartCutscene();
		}
		
		
		// catch escape
		if( cutsceneStarted && Input.GetKeyDown(KeyCode.Escape) ) {
			// kill cutscene
			StopAllCoroutines();
			
			StartNextLevel();
			return;
		}
	}
	
	void StartCutscene() {
		this.cutsceneStarted = true;
		
		s.ResetTimeFromNow(0.0f);
		
		// White with zero alpha, so faded texts keep their colour but vanish; the subtitle also
		// starts from this invisible colour.
		Color t = Color.white;
		t.a = 0.0f;
		
		subtitle.color = t;
		
		s.FadeNoWait(title, t, 0.5f);
		s.FadeNoWait(songCredits, t, 0.5f);
		s.FadeNoWait(clickToBegin, t, 0.5f);
		
		s.Fade(blurb, Color.clear, 3.0f);
		
		s.FadeNoWait(escToSkip, Color.gray, 1.0f);
		
		s.Say(subtitle, "You are barely surviving\nthe robot uprising...", 6.0f, 1.0f, 1.0f);
		s.Wait(0.5f);
		s.Say(subtitle, "...hiding in a metal scrapyard\nwith a few companions.", 6.0f, 1.0f, 1.0f);
		s.Wait(0.5f);
		s.Say(subtitle, "But your time has run out.\nThe robots are approaching....", 8.0f, 1.0f, 3.0f);
		
		// Queued on the scheduler's timeline after the subtitles.
		s.Run(StartNextLevel, 0.0f);
	}
	
	void StartNextLevel() {
		Application.LoadLevel(1);
	}
}
