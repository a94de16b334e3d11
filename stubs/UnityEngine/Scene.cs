// Stand-in for the Unity engine's rendering, GUI, animation and navigation: they keep what is set on them so it
// can be read back, and nothing is drawn. The NavMeshAgent walks straight to its destination on a flat floor.
// Not Unity itself. See README.md.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Material : Object
	{
		[NonSerialized] Dictionary<string, object> properties = new Dictionary<string, object>();
		public Material() { name = "Default-Material"; }
		public Material(Material source) { name = source.name; properties = new Dictionary<string, object>(source.properties); }

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }
		public float GetFloat(string propertyName) { object v; return properties.TryGetValue(propertyName, out v) && v is float ? (float)v : 0f; }
		public void SetColor(string propertyName, Color value) { properties[propertyName] = value; }
		public Color GetColor(string propertyName) { object v; return properties.TryGetValue(propertyName, out v) && v is Color ? (Color)v : Color.white; }
	}

	// Shader globals, kept so they can be read back.
	public static class Shader
	{
		static Dictionary<string, object> globals = new Dictionary<string, object>();
		public static void SetGlobalFloat(string propertyName, float value) { globals[propertyName] = value; }
		public static void SetGlobalInt(string propertyName, int value) { globals[propertyName] = (float)value; }
		public static void SetGlobalVector(string propertyName, Vector4 value) { globals[propertyName] = value; }
		public static void SetGlobalTexture(string propertyName, Texture texture) { globals[propertyName] = texture; }
		public static float GetGlobalFloat(string propertyName) { object v; return globals.TryGetValue(propertyName, out v) && v is float ? (float)v : 0f; }
		public static Vector4 GetGlobalVector(string propertyName) { object v; return globals.TryGetValue(propertyName, out v) && v is Vector4 ? (Vector4)v : new Vector4(); }
		public static Texture GetGlobalTexture(string propertyName) { object v; return globals.TryGetValue(propertyName, out v) ? v as Texture : null; }
	}

	public class Texture : Object { }
	public enum TextureFormat { ARGB32 = 5 }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum FilterMode { Point, Bilinear, Trilinear }

	// Stores its pixels as 32-bit colours, as an ARGB32 texture does.
	public class Texture2D : Texture
	{
		[NonSerialized] Color32[] pixels;
		public int width { get; private set; }
		public int height { get; private set; }
		public TextureWrapMode wrapMode;
		public FilterMode filterMode;
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; pixels = new Color32[width * height]; }
		public void SetPixel(int x, int y, Color color) { pixels[Index(x, y)] = color; }
		public Color GetPixel(int x, int y) { return pixels[Index(x, y)]; }
		/// <summary>
		/// Does nothing. Unity uploads the pixels set so far to the GPU. The format and mipmap
		/// arguments of the constructor are ignored too.
		/// </summary>
		public void Apply() { }
		int Index(int x, int y)
		{
			if (wrapMode == TextureWrapMode.Repeat) { x = ((x % width) + width) % width; y = ((y % height) + height) % height; }
			else { x = Math.Max(0, Math.Min(width - 1, x)); y = Math.Max(0, Math.Min(height - 1, y)); }
			return y * width + x;
		}
	}

	// Its material is its own copy once asked for (material, materials), as in Unity.
	public class Renderer : Component
	{
		bool isEnabled = true;
		Material[] shared = { new Material() };
		[NonSerialized] bool ownCopies;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		public Material material { get { return materials[0]; } set { materials[0] = value; } }
		public Material[] materials
		{
			get
			{
				if (!ownCopies) { shared = shared.Select(m => new Material(m)).ToArray(); ownCopies = true; }
				return shared;
			}
			set { shared = value; ownCopies = true; }
		}
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class Light : Behaviour
	{
		public float range = 10f, intensity = 1f;
		public Color color = Color.white;
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		// The enabled camera tagged MainCamera.
		public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); } }
	}
	public class GUILayer : Behaviour { }

	public static class GeometryUtility
	{
		// Left, right, bottom, top, near and far planes of the camera's view, their normals pointing inwards.
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Transform t = camera.transform;
			Vector3 p = t.position, f = t.rotation * Vector3.forward, r = t.rotation * Vector3.right, u = t.rotation * Vector3.up;
			float v = camera.fieldOfView * 0.5f * Mathf.Deg2Rad, h = (float)Math.Atan(Math.Tan(v) * camera.aspect);
			float cv = (float)Math.Cos(v), sv = (float)Math.Sin(v), ch = (float)Math.Cos(h), sh = (float)Math.Sin(h);
			return new[] {
				new Plane(r * ch + f * sh, p), new Plane(-r * ch + f * sh, p),
				new Plane(u * cv + f * sv, p), new Plane(-u * cv + f * sv, p),
				new Plane(f, p + f * camera.nearClipPlane), new Plane(-f, p + f * camera.farClipPlane) };
		}
	}

	// GUI elements sit at their transform's x, y (0..1 of the screen) plus their pixel inset.
	public class GUIElement : Behaviour
	{
		public bool HitTest(Vector3 screenPosition)
		{
			// The transform's scale is ignored, so the rectangle is the pixel inset alone. In
			// Unity, the GUITexture's scale times the screen size is added to its width and
			// height. A GUIText gets an empty rectangle here, so it is never hit.
			Rect inset = this is GUITexture ? ((GUITexture)this).pixelInset : new Rect();
			Vector3 at = transform.position;
			return new Rect(at.x * Screen.width + inset.x, at.y * Screen.height + inset.y, inset.width, inset.height).Contains(screenPosition);
		}
	}
	public class GUITexture : GUIElement
	{
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;
	}
	public class GUIText : GUIElement { public string text = ""; }

	public class GUISkin : ScriptableObject { }
	public class Event
	{
		public static Event current;
		public bool shift;
	}

	// What the OnGUI calls of the last frame showed.
	public static class GUI
	{
		public static List<string> shownLabels = new List<string>();
		public static GUISkin skin;
		public static void Label(Rect position, string text) { shownLabels.Add(text); }
		public static void Label(Rect position, string text, string style) { shownLabels.Add(text); }
	}
	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void Label(string text) { GUI.shownLabels.Add(text); }
	}

	// The editor's gizmos: never called in a running game, and nothing is drawn here.
	public static class Gizmos
	{
		public static Color color;
		public static Matrix4x4 matrix;
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawRay(Ray r) { }
		public static void DrawFrustum(Vector3 center, float fov, float maxRange, float minRange, float aspect) { }
	}

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

	// Records what it is asked to play ("" for its default clip).
	public class Animation : Behaviour
	{
		[NonSerialized] public List<string> played = new List<string>();
		/// <summary>
		/// These overloads always return true and ignore the PlayMode. Unity's Play returns false
		/// when no clip of that name is found.
		/// </summary>
		public bool Play() { played.Add(""); return true; }
		public bool Play(string animation) { played.Add(animation); return true; }
		public bool Play(string animation, PlayMode mode) { played.Add(animation); return true; }
	}

	public struct AnimatorStateInfo
	{
		public int nameHash;
		public float normalizedTime, length;
		public bool IsName(string name) { return Animator.StringToHash(name) == nameHash; }
	}

	// Keeps its parameters and one current state per layer ("Layer.State"), whose time runs on with the game's.
	public class Animator : Behaviour
	{
		[NonSerialized] Dictionary<string, object> parameters = new Dictionary<string, object>();
		[NonSerialized] string state = "";
		[NonSerialized] float stateTime;
		[NonSerialized] bool playback;
		public float stateLength = 1f;

		public static int StringToHash(string name)
		{
			uint h = 2166136261;
			foreach (char c in name) h = (h ^ c) * 16777619;
			return (int)h;
		}
		static Dictionary<int, string> names = new Dictionary<int, string>();

		public void SetBool(string name, bool value) { parameters[name] = value; }
		public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
		public void SetTrigger(string name) { parameters[name] = true; }
		public void ResetTrigger(string name) { parameters[name] = false; }
		public void SetInteger(string name, int value) { parameters[name] = value; }
		public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) && v is int ? (int)v : 0; }
		public void SetFloat(string name, float value) { parameters[name] = value; }
		public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			// The layerIndex is ignored, so every layer reports the one state that was played
			// last.
			return new AnimatorStateInfo { nameHash = StringToHash(state), normalizedTime = stateTime / stateLength, length = stateLength };
		}
		public void Play(string stateName) { Play(stateName, 0, 0f); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			names[StringToHash(stateName)] = stateName;
			state = stateName;
			stateTime = normalizedTime * stateLength;
		}
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			string n;
			Play(names.TryGetValue(stateNameHash, out n) ? n : state, layer, normalizedTime);
		}
		// Playback mode: the state's time no longer runs on.
		public void StartPlayback() { playback = true; }

		void Update() { if (!playback) stateTime += Time.deltaTime; }
	}

	public class NavMeshPath
	{
		public Vector3[] corners = new Vector3[0];
	}

	// Walks straight to its destination at its speed, speeding up by its acceleration, and faces where it goes.
	// The floor is flat: it keeps its own height.
	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f, acceleration = 8f, radius = 0.5f;
		[NonSerialized] Vector3 target;
		[NonSerialized] bool hasTarget, stopped;
		[NonSerialized] float currentSpeed;

		public bool hasPath { get { return hasTarget; } }
		public bool pathPending { get { return false; } }
		public Vector3 pathEndPosition { get { return hasTarget ? target : transform.position; } }
		public NavMeshPath path { get { return new NavMeshPath { corners = hasTarget ? new[] { transform.position, target } : new Vector3[0] }; } }

		public bool SetDestination(Vector3 destination)
		{
			target = new Vector3(destination.x, transform.position.y, destination.z);
			hasTarget = true; stopped = false;
			return true;
		}
		public void Stop() { stopped = true; currentSpeed = 0f; }
		public void ResetPath() { hasTarget = false; }
		public bool Warp(Vector3 newPosition) { transform.position = newPosition; hasTarget = false; currentSpeed = 0f; return true; }

		void Update()
		{
			if (!hasTarget || stopped) return;
			currentSpeed = Mathf.Min(speed, currentSpeed + acceleration * Time.deltaTime);
			Vector3 to = target - transform.position;
			float step = currentSpeed * Time.deltaTime;
			// Turns to face its heading at once. Unity's agent turns at its angularSpeed.
			if (to.magnitude > 1e-4f) transform.rotation = Quaternion.LookRotation(new Vector3(to.x, 0f, to.z));
			if (to.magnitude <= step) { transform.position = target; hasTarget = false; currentSpeed = 0f; }
			else transform.position += to.normalized * step;
		}
	}
}
