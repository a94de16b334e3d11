/*
 * Checks the game flow around a player built by Level: death and restart at a checkpoint, winning,
 * a clicked stage door, shift cheats, when a saved checkpoint is used, and being eaten. Input goes
 * through the Input stub, and results are read from fade alphas, PlayerPrefs, PlayerLogicMgr
 * counts and Application.loadedLevel, with Player called again after a reload to rebuild the
 * scene.
 */
using UnityEngine;
using Xunit;

public class GameFlowTests : GameTest
{
	static GameObject Player()
	{
		Level.BuildSettings();
		return Level.BuildPlayer(new Vector3(0, 1, 0));
	}

	static GameObject Trigger(string name, Vector3 at, System.Type script)
	{
		GameObject box = Make(name, at);
		box.AddComponent<BoxCollider>().isTrigger = true;
		box.AddComponent(script);
		box.SetActive(true);
		return box;
	}

	static float Alpha(string fade) { return GameObject.Find(fade).guiTexture.color.a; }

	[Fact]
	public void KilledPlayerIsLockedCountedFadedAndRestartsAtTheCheckpoint()
	{
		GameObject player = Player();
		// The checkpoint sits around the player's start, turned 90 degrees; the restart later
		// takes both its position and its yaw.
		Trigger("Checkpoint", new Vector3(0, 1, -0.3f), typeof(CheckpointTrigger)).transform.rotation = Quaternion.Euler(0, 90, 0);
		GameObject enemy = Level.BuildEnemy(new Vector3(0, 0, 1.2f));
		enemy.transform.rotation = Quaternion.LookRotation(new Vector3(0, 0, -1));
		enemy.GetComponent<EnemyAIScript>().HitRadius = 1.5f;
		Run(0.2f);
		Input.SetButton("EchoPulse", true);
		Run(0.5f); // the enemy hears the pulse, comes and kills
		Assert.Equal(1, PlayerLogicMgr.Instance().DeathCount);
		// Input after death has no effect: position and yaw stay where they were.
		Input.SetAxis("Vertical", 1f); Input.SetAxis("Mouse X", 10f);
		Run(1f);
		Assert.True(Vector3.Distance(new Vector3(0, 1, 0), player.transform.position) < 1e-3f);
		Assert.Equal(0f, player.transform.eulerAngles.y);
		Assert.Equal(1f, Alpha("~Red"), 3);
		Assert.InRange(Alpha("~BlackScreen"), 0.2f, 0.3f); // 1.2 s of GameOverTimeout 5 s
		Run(3.5f);
		Assert.True(Alpha("~BlackScreen") > 0.85f);
		Run(0.5f);
		// The dead player is destroyed once the black fade completes.
		Assert.False(player);

		Input.SetAxis("Vertical", 0f); Input.SetAxis("Mouse X", 0f);
		player = Player();
		Engine.Frame();
		// The rebuilt player starts at the checkpoint, the CheckpointX key is gone, and the
		// session death count keeps the earlier death.
		Assert.Equal(new Vector3(0, 1, -0.3f), player.transform.position);
		Assert.Equal(90f, player.transform.eulerAngles.y, 3);
		Assert.False(PlayerPrefs.HasKey("CheckpointX"));
		Assert.Equal(1, PlayerLogicMgr.Instance().GameSessionDeathCount);
	}

	[Fact]
	public void WinningFadesLocksInputAndLoadsTheNextLevel()
	{
		GameObject player = Player();
		Trigger("Exit", new Vector3(0, 1, 2), typeof(WinTrigger));
		Run(0.1f);
		PlayerLogicMgr.Instance().DeathCount = 2;
		PlayerPrefs.SetInt("CheckpointMapName", 2);
		Input.SetAxis("Vertical", 1f);
		Run(1f);
		// Reaching the exit logs the 2 deaths as retries, resets DeathCount and clears the saved
		// checkpoint level.
		Assert.Contains("[Analytic] Player:GameWinAfterNumRetries:Level1 2", Log);
		Assert.Equal(0, PlayerLogicMgr.Instance().DeathCount);
		Assert.False(PlayerPrefs.HasKey("CheckpointMapName"));
		float z = player.transform.position.z;
		Run(3.3f);
		// Input is locked after winning: the player stays at the same z for 3.3 s.
		Assert.Equal(z, player.transform.position.z);
		Assert.Equal(1f, Alpha("~splash_loading"), 3);
		Assert.True(Alpha("~BlackScreen") > 0.75f);
		// Level 2 is loaded first and level 3 follows 1.5 s later.
		Assert.Equal(2, Application.loadedLevel);
		Run(1.5f);
		Assert.Equal(3, Application.loadedLevel);
	}

	[Fact]
	public void ClickedStageDoorFlashesGreenAndLoadsTheNextLevel()
	{
		Player();
		GameObject door = Make("StageDoor", new Vector3(0, 1.6f, 0.9f));
		door.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
		door.AddComponent<ObjectTrigger>();
		door.AddComponent<TriggerToNextStage>().fadegreen = true;
		door.SetActive(true);
		Run(0.1f);
		Input.SetMouseButton(0, true);
		Run(1f);
		// The click makes a SoundEchoPulse at the door; with fadegreen the ~Win fade is at half
		// after 1 s, gone after 3 s, and level 3 loads after about 5 s.
		Assert.Equal(door.transform.position, Object.FindObjectOfType<SoundEchoPulse>().transform.position);
		Assert.Equal(0.5f, Alpha("~Win"), 3);
		Assert.Equal(0f, Alpha("~splash_loading"));
		Run(2f);
		Assert.Equal(0f, Alpha("~Win"), 3);
		Run(2.1f);
		Assert.Equal(3, Application.loadedLevel);
	}

	[Fact]
	public void ShiftCheatsSkipLevelsAndToggleInvisibility()
	{
		Player();
		Run(0.1f);
		Input.SetKey(KeyCode.F4, true); Engine.Frame(); Input.SetKey(KeyCode.F4, false);
		Input.SetKey(KeyCode.LeftShift, true); Engine.Frame();
		Input.SetKey(KeyCode.F1, true); Input.SetKey(KeyCode.F3, true); Engine.Frame();
		Assert.Contains("i", GUI.shownLabels);
		Assert.Equal(0, Application.loadedLevel);	// back from 2, past the launchpad (1)
		Input.SetKey(KeyCode.F1, false); Input.SetKey(KeyCode.F3, false);
		Player();
		Engine.Frame();
		// Shift is still held, so F4 now moves forward to level 2.
		Input.SetKey(KeyCode.F4, true); Engine.Frame();
		Assert.Equal(2, Application.loadedLevel);
	}

	[Fact]
	public void CheckpointIsRestoredOnlyAfterADeathOnItsOwnLevel()
	{
		PlayerPrefs.SetInt("CheckpointMapName", 2);
		PlayerPrefs.SetFloat("CheckpointZ", 5f);
		GameObject player = Player();
		Trigger("Pit", new Vector3(0, 1, 0), typeof(FallingDeath));
		Run(0.1f);
		// The saved checkpoint belongs to level 2, so the death on this level leaves the player at
		// z 0.
		Assert.Equal(0f, player.transform.position.z);
		Assert.Equal(1, PlayerLogicMgr.Instance().DeathCount);
		Input.SetKey(KeyCode.LeftShift, true); Engine.Frame();
		Input.SetKey(KeyCode.F4, true);
		Run(5f);
		Input.SetKey(KeyCode.LeftShift, false); Input.SetKey(KeyCode.F4, false);
		player = Player();
		Run(0.1f);
		// After the skip to level 3 the saved checkpoint is still not applied, and its keys
		// remain.
		Assert.Equal(3, Application.loadedLevel);
		Assert.Equal(0f, player.transform.position.z);
		Assert.True(PlayerPrefs.HasKey("CheckpointZ"));
	}

	[Fact]
	public void EatenPlayerHearsGameOverAndSeesRedFadeOnce()
	{
		GameObject player = Player();
		player.GetComponent<PlayerLogic>().GameOverClip = Clip("gameover", 1f);
		AudioSource growl = Level.BuildEnemy(new Vector3(0, 0, 6)).audio;
		growl.clip = Clip("growl", 1f);
		Run(0.1f);
		growl.Play();
		player.SendMessage("PlayerEatenCall");
		// Being eaten stops the enemy's growl and puts the game-over clip on the Ambience source.
		Assert.False(growl.isPlaying);
		Assert.Equal("gameover", GameObject.Find("Ambience").audio.clip.name);
		Run(1.25f);
		// After 1.25 s the red fade is at 0.25 and the screen fully black; a second call leaves
		// the red fade where it is.
		Assert.Equal(0.25f, Alpha("~Red"), 2);
		Assert.Equal(1f, Alpha("~BlackScreen"));
		player.SendMessage("PlayerEatenCall");
		Assert.Equal(0.25f, Alpha("~Red"), 2);
	}
}
