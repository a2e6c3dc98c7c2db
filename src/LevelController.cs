/*
 * Runs the wave loop. Each wave's cutscene loads a LevelDef, plays intro captions through the
 * CutsceneScheduler on the same GameObject, then reveals the HUD and asks the RobotWaveGenerator
 * for robots. Update then watches the shared robot and people counters. A win runs a victory
 * sequence that adds scraps, bumps the level number and schedules the next cutscene. A loss shows
 * a screen that stays until Esc reloads scene 0. The scheduler cursor is reset at the start of
 * each sequence so its offsets count from that moment.
 */
using UnityEngine;

/// <summary>
/// Per-wave settings. Waves past the end of levelDefs reuse the last entry.
/// </summary>
[System.Serializable]
public class LevelDef
{
	public int scraps;
	public int robotCount = 3;
	public float robotInterval = 5.0f;
}

public class LevelController : MonoBehaviour
{
	public LevelDef[] levelDefs;
	
	private LevelDef level;
	public RobotWaveGenerator roboGen;
	public GameObject guiRoot;
	public static LevelController instance;
	public ParticleSystem bloodSystem;
	public ParticleSystem debrisSystem;

	public GUIText subtitle;
	public Transform hud;
	public Transform victoryPanel;
	public GUITexture overlay;
	
	private CutsceneScheduler s;
	private bool botCheckStarted = false;
	
	/// <summary>
	/// Overwritten from the LevelDef in each StartCutscene, so inspector values never reach
	/// spawning.
	/// </summary>
	public int robotCount = 10;
	public float robotInterval = 3.0f;
	public int levelNumber = 1;
	
	/// <summary>
	/// Assigned in Awake so the instance and the scheduler exist before any Start, including this
	/// class's own Start, which begins the cutscene.
	/// </summary>
	private void Awake() {
		instance = this;
		s = GetComponent<CutsceneScheduler>();
	}

	private void Start() {
		StartCutscene();
	}
	
	private LevelDef GetCurrentLevelDef() {
		int index = levelNumber - 1;
		// Example: levelNumber 5 with three defs gives index 4, clamped to 2.
		if (index >= levelDefs.Length) {
			index = levelDefs.Length - 1;
		}
		
		return levelDefs[index];
	}

	private void StartCutscene() {
		level = GetCurrentLevelDef();
		robotCount = level.robotCount;
		robotInterval = level.robotInterval;
		
		// Cancels steps still pending from the previous sequence before the cursor is rewound.
		s.StopAllCoroutines();
		
		RobotCounter.instance.robots = robotCount;
		
		s.ResetTimeFromNow();
		botCheckStarted = false;
		
		subtitle.gameObject.SetActive(false);
		hud.gameObject.SetActive(false);
		
		victoryPanel.gameObject.SetActive(true);
		GUIText victoryTitle = victoryPanel.Find("MainTitle").GetComponent<GUIText>();
		GUIText victorySubtitle = victoryPanel.Find("Subtitle").GetComponent<GUIText>();
		
		// Cleared so the previous wave's text does not linger until the delayed captions replace
		// it.
		victoryTitle.text = string.Empty;
		victorySubtitle.text = string.Empty;
		
		// No fade-in and a hold of 5 - 0 - 5 = 0, so the title appears at once and fades out over
		// 5 s. NoWait leaves the cursor at 0 so the following steps overlap it.
		s.SayNoWait(victoryTitle, "Wave " + levelNumber, 5, 0f, 5f);
		
		if (levelNumber == 1) {
			s.SayNoWait(victorySubtitle, "Use the electromagnetic crane\nto defend the survivors.", 5, 0f, 5.0f);
			
			overlay.gameObject.SetActive(true);
			overlay.color = Color.white;
			// A 6-second fade starting at offset 0 advances the offset to 6. The first caption
			// therefore starts at 6, and the HUD and spawning arrive at 24.
			s.Fade(overlay, Color.clear, 6.0f);
			
			s.Say(subtitle, "Arrow Keys: Move Crane", 5, 0.5f, 0.5f);
			s.Wait(1.0f);
			s.Say(subtitle, "Hold Spacebar: Magnet", 5, 0.5f, 0.5f);
			s.Wait(1.0f);
			s.Say(subtitle, "Z and X: Zoom    P: Pause    Esc: Quit", 5, 0.5f, 0.5f);
		} else {
			// The cursor goes to 3, then to 4 after the shared Wait below, so the HUD and spawning
			// arrive at 4 s.
			s.SayNoWait(victorySubtitle, "" + robotCount + " killer robots incoming...", 5, 0f, 5.0f);
			s.Wait(3f);
		}
		
		s.Wait(1.0f);
		
		// Activate does not move the cursor, and Run's default duration of 0 fires GenerateBots at
		// the same offset.
		s.Activate(hud.gameObject);
		s.Run(GenerateBots);
	}
	
	private void GenerateBots() {
		RobotCounter.instance.robots = robotCount;
		
		roboGen.Generate(robotCount, robotInterval);
		botCheckStarted = true;
	}
	
	private void Update() {
		if (Input.GetKeyDown(KeyCode.P)) {
			TogglePause();
		}
		
		if (Input.GetKeyDown(KeyCode.Escape)) {
			// A pause would otherwise carry over into the loaded level.
			Time.timeScale = 1;
			Application.LoadLevel(0);
		}

		// The flag goes false before either sequence starts, so each can fire only once per wave,
		// and a wave that ends with no people left is lost even if the last robot went with them.
		if (botCheckStarted) {
			if (RobotCounter.instance.robots <= 0 && PeopleCounter.instance.people > 0) {
				botCheckStarted = false;
				StartVictory();
			}
			
			if (PeopleCounter.instance.people <= 0) {
				botCheckStarted = false;
				StartLoss();
			}		
		}
	}
	
	/// <summary>
	/// Timeline with scraps: both titles at 0, scraps and their caption at 5, the level increment
	/// at 10, the next cutscene at 11. Without scraps: increment at 5, cutscene at 6. The increment
	/// lands a second earlier, so the new cutscene reads the next LevelDef.
	/// </summary>
	private void StartVictory() {
		s.ResetTimeFromNow();
		botCheckStarted = false;
		
		victoryPanel.gameObject.SetActive(true);
		GUIText victoryTitle = victoryPanel.Find("MainTitle").GetComponent<GUIText>();
		GUIText victorySubtitle = victoryPanel.Find("Subtitle").GetComponent<GUIText>();
		
		s.SayNoWait(victoryTitle, "All robots defeated.", 5);
		s.Say(victorySubtitle, "Wave " + levelNumber + " succeeded.", 5);
		
		if (level.scraps > 0) {
			s.Run(GenerateMoreScraps);
			s.Say(subtitle, "Adding " + level.scraps + " scraps...", 5);
		}
		
		s.Run(IncrementLevel);

		s.Wait(1.0f);
		s.Run(StartCutscene);
	}
	
	private void GenerateMoreScraps() {
		ScrapGenerator.instance.Generate(level.scraps);
	}
	
	private void IncrementLevel() {
		levelNumber++;
	}
	
	/// <summary>
	/// Sets the text directly instead of through the scheduler, and nothing clears it afterwards.
	/// The screen stays until Escape reloads.
	/// </summary>
	private void StartLoss() {
		s.ResetTimeFromNow();
		botCheckStarted = false;
		
		victoryPanel.gameObject.SetActive(true);
		GUIText victoryTitle = victoryPanel.Find("MainTitle").GetComponent<GUIText>();
		GUIText victorySubtitle = victoryPanel.Find("Subtitle").GetComponent<GUIText>();
		
		victoryTitle.fontSize = 40;
		victoryTitle.color = Color.white;
		victorySubtitle.color = Color.white;
		
		victoryTitle.text = "All humans exterminated.";
		victorySubtitle.text = "Wave " + levelNumber + " successful.\nFoundry liberated from humans.";
		subtitle.gameObject.SetActive(true);
		subtitle.text = "Esc to restart";
		subtitle.color = Color.white;
		subtitle.fontSize = 20;

		victoryTitle.enabled = true;
		victorySubtitle.enabled = true;
		subtitle.enabled = true;
	}
	
	/// <summary>
	/// Pausing sets 0.001 rather than 0, and the 0.01 threshold tells the two states apart.
	/// Scheduler delays use scaled time, so a pending 1 s step would take 1000 real seconds while
	/// paused.
	/// </summary>
	private void TogglePause() {
		if (Time.timeScale < 0.01f) {
			Time.timeScale = 1;
			guiRoot.SetActive(true);
		}
		else {
			Time.timeScale = 0.001f;
			guiRoot.SetActive(false);
		}
	}
}
