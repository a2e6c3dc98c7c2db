/*
 * Builds the scenes as code and registers them with the engine, together with the input settings
 * and a 1280 by 720 screen. Make, Text, Box and MainCamera are the shared helpers, and Foundry, in
 * the same partial class, uses them too.
 */
using UnityEngine;

/// <summary>
/// Builds the scenes in code, with just the objects and values that the scripts read, and registers
/// them as levels 0 (title), 1 (foundry) and 2 (sample cutscene).
/// </summary>
public static partial class Scenes {
	public static void Register() {
		// The index is what Engine.LoadLevel and Application.LoadLevel take; Program starts at 0
		// unless given another.
		Engine.levels[0] = Title;
		Engine.levels[1] = Foundry;
		Engine.levels[2] = SampleCutscene;
		Input.axes["Horizontal"] = new[] { KeyCode.LeftArrow, KeyCode.RightArrow };
		Input.axes["Vertical"] = new[] { KeyCode.DownArrow, KeyCode.UpArrow };
		// Both ends are KeyCode.None, so GetAxis gives 1 - 1 or 0 - 0, which is 0 whatever keys
		// are held.
		Input.axes["Mouse ScrollWheel"] = new[] { KeyCode.None, KeyCode.None };
		Input.buttons["Magnet"] = KeyCode.Space;
		Screen.width = 1280;
		Screen.height = 720;
	}

	/// <summary>
	/// The parent is set before the position, so position is local to parent, or world coordinates
	/// when parent is null.
	/// </summary>
	static GameObject Make(string name, Transform parent = null, Vector3 position = default(Vector3)) {
		GameObject obj = new GameObject(name);
		obj.transform.parent = parent;
		obj.transform.localPosition = position;
		return obj;
	}

	/// <summary>
	/// Engine's Show prints only texts with alpha above 0 and non-empty text, so escToSkip below,
	/// made with alpha 0, stays off screen until its alpha changes.
	/// </summary>
	static GUIText Text(string name, Transform parent, string text, float alpha = 1F) {
		GUIText guiText = Make(name, parent).AddComponent<GUIText>();
		guiText.text = text;
		guiText.color = new Color(1, 1, 1, alpha);
		return guiText;
	}

	static BoxCollider Box(GameObject obj, Vector3 center, Vector3 size, bool isTrigger = false) {
		BoxCollider box = obj.AddComponent<BoxCollider>();
		box.center = center;
		box.size = size;
		box.isTrigger = isTrigger;
		return box;
	}

	static Camera MainCamera(Vector3 position) {
		return Make("Main Camera", null, position).AddComponent<Camera>();
	}

	static void Title() {
		GameObject title = Make("Title Screen");
		title.AddComponent<CutsceneScheduler>();
		TitleController controller = title.AddComponent<TitleController>();
		controller.title = Text("Title", null, "Scrapyard Foundry");
		controller.songCredits = Text("SongCredits", null, "Music: placeholder");
		controller.blurb = Text("Blurb", null, "Save the survivors from the robots.");
		controller.clickToBegin = Text("ClickToBegin", null, "Click to begin");
		controller.subtitle = Text("Subtitle", null, "Placeholder subtitle");
		controller.escToSkip = Text("EscToSkip", null, "Esc to skip", 0F);
		MainCamera(new Vector3(0, 1, -10));
	}

	static void SampleCutscene() {
		GameObject director = Make("Cutscene");
		CutsceneScheduler scheduler = director.AddComponent<CutsceneScheduler>();
		scheduler.waypoints = new[] {
			Make("wp_rigid", null, new Vector3(4, 0.5F, 2)).transform,
			Make("wp_cam", null, new Vector3(0, 6, -12)).transform,
			Make("wp_cube", null, new Vector3(-4, 2, 3)).transform
		};
		// Euler(20, 0, 0) pitches this waypoint 20 degrees about x.
		scheduler.waypoints[1].rotation = Quaternion.Euler(20, 0, 0);
		SampleCutScene cutscene = director.AddComponent<SampleCutScene>();
		cutscene.myGuiText = Text("Caption", null, string.Empty);
		cutscene.myTransform = Make("Cube", null, new Vector3(-4, 2, -3)).transform;
		GameObject body = Make("Body", null, new Vector3(-2, 3, 0));
		cutscene.myRigidbody = body.AddComponent<Rigidbody>();
		Box(body, Vector3.zero, Vector3.one);
		Box(Make("Ground", null, new Vector3(0, -0.5F, 0)), Vector3.zero, new Vector3(40, 1, 40));
		MainCamera(new Vector3(0, 3, -10));
	}
}
