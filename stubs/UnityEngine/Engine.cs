// Stand-in for the Unity engine: the frame loop that runs the scripts, with Application, Time, Input,
// Screen, PlayerPrefs and Debug. The program that hosts the scripts builds the scenes and calls Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<Object> destroyQueue = new List<Object>();
		static List<Coroutine> waitingFrame = new List<Coroutine>(), waitingFixed = new List<Coroutine>();
		static Dictionary<string, GameObject> assets = new Dictionary<string, GameObject>();
		static Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
		internal static int pendingLevel = -1;
		public static bool quit;
		public static int frameCount;
		public static Action<string> log = Console.WriteLine;

		/// <summary>The builder that Application.LoadLevel(index) runs.</summary>
		public static void AddScene(int index, Action build) { scenes[index] = build; }

		/// <summary>Takes a built hierarchy out of the scene as a prefab: it runs nothing and survives loads.</summary>
		public static GameObject Asset(GameObject root)
		{
			foreach (Transform t in root.GetComponentsInChildren<Transform>()) {
				t.gameObject.asset = true;
				objects.Remove(t.gameObject);
			}
			assets[root.name] = root;
			return root;
		}

		internal static GameObject FindAsset(string name) { return assets[name]; }

		/// <summary>Ends everything and loads the given scene.</summary>
		public static void Start(int scene)
		{
			foreach (GameObject g in objects) g.destroyed = true;
			objects.Clear();
			waitingFrame.Clear();
			waitingFixed.Clear();
			destroyQueue.Clear();
			Network.Disconnect();
			frameCount = 0;
			quit = false;
			Input.Clear();
			GUI.Reset();
			Build(scene);
		}

		internal static bool building;

		static void Build(int scene)
		{
			Application.loadedLevel = scene;
			Network.sceneViews = 0;
			building = true;
			try {
				scenes[scene]();
			} finally {
				building = false;
			}
		}

		internal static void Register(GameObject g) { if (!g.asset) objects.Add(g); }

		internal static void Awake(Component c) { if (c is MonoBehaviour) Invoke((MonoBehaviour)c, "Awake"); }

		static IEnumerable<MonoBehaviour> Live()
		{
			foreach (GameObject g in objects.ToList())
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
					if (!b.destroyed && !g.destroyed && b.enabled) yield return b;
		}

		/// <summary>Sends a message to every live script, as the engine does with OnLevelWasLoaded and the network's messages.</summary>
		public static void Broadcast(string message, params object[] args)
		{
			foreach (MonoBehaviour b in Live()) Invoke(b, message, args);
		}

		/// <summary>Calls the method of that name, at any access level, whose parameters take the arguments.</summary>
		internal static bool Invoke(MonoBehaviour b, string name, params object[] args)
		{
			MethodInfo m = Find(b.GetType(), name, args);
			if (m == null) return false;
			try {
				object result = m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
				if (result is IEnumerator) b.StartCoroutine((IEnumerator)result);
			} catch (TargetInvocationException e) {
				Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message + " (" + b.GetType().Name + "." + name + ")");
			}
			return true;
		}

		internal static MethodInfo Find(Type type, string name, object[] args)
		{
			MethodInfo[] found;
			if (!methods.TryGetValue((type, name), out found)) {
				var list = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(m => m.Name == name));
				methods[(type, name)] = found = list.ToArray();
			}
			return found.FirstOrDefault(m => Fits(m, args)) ?? found.FirstOrDefault(m => m.GetParameters().Length == 0);
		}

		static bool Fits(MethodInfo m, object[] args)
		{
			ParameterInfo[] p = m.GetParameters();
			if (p.Length != args.Length) return false;
			for (int i = 0; i < p.Length; i++)
				if (args[i] == null ? p[i].ParameterType.IsValueType : !p[i].ParameterType.IsInstanceOfType(args[i])) return false;
			return true;
		}

		internal static void Resume(Coroutine co)
		{
			if (co.owner.destroyed || co.owner.gameObject.destroyed) return;
			bool more;
			try {
				more = co.routine.MoveNext();
			} catch (Exception e) {
				Debug.LogError(e.GetType().Name + ": " + e.Message + " (" + co.owner.GetType().Name + " coroutine)");
				return;
			}
			if (more) (co.routine.Current is WaitForFixedUpdate ? waitingFixed : waitingFrame).Add(co);
		}

		static void RunStarts()
		{
			foreach (MonoBehaviour b in Live())
				if (!b.started) {
					b.started = true;
					Invoke(b, "Start");
				}
		}

		/// <summary>Runs one frame of 0.02 seconds: one fixed step, then Update, coroutines and OnGUI.</summary>
		public static void Step()
		{
			Time.time = frameCount * Time.fixedDeltaTime;
			frameCount++;
			Network.Poll();
			RunStarts();
			// Exactly one FixedUpdate runs per Step, standing for 0.02 s, unlike Unity, which runs
			// zero or more fixed steps per frame depending on the time elapsed.
			foreach (MonoBehaviour b in Live()) Invoke(b, "FixedUpdate");
			Physics.Step();
			var fixedOnes = waitingFixed.ToList();
			waitingFixed.Clear();
			fixedOnes.ForEach(Resume);
			RunStarts();
			foreach (MonoBehaviour b in Live()) Invoke(b, "Update");
			var frameOnes = waitingFrame.ToList();
			waitingFrame.Clear();
			frameOnes.ForEach(Resume);
			GUI.BeginFrame();
			foreach (MonoBehaviour b in Live()) {
				GUI.changed = false;
				Invoke(b, "OnGUI");
			}
			GUI.EndFrame();
			Input.EndFrame();
			AudioSource.Advance();
			DestroyQueued();
			if (pendingLevel >= 0) LoadPending();
		}

		static void DestroyQueued()
		{
			while (destroyQueue.Count > 0) {
				Object o = destroyQueue[0];
				destroyQueue.RemoveAt(0);
				if (o is GameObject || o is Transform) {
					var g = o is Transform ? ((Transform)o).gameObject : (GameObject)o;
					foreach (Transform t in g.GetComponentsInChildren<Transform>()) {
						t.gameObject.destroyed = true;
						t.gameObject.components.ForEach(c => c.destroyed = true);
						objects.Remove(t.gameObject);
					}
					if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
				} else if (o is Component) {
					o.destroyed = true;
					((Component)o).gameObject.components.Remove((Component)o);
				}
			}
		}

		static void LoadPending()
		{
			int level = pendingLevel;
			pendingLevel = -1;
			foreach (GameObject g in objects.ToList())
				if (!g.transform.root.gameObject.keep) Object.Destroy(g);
			DestroyQueued();
			Build(level);
			Broadcast("OnLevelWasLoaded", level);
		}

		/// <summary>The live objects with their tags, positions and the state of their parts.</summary>
		public static List<string> ObjectList()
		{
			var lines = new List<string>();
			foreach (GameObject g in objects.Where(o => !o.destroyed)) {
				Transform t = g.transform;
				string line = g.name + " [" + g.tag + "] at " + t.position + " rot " + t.rotation.eulerAngles;
				foreach (Component c in g.components.Skip(1)) {
					string state = c.State();
					line += "; " + c.GetType().Name + (state == null ? "" : " " + state);
				}
				lines.Add(line);
			}
			return lines;
		}
	}

	public static class Application
	{
		public static int loadedLevel;
		public static bool isLoadingLevel { get { return Engine.pendingLevel >= 0; } }
		public static void LoadLevel(int index) { Engine.pendingLevel = index; }
		public static void Quit() { Engine.quit = true; }
	}

	public static class Time
	{
		public static float time;
		/// <summary>
		/// Always the fixed step here, unlike Unity, where deltaTime in Update is the measured
		/// length of the last frame.
		/// </summary>
		public static float deltaTime { get { return fixedDeltaTime; } }
		public static float fixedDeltaTime = 0.02f;
	}

	public enum KeyCode { None, Escape, D, M, O, LeftShift, RightShift }

	/// <summary>Keys by Unity's names ("escape", "d", "left shift") and the two axes, fed by the hosting program.</summary>
	public static class Input
	{
		static HashSet<string> held = new HashSet<string>(), pressed = new HashSet<string>(), released = new HashSet<string>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();

		public static void Press(string key) { pressed.Add(key); }
		/// <summary>
		/// A held key never reports GetKeyDown here, because only Press adds to the keys pressed
		/// this frame; in Unity, GetKeyDown is true in the frame a key goes down.
		/// </summary>
		public static void Hold(string key) { held.Add(key); }
		public static void Release(string key) { held.Remove(key); }
		public static void SetAxis(string name, float value) { axes[name] = Mathf.Clamp(value, -1, 1); }
		internal static void EndFrame() { pressed.Clear(); }
		internal static void Clear() { held.Clear(); pressed.Clear(); axes.Clear(); }

		static string Name(KeyCode key) { return string.Concat(key.ToString().Select((c, i) => i > 0 && char.IsUpper(c) ? " " + c : c.ToString())).ToLowerInvariant(); }
		public static bool GetKeyDown(string name) { return pressed.Contains(name); }
		public static bool GetKeyDown(KeyCode key) { return GetKeyDown(Name(key)); }
		public static bool GetKey(string name) { return held.Contains(name) || pressed.Contains(name); }
		/// <summary>
		/// Gives the set value at once, or 0 for an unknown name. Unity applies the axis's
		/// sensitivity and gravity, and throws for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0; }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at this size, unlike Unity, where these report the current window or screen.
		/// </summary>
		public static int width = 1024, height = 768;
		public static bool lockCursor;
	}

	/// <summary>Kept in a file in the working folder, one "key=type:value" a line.</summary>
	public static class PlayerPrefs
	{
		public static string file = "playerprefs.txt";

		static Dictionary<string, string> Read()
		{
			var d = new Dictionary<string, string>();
			if (File.Exists(file))
				foreach (string line in File.ReadAllLines(file)) {
					int eq = line.IndexOf('=');
					if (eq > 0) d[line.Substring(0, eq)] = line.Substring(eq + 1);
				}
			return d;
		}

		static string Get(string key, string type)
		{
			string v;
			return Read().TryGetValue(key, out v) && v.StartsWith(type + ":") ? v.Substring(type.Length + 1) : null;
		}

		static void Set(string key, string type, string value)
		{
			var d = Read();
			// Line breaks in a value become spaces so the entry stays on one line; Unity keeps the
			// string as given.
			d[key] = type + ":" + value.Replace("\n", " ");
			File.WriteAllLines(file, d.Select(p => p.Key + "=" + p.Value));
		}

		public static string GetString(string key) { return Get(key, "s") ?? ""; }
		public static float GetFloat(string key) { string v = Get(key, "f"); return v == null ? 0 : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); }
		public static void SetString(string key, string value) { Set(key, "s", value ?? ""); }
		public static void SetFloat(string key, float value) { Set(key, "f", value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
	}

	public static class Debug
	{
		public static void Log(object message) { Engine.log(message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { Engine.log("Error: " + message); }
	}
}
