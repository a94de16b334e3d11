/*
 * Checks the game's ambience, reverb and sound-effect scripts by building small scenes and
 * stepping simulated time. Each test places the player and objects with Make or Level, puts
 * trigger boxes along the x axis with Trigger<T>, and moves the player between them with Walk. It
 * then inspects AudioSource clips and volumes, AudioReverbZone distances, log lines and the
 * SoundEchoPulse objects that sounds leave in the scene. Assertions on volumes and distances use
 * ranges because fades advance in frame steps inside Run.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AmbienceTests : GameTest
{
	GameObject player;

	/// <summary>
	/// The collider is added and the object activated before T, so T is woken while it is being
	/// added, with its trigger collider already present; the box sits at height 1, the same height
	/// Walk puts the player at.
	/// </summary>
	static T Trigger<T>(float x, float z = 0) where T : Component
	{
		GameObject go = Make(typeof(T).Name, new Vector3(x, 1, z));
		go.AddComponent<BoxCollider>().isTrigger = true;
		go.SetActive(true);
		return go.AddComponent<T>();
	}

	/// <summary>
	/// The player is moved in one jump with no path in between, so only the trigger at the
	/// destination is entered; leaving one trigger and entering another both happen within the
	/// following Run.
	/// </summary>
	void Walk(float x, float seconds, float z = 0)
	{
		player.transform.position = new Vector3(x, 1, z);
		Run(seconds);
	}

	/// <summary>
	/// Only components on objects that are active in the hierarchy and not destroyed are returned,
	/// so sounds that have finished and been removed no longer count.
	/// </summary>
	static SoundEchoPulse[] Echoes() { return Object.FindObjectsOfType<SoundEchoPulse>(); }

	[Fact]
	public void AmbienceLayerPlaysStartThenLoopAndFadesOutInTheFadeTrigger()
	{
		Level.BuildSettings();
		player = Level.BuildPlayer(new Vector3(0, 1, 0));
		GameObject enemy = Level.BuildEnemy(new Vector3(15, 0, 15));
		enemy.audio.clip = Clip("growl", 9f);
		enemy.AddComponent<EnemyStingTrigger>();
		enemy.AddComponent<EnemyStinger>().enemyScript = enemy.GetComponent<EnemyAIScript>();
		enemy.AddComponent<ObjectTriggerViewport>();
		PlayerPrefs.SetFloat("MUS_Setting", 0.5f);
		var call = Make("Call").AddComponent<Level1EnemyCallAmb>();
		call.key = "call"; call.AddLayer = true; call.volume = 0.8f; call.loop = true;
		call.clipStart = Clip("start", 1f); call.clipLoop = Clip("loop", 1f);
		call.gameObject.SetActive(true);
		Trigger<FadeAllAmbience>(5).fadeTime = 1f;
		Run(0.1f);
		call.SendMessage("OnObjectInView");
		AudioSource layer = player.GetComponentInChildren<AmbientSoundPlayer>().audio;
		Run(0.5f);
		Assert.Equal("start", layer.clip.name);
		// The layer volume is call.volume 0.8 scaled by the MUS_Setting of 0.5, giving 0.4.
		Assert.Equal(0.4f, layer.volume, 4);
		Run(1f);
		// By 1.6 s the 1 s start clip has finished and has been replaced by the looping clip.
		Assert.Equal("loop", layer.clip.name);
		Assert.True(layer.loop && layer.isPlaying && enemy.audio.isPlaying);
		Walk(5, 0.5f);
		// The fade takes fadeTime 1 s, so after half of it the volume is about half of 0.4.
		Assert.InRange(layer.volume, 0.15f, 0.25f);
		Assert.False(enemy.audio.isPlaying || enemy.GetComponent<EnemyStinger>().enabled
			|| enemy.GetComponent<EnemyStingTrigger>().enabled || enemy.GetComponent<ObjectTriggerViewport>().enabled);
		// The fade trigger removes itself once it has fired.
		Assert.Null(Object.FindObjectOfType<FadeAllAmbience>());
		Run(0.6f);
		// The layer's AudioSource has been destroyed after the fade, so it compares as false even
		// though the reference is kept.
		Assert.False(layer);
	}

	[Fact]
	public void LayerKeyPlaysOnceAndAFadeEndsInRemoval()
	{
		Level.BuildSettings();
		var amb = Level.BuildPlayer(Vector3.up).GetComponentInChildren<AmbientSoundPlayer>();
		amb.AddAmbientLayer("drone", 1f, null, Clip("drone", 1f), true);
		amb.AddAmbientLayer("drone", 0.5f, null, Clip("other", 1f), true);
		amb.AddAmbientLayer("sting", 1f, null, Clip("sting", 0.5f), false);
		Run(0.1f);
		// The second "drone" call reuses an existing key and is ignored, so only drone and sting
		// have sources.
		Assert.Equal(2, amb.GetComponents<AudioSource>().Length);
		amb.RemoveAmbientLayer("drone", true, 1f);
		Run(0.6f);
		AudioSource drone = amb.GetComponents<AudioSource>().Single();	// the one-shot sting ended and left
		Assert.Equal("drone", drone.clip.name);
		// Fading from 1 over 1 s, 0.6 s in leaves about 0.4.
		Assert.InRange(drone.volume, 0.35f, 0.45f);
		Run(0.5f);
		Assert.Empty(amb.GetComponents<AudioSource>());
		amb.AddAmbientLayer("drone", 1f, null, Clip("drone", 1f), true);
		Run(0.1f);
		// Once the fade has removed the key, the same key can be added again.
		Assert.True(amb.audio.isPlaying);
	}

	[Fact]
	public void ReverbTriggersAddAKeyOnceGrowItAndRemoveIt()
	{
		Level.BuildSettings();
		player = Level.BuildPlayer(new Vector3(0, 1, 0));
		player.AddComponent<PlayerReverbLogic>();
		foreach (float x in new[] { 5f, 10f })
		{
			var add = Trigger<PlayerReverbTrigger>(x);
			add.key = "hall"; add.preset = AudioReverbPreset.Cave; add.minDistance = x; add.maxDistance = 2 * x;
			add.InitialGrowth = true; add.TargetMinDist = 10; add.TargetMaxDist = 20; add.TimeOfAction = 1f;
		}
		var remove = Trigger<PlayerReverbTrigger>(15);
		remove.key = "hall"; remove.TriggerAction = ReverbTriggerAction.ReverbTrigger_Remove; remove.TimeOfAction = 1f;
		var widen = Trigger<PlayerReverbTrigger>(-10);
		widen.key = "hall"; widen.TriggerAction = ReverbTriggerAction.ReverbTrigger_Modify; widen.preset = AudioReverbPreset.Cave;
		widen.TargetMinDist = 10; widen.TargetMaxDist = 30; widen.TimeOfAction = 1f;
		Walk(5, 0.5f);
		AudioReverbZone zone = player.GetComponent<AudioReverbZone>();
		Assert.Equal(AudioReverbPreset.Cave, zone.reverbPreset);
		// The first trigger starts at min 5 and max 10 and grows toward 10 and 20 over 1 s, so
		// halfway through it is at about 7.5 and 15.
		Assert.InRange(zone.minDistance, 7f, 8f);
		Assert.InRange(zone.maxDistance, 14f, 16f);
		Walk(10, 1f);	// the same key again: still the one zone, grown to its target
		Assert.Same(zone, player.GetComponents<AudioReverbZone>().Single());
		Assert.Equal(10f, zone.minDistance, 3);
		Assert.Equal(20f, zone.maxDistance, 3);
		Walk(15, 0.1f);	// removed at once (no fade), though it grew before
		Assert.Empty(player.GetComponents<AudioReverbZone>());
		remove.fadeOut = true; remove.OneTimeTrigger = true; remove.TimeOfAction = 0.875f;	// one-time now; fading steps that pass 0
		Walk(5, 1.1f);
		Walk(15, 0.5f);
		// After the re-add at x 5, the zone is at min 10; fading toward 0 over 0.875 s, 0.5 s in
		// leaves about 10 × (1 − 0.5/0.875) ≈ 4.3.
		Assert.InRange(player.GetComponent<AudioReverbZone>().minDistance, 4f, 6f);
		Walk(0, 0.6f);
		Assert.Empty(player.GetComponents<AudioReverbZone>());
		Walk(5, 1.1f);
		Walk(-10, 0.5f);	// only the max distance changes, over the time
		// The max distance goes from 20 to 30 over 1 s, so it is about 25 at the halfway point.
		Assert.InRange(player.GetComponent<AudioReverbZone>().maxDistance, 24f, 26f);
		Walk(15, 1f);	// the one-time trigger acted already
		Assert.Equal(30f, Assert.Single(player.GetComponents<AudioReverbZone>()).maxDistance, 3);
	}

	[Fact]
	public void GoreSoundsStartAtTheBeginTriggerPlayWhileThePlayerIsNearAndEndAtTheEndTrigger()
	{
		Level.BuildSettings();
		player = Level.BuildPlayer(new Vector3(0, 1, 0));
		GameObject gore = Make("Gore", new Vector3(20, 1, 0));
		var sfx = gore.AddComponent<SoundEffectPlayer>();
		sfx.AudioPool = new[] { Clip("drip", 0.2f) };
		sfx.Interval = 1f; sfx.MaxRange = 8f; sfx.AliveDistance = 10f; sfx.enabled = false;
		gore.SetActive(true);
		Trigger<BeginGoreTrigger1>(5).objectToStart = gore;
		Trigger<EndGoreTrigger1>(-5).objectToEnd = gore;
		Walk(12, 1.5f);
		Assert.Empty(Echoes());
		// The begin trigger at x 5 turns the player on; gore at x 20 is 15 m away, beyond MaxRange
		// 8.
		Walk(5, 1.5f);	// started, but 15 m away
		Assert.Empty(Echoes());
		Walk(12, 1.1f);
		// At x 12 the gore is 8 m away, within MaxRange, and one drip fires within the 1 s
		// interval.
		var drip = Echoes().Single().GetComponent<EchoEmitter>();
		Assert.Equal(gore.transform.position, drip.transform.position);
		Assert.True(drip.IsEnvironmentSound);
		Walk(-5, 0.1f);
		// The end trigger destroys the gore object itself.
		Assert.False(gore);
	}

	[Fact]
	public void SoundTriggersPlayAndStopSoundsAsThePlayerPasses()
	{
		Level.BuildSettings();
		player = Level.BuildPlayer(new Vector3(0, 1, 0));
		GameObject radio = Make("Radio");
		radio.AddComponent<AudioSource>().clip = Clip("laugh", 5f);
		radio.audio.playOnAwake = false;
		radio.SetActive(true);
		Trigger<SoundTriggers>(5).GO = radio;
		Trigger<EndLaughterTrigger1>(-5).objectToEnd = radio;
		var pass = Trigger<SoundPassThroughTrigger>(0, 5);
		pass.clipPool = new[] { Clip("creak", 0.3f) };
		pass.range = 6;
		Walk(5, 0.5f);
		Assert.True(radio.audio.isPlaying);
		Walk(-5, 0.1f);
		Assert.False(radio.audio.isPlaying);
		Walk(0, 0.1f, 5);
		Walk(0, 0.1f);
		// Steps out of the pass-through box and back in before staying, so only the last entry
		// should leave a creak.
		Walk(0, 1.3f, 5);	// one creak at a time, at the player
		Assert.Equal(new Vector3(0, 1, 5), Echoes().Single().transform.position);
		Assert.InRange(Echoes().Single().GetComponent<EchoEmitter>().Range, 5f, 6f);
		GameObject bell = Make("Bell");
		bell.AddComponent<AudioSource>().clip = Clip("ding", 0.5f);
		bell.audio.playOnAwake = false;
		bell.AddComponent<SoundTriggered>();
		bell.AddComponent<SoundEndDeath>();
		bell.SetActive(true);
		bell.SendMessage("OnObjectTriggered");
		Run(0.4f);
		Assert.True(bell.audio.isPlaying);
		Run(0.2f);
		// SoundEndDeath removes the bell once its 0.5 s clip has ended, which has happened by 0.6
		// s.
		Assert.False(bell);
	}

	[Fact]
	public void WithoutAPlayerSoundEffectsPlayAndAPassThroughTriggerSoundsForAnyObject()
	{
		Level.BuildSettings();
		GameObject drips = Make("Drips", new Vector3(10, 1, 0));
		var sfx = drips.AddComponent<SoundEffectPlayer>();
		sfx.AudioPool = new[] { Clip("drip", 0.2f) };
		sfx.Interval = 1f;
		drips.SetActive(true);
		var pass = Trigger<SoundPassThroughTrigger>(5);
		pass.clipPool = new[] { Clip("creak", 0.3f) };
		// With ControllersOnly off, the crate's Rigidbody and collider are enough to set off the
		// creak; the test builds no player at all.
		pass.ControllersOnly = false;
		GameObject crate = Make("Crate", new Vector3(5, 1, 0));
		crate.AddComponent<BoxCollider>();
		crate.AddComponent<Rigidbody>();
		crate.SetActive(true);
		Run(1.1f);	// the crate's creak at once, a drip after the interval
		Assert.Equal(new[] { 5f, 10f }, Echoes().Select(e => e.transform.position.x).OrderBy(x => x));
	}

	[Fact]
	public void JukeboxAndRandomSoundsPlayWholeClipsAfterDelays()
	{
		GameObject box = Make("Jukebox");
		box.AddComponent<AudioSource>();
		var juke = box.AddComponent<SoundJukebox>();
		juke.AudioPool = new[] { Clip("a", 2f), Clip("b", 2f) };
		juke.MaxDelayBetweenClipSec = 1f;
		GameObject random = Make("Random");
		random.AddComponent<AudioSource>();
		var sounds = random.AddComponent<RandomSounds>();
		sounds.AudioPool = new[] { Clip("x", 2f) };
		sounds.MaxDelayBetweenClipSec = 1f;
		box.SetActive(true);
		random.SetActive(true);
		Run(1.1f);	// a clip started within the longest delay and still plays
		Assert.True(box.audio.isPlaying);
		// RandomSounds waits for BeginRandomSounds, so its source stays silent until the message
		// arrives.
		Assert.False(random.audio.isPlaying);
		// Two 2 s clips with gaps of at most 1 s fit within 6 s, so both names should have been
		// logged.
		Run(6f);
		Assert.Contains("[Jukebox]Play new clip - a", Log);
		Assert.Contains("[Jukebox]Play new clip - b", Log);
		random.SendMessage("BeginRandomSounds");
		Run(1.1f);
		Assert.True(random.audio.isPlaying);
		random.SendMessage("StopRandomSounds");
		// After StopRandomSounds, no new clip starts, and the 2 s clip that was playing has ended
		// within the 2 s run.
		Run(2f);
		Assert.False(random.audio.isPlaying);
	}

	[Fact]
	public void TestChamberBeepsAlternateSpeakersAndLeadTheEnemy()
	{
		Level.BuildSettings();
		var chamber = Make("Chamber").AddComponent<TestChamberSound>();
		chamber.Speaker1 = Make("Speaker1", new Vector3(-5, 3, 8));
		chamber.Speaker2 = Make("Speaker2", new Vector3(5, 3, 8));
		chamber.Enemy = Make("Enemy", new Vector3(0, 0, 10));
		var agent = chamber.Enemy.AddComponent<NavMeshAgent>();
		chamber.SpeakerBeep = Clip("beep", 0.2f);
		chamber.gameObject.SetActive(true);
		// The first beep comes after 1 s, and later beeps every 3 s, moving from Speaker1 to
		// Speaker2 and back.
		float wait = 1f;
		foreach (float x in new[] { -5f, 5f, -5f })
		{
			Run(wait);
			wait = 3f;
			Assert.Equal(new Vector3(x, 3, 8), Echoes().Single().transform.position);
			// The agent is sent to the beeping speaker's x and z at the enemy's ground height of
			// 0, not at the speaker's height of 3; the 0.2 s beep from the previous round has
			// gone, so exactly one echo is found.
			Assert.Equal(new Vector3(x, 0, 8), agent.pathEndPosition);
		}
	}
}
