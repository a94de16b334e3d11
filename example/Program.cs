// The host's part, as Unity's scene loading and player loop would do it: builds one small level in code, feeds the
// microphone the WAV file given, runs frames for the seconds given and prints the game's log.
// Usage: dotnet run --project example -- voice.wav [seconds]
using System;
using System.Globalization;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		if (args.Length < 1) { Console.Error.WriteLine("usage: dotnet run --project example -- voice.wav [seconds]"); return 2; }
		Environment.SetEnvironmentVariable(Microphone.Setting, args[0]);
		float seconds = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 10f;
		Application.levelNames = new[] { "MainMenu", "Menu", "Level1" };
		Application.LoadLevel(2);
		Engine.Frame();
		Application.logToConsole = false;
		Application.RegisterLogCallback((message, stack, type) => Console.WriteLine("{0,6:F2} {1}{2}", Time.time, message, stack == "" ? "" : "\n" + stack));

		// The calibration the player saved on the calibration screen.
		PlayerPrefs.SetFloat("SilenceProf", 0.01f);
		PlayerPrefs.SetFloat("WhisperCalib", 0.05f);
		PlayerPrefs.SetFloat("TalkCalib", 0.15f);
		PlayerPrefs.SetFloat("ScreamCalib", 0.4f);

		for (float t = 0f; t < seconds; t += 1f / 60f)
		{
			if (GameObject.Find("_GamePlayer") == null) BuildLevel(); // at the start, and after the level is reloaded
			Engine.Frame();
		}
		return 0;
	}

	// Objects are built inactive, given their settings, then activated: Awake sees the settings, as in a scene.
	static GameObject Make(string name, Vector3 position, GameObject parent = null)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = position;
		return go;
	}

	static void BuildLevel()
	{
		var floor = Make("Floor", new Vector3(0, -0.5f, 0));
		floor.AddComponent<BoxCollider>().size = new Vector3(40, 1, 40);
		floor.AddComponent<FloorTypeObject>();
		var level = new[] { floor, Make("_AudioSetting", Vector3.zero), Make("_EchoManager", Vector3.zero), Make("_ContactManager", Vector3.zero) };
		level[1].AddComponent<AudioSetting>();
		level[2].AddComponent<EchoManager>();
		level[3].AddComponent<ContactSoundManager>();
		foreach (string hud in new[] { "~Red", "~BlackScreen", "~Win", "~splash_loading" })
		{
			var fade = Make(hud, Vector3.zero).AddComponent<Fade>();
			fade.StartAlpha = 0f;
			fade.gameObject.SetActive(true);
		}
		foreach (string hud in new[] { "~crosshairRound", "~crosshairRoundBright", "~tab_round1", "~tab_round2", "~tab_round3", "~tab_round4",
			"~tab_round5", "~gui_item1", "~gui_item2", "~gui_item3", "~gui_item4", "~gui_item5" })
			Make(hud, Vector3.zero).AddComponent<GUITexture>().gameObject.SetActive(true);

		var player = Make("_GamePlayer", new Vector3(0, 1, 0));
		player.tag = "Player";
		player.AddComponent<AudioSource>();
		player.AddComponent<MicrophoneController>();
		player.AddComponent<GameInput>();
		player.AddComponent<CharFPSInputControl>();
		player.AddComponent<PlayerFootsteps>();
		player.AddComponent<PlayerBreathe>();
		player.AddComponent<PlayerLogic>();
		var eye = Make("Main Camera", new Vector3(0, 0.6f, 0), player);
		eye.tag = "MainCamera";
		eye.AddComponent<Camera>();
		eye.AddComponent<GUILayer>();
		var voice = Make("Voice", new Vector3(0, 0.6f, 0), player);
		voice.AddComponent<EchoEmitter>();
		voice.AddComponent<EchoControlMicCalibrated>();
		var visibility = Make("Visibility", Vector3.zero, player);
		visibility.AddComponent<MeshRenderer>();
		visibility.AddComponent<EchoLocateReactive>().Online = true;
		Make("Ambience", Vector3.zero, player).AddComponent<AmbientSoundPlayer>();
		foreach (var child in new[] { eye, voice, visibility }) child.SetActive(true);
		player.transform.Find("Ambience").gameObject.SetActive(true);

		// The enemy stands 6 m away, facing away from the player, and patrols between two waypoints.
		var enemy = Make("Enemy", new Vector3(6, 0, 0));
		enemy.tag = "Enemy";
		enemy.transform.rotation = Quaternion.LookRotation(Vector3.right);
		var ai = enemy.AddComponent<EnemyAIScript>();
		ai.HitRadius = 1.5f;
		enemy.AddComponent<AudioSource>();
		enemy.GetComponent<Animator>().Play("Motion.Idle");
		GameObject bone = enemy;
		foreach (string name in "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 Head".Split('/'))
		{
			bone = Make(name, Vector3.zero, bone);
			bone.SetActive(true);
		}
		enemy.GetComponent<Waypoints>().Path = new[] { Make("Waypoint1", new Vector3(6, 0, 3)), Make("Waypoint2", new Vector3(6, 0, -3)) };

		foreach (var go in level) go.SetActive(true);
		player.SetActive(true);
		enemy.SetActive(true);
		foreach (var waypoint in enemy.GetComponent<Waypoints>().Path) waypoint.SetActive(true);
	}
}
