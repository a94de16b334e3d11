/*
 * Builds a player at (0, 1, 0) with test boxes in front of its eyes, then drives it with simulated
 * keys, buttons and mouse axes. The tests cover picking up, carrying, throwing and dropping
 * objects, held and single uses of what is looked at, crouching and fatigue, footstep and button
 * echoes, and the pause menu. Press holds an input for one frame and releases it on the next, so
 * each call is exactly one press.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests : GameTest
{
	/// <summary>
	/// The short run lets the new player and its camera settle before a test acts.
	/// </summary>
	static GameObject Player()
	{
		Level.BuildSettings();
		GameObject player = Level.BuildPlayer(new Vector3(0, 1, 0));
		Run(0.1f);
		return player;
	}

	// A 20 cm box in front of the eyes (camera at y 1.6, looking along +z), within UseItemRange.
	static GameObject Box(string name, params System.Type[] components)
	{
		// The box is 0.9 m ahead at eye height, so the camera's forward ray hits it.
		GameObject box = Make(name, new Vector3(0, 1.6f, 0.9f));
		box.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
		foreach (System.Type t in components) box.AddComponent(t);
		box.SetActive(true);
		return box;
	}

	static void Press(System.Action<bool> input)
	{
		input(true); Engine.Frame();
		input(false); Engine.Frame();
	}

	[Fact]
	public void PicksUpCarriesAndThrowsAnAudioLog()
	{
		GameObject player = Player();
		player.GetComponent<GameInput>().UseItemRange = 3f;
		GameObject log = Box("Log", typeof(Obtainable), typeof(Rigidbody));
		log.GetComponent<Obtainable>().isAudiolog = true;
		log.GetComponent<Obtainable>().logNumber = 3;
		Engine.Frame();
		GUITexture round = GameObject.Find("~crosshairRound").guiTexture, bright = GameObject.Find("~crosshairRoundBright").guiTexture;
		Assert.Equal(Color.clear, round.color);

		Press(b => Input.SetMouseButton(0, b));
		// A carried object is held 2 m ahead of the eyes at eye height.
		Assert.Equal(new Vector3(0, 1.6f, 2f), log.transform.position);
		// Only the first pickup of an audio log counts; picking the same log up again leaves
		// logCounter at 1.
		Assert.Equal(1, PlayerPrefs.GetInt("logCounter"));
		Assert.Equal(Color.clear, bright.color); // carried: not bright though still looked at
		// A Mouse X of 18 for one frame turns the player 90°, which swings the carried log from 2
		// m ahead on z to 2 m along x.
		Input.SetAxis("Mouse X", 18f); Engine.Frame(); Input.SetAxis("Mouse X", 0f);
		Assert.True(Vector3.Distance(new Vector3(2f, 1.6f, 0), log.transform.position) < 1e-3f);

		Press(b => Input.SetMouseButton(0, b));
		Assert.Null(log.transform.parent);
		// The throw goes along the new facing, +x, at 10 m/s.
		Assert.True(Vector3.Distance(new Vector3(10f, 0, 0), log.rigidbody.velocity) < 1e-3f);
		Assert.True(log.rigidbody.useGravity);
		Press(b => Input.SetMouseButton(0, b)); // the same log again, 2 m ahead
		Assert.Equal(Camera.main.transform, log.transform.parent);
		Assert.Equal(1, PlayerPrefs.GetInt("logCounter"));
	}

	[Fact]
	public void HeldUseReleasesOnLetGoAndWhenTheLookLeaves()
	{
		GameObject player = Player();
		GameObject lamp = Make("Lamp");
		EchoSource light = lamp.AddComponent<EchoSource>();
		lamp.AddComponent<ObjectReceiver>();
		lamp.SetActive(true);
		// The lamp starts off, so it is lit only while the lever is held.
		light.IsActive = false;
		Box("Lever", typeof(ObjectTriggerSustain)).GetComponent<ObjectTriggerSustain>().TriggerObjects = new[] { lamp };
		Input.SetButton("Use", true); Engine.Frame();
		Assert.True(light.IsActive);
		// While the use is held, the player cannot move.
		Assert.False(player.GetComponent<CharControlMotor>().canControl);
		Input.SetButton("Use", false); Engine.Frame();
		Assert.False(light.IsActive);
		Assert.True(player.GetComponent<CharControlMotor>().canControl);

		Input.SetButton("Use", true); Engine.Frame();
		// A Mouse Y of 6 turns the view 30° up, off the lever, which ends the held use even though
		// Use is still down.
		Input.SetAxis("Mouse Y", 6f); Engine.Frame(); Input.SetAxis("Mouse Y", 0f); Engine.Frame(); // looks 30 degrees up
		Assert.False(light.IsActive);
		Assert.True(player.GetComponent<CharControlMotor>().canControl);
	}

	[Fact]
	public void UseClickAndGReachTheLookedAtObject()
	{
		Player();
		GameObject door = Box("Door", typeof(OpenDoor), typeof(Health));
		// Use alone does not open the door; a left click plays its animation once, and G takes its
		// health to 90.
		Press(b => Input.SetButton("Use", b));
		Assert.Empty(door.animation.played);
		Press(b => Input.SetMouseButton(0, b));
		Assert.Single(door.animation.played);
		Press(b => Input.SetKey(KeyCode.G, b));
		Assert.Equal(90, door.GetComponent<Health>().HealthPoints);
	}

	[Fact]
	public void CrouchLowersTheCameraAndLongCrouchingSlowsAndPants()
	{
		GameObject player = Player();
		GameInput input = player.GetComponent<GameInput>();
		// A single 0.2 s clip so each pant is logged under the name "pant".
		input.FatigueBehavior.PantSoundPool = new[] { Clip("pant", 0.2f) };
		Transform eye = Camera.main.transform;
		Input.SetButton("Crouch", true);
		Run(0.5f);
		// Crouching lowers the camera to a local height of 0.1; standing puts it back at 0.6.
		Assert.Equal(0.1f, eye.localPosition.y, 3);
		Input.SetAxis("Vertical", 1f);
		Run(1f);
		// Crouch-walking covers 1.5 m in the first second.
		Assert.Equal(1.5f, player.transform.position.z, 1);
		Run(7f);
		float z = player.transform.position.z;
		Run(1f);
		// After about eight more seconds of crouch-walking, the pace has dropped to 0.3 m/s.
		Assert.Equal(0.3f, player.transform.position.z - z, 2);
		Assert.Equal(4, Log.Count(l => l == "Pant : pant")); // every 0.8 s from 6 s on
		Input.SetButton("Crouch", false); Input.SetAxis("Vertical", 0f);
		Run(2f);
		Assert.Equal(0.6f, eye.localPosition.y, 3);
		// Two seconds of standing still leave 7.2 s of fatigue time.
		Assert.Equal(8f - 0.8f, input.FatigueBehavior.CurrentFatigueTime, 3);
		Run(20f);	// rested: no fatigue, and none owed
		Assert.Equal(0f, input.FatigueBehavior.CurrentFatigueTime);
	}

	[Fact]
	public void WithNoRigidbodyToJoinACarriedObjectIsStillThrownAndDropped()
	{
		GameObject player = Player();
		player.GetComponent<GameInput>().UseItemRange = 3f;
		// With the player's rigidbody gone, a carried object has nothing to be joined to.
		Object.Destroy(player.rigidbody);
		GameObject bottle = Box("Bottle", typeof(Obtainable), typeof(Rigidbody));
		Press(b => Input.SetMouseButton(0, b));	// carried, with no joint
		Press(b => Input.SetMouseButton(0, b));	// thrown
		Assert.Null(bottle.transform.parent);
		Assert.True(bottle.rigidbody.useGravity);
		Press(b => Input.SetMouseButton(0, b));
		// The right mouse button drops what is carried.
		Press(b => Input.SetMouseButton(1, b));	// dropped
		Assert.Null(bottle.transform.parent);
		// Throwing and dropping with no joint must log no NullReferenceException.
		Assert.DoesNotContain(Log, l => l.StartsWith("NullReferenceException"));
	}

	[Fact]
	public void FootstepsAndTheEchoPulseButtonMakeEchoes()
	{
		GameObject player = Player();
		Input.SetAxis("Vertical", 1f);
		// In 1.9 s of walking, three footsteps each make an echo pulse at ground level (y 0, a
		// metre under the player's position) with an end range of 5.
		Run(1.9f);
		SoundEchoPulse[] steps = Object.FindObjectsOfType<SoundEchoPulse>();
		Assert.Equal(3, steps.Length);
		Assert.All(steps, s => Assert.Equal(0f, s.transform.position.y, 3));
		Assert.All(steps, s => Assert.Equal(5f, s.EndRange));
		Input.SetAxis("Vertical", 0f);
		// Standing still long enough lets the footstep pulses end, so the pulse found next is the
		// button's, range 15, at the player.
		Run(2.5f);
		Press(b => Input.SetButton("EchoPulse", b));
		SoundEchoPulse pulse = Object.FindObjectOfType<SoundEchoPulse>();
		Assert.Equal(15f, pulse.EndRange);
		Assert.Equal(player.transform.position, pulse.transform.position);
	}

	[Fact]
	public void PauseOpensTheMenuAndLocksControl()
	{
		GameObject player = Player();
		Press(b => Input.SetButton("Pause", b));
		Assert.True(MenuManager.PauseMenuActive);
		Assert.Contains("Menu", Application.additiveLevelsLoaded);
		// While paused, mouse turns and the EchoPulse button are ignored.
		Input.SetAxis("Mouse X", 18f); Input.SetButton("EchoPulse", true); Engine.Frame();
		Assert.Equal(0f, player.transform.eulerAngles.y, 3);
		Assert.Null(Object.FindObjectOfType<SoundEchoPulse>());
		// Resuming restores normal time, and on the next frame the Mouse X that is still set turns
		// the player.
		ClickMenuButton("_Menu", "Resume");
		Assert.Equal(1f, Time.timeScale);
		Engine.Frame();
		Assert.Equal(180f, player.transform.eulerAngles.y, 3);
		Assert.Null(GameObject.Find("_Menu"));
	}
}
