// What every test shares: a fresh engine and game state, the game's log, frames, and WAV files for the microphone.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests share static engine state, so the assembly disables test parallelization.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly List<string> Log = new List<string>();
	readonly List<string> files = new List<string>();

	protected GameTest()
	{
		Engine.Reset();
		PlayerPrefs.DeleteAll();
		// A fixed seed makes random picks from sound pools repeat from run to run.
		UnityEngine.Random.seed = 1;
		// No microphone file unless a test calls MicrophoneFile.
		Environment.SetEnvironmentVariable(UnityEngine.Microphone.Setting, null);
		Application.logToConsole = false;
		Application.RegisterLogCallback((message, stack, type) => Log.Add(message));
		// Index 2 is Level1. Tests compare Application.loadedLevel against these indices.
		Application.levelNames = new[] { "MainMenu", "Menu", "Level1", "Level2" };
		Application.LoadLevel(2);
		// One frame lets the level load finish before a test builds anything.
		Engine.Frame();
		MenuManager.PauseMenuActive = false;
		PlayerLogicMgr.Instance().DeathCount = PlayerLogicMgr.Instance().GameSessionDeathCount = 0;
	}

	public void Dispose()
	{
		Engine.Reset();
		foreach (string f in files) File.Delete(f);
	}

	protected static GameObject Make(string name, Vector3 localPosition = default(Vector3), GameObject parent = null)
	{
		return Level.Make(name, localPosition, parent);
	}

	protected static void Run(float seconds) { Engine.Run(seconds); }

	// The player with nothing but its microphone
	protected static GameObject MicPlayer()
	{
		var player = Make("_GamePlayer");
		player.AddComponent<AudioSource>();
		player.AddComponent<MicrophoneController>();
		player.SetActive(true);
		return player;
	}

	// A menu as its scene holds it: MainMenu, and under it a GUIButton in the middle of the screen sending its
	// function to the menu (the main camera's GUILayer is needed).
	protected static GUIButton MenuButton(string menuName, string function)
	{
		var menu = Make(menuName);
		menu.AddComponent<MainMenu>();
		var button = Make(function, new Vector3(0.5f, 0.5f, 0), Make("Buttons", Vector3.zero, menu));
		button.AddComponent<GUITexture>().pixelInset = new Rect(-50, -20, 100, 40);
		button.AddComponent<GUIButton>().OnClickFunction = function;
		button.GetComponent<GUIButton>().OtherObject = menu;
		button.SetActive(true); button.transform.parent.gameObject.SetActive(true); menu.SetActive(true);
		return button.GetComponent<GUIButton>();
	}

	// Such a menu button, clicked.
	protected static void ClickMenuButton(string menuName, string function)
	{
		MenuButton(menuName, function);
		// The centre of the screen falls inside the button: it sits at viewport (0.5, 0.5) with a
		// 100 x 40 inset centred on it.
		Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
		// Press and release go in separate frames, so the click is seen as a down and then an up.
		Input.SetMouseButton(0, true); Engine.Frame();
		Input.SetMouseButton(0, false); Engine.Frame();
	}

	protected static float[] Tone(float frequency, float seconds, float amplitude, int rate = 48000)
	{
		// The length is truncated. For example, 0.5 s at 48000 Hz gives 24000 samples.
		var samples = new float[(int)(seconds * rate)];
		for (int i = 0; i < samples.Length; i++) samples[i] = amplitude * Mathf.Sin(2 * Mathf.PI * frequency * i / rate);
		return samples;
	}

	// A 16-bit mono PCM WAV file of the samples, given to the microphone.
	protected string MicrophoneFile(float[] samples, int rate = 48000)
	{
		string path = Path.Combine(Path.GetTempPath(), "mic-" + Guid.NewGuid() + ".wav");
		using (var w = new BinaryWriter(File.Create(path)))
		{
			// The RIFF size is the 44-byte header minus 8, plus 2 bytes per sample.
			w.Write("RIFF".ToCharArray()); w.Write(36 + samples.Length * 2); w.Write("WAVEfmt ".ToCharArray());
			// fmt chunk: 16 bytes, PCM (1), mono, byte rate = rate * 2, block align 2, 16 bits per
			// sample.
			w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16);
			w.Write("data".ToCharArray()); w.Write(samples.Length * 2);
			// Clamping before scaling keeps every value within the range of a short.
			foreach (float s in samples) w.Write((short)(Mathf.Clamp(s, -1f, 1f) * 32767));
		}
		// Recorded so that Dispose deletes the file.
		files.Add(path);
		Environment.SetEnvironmentVariable(UnityEngine.Microphone.Setting, path);
		return path;
	}

	protected static AudioClip Clip(string name, float seconds, int rate = 48000)
	{
		// Mono, not 3D and not streamed, filled with a 440 Hz tone at half amplitude.
		AudioClip clip = AudioClip.Create(name, (int)(seconds * rate), 1, rate, false, false);
		clip.SetData(Tone(440f, seconds, 0.5f, rate), 0);
		return clip;
	}
}
