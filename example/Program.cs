using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Loads LEVEL (default 0), then runs each input line `SECONDS [KEY ...]` with those keys held and
/// prints where the camera is.
/// </summary>
public static class Program {
	public static void Main(string[] args) {
		Scenes.Register();
		Engine.LoadLevel(args.Length > 0 ? int.Parse(args[0]) : 0);
		string line;
		while ((line = Console.ReadLine()) != null) {
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) {
				continue;
			}
			KeyCode[] keys = words.Skip(1).Select(Enum.Parse<KeyCode>).ToArray();
			Engine.Run(float.Parse(words[0], CultureInfo.InvariantCulture), keys);
			Console.WriteLine("[" + Time.time.ToString("F2") + "] camera at " + Camera.main.transform.position);
		}
	}
}
