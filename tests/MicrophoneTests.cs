/*
 * Feeds recorded samples to the player's MicrophoneController and checks what it derives from
 * them: level, pitch and semitone offset, filtered levels, analytic voice pulses, and the level
 * bar and light range driven by that level. Each test writes the microphone's input first, then
 * builds the objects that read it, then runs the engine for set times before asserting.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MicrophoneTests : GameTest
{
	// Pulse ranges in the log, in order
	float[] Pulses()
	{
		// Each analytic line splits on spaces into the tag, the event name and the range, so the
		// third word is parsed as the pulse range.
		return Log.Where(l => l.StartsWith("[Analytic] Player:VoicePulse ")).Select(l => float.Parse(l.Split(' ')[2])).ToArray();
	}

	[Fact]
	public void ToneGivesLevelPitchAndSemitones()
	{
		// The trailing zeros are the silence that the later two-second run reaches after the tone
		// ends.
		MicrophoneFile(Tone(680f, 2f, 0.5f).Concat(new float[48000]).ToArray());
		GameObject player = MicPlayer();
		var mic = player.GetComponent<MicrophoneController>();
		var bar = Make("RawMic");
		bar.AddComponent<GUITexture>().pixelInset = new Rect(10, 20, 200, 16);
		bar.AddComponent<RawMicAnalyse>().playerPtr = player;
		bar.SetActive(true);
		Run(0.5f);
		Assert.True(mic.IsMicAlive());
		// The expected value is the RMS of a sine of amplitude 0.5, 0.5/√2 ≈ 0.354, a linear
		// level.
		Assert.Equal(0.5f / Mathf.Sqrt(2f), mic.GetDecibels(), 3);
		Assert.InRange(mic.GetPitch(), 675f, 685f);
		Assert.Equal(17, mic.GetSemitoneDiffFromC4()); // 680 Hz is 16.5 semitones above C4 (261.63 Hz)
		// The bar's width is its 200 px inset scaled by the level: 200 × 0.354 ≈ 70.7 px.
		Assert.Equal(200f * mic.GetDecibels(), bar.guiTexture.pixelInset.width, 3);
		Run(2f);	// silence: no pitch
		Assert.Equal(0f, mic.GetPitch());
		Assert.Equal(0, mic.GetSemitoneDiffFromC4());
	}

	[Fact]
	public void NoMicrophoneGivesZerosAndNoVoice()
	{
		// No microphone file is set up, so the controller finds no device.
		Level.BuildSettings();
		var player = Level.BuildPlayer(Vector3.zero);
		Run(2f);
		var mic = player.GetComponent<MicrophoneController>();
		Assert.Contains("[Microphone]No existing Microphone Attached.", Log);
		Assert.False(mic.IsMicAlive());
		Assert.Equal(new float[] { 0, 0, 0 }, new[] { mic.GetDecibels(), mic.GetPitch(), mic.GetSemitoneDiffFromC4() });
		Assert.Empty(Pulses());
	}

	[Fact]
	public void FiltersApplyToTheLevel()
	{
		// A 100 Hz tone sits low, so the high-pass filter leaves 10–30% of the plain level and the
		// low-pass keeps most of it.
		MicrophoneFile(Tone(100f, 2f, 0.5f));
		var mic = MicPlayer().GetComponent<MicrophoneController>();
		Run(0.5f);
		float plain = mic.GetDecibels();
		mic.MicActiveFilter = MicrophoneController.MicFilters.MicFilter_HP;
		// A short run lets the controller take a new reading with the filter in place.
		Run(0.1f);
		Assert.InRange(mic.GetDecibels(), 0.1f * plain, 0.3f * plain);
		mic.MicActiveFilter = MicrophoneController.MicFilters.MicFilter_LP;
		Run(0.1f);
		Assert.InRange(mic.GetDecibels(), 0.7f * plain, 1.01f * plain);
	}

	[Fact]
	public void VoiceMakesPulsesByCalibratedLevel()
	{
		// Silence, whisper, talk and scream calibration levels that the pulse ranges are measured
		// against.
		PlayerPrefs.SetFloat("SilenceProf", 0.01f);
		PlayerPrefs.SetFloat("WhisperCalib", 0.05f);
		PlayerPrefs.SetFloat("TalkCalib", 0.15f);
		PlayerPrefs.SetFloat("ScreamCalib", 0.4f);
		// below whisper, whisper, talk, above scream: each second's loudest part is polled (8 whole periods in the 1024 samples read)
		MicrophoneFile(Tone(375f, 1.5f, 0.04f).Concat(Tone(375f, 1f, 0.1f)).Concat(Tone(375f, 1f, 0.4f)).Concat(Tone(375f, 1f, 1f)).ToArray());
		Level.BuildSettings();
		Level.BuildPlayer(Vector3.zero);
		// At 1.1 s the input is still in its 0.04 tone (RMS ≈ 0.028, under WhisperCalib 0.05), so
		// no pulse yet.
		Run(1.1f);
		Assert.Empty(Pulses());
		Run(3f);
		// whisper..talk: 5 + (x - S) / (T - S) * 5; talk..: 10 + (x - T) / (Sc - T) * 10, x at most Sc
		float whisper = 5f + (0.1f / Mathf.Sqrt(2f) - 0.01f) / (0.15f - 0.01f) * 5f;
		float talk = 10f + (0.4f / Mathf.Sqrt(2f) - 0.15f) / (0.4f - 0.15f) * 10f;
		Assert.Equal(new[] { whisper, talk, 20f }, Pulses(), (a, b) => Mathf.Abs(a - b) < 0.02f);
		Assert.Equal(20f, GameObject.FindObjectOfType<SoundEchoPulse>().EndRange, 1);
	}

	[Fact]
	public void LightFollowsLevelAndKeysMoveCutOff()
	{
		MicrophoneFile(Tone(375f, 3f, 0.5f));
		GameObject player = MicPlayer();
		var voice = Make("Voice", Vector3.zero, player);
		voice.AddComponent<Light>();
		voice.AddComponent<LightPulseMicControl>();
		voice.SetActive(true);
		Run(1.5f);
		// (0.354 - 0.1) / 0.09 = 2 whole steps of 0.09 above the cut-off, times MAX_RANGE 80
		Assert.Equal(0.18f * 80f, voice.light.range, 1);
		// The EchoEmitter on the same object takes its range from the light.
		Assert.Equal(voice.light.range, voice.GetComponent<EchoEmitter>().Range);
		// Each key is held for one frame and released for one, so it counts as a single press.
		Input.SetKey(KeyCode.M, true);
		Engine.Frame();
		Input.SetKey(KeyCode.M, false);
		Engine.Frame();
		// One press of M raises CutOffMic from 0.1 by 0.005; the two presses of N below take 0.01
		// off that.
		Assert.Equal(0.105f, PlayerPrefs.GetFloat("CutOffMic"), 4);
		foreach (int i in new[] { 0, 1 }) { Input.SetKey(KeyCode.N, true); Engine.Frame(); Input.SetKey(KeyCode.N, false); Engine.Frame(); }
		Assert.Equal(0.095f, PlayerPrefs.GetFloat("CutOffMic"), 4);
	}
}
