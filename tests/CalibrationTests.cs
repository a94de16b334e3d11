using System.Linq;
using UnityEngine;
using Xunit;

public class CalibrationTests : GameTest
{
	/// <summary>
	/// A sine of amplitude a has an RMS of a / √2; 0.6 gives about 0.424.
	/// </summary>
	static float Rms(float amplitude) { return amplitude / Mathf.Sqrt(2f); }

	// A tone of each amplitude for 3 s, 8 whole periods in the 1024 samples the microphone reads
	static float[] Levels(params float[] amplitudes)
	{
		return amplitudes.SelectMany(a => Tone(375f, 3f, a)).ToArray();
	}

	// At 20 frames a second: the sequence takes half a minute
	static void RunAt20(float seconds) { for (int i = 0; i < seconds * 20; i++) Engine.Frame(0.05f); }

	// The calibration scene: the player's microphone and voice, the markers and bars, the screen; started from the menu
	static CalibMainMenuUI StartScreen()
	{
		Level.BuildSettings();
		var player = Level.BuildPlayer(Vector3.zero);
		foreach (string n in new[] { "MarkerWhisperCalib", "MarkerTalkCalib", "MarkerScreamCalib", "CalibratedMicCalib", "CalibratedMicCalibOverlay" })
			new GameObject(n).AddComponent<GUITexture>().pixelInset = new Rect(10, 0, 100, 10);
		var screen = Make("Calibration");
		screen.AddComponent<CalibrateMic>().mPlayer = player;
		screen.AddComponent<GUIText>();
		var ui = screen.AddComponent<CalibMainMenuUI>();
		ui.LoadingButtons = Enumerable.Range(0, 4).Select(i => new GameObject("Button").AddComponent<GUITexture>()).ToArray();
		ui.instructionsArray = Enumerable.Range(0, 12).Select(i => new GameObject("Instruction").AddComponent<GUITexture>()).ToArray();
		screen.SetActive(true);
		ClickMenuButton("MainMenu", "Calibration");
		return ui;
	}

	[Fact]
	public void RisingInputIsSavedAndReloaded()
	{
		// Begin, Silent, Wait, Breathe, Wait, Talk, Wait, Shout: the level rises half-way through each wait
		MicrophoneFile(Levels(0.01f, 0.01f, 0.01f, 0.05f, 0.05f, 0.2f, 0.2f, 0.6f, 0.6f));
		var ui = StartScreen();
		Assert.Equal(ui.ActiveColor, ui.LoadingButtons[2].color); // the countdown from 3
		RunAt20(25f);
		Assert.Equal((int)CalibMainMenuUI.CalibUIStates.CalibUI_Inactive, ui.GetState());	// Done, its results logged once
		// SampleMul is 1 / (scream − silence): 1 / (0.424 − 0.007) ≈ 2.40.
		float[] expected = { Rms(0.01f), Rms(0.05f), Rms(0.2f), Rms(0.6f), 1f / (Rms(0.6f) - Rms(0.01f)) };
		float[] saved = new[] { "SilenceProf", "WhisperCalib", "TalkCalib", "ScreamCalib", "SampleMul" }.Select(k => PlayerPrefs.GetFloat(k, -1f)).ToArray();
		// Each value within 0.5 % of the expected one.
		Assert.Equal(expected, saved, (a, b) => Mathf.Abs(a - b) < 0.005f * b);
		var voice = GameObject.FindObjectOfType<EchoControlMicCalibrated>();
		Assert.Equal(saved.Take(4), new[] { voice.GetSilenceValue(), voice.GetWhisperValue(), voice.GetTalkValue(), voice.GetScreamValue() });
		Assert.Single(Log, "[Analytic] Calibration:Success:TotalRedo:Breathe 0");
	}

	[Fact]
	public void SecondCalibrationKeepsNothingOfTheFirst()
	{
		// 128 samples per period of 375 Hz makes 48000 samples a second, so this is the first 25 s
		// of the louder recording, then a quieter one.
		MicrophoneFile(Levels(0.01f, 0.01f, 0.01f, 0.05f, 0.05f, 0.2f, 0.2f, 0.6f, 0.6f).Take(48000 * 25)
			.Concat(Levels(0.005f, 0.005f, 0.005f, 0.03f, 0.03f, 0.1f, 0.1f, 0.3f, 0.3f)).ToArray());
		StartScreen();
		RunAt20(25f);
		// Starts the sequence a second time on the same screen.
		ClickMenuButton("MainMenu", "Calibration");
		RunAt20(25f);
		float[] expected = { Rms(0.005f), Rms(0.03f), Rms(0.1f), Rms(0.3f) };
		float[] saved = new[] { "SilenceProf", "WhisperCalib", "TalkCalib", "ScreamCalib" }.Select(k => PlayerPrefs.GetFloat(k, -1f)).ToArray();
		Assert.Equal(expected, saved, (a, b) => Mathf.Abs(a - b) < 0.005f * b);
	}

	[Fact]
	public void QuietBreathIsRedone()
	{
		// the breath is no louder than the silence until half-way through the Redo
		MicrophoneFile(Levels(0.01f, 0.01f, 0.01f, 0.01f, 0.01f).Take(48000 * 27 / 2).Concat(Tone(375f, 6f, 0.05f)).ToArray());
		var ui = StartScreen();
		// By 13 s the breath has been no louder than the silence.
		RunAt20(13f);
		Assert.Equal((int)CalibMainMenuUI.CalibUIStates.CalibUI_Redo, ui.GetState());
		Assert.Equal("Insufficient Readings. Please be louder. Retrying.", ui.guiText.text);
		Assert.Contains("[Analytic] Calibration:Redo:Breathe", Log);
		// 3 s of Redo, then the Breathe step again, now on the 0.05 tone.
		RunAt20(3f);
		Assert.Equal((int)CalibMainMenuUI.CalibUIStates.CalibUI_Breathe, ui.GetState());
		Assert.Equal("", ui.guiText.text);
		RunAt20(3f);
		Assert.Equal((int)CalibMainMenuUI.CalibUIStates.CalibUI_Wait2, ui.GetState());
		Assert.Equal(Rms(0.05f), GameObject.FindObjectOfType<CalibrateMic>().GetWhisperCalib, 3);
	}

	[Fact]
	public void MeterShowsVoiceAgainstSavedCalibration()
	{
		PlayerPrefs.SetFloat("SilenceProf", 0.1f);
		PlayerPrefs.SetFloat("WhisperCalib", 0.2f);
		PlayerPrefs.SetFloat("TalkCalib", 0.5f);
		PlayerPrefs.SetFloat("ScreamCalib", 1.1f);
		MicrophoneFile(Tone(375f, 2f, 0.5f));
		var player = MicPlayer();
		foreach (string n in new[] { "MarkerWhisperCalib", "MarkerTalkCalib", "MarkerScreamCalib" })
			new GameObject(n).AddComponent<GUITexture>().pixelInset = new Rect(10, 5, 64, 64);
		var meter = Make("CalibratedMicCalib");
		meter.AddComponent<GUITexture>().pixelInset = new Rect(10, 5, 200, 16);
		meter.AddComponent<CalibMicAnalyse>().mPlayer = player;
		meter.SetActive(true);
		Run(0.5f);
		// markers at (level - silence) / (scream - silence) of the bar, the bar as wide as the voice's share
		Assert.Equal(new[] { 30f, 90f, 210f }, new[] { "MarkerWhisperCalib", "MarkerTalkCalib", "MarkerScreamCalib" }.Select(n => GameObject.Find(n).guiTexture.pixelInset.x));
		// 200 × (0.354 − 0.1) ≈ 50.7.
		Assert.Equal(200f * (Rms(0.5f) - 0.1f), meter.guiTexture.pixelInset.width, 1);
	}
}
