// Stand-in for the Unity engine: the frame loop, levels, time, input, screen and log. Engine is the
// host's side: the example registers its scene builders in levels and runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	public static class Engine {
		public const float frameTime = 1F / 60F, fixedTime = 0.02F;
		public static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Component> components = new List<Component>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<KeyValuePair<double, Object>> destroys = new List<KeyValuePair<double, Object>>();
		internal static double time, fixedStepTime;
		internal static float deltaTime;
		internal static int frame;
		static int pendingLevel = -1;
		static string shownText;

		internal static List<T> Live<T>() where T : Component {
			return components.OfType<T>().Where(c => !c.destroyed && c.gameObject.activeInHierarchy).ToList();
		}

		public static void LoadLevel(int level) {
			// Each root takes its children with it.
			foreach (GameObject obj in objects.Where(o => o.transform.parent == null)) {
				obj.MarkDestroyed();
			}
			objects.Clear();
			components.Clear();
			coroutines.Clear();
			destroys.Clear();
			Physics.contacts.Clear();
			levels[level]();
		}

		internal static void RequestLevel(int level) {
			pendingLevel = level;
		}

		/// <summary>Runs seconds of frames (at least one) with keys held.</summary>
		public static void Run(float seconds, params KeyCode[] keys) {
			int frames = Math.Max(1, (int)Math.Round(seconds / frameTime));
			for (int i = 0; i < frames; i++) {
				Frame(keys);
			}
		}

		static void Frame(IEnumerable<KeyCode> keys) {
			frame++;
			Input.Hold(keys);
			deltaTime = frameTime * Time.timeScale;
			time += deltaTime;
			List<MonoBehaviour> behaviours = Live<MonoBehaviour>();
			// Awake runs here, at the start of the first frame in which the behaviour is live,
			// while Unity calls Awake as soon as a component is added to an active object.
			foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.awoken)) {
				behaviour.awoken = true;
				behaviour.SendMessage("Awake");
			}
			foreach (MonoBehaviour behaviour in behaviours.Where(b => b.enabled && !b.started)) {
				behaviour.started = true;
				behaviour.SendMessage("Start");
			}
			while (fixedStepTime + fixedTime <= time) {
				fixedStepTime += fixedTime;
				deltaTime = fixedTime;
				Send("FixedUpdate");
				Physics.Step();
			}
			deltaTime = frameTime * Time.timeScale;
			Send("Update");
			foreach (Coroutine coroutine in coroutines.ToList()) {
				MonoBehaviour owner = coroutine.owner;
				if (owner.destroyed || !owner.gameObject.activeInHierarchy) {
					coroutine.done = true;
				} else if (!coroutine.done && coroutine.frame < frame && time >= coroutine.resumeAt) {
					Resume(coroutine);
				}
			}
			coroutines.RemoveAll(c => c.done);
			foreach (KeyValuePair<double, Object> due in destroys.Where(d => d.Key <= time).ToList()) {
				destroys.Remove(due);
				GameObject obj = due.Value as GameObject;
				if (obj != null) {
					obj.transform.parent?.children.Remove(obj.transform);
				}
				due.Value.MarkDestroyed();
			}
			objects.RemoveAll(o => o.destroyed);
			components.RemoveAll(c => c.destroyed);
			if (pendingLevel >= 0) {
				int level = pendingLevel;
				pendingLevel = -1;
				LoadLevel(level);
			}
			Show();
		}

		static void Send(string message) {
			foreach (MonoBehaviour behaviour in Live<MonoBehaviour>()) {
				if (behaviour.enabled && behaviour.started && behaviour.gameObject.activeInHierarchy) {
					behaviour.SendMessage(message);
				}
			}
		}

		internal static void Resume(Coroutine coroutine) {
			if (!coroutine.routine.MoveNext()) {
				coroutine.done = true;
				return;
			}
			coroutine.frame = frame;
			WaitForSeconds wait = coroutine.routine.Current as WaitForSeconds;
			coroutine.resumeAt = wait == null ? 0 : time + wait.seconds;
		}

		// The renderer's stand-in: prints the text on screen whenever it changes.
		static void Show() {
			string text = string.Join(" | ", Live<GUIText>()
				.Where(t => t.enabled && t.color.a > 0 && !string.IsNullOrEmpty(t.text))
				.Select(t => t.name + ": " + t.text.Replace("\n", " / ")));
			if (text != shownText) {
				shownText = text;
				Console.WriteLine("[" + Time.time.ToString("F2") + "] " + text);
			}
		}
	}

	public static class Time {
		public static float timeScale = 1F;

		public static float time {
			get { return (float)Engine.time; }
		}

		public static float deltaTime {
			get { return Engine.deltaTime; }
		}
	}

	public static class Application {
		public static void LoadLevel(int index) {
			Engine.RequestLevel(index);
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine(message);
		}

		public static void LogWarning(object message) {
			Console.WriteLine(message);
		}
	}

	public static class Screen {
		/// <summary>
		/// These are settable here so the scenes can fix a size; in Unity, Screen.width and
		/// Screen.height are read only.
		/// </summary>
		public static int width { get; set; }
		public static int height { get; set; }
	}

	public enum KeyCode { None, Space, Escape, UpArrow, DownArrow, LeftArrow, RightArrow, P, X, Z, Mouse0 }

	public static class Input {
		/// <summary>The project's input settings: axes by name as (negative, positive) keys, buttons by name.</summary>
		public static readonly Dictionary<string, KeyCode[]> axes = new Dictionary<string, KeyCode[]>();
		public static readonly Dictionary<string, KeyCode> buttons = new Dictionary<string, KeyCode>();
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), heldBefore = new HashSet<KeyCode>();

		internal static void Hold(IEnumerable<KeyCode> keys) {
			heldBefore = held;
			held = new HashSet<KeyCode>(keys);
		}

		public static bool GetKey(KeyCode key) {
			return held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key) {
			return held.Contains(key) && !heldBefore.Contains(key);
		}

		public static bool GetMouseButtonDown(int button) {
			return GetKeyDown(KeyCode.Mouse0 + button);
		}

		public static bool GetButton(string buttonName) {
			return GetKey(buttons[buttonName]);
		}

		public static float GetAxis(string axisName) {
			KeyCode[] keys = axes[axisName];
			// This gives -1, 0 or 1 at once, while Unity's GetAxis eases keyboard axes toward
			// those values by the axis's sensitivity and gravity.
			return (GetKey(keys[1]) ? 1F : 0F) - (GetKey(keys[0]) ? 1F : 0F);
		}
	}
}
