// The host's part, as Unity's scene loading would do it: builds the objects a level's scene holds, named as the
// scripts look them up. Objects are built inactive, given their settings, then activated, so Awake sees the settings.
using UnityEngine;

public static class Level
{
	public static GameObject Make(string name, Vector3 localPosition, GameObject parent = null)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.localPosition = localPosition;
		return go;
	}

	static GameObject Active(GameObject go) { go.SetActive(true); return go; }

	// The floor, the scene's managers, the full-screen fades and the HUD textures GameInput looks up.
	public static void BuildSettings()
	{
		var floor = Make("Floor", new Vector3(0, -0.5f, 0));
		floor.AddComponent<BoxCollider>().size = new Vector3(40, 1, 40);
		floor.AddComponent<FloorTypeObject>();
		Active(floor);
		Active(Make("_AudioSetting", Vector3.zero)).AddComponent<AudioSetting>();
		Active(Make("_EchoManager", Vector3.zero)).AddComponent<EchoManager>();
		Active(Make("_ContactManager", Vector3.zero)).AddComponent<ContactSoundManager>();
		foreach (string name in new[] { "~Red", "~BlackScreen", "~Win", "~splash_loading" })
			Active(Make(name, Vector3.zero)).AddComponent<Fade>().StartAlpha = 0f;
		foreach (string name in new[] { "~crosshairRound", "~crosshairRoundBright", "~tab_round1", "~tab_round2", "~tab_round3",
			"~tab_round4", "~tab_round5", "~gui_item1", "~gui_item2", "~gui_item3", "~gui_item4", "~gui_item5" })
			Active(Make(name, Vector3.zero)).AddComponent<GUITexture>();
	}

	// The player: microphone first (its AudioSource is the first), input and motor, camera, voice, visibility, ambience.
	public static GameObject BuildPlayer(Vector3 position)
	{
		var player = Make("_GamePlayer", position);
		player.tag = "Player";
		player.AddComponent<AudioSource>();
		player.AddComponent<MicrophoneController>();
		player.AddComponent<GameInput>();
		player.AddComponent<CharFPSInputControl>();
		player.AddComponent<PlayerFootsteps>();
		player.AddComponent<PlayerBreathe>();
		player.AddComponent<PlayerLogic>();
		player.AddComponent<Rigidbody>().isKinematic = true; // what GameInput joins a carried object to
		var eye = Active(Make("Main Camera", new Vector3(0, 0.6f, 0), player));
		eye.tag = "MainCamera";
		eye.AddComponent<Camera>();
		eye.AddComponent<GUILayer>();
		var voice = Active(Make("Voice", new Vector3(0, 0.6f, 0), player));
		voice.AddComponent<EchoEmitter>();
		voice.AddComponent<EchoControlMicCalibrated>();
		var visibility = Active(Make("Visibility", Vector3.zero, player));
		visibility.AddComponent<MeshRenderer>();
		visibility.AddComponent<EchoLocateReactive>().Online = true;
		Active(Make("Ambience", Vector3.zero, player)).AddComponent<AmbientSoundPlayer>();
		return Active(player);
	}

	// The enemy with what EnemyAIScript requires, its head bone and its patrol.
	public static GameObject BuildEnemy(Vector3 position, params Vector3[] waypoints)
	{
		var enemy = Make("Enemy", position);
		enemy.tag = "Enemy";
		enemy.AddComponent<EnemyAIScript>();
		enemy.AddComponent<AudioSource>();
		enemy.GetComponent<Animator>().Play("Motion.Idle");
		GameObject bone = enemy;
		foreach (string name in "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 Head".Split('/'))
			bone = Active(Make(name, Vector3.zero, bone));
		enemy.GetComponent<Waypoints>().Path = System.Array.ConvertAll(waypoints, p => Active(Make("Waypoint", p)));
		return Active(enemy);
	}
}
