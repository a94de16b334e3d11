/*
 * Checks the echo objects made by SoundEffectCreator: their volume against the SFX setting, how
 * their range grows, fades or follows the clip's loudness, and that they are destroyed once their
 * clip is over. It also checks music that fades in, then follows the music setting and is lowered
 * while the pause menu is open.
 */
using UnityEngine;
using Xunit;

public class SoundTests : GameTest
{
	[Fact]
	public void EchoObjectPlaysAtSfxVolumeGrowsToItsRangeAndDiesAfterItsClip()
	{
		Level.BuildSettings();
		PlayerPrefs.SetFloat("SFX_Setting", 0.5f);
		Run(0.1f);
		// Volume 0.8 and range 10, so at SFX_Setting 0.5 the volume is 0.4 and after one of the
		// two seconds of growth the range is near 10 × 0.707.
		GameObject echo = SoundEffectCreator.CreateSoundEffectEchoObject(false, new Vector3(1, 2, 3), Clip("bang", 3f), 0.8f, 10f, 2f, false);
		var emitter = echo.GetComponent<EchoEmitter>();
		Run(1f);
		Assert.Equal(0.4f, echo.audio.volume, 4);
		Assert.InRange(emitter.Range, 6.9f, 7.2f);	// sin(pi/4) of the way
		Run(1.2f);
		Assert.Equal(10f, emitter.Range);
		Assert.Equal(0f, emitter.Intensity);
		PlayerPrefs.SetFloat("SFX_Setting", 1f);
		Run(0.2f);
		Assert.Equal(0.8f, echo.audio.volume, 4);
		// The 3 s clip has ended by now, so the object is destroyed and compares as false.
		Run(1f);
		Assert.False(echo);
	}

	[Fact]
	public void StreamedEchoRangeFollowsTheClipsLoudnessAndEndsWithIt()
	{
		Level.BuildSettings();
		AudioClip clip = AudioClip.Create("roar", 48000, 1, 48000, false, false);
		clip.SetData(Tone(440f, 0.5f, 0.5f), 0);
		// The second half is quieter; its RMS of 0.0707 × 20 gives a range near 1.41.
		clip.SetData(Tone(440f, 0.5f, 0.1f), 24000);
		GameObject echo = SoundEffectCreator.CreateSoundEffectEchoObject(true, Vector3.zero, clip, 1f, 20f, false);
		var emitter = echo.GetComponent<EchoEmitter>();
		Run(0.3f);
		Assert.InRange(emitter.Range, 6.9f, 7.3f);	// RMS 0.5/sqrt(2) x 20
		Run(0.5f);
		Assert.InRange(emitter.Range, 1.3f, 1.5f);
		Run(0.3f);
		Assert.False(echo);
	}

	[Fact]
	public void MusicFadesInThenFollowsTheMusicSettingLoweredWhilePaused()
	{
		Level.BuildSettings();
		PlayerPrefs.SetFloat("MUS_Setting", 0.5f);
		GameObject music = Make("Music");
		music.AddComponent<AudioSource>().clip = Clip("theme", 1f);
		var fade = music.AddComponent<AudioFadeIn>();
		fade.endvolume = 0.8f;
		fade.timeoffade = 2f;
		var follow = music.AddComponent<AffectByAudioSetting>();
		follow.enabled = false;
		music.SetActive(true);
		Run(1f);
		Assert.Equal(0.2f, music.audio.volume, 3);	// 0.8 / 2 s x MUS_Setting per second
		Run(1.5f);
		Assert.Equal(0.4f, music.audio.volume, 4);
		Assert.True(music.audio.isPlaying);	// the 1 s clip loops
		PlayerPrefs.SetFloat("MUS_Setting", 1f);
		MenuManager.PauseMenuActive = true;
		Run(0.1f);
		// 0.8 × 0.3 = 0.24, so the pause modifier here is 0.3.
		Assert.Equal(0.24f, music.audio.volume, 4);	// 0.8 x pauseModifier
		// With the follower disabled again, nothing restores the volume after unpausing.
		follow.enabled = false;
		MenuManager.PauseMenuActive = false;
		Run(0.1f);
		Assert.Equal(0.24f, music.audio.volume, 4);
	}

	[Fact]
	public void PulseGrowsFromItsStartRangeAndFadesFromItsFadeDistance()
	{
		Level.BuildSettings();
		GameObject echo = SoundEffectCreator.CreateSoundEffectEchoObject(false, Vector3.zero, Clip("hit", 0.5f), 1f, 4f, 10f, 1f, 1f, 0.5f, false);
		var emitter = echo.GetComponent<EchoEmitter>();
		Run(0.1f);
		Assert.InRange(emitter.Range, 4f, 5f);	// from start range 4, not from 0
		Assert.Equal(1f, emitter.Intensity);
		Run(0.65f);
		Assert.InRange(emitter.Range, 9.4f, 9.7f);
		// At a range near 9.55, 1 − 4.55 / 5 ≈ 0.09.
		Assert.InRange(emitter.Intensity, 0.06f, 0.12f);	// 1 - (range - 5) / 5
		Run(0.3f);
		Assert.False(echo);
	}
}
