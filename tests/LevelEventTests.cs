/*
 * Runs scripted level events end to end: the keycard gate escape, the elevator wood block, the
 * elevator button, the finale, corridor triggers, a locked door, a cage enemy and a look-at sign.
 * Each test builds a player and the event's objects with Add and Trigger. It moves the player with
 * Turn, Use or the Vertical axis while Run advances time. It then checks active objects,
 * animations played, clips on the player's AmbientSoundPlayer and "[Analytic]" log lines.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelEventTests : GameTest
{
	/// <summary>
	/// All listed components are added before the object is activated. Anything added later with
	/// AddComponent joins an already active object.
	/// </summary>
	static GameObject Add(string name, Vector3 at, params System.Type[] types)
	{
		GameObject go = Make(name, at);
		foreach (System.Type t in types) go.AddComponent(t);
		go.SetActive(true);
		return go;
	}

	/// <summary>
	/// The box is a trigger at height 1 on the player's forward path, so walking along +z from the
	/// origin crosses it at z. T is added after activation.
	/// </summary>
	static T Trigger<T>(float z) where T : Component
	{
		GameObject go = Add(typeof(T).Name, new Vector3(0, 1, z), typeof(BoxCollider));
		go.collider.isTrigger = true;
		return go.AddComponent<T>();
	}

	/// <summary>
	/// The axis is held at degrees / 30 for 0.1 s, so Turn(90) holds 3 and Turn(-90) holds -3 for
	/// the same time. A turn and its opposite therefore cancel.
	/// </summary>
	static void Turn(float degrees)
	{
		Input.SetAxis("Mouse X", degrees / 30f);
		Run(0.1f);
		Input.SetAxis("Mouse X", 0f);
	}

	/// <summary>
	/// The release and the second wait make two Use calls in a row count as separate presses.
	/// </summary>
	static void Use()
	{
		Input.SetButton("Use", true);
		Run(0.1f);
		Input.SetButton("Use", false);
		Run(0.1f);
	}

	/// <summary>
	/// Returns the names of the clips playing on the AmbientSoundPlayer's sources. A playing source
	/// without a clip would throw here.
	/// </summary>
	static string[] Playing(GameObject player)
	{
		return player.GetComponentInChildren<AmbientSoundPlayer>().GetComponents<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).ToArray();
	}

	[Fact]
	public void KeycardReleasesTheEnemyOpensTheCoverAndTheEnemyEscapesOnceTheGateIsRaised()
	{
		Level.BuildSettings();
		GameObject player = Level.BuildPlayer(new Vector3(0, 1, 0));
		GameObject enemy = Level.BuildEnemy(new Vector3(0, 0, 10));
		// The enemy stays inactive until the key card is taken; the first Use below is expected to
		// activate it.
		enemy.SetActive(false);
		var ev = Add("EventKeycard", Vector3.zero).AddComponent<EventKeycard>();
		ev.Enemy = enemy;
		ev.KeyCard = Add("KeyCard", new Vector3(0, 1.6f, 1), typeof(BoxCollider));
		ev.KeyCard.AddComponent<ObjectTrigger>().TriggerObjects = new[] { ev.gameObject };
		ev.Door = Add("Gate", new Vector3(0, 0, 10), typeof(AudioSource));
		TurnGate gate = ev.Door.AddComponent<TurnGate>();
		gate.crankingSound = new[] { Clip("c0", 1f), Clip("c1", 1f), Clip("c2", 1f) };
		gate.OpenHeight = Add("OpenHeight", new Vector3(0, 3, 10));
		gate.KeySwitch = ev.KeySwitch = Add("KeySwitch", new Vector3(1, 1.6f, 0), typeof(BoxCollider), typeof(AudioSource), typeof(KeyCardButton), typeof(ObjectTriggerViewport));
		ev.KeySwitch.AddComponent<ObjectTriggerSustain>().TriggerObjects = new[] { ev.Door };
		ev.KeySwitchCover = Add("Cover", new Vector3(1, 1.6f, 0), typeof(Animation));
		ev.KeyCoverUnlock = Clip("unlock", 1f);
		ev.HintDialog = Add("Hint", Vector3.zero);
		ev.OldDoor = Add("OldDoor", Vector3.zero);
		ev.BrokenDoor = Make("BrokenDoor", new Vector3(0, 0, 9));
		ev.EnemyEscapeGroundFloor = Add("Ground", new Vector3(-5, 0, 10));
		ev.EnemyEscapeSecondFloor = Add("Upstairs", new Vector3(-5, 4, 10));
		ev.EnemyFinalStopArea = Add("StopArea", new Vector3(-5, 0, 0), typeof(BoxCollider), typeof(EventBoxTrigger));
		ev.EnemyFinalStopArea.collider.isTrigger = true; ev.EnemyFinalStopArea.collider.enabled = false;
		ev.ambStart = Clip("calm", 5f); ev.ambChaseStart = Clip("chase", 5f);
		Turn(90f);	// looks at the key switch before taking the card: the cover stays shut
		Turn(-90f);
		Assert.Empty(ev.KeySwitchCover.animation.played);
		Use();	// takes the key card
		Assert.True(enemy.activeSelf && gate.Online && ev.BrokenDoor.activeSelf);
		// HintDialog is checked with Unity's bool conversion, so it must be destroyed. The key
		// card and old door only need to be inactive.
		Assert.False(ev.KeyCard.activeSelf || ev.OldDoor.activeSelf || ev.HintDialog);
		Assert.Equal(new[] { "calm" }, Playing(player));
		Turn(90f);	// the key switch comes into view: its cover opens
		// The cover plays its default animation, recorded as an empty name, and the key switch
		// plays the unlock clip.
		Assert.Equal(new[] { "" }, ev.KeySwitchCover.animation.played);
		Assert.Equal("unlock", ev.KeySwitch.audio.clip.name);
		Use();	// cranks the gate up by a third
		// OpenHeight is at y = 3 and the gate starts at y = 0, so a third of the way up is y = 1,
		// within the 0.01 of Near.
		Assert.Equal(new Vector3(0, 1, 10), ev.Door.transform.position, new Near());
		Assert.True(ev.Door.audio.isPlaying && ev.Door.audio.clip.name == "c1");	// the gate's release sound
		// Counting from the crank: at 1 s the enemy is not yet forced onto the player, by 1.5 s it
		// stands at Ground, and by 2 s the escape has run exactly once.
		Run(1f);
		Assert.False(enemy.GetComponent<EnemyAIScript>().ForceFoundPlayer);
		Run(0.5f);
		Assert.InRange(Vector3.Distance(new Vector3(-5, 0, 10), enemy.transform.position), 0f, 0.1f);	// warped there, then chasing
		Run(0.5f);
		Assert.Single(Log, "PerformEnemyEscape");
		Assert.True(enemy.GetComponent<EnemyAIScript>().ForceFoundPlayer);
		Assert.True(ev.EnemyFinalStopArea.collider.enabled);
		Assert.Contains("chase", Playing(player));
	}

	[Fact]
	public void ElevatorWakesTheEnemyWhichRagesRunsToTheWoodBlockAndBreaksIt()
	{
		Level.BuildSettings();
		GameObject player = Level.BuildPlayer(new Vector3(0, 1, 0));
		GameObject enemy = Level.BuildEnemy(new Vector3(0, 0, 10));
		enemy.GetComponent<EnemyAIScript>().enabled = false;
		// The cue calls WoodBreakCue half a second into Motion.WoodAttackBreak, a state the test
		// plays itself further down.
		var cue = new AnimatorSound.CueFunc { name = "Motion.WoodAttackBreak", time = 0.5f, CallFunc = "WoodBreakCue" };
		enemy.GetComponent<AnimatorSound>().FuncCues = new[] { cue };
		Animator anim = enemy.GetComponent<Animator>();
		var ev = Add("EventElevator", Vector3.zero).AddComponent<EventElevator>();
		ev.Enemy = enemy;
		ev.Elevator = Add("Elevator", new Vector3(0, 0, 11), typeof(ElevatorScript));
		ev.Blockage = Add("Blockage", new Vector3(0, 0, 5));
		ev.BlockagePoint = Add("BlockagePoint", new Vector3(0, 0, 6));
		ev.WoodBlockTrigger = Add("WoodBlock", new Vector3(0, 1, 0), typeof(BoxCollider), typeof(EventBoxTrigger));
		ev.BreakTrigger = Add("Break", new Vector3(0, 1, -5), typeof(BoxCollider), typeof(EventBoxTrigger));
		ev.BreakTrigger.SetActive(false);
		ev.WoodBlockTrigger.collider.isTrigger = ev.BreakTrigger.collider.isTrigger = true;
		ev.ForceBreakTimeoutSecs = 1f;
		ev.ClipStart = Clip("chasebegin", 5f);
		Run(0.1f);	// the player is in the wood block trigger: the elevator opens
		Assert.Equal(new[] { "ElevatorOpen" }, ev.Elevator.animation.played);
		// Backing up for 1 s at 3 m/s leaves the player at z = -3, the position the analytic line
		// at the end reports.
		Input.SetAxis("Vertical", -1f);	// and back out
		Run(1f);
		Input.SetAxis("Vertical", 0f);
		Run(1f);
		Assert.True(anim.GetBool("RageTrigger"));
		// The test moves the animator through Motion.Rage and back to Motion.Idle itself. After
		// that the enemy is expected exactly at BlockagePoint, (0, 0, 6).
		anim.Play("Motion.Rage");
		Run(0.1f);
		anim.Play("Motion.Idle");
		Run(1.5f);	// runs to the wood block
		Assert.Contains("chasebegin", Playing(player));
		Assert.Equal(new Vector3(0, 0, 6), enemy.transform.position);
		Assert.True(ev.BreakTrigger.activeSelf && anim.GetBool("WoodBlockState"));
		// ForceBreakTimeoutSecs is 1, so one more second clears WoodBlockState.
		Run(1f);	// breaks it when the timeout ends
		Assert.False(anim.GetBool("WoodBlockState"));
		anim.Play("Motion.WoodAttackBreak");
		// 0.6 s of Motion.WoodAttackBreak passes its 0.5 s cue. The cue is expected to destroy the
		// blockage, the event itself and both triggers.
		Run(0.6f);
		Assert.False(ev.Blockage || ev || ev.WoodBlockTrigger || ev.BreakTrigger);
		Assert.True(enemy.GetComponent<EnemyAIScript>().ForceFoundPlayer);
		Assert.Contains("[Analytic] Event:BetaElevatorWoodBreakPlayerPos (0.0, 1.0, -3.0)", Log);
	}

	[Fact]
	public void ElevatorButtonClosesTheElevatorOnceAndWins()
	{
		Level.BuildSettings();
		GameObject player = Level.BuildPlayer(new Vector3(0, 1, 0));
		var button = Add("Button", new Vector3(0, 1.6f, 1), typeof(BoxCollider), typeof(ObjectTrigger)).AddComponent<EventBetaElevatorButton>();
		button.Elevator = Add("Elevator", new Vector3(0, 0, 3), typeof(Animation));
		button.ElevatorBlock = new[] { Add("Block", new Vector3(0, 0, 3), typeof(BoxCollider)) };
		button.ElevatorBlock[0].collider.enabled = false;
		button.ClipStart = Clip("end", 5f);
		Use();
		Use();	// pressed again
		Assert.Equal(new[] { "ElevatorClose" }, button.Elevator.animation.played);
		Assert.True(button.ElevatorBlock[0].collider.enabled);
		Assert.Equal(3, Object.FindObjectsOfType<SoundEchoPulse>().Length);
		// The win is delayed: it is not logged at once, but it is logged within the next second.
		Assert.DoesNotContain("[Analytic] Player:GameWin:Level1 (0.0, 1.0, 0.0)", Log);
		Run(1f);
		Assert.Contains("[Analytic] Player:GameWin:Level1 (0.0, 1.0, 0.0)", Log);
		Assert.Equal(new[] { "end" }, Playing(player));
	}

	[Fact]
	public void FinaleLocksControlLooksAtTheTargetOpensTheDoorAndWins()
	{
		Level.BuildSettings();
		GameObject player = Level.BuildPlayer(new Vector3(0, 1, 0));
		var finale = Add("Finale", new Vector3(0, 1, 3), typeof(BoxCollider)).AddComponent<FinaleScript>();
		finale.collider.isTrigger = true;
		finale.PlayerCam = GameObject.Find("Main Camera");
		finale.LookTarget = Add("Target", new Vector3(10, 1.6f, 2));
		finale.OppositeDoor = Add("Door", new Vector3(0, 0, 10), typeof(OpenDoor));
		finale.ambLayer = Clip("theend", 10f);
		finale.finalLayer = Clip("therealend", 10f);
		Input.SetAxis("Vertical", 1f);	// walks into it
		Run(1f);
		// A full second at 3 m/s would reach z = 3; instead the finale stops the player near z = 2
		// and turns the camera.
		Assert.InRange(player.transform.position.z, 1.9f, 2.1f);	// stopped at the trigger
		// The target lies straight along +x from the stopped camera, so its forward should equal
		// Vector3.right within the 0.01 of Near.
		Assert.Equal(Vector3.right, finale.PlayerCam.transform.forward, new Near());
		Assert.Equal(new[] { "theend" }, Playing(player));
		// The door opens one second later, and the win follows three seconds after that, logged at
		// the stopped position.
		Run(1f);
		Assert.Equal(new[] { "" }, finale.OppositeDoor.animation.played);
		Run(3f);
		Assert.Contains("[Analytic] Player:GameWin:Level1 (0.0, 1.0, 2.0)", Log);
		Assert.Equal(new[] { "therealend" }, Playing(player));
	}

	class Near : System.Collections.Generic.IEqualityComparer<Vector3>
	{
		/// <summary>
		/// Vectors within 0.01 count as equal. GetHashCode returns 0 for every vector, so the hash
		/// never separates vectors that Equals would accept.
		/// </summary>
		public bool Equals(Vector3 a, Vector3 b) { return (a - b).magnitude < 0.01f; }
		public int GetHashCode(Vector3 v) { return 0; }
	}

	[Fact]
	public void TriggersOnThePlayersWayShowAndHideAnEnemySlamTheDoorAndWakeAnEnemy()
	{
		Level.BuildSettings();
		GameObject player = Level.BuildPlayer(new Vector3(0, 1, 0));
		GameObject victim = Make("Victim", new Vector3(0, 0, 20));
		GameObject enemy = Level.BuildEnemy(new Vector3(0, 0, 30));
		enemy.GetComponent<EnemyAIScript>().enabled = false;
		var mesh = Make("Mesh", Vector3.zero, enemy).AddComponent<SkinnedMeshRenderer>();
		mesh.material.SetFloat("_EchoEditOutline", 1f);
		mesh.gameObject.SetActive(true);
		var show = Trigger<DisappearingEnemyTrigger>(2);
		var hide = Trigger<DisappearingEnemyTrigger>(4);
		show.Victim = hide.Victim = victim;
		show.starter = hide.ender = true;
		var slam = Trigger<Level1SlamDoor>(6);
		slam.TexturedDoor = Add("Door", new Vector3(0, 1, 5));
		slam.LockedDoor = Make("LockedDoor", new Vector3(0, 1, 5));
		slam.SlamSound = Clip("slam", 1f);
		slam.AmbSound = Clip("doorslam", 5f);
		Trigger<Level3ActivateEnemy>(8).Enemy = enemy;
		// At 3 m/s the triggers at z = 2, 4, 6 and 8 are reached in turn. At 0.5 s the player is
		// at z = 1.5, next to the first box, then at 3.6, 5.7 and 7.8 after each further 0.7 s.
		Input.SetAxis("Vertical", 1f);	// 3 m/s
		Run(0.5f);
		Assert.True(victim.activeSelf);
		Run(0.7f);
		// Unity's bool conversion shows the victim and the hiding trigger are destroyed, not just
		// hidden.
		Assert.False(victim || hide);
		Run(0.7f);
		Assert.False(slam || slam.TexturedDoor);
		Assert.True(slam.LockedDoor.activeSelf);
		Assert.Equal(new[] { "doorslam" }, Playing(player));
		Assert.Contains(Object.FindObjectsOfType<SoundEchoPulse>(), e => e.audio.clip == slam.SlamSound && e.transform.position == slam.LockedDoor.transform.position);
		Run(0.7f);
		Assert.True(enemy.GetComponent<EnemyAIScript>().enabled);
		// The outline value set to 1 above is expected to be cleared when the enemy wakes.
		Assert.Equal(0f, mesh.material.GetFloat("_EchoEditOutline"));
	}

	[Fact]
	public void LockedDoorRattlesAtItsSoundLocator()
	{
		Level.BuildSettings();
		Level.BuildPlayer(new Vector3(0, 1, 0));
		GameObject door = Add("Door", new Vector3(0, 1, 2));
		// The locator is a child of the door, and the echo is expected at the locator rather than
		// at the handle or the door. The analytic line gives the handle's position.
		Add("Locator", new Vector3(0, 1, 3), typeof(SoundSourceLocator)).transform.parent = door.transform;
		GameObject handle = Add("Handle", new Vector3(0, 1.6f, 1), typeof(BoxCollider), typeof(ObjectTrigger));
		handle.transform.parent = door.transform;
		handle.AddComponent<TriggerLockedDoor>().AudioPool = new[] { Clip("rattle", 1f) };
		Input.SetMouseButton(0, true);	// clicks the handle
		Run(0.1f);
		SoundEchoPulse echo = Object.FindObjectsOfType<SoundEchoPulse>().Single(e => e.audio.clip);
		Assert.Equal("rattle", echo.audio.clip.name);
		Assert.Equal(new Vector3(0, 1, 3), echo.transform.position);
		Assert.Contains("[Analytic] Interact:LockedDoor (0.0, 1.6, 1.0)", Log);
	}

	[Fact]
	public void CageEnemyHuntsThePlayerForFiveSeconds()
	{
		Level.BuildSettings();
		Level.BuildPlayer(new Vector3(0, 1, 0));
		GameObject enemy = Level.BuildEnemy(new Vector3(0, 0, 20));
		var ai = enemy.GetComponent<EnemyAIScript>();
		ai.enabled = false;
		var cage = Add("CageEvent", Vector3.zero).AddComponent<EventBetaEnableCageEnemy>();
		cage.enemy = enemy;
		Add("Lever", new Vector3(0, 1.6f, 1), typeof(BoxCollider)).AddComponent<ObjectTrigger>().TriggerObjects = new[] { cage.gameObject };
		Use();
		// Use itself takes 0.2 s, so the force is seen at 0.2 + 1 + 3.6 = 4.8 s after the press
		// and gone by 5.2 s, about five seconds.
		Run(1f);
		Assert.Contains(Log, l => l.StartsWith("[Analytic] Enemy:ChasePlayerTrigger (0.0, 0.0, 20.0)"));
		Assert.InRange(enemy.transform.position.z, 12f, 19f);	// runs at the player
		Run(3.6f);
		Assert.True(ai.ForceFoundPlayer);
		Run(0.4f);
		Assert.False(ai.ForceFoundPlayer);
	}

	[Fact]
	public void LookAtTargetFacesThePlayersFeet()
	{
		var look = Add("Sign", Vector3.zero).AddComponent<LookAtTargetScript>();
		look.Player = Add("Player", new Vector3(3, 1, 4));
		Run(0.1f);
		// The sign faces the player's position flattened to its own height: (3, 0, 4) has length
		// 5, giving (0.6, 0, 0.8).
		Assert.Equal(new Vector3(0.6f, 0, 0.8f), look.transform.forward, new Near());
	}
}
