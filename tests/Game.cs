using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine's state is global, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Loads the example's scenes and runs their frames, keeping what they print.</summary>
static class Game {
	public static float start;

	public static void Load(int level) {
		Time.timeScale = 1;
		UnityEngine.Random.seed = 1;
		Scenes.Register();
		Engine.LoadLevel(level);
		start = Time.time;
	}

	/// <summary>Runs the frames and returns what they printed.</summary>
	public static string Run(float seconds, params KeyCode[] keys) {
		return Output(() => Engine.Run(seconds, keys));
	}

	public static string Output(Action action) {
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try {
			action();
		} finally {
			Console.SetOut(console);
		}
		return output.ToString();
	}

	public static T Find<T>(string name) where T : Component {
		return GameObject.Find(name).GetComponent<T>();
	}

	/// <summary>The time, from the load, of the printed line that holds text.</summary>
	public static float TimeOf(string output, string text) {
		string line = output.Split('\n').First(l => l.Contains(text));
		return float.Parse(line.Substring(1, line.IndexOf(']') - 1), System.Globalization.CultureInfo.InvariantCulture) - start;
	}

	/// <summary>Loads the foundry, waits for wave 1's three robots and drops them over the vat.</summary>
	public static Transform DropFirstWaveIntoTheVat() {
		Load(1);
		Run(34.1F);
		Transform robots = LevelController.instance.roboGen.transform;
		for (int i = 0; i < 3; i++) {
			robots.GetChild(i).position = new Vector3(18, 6.5F, 0);
		}
		return robots;
	}

	/// <summary>Waits for the first robot of wave 1, which stands still for 2 s after it lands.</summary>
	public static Transform FirstRobot() {
		Load(1);
		Run(24.1F);
		return LevelController.instance.roboGen.transform.GetChild(0);
	}
}
