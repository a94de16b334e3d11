/*
 * Drives physical-interaction scripts through the game loop and checks the echo sounds and state
 * they leave behind. Each test builds the level with Level.BuildSettings and adds props, either
 * from Bottle and Crate or by hand. It then delivers collisions with Hit or input through the
 * Input setters and advances time with Run or Engine.Frame. Results are read from the "SFX Echo
 * Source" audio sources, Health values, the captured log and GUI.shownLabels.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class InteractiveTests : GameTest
{
	static AudioSource[] Echoes() { return Object.FindObjectsOfType<AudioSource>().Where(a => a.name == "SFX Echo Source").ToArray(); }

	static void Hit(GameObject obj, GameObject other, float speed, Vector3 point)
	{
		// No physics runs here: OnCollisionEnter is sent by hand with the speed along z, one
		// contact at point and other's collider. A contact between two objects therefore needs a
		// Hit on each side, as the tests do.
		obj.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = new Vector3(0, 0, speed), contacts = new[] { new ContactPoint { point = point } }, collider = other.collider });
	}

	/// <summary>
	/// Built inactive, so the caller activates it once the rest of the scene exists. silentFirst
	/// sets DisableFirstSound, the behaviour checked in FirstContactIsSilentAndHarmless.
	/// </summary>
	static GameObject Bottle(Vector3 at, bool silentFirst)
	{
		var bottle = Make("Bottle", at);
		bottle.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.2f);
		var thrown = bottle.AddComponent<EchoThrown>();
		thrown.CollisionSoundPool = new[] { Clip("clink", 0.5f) };
		thrown.DisableFirstSound = silentFirst;
		return bottle;
	}

	static GameObject Crate(int health)
	{
		// Needs the _ContactManager that Level.BuildSettings makes: without it Find returns null
		// and this line throws, so every caller builds settings first. Its pools are replaced with
		// one wood clip named "wood" so the echo can be recognized.
		GameObject.Find("_ContactManager").GetComponent<ContactSoundManager>().SoundPools = new[] {
			new MaterialSoundPool { Material = MaterialType.MAT_WOOD, Clips = new[] { Clip("wood", 0.5f) } } };
		var crate = Make("Crate", new Vector3(0, 0.5f, 3));
		crate.AddComponent<BoxCollider>();
		crate.AddComponent<MaterialTypeObject>().ObjectMaterial = MaterialType.MAT_WOOD;
		crate.AddComponent<Health>().HealthPoints = health;
		var destructible = crate.AddComponent<Destructible>();
		destructible.DestructSound = new[] { Clip("crash", 0.5f) };
		// With multiplier 2, a hit at speed 5 costs 10 points, as the second test shows (100 to
		// 90). A crate of 8 therefore breaks on its first hit.
		destructible.DamageMultiplier = 2f;
		crate.AddComponent<DestructableScript>();
		crate.SetActive(true);
		return crate;
	}

	[Fact]
	public void ThrownBottleHittingACrateEchoesAndBreaksIt()
	{
		Level.BuildSettings();
		GameObject bottle = Bottle(new Vector3(0, 1, 2), false), crate = Crate(8);
		bottle.SetActive(true);
		Run(0.1f);
		var point = new Vector3(0, 1, 2.5f);
		Hit(crate, bottle, 5f, point);
		Hit(bottle, crate, 5f, point);
		Engine.Frame();
		AudioSource[] echoes = Echoes();
		Assert.Equal(new[] { "wood", "clink", "crash" }, echoes.Select(e => e.clip.name));
		Assert.Equal(new[] { 0.25f, 0.5f, 0.5f }, echoes.Select(e => e.volume));
		Assert.Equal(point, echoes[1].transform.position);
		Assert.Equal(new Vector3(0, 0.5f, 3), echoes[2].transform.position);
		// Unity's bool conversion is false for a destroyed object but true for a merely inactive
		// one, so this checks the crate was destroyed.
		Assert.False(crate);
	}

	[Fact]
	public void FirstContactIsSilentAndHarmless()
	{
		Level.BuildSettings();
		GameObject bottle = Bottle(new Vector3(0, 1, 2), true), crate = Crate(100);
		bottle.SetActive(true);
		var point = new Vector3(0, 1, 2.5f);
		var health = crate.GetComponent<Health>();
		// The first contact comes after 0.6 s of play and is still the silent, harmless one. The
		// second, 0.6 s later, is expected to sound and cost 5 × 2 = 10 points.
		Run(0.6f);
		Hit(crate, bottle, 5f, point);
		Hit(bottle, crate, 5f, point);
		Assert.Empty(Echoes());
		Assert.Equal(100, health.HealthPoints);
		Run(0.6f);
		Hit(crate, bottle, 5f, point);
		Hit(bottle, crate, 5f, point);
		Assert.Equal(new[] { "wood", "clink" }, Echoes().Select(e => e.clip.name));
		Assert.Equal(90, health.HealthPoints);
	}

	[Fact]
	public void WithoutAContactManagerACrateIsSilentButTheBottleStillClinks()
	{
		Level.BuildSettings();
		// The contact manager is switched off, and the crate has a material but no Destructible,
		// so only the bottle's own clink should play. The log check catches any script that
		// dereferences the missing manager.
		GameObject.Find("_ContactManager").SetActive(false);
		GameObject bottle = Bottle(new Vector3(0, 1, 2), false), crate = Make("Crate", new Vector3(0, 0.5f, 3));
		crate.AddComponent<BoxCollider>();
		crate.AddComponent<MaterialTypeObject>();
		crate.SetActive(true);
		bottle.SetActive(true);
		Run(0.1f);
		Hit(crate, bottle, 5f, Vector3.zero);
		Hit(bottle, crate, 5f, Vector3.zero);
		Assert.Equal(new[] { "clink" }, Echoes().Select(e => e.clip.name));
		Assert.DoesNotContain(Log, l => l.StartsWith("NullReferenceException"));
	}

	[Fact]
	public void CarriedBottleKnocksQuietlyAndUnharmed()
	{
		Level.BuildSettings();
		Level.BuildPlayer(new Vector3(0, 1, 0));
		GameObject bottle = Bottle(new Vector3(0, 1.6f, 0.8f), false);
		bottle.AddComponent<Health>().HealthPoints = 8;
		bottle.AddComponent<Destructible>();
		bottle.SetActive(true);
		GameObject wall = Make("Wall", new Vector3(5, 0, 0));
		wall.AddComponent<BoxCollider>();
		wall.SetActive(true);
		// Each round is a full click, with the press on one frame and the release on the next,
		// followed by a hit on the wall. The first hit, while carried, is quiet at 0.075 and
		// harmless. The second plays at 0.5 and costs 8 - 3 = 5 points.
		for (int i = 0; i < 2; i++)
		{
			Input.SetMouseButton(0, true); Engine.Frame();
			Input.SetMouseButton(0, false); Engine.Frame();
			Hit(bottle, wall, 5f, Vector3.zero);
		}
		Assert.Equal(new[] { 0.075f, 0.5f }, Echoes().Select(e => e.volume));
		Assert.Equal(3, bottle.GetComponent<Health>().HealthPoints);
	}

	[Fact]
	public void HeldLeverLightsUntilReleased()
	{
		Level.BuildSettings();
		Level.BuildPlayer(new Vector3(0, 1, 0));
		var lever = Make("Lever", new Vector3(0, 1.6f, 0.8f));
		lever.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
		var light = lever.AddComponent<EchoSource>();
		light.IsActive = false;
		lever.AddComponent<ObjectReceiver>();
		lever.AddComponent<ObjectTriggerSustain>();
		lever.SetActive(true);
		Run(0.1f);
		Input.SetButton("Use", true); Run(0.5f);
		Assert.True(light.IsActive);
		Input.SetButton("Use", false); Run(0.1f);
		Assert.False(light.IsActive);
		Assert.Contains("Lever Released.", Log);
	}

	[Fact]
	public void ButtonPlaysAnAudioLogWithSubtitles()
	{
		Level.BuildSettings();
		Level.BuildPlayer(new Vector3(0, 1, 0));
		var tape = Make("Tape", new Vector3(1, 1.6f, 2));
		tape.AddComponent<AudioSource>().clip = Clip("tape3", 2f);
		tape.AddComponent<ObjectTriggerSound>();
		var obtainable = tape.AddComponent<Obtainable>();
		obtainable.isAudiolog = true;
		obtainable.logNumber = 3;
		tape.AddComponent<SubtitlesActivator>().SubtitlesCuePool = new[] {
			new SubtitlesTimeCue { cueTime = 0f, TextLine1 = "Day one.", TextLine2 = "" },
			new SubtitlesTimeCue { cueTime = 1f, TextLine1 = "Day two.", TextLine2 = "It hears us." } };
		tape.SetActive(true);
		var button = Make("PlayButton", new Vector3(0, 1.6f, 0.8f));
		button.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.3f, 0.3f);
		button.AddComponent<ObjectTrigger>().TriggerObjects = new[] { tape };
		button.SetActive(true);
		Input.SetButton("Use", true); Run(0.5f);
		Assert.Contains("Day one.", GUI.shownLabels);
		// GameTest clears PlayerPrefs, so this tape is the first log collected, which is what the
		// count shows.
		Assert.Contains("1/8 Logs Collected", GUI.shownLabels);
		Assert.Contains("[Analytic] tape3 (1.0, 1.6, 2.0)", Log);
		// At 0.5 + 0.7 = 1.2 s into the 2 s clip, playback is past the cue at 1 s.
		Run(0.7f);
		Assert.Contains("It hears us.", GUI.shownLabels);
		// Use is released first so the next frame sees a new press. That press stops the tape and
		// clears its subtitles, and logNumber 3 appears as the logUnlock3 key.
		Input.SetButton("Use", false); Engine.Frame();
		Input.SetButton("Use", true); Engine.Frame();
		Assert.False(tape.audio.isPlaying);
		Assert.DoesNotContain("It hears us.", GUI.shownLabels);
		Assert.Equal(1, PlayerPrefs.GetInt("logUnlock3"));
	}

	[Fact]
	public void WalkingIntoABarrelKnocksItOnce()
	{
		Level.BuildSettings();
		Level.BuildPlayer(new Vector3(0, 1, 0));
		var barrel = Make("Barrel", new Vector3(0, 1, 2));
		barrel.AddComponent<BoxCollider>();
		barrel.AddComponent<EchoControllerCollide>().soundPool = new[] { Clip("bong", 2f) };
		barrel.SetActive(true);
		Input.SetAxis("Vertical", 1f);
		Run(1f);
		// The filter keeps only sources that have a clip. Single then requires the barrel to knock
		// exactly once during the whole second of walking into it.
		AudioSource echo = Echoes().Single(e => e.clip);
		Assert.Equal(1f / 8f, echo.volume, 3);	// walking at 3: (3 - 2) / (10 - 2)
	}
}
