// Stand-in for the Unity engine: the frame loop that the host's part drives (Engine.Frame), time, input,
// coroutines, Invoke, PlayerPrefs, Debug and Application. Not Unity itself. See README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	// The host's part: one call advances one frame.
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal class Invocation { public MonoBehaviour owner; public string method; public float time; }
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static bool inFixedStep;
		static float fixedAccumulator;
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		public static void Frame() { Frame(1f / 60f); }
		public static void Frame(float dt)
		{
			Time.frameCount++;
			Time.unscaledDeltaTime = dt;
			Time.realtimeSinceStartup += dt;
			Time.deltaTime = dt * Time.timeScale;
			RunStarts();
			fixedAccumulator += Time.deltaTime;
			while (Time.timeScale > 0f && fixedAccumulator >= Time.fixedDeltaTime - 1e-5f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				inFixedStep = true;
				ForEachBehaviour("FixedUpdate");
				Resume(r => r.wait is WaitForFixedUpdate);
				Physics.Step();
				inFixedStep = false;
			}
			Time.time += Time.deltaTime;
			Microphone.Advance(dt);
			RunStarts();
			ForEachBehaviour("Update");
			foreach (Invocation i in invokes.Where(i => i.time <= Time.time).ToList())
			{
				invokes.Remove(i);
				if (i.owner) Call(i.owner, i.method);
			}
			Resume(r => !(r.wait is WaitForFixedUpdate) && r.Ready());
			ForEachBehaviour("LateUpdate");
			GUI.shownLabels.Clear();
			Event.current = new Event { shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift) };
			ForEachBehaviour("OnGUI");
			Event.current = null;
			EndOfFrame();
		}

		public static void Run(float seconds) { for (float t = 0; t < seconds - 1e-4f; t += 1f / 60f) Frame(); }

		// Ends the current level at once: every object is destroyed; time, input and the loaded level start again.
		public static void Reset()
		{
			foreach (GameObject g in objects.ToList()) DestroyNow(g);
			destroyQueue.Clear(); coroutines.Clear(); invokes.Clear();
			Time.time = Time.realtimeSinceStartup = 0f; Time.timeScale = 1f; Time.frameCount = 0; fixedAccumulator = 0f;
			Input.Reset();
			Microphone.End(null);
			Application.Reset();
		}

		static void EndOfFrame()
		{
			foreach (var d in destroyQueue.Where(d => d.Value <= Time.time).ToList())
			{
				destroyQueue.Remove(d);
				if (d.Key is GameObject) DestroyNow((GameObject)d.Key);
				else if (d.Key is Component) DestroyNow((Component)d.Key);
				else d.Key.destroyed = true;
			}
			Input.EndFrame();
			Application.EndFrame();
		}

		internal static void DestroyNow(GameObject g)
		{
			if (g.destroyed) return;
			foreach (Transform child in g.transform.Cast<Transform>().ToList()) DestroyNow(child.gameObject);
			bool wasActive = g.activeInHierarchy;
			foreach (Component c in g.components.ToList()) DestroyNow(c, wasActive);
			g.destroyed = true;
			if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
			objects.Remove(g);
		}

		internal static void DestroyNow(Component c) { DestroyNow(c, c.owner.activeInHierarchy); }
		static void DestroyNow(Component c, bool active)
		{
			if (c.destroyed) return;
			if (active && c.awoken && c is Behaviour && ((Behaviour)c).enabled) Call(c, "OnDisable");
			if (c.awoken) Call(c, "OnDestroy");
			c.destroyed = true;
			if (!(c is Transform)) c.owner.components.Remove(c);
			coroutines.RemoveAll(r => r.owner == c);
		}

		internal static void Wake(Component c)
		{
			if (c.awoken) return;
			c.awoken = true;
			Call(c, "Awake");
			if (c is Behaviour && ((Behaviour)c).enabled && !c.destroyed) Call(c, "OnEnable");
		}

		static IEnumerable<Behaviour> Live()
		{
			return objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Behaviour>().ToList()
				.Where(b => !b.destroyed && b.awoken && b.enabled && b.owner.activeInHierarchy);
		}

		static void RunStarts()
		{
			List<Behaviour> pending;
			while ((pending = Live().Where(b => !b.started).ToList()).Count > 0)
				foreach (Behaviour b in pending) { b.started = true; Call(b, "Start"); }
		}

		internal static void ForEachBehaviour(string message)
		{
			foreach (Behaviour b in Live()) if (b.started) Call(b, message);
		}

		static MethodInfo Find(Type type, string name)
		{
			string key = type.FullName + "." + name;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
			{
				for (Type t = type; m == null && t != null; t = t.BaseType)
					m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
				methods[key] = m;
			}
			return m;
		}

		// Calls a message on one component if it has it; a method that returns IEnumerator starts as a coroutine.
		internal static bool Call(Component c, string name) { return Call(c, name, null) != CallResult.NoMethod; }

		internal enum CallResult { Called, NoMethod, WrongArgument }
		internal static CallResult Call(Component c, string name, object[] args)
		{
			MethodInfo m = Find(c.GetType(), name);
			if (m == null) return CallResult.NoMethod;
			ParameterInfo[] ps = m.GetParameters();
			object[] actual = null;
			if (ps.Length == 1)
			{
				object value = args == null ? null : args[0];
				if (value == null ? ps[0].ParameterType.IsValueType : !ps[0].ParameterType.IsInstanceOfType(value))
				{
					Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name + ": wrong parameter " + (value == null ? "null" : value.GetType().Name));
					return CallResult.WrongArgument;
				}
				actual = new[] { value };
			}
			try
			{
				object result = m.Invoke(c, actual);
				if (result is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)result);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return CallResult.Called;
		}

		internal static void Send(IEnumerable<GameObject> targets, string name, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject g in targets)
				foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList())
					if (!b.destroyed && Call(b, name, new[] { value }) == CallResult.Called) received = true;
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var r = new Coroutine { owner = owner };
			if (!owner.owner.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				r.done = true;
				return r;
			}
			r.stack.Push(routine);
			coroutines.Add(r);
			r.Step();
			return r;
		}

		static void Resume(Func<Coroutine, bool> due)
		{
			foreach (Coroutine r in coroutines.Where(r => !r.done && due(r)).ToList()) if (!r.done) r.Step();
			coroutines.RemoveAll(r => r.done);
		}
	}

	public class YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	/// <summary>
	/// Reports done at once; Unity's isDone stays false until the operation ends.
	/// </summary>
	public class AsyncOperation : YieldInstruction { public bool isDone { get { return true; } } }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal object wait;
		internal float resumeAt;
		internal int yieldedAt;
		internal bool done;

		// Waits other than WaitForFixedUpdate end after Update, and not in the frame the coroutine yielded in.
		internal bool Ready()
		{
			if (yieldedAt == Time.frameCount) return false;
			if (wait is Coroutine) return ((Coroutine)wait).done;
			return !(wait is WaitForSeconds) || Time.time >= resumeAt;
		}

		internal void Step()
		{
			while (stack.Count > 0)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); more = false; }
				if (!more) { stack.Pop(); continue; }
				wait = top.Current;
				if (wait is IEnumerator) { stack.Push((IEnumerator)wait); continue; }
				if (wait is WaitForSeconds) resumeAt = Time.time + ((WaitForSeconds)wait).seconds;
				yieldedAt = Engine.inFixedStep ? -1 : Time.frameCount;
				return;
			}
			done = true;
		}
	}

	public static class Time
	{
		static float delta;
		public static float time { get; internal set; }
		public static float deltaTime { get { return Engine.inFixedStep ? fixedDeltaTime : delta; } internal set { delta = value; } }
		public static float unscaledDeltaTime { get; internal set; }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public enum KeyCode
	{
		None = 0, Alpha0 = 48, Alpha4 = 52, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		G = 103, H = 104, J = 106, M = 109, N = 110, P = 112,
		F1 = 282, F2, F3, F4, F5, F6, F7,
		RightShift = 303, LeftShift = 304
	}

	// Keys, buttons, axes and the mouse are set by the host's part (Input.SetKey...) before a frame.
	public static class Input
	{
		static HashSet<string> held = new HashSet<string>(), wasHeld = new HashSet<string>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		public static Vector3 mousePosition;

		public static void SetKey(KeyCode key, bool down) { Set("key:" + key, down); }
		public static void SetButton(string button, bool down) { Set("button:" + button, down); }
		public static void SetMouseButton(int button, bool down) { Set("mouse:" + button, down); }
		public static void SetAxis(string axis, float value) { axes[axis] = value; }
		static void Set(string name, bool down) { if (down) held.Add(name); else held.Remove(name); }

		static bool Down(string name) { return held.Contains(name) && !wasHeld.Contains(name); }
		static bool Up(string name) { return !held.Contains(name) && wasHeld.Contains(name); }

		public static bool GetKey(KeyCode key) { return held.Contains("key:" + key); }
		public static bool GetKeyDown(KeyCode key) { return Down("key:" + key); }
		/// <summary>
		/// A button never set reads as not held; Unity throws for a button not set up in its input
		/// manager.
		/// </summary>
		public static bool GetButton(string button) { return held.Contains("button:" + button); }
		public static bool GetButtonDown(string button) { return Down("button:" + button); }
		public static bool GetButtonUp(string button) { return Up("button:" + button); }
		public static bool GetMouseButton(int button) { return held.Contains("mouse:" + button); }
		public static bool GetMouseButtonDown(int button) { return Down("mouse:" + button); }
		public static bool GetMouseButtonUp(int button) { return Up("mouse:" + button); }
		/// <summary>
		/// An axis never set reads 0, and values come back unsmoothed; Unity throws for an axis not
		/// set up in its input manager and smooths keyboard axes.
		/// </summary>
		public static float GetAxis(string axis) { float v; return axes.TryGetValue(axis, out v) ? v : 0f; }

		internal static void EndFrame() { wasHeld = new HashSet<string>(held); }
		internal static void Reset() { held.Clear(); wasHeld.Clear(); axes.Clear(); mousePosition = Vector3.zero; }
	}

	// Kept in memory for the run.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs = new Dictionary<string, object>();
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { object v; return prefs.TryGetValue(key, out v) && v is float ? (float)v : defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { object v; return prefs.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static void SetFloat(string key, float value) { prefs[key] = value; }
		public static void SetInt(string key, int value) { prefs[key] = value; }
		public static bool HasKey(string key) { return prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { prefs.Remove(key); }
		public static void DeleteAll() { prefs.Clear(); }
	}

	public enum LogType { Error, Assert, Warning, Log, Exception }

	// Logs to the console, and to the callback the host registers with Application.RegisterLogCallback.
	public static class Debug
	{
		/// <summary>
		/// Always true here; Unity gives false in a build that is not a development build.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }
		public static void Log(object message) { Write(message == null ? "Null" : message.ToString(), LogType.Log); }
		public static void LogWarning(object message) { Write(message == null ? "Null" : message.ToString(), LogType.Warning); }
		public static void LogError(object message) { Write(message == null ? "Null" : message.ToString(), LogType.Error); }
		public static void LogException(Exception exception) { Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace); }
		public static void Break() { Write("Debug.Break: the stand-in has no editor to pause", LogType.Warning); }

		static void Write(string message, LogType type, string stackTrace = "")
		{
			if (Application.logCallback != null) Application.logCallback(message, stackTrace, type);
			if (Application.logToConsole) Console.WriteLine((type == LogType.Log ? "" : type + ": ") + message + (stackTrace == "" ? "" : "\n" + stackTrace));
		}
	}

	public enum UserAuthorization { WebCam = 1, Microphone = 2 }

	// No scene files exist: LoadLevel records the level asked for and, at the end of the frame, destroys the
	// current objects as Unity does; building the new level's objects is the host's part.
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback logCallback;
		public static bool logToConsole = true;
		public static string[] levelNames = { "Level" };
		public static int loadedLevel { get; private set; }
		public static string loadedLevelName { get { return levelNames[loadedLevel]; } }
		public static int levelCount { get { return levelNames.Length; } }
		/// <summary>
		/// Always false here; Unity gives true when running in the editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		static int levelToLoad = -1;
		public static List<string> additiveLevelsLoaded = new List<string>();

		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }
		public static void LoadLevel(int index) { levelToLoad = index; }
		/// <summary>
		/// An unknown name gives -1, so the call is dropped without a message; Unity logs an error
		/// for a level not in the build.
		/// </summary>
		public static void LoadLevel(string name) { levelToLoad = Array.IndexOf(levelNames, name); }
		/// <summary>
		/// Only records the name; Unity adds that scene's objects to the current level.
		/// </summary>
		public static void LoadLevelAdditive(int index) { additiveLevelsLoaded.Add(levelNames[index]); }
		public static void LoadLevelAdditive(string name) { additiveLevelsLoaded.Add(name); }
		/// <summary>
		/// Granted at once with no prompt, as is HasUserAuthorization; in Unity the platform may
		/// ask the user first.
		/// </summary>
		public static AsyncOperation RequestUserAuthorization(UserAuthorization mode) { return new AsyncOperation(); }
		public static bool HasUserAuthorization(UserAuthorization mode) { return true; }
		// As Unity does when the player quits: every live behaviour gets OnApplicationQuit; ending the run is the host's part.
		public static void Quit() { Engine.ForEachBehaviour("OnApplicationQuit"); }

		internal static void EndFrame()
		{
			if (levelToLoad < 0) return;
			foreach (GameObject g in Engine.objects.Where(g => g.transform.parent == null).ToList()) Engine.DestroyNow(g);
			loadedLevel = levelToLoad;
			levelToLoad = -1;
		}
		internal static void Reset() { loadedLevel = 0; levelToLoad = -1; additiveLevelsLoaded.Clear(); }
	}

	public static class Screen
	{
		public static int width = 1024, height = 768;
		public static bool showCursor = true, lockCursor;
	}

	public static class Random
	{
		/// <summary>
		/// Seeded with 0 at startup, so every run gives the same sequence; Unity starts from a
		/// different seed each run.
		/// </summary>
		static System.Random random = new System.Random(0);
		public static int seed { set { random = new System.Random(value); } }
		/// <summary>
		/// Always below 1 here, unlike Unity, whose value can be 1.0.
		/// </summary>
		public static float value { get { return (float)random.NextDouble(); } }
		public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
	}

	public static class LayerMask
	{
		// Unity's built-in layers, and the game's own layer 8, Player
		public static int NameToLayer(string layerName) { return Array.IndexOf(new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Player" }, layerName); }
	}
}
