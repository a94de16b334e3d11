/*
 * Samples microphone levels frame by frame to build a four-level loudness profile (silence,
 * whisper, talk, scream) and saves it to PlayerPrefs. A caller, in this code CalibMainMenuUI,
 * moves it through stages with SwitchToState. In each sampling stage Update keeps the stage's peak
 * or a rolling average of accepted samples and exposes it as CurrentCalibRead. Each stage after
 * silence accepts only input at least MinMultiplierPerProfile times the previous level. Entering
 * Calib_Done runs Calibrate, which stores the levels and a range multiplier and then calls the
 * scene's EchoControlMicCalibrated.
 */
using UnityEngine;
using System.Collections;

public class CalibrateMic : MonoBehaviour
{
	public enum CalibrationState
	{
		Calib_PreBegin = 0,
		Calib_Silence,
		Calib_Whisper,
		Calib_Talk,
		Calib_Scream,
		Calib_Done,

		/// <summary>
		/// Pause stage used between sampling stages; switching to it keeps ReadingsPickedUp and
		/// CurrentCalibRead.
		/// </summary>
		Calib_Transit,
	};
	
	/// <summary>
	/// Size of each rolling sample window; the oldest sample is dropped once a window grows past
	/// it.
	/// </summary>
	public int NumberOfReadings = 1024;
	public float MaxDeviation = 0.05f;
	/// <summary>
	/// Loudness gate factor: with the default 1.2 and a silence level of 0.1, whisper samples below
	/// 0.12 are ignored.
	/// </summary>
	public float MinMultiplierPerProfile = 1.2f;
	public int mMarkersPixelInsetWidth = 64;
	public int mMarkersPixelInsetHeight = 64;
	public bool VisibleAtStart = false;
	public GameObject mPlayer;

	[System.NonSerialized]
	public int ReadingsPickedUp;
	[System.NonSerialized]
	public float CurrentCalibRead;

	private MicrophoneController mPhone;

	private CalibrationState mCState;

	private float silenceProfile;
	private float silencePeak;
	private float whisperCalib;
	private float whisperPeak;
	private float talkPeak;
	private float talkCalib;
	private float screamPeak;
	private float screamCalib;

	/// <summary>
	/// Reciprocal of the silence-to-scream range, set by Calibrate.
	/// </summary>
	private float SampleMultiplier;

	private System.Collections.ArrayList SilenceSampleArray;
	private System.Collections.ArrayList WhisperSampleArray;
	private System.Collections.ArrayList TalkSampleArray;
	private System.Collections.ArrayList ScreamSampleArray;

	private GUITexture silenceMarker;
	private GUITexture whisperMarker;
	private GUITexture talkMarker;
	private GUITexture screamMarker;

	private float mBarWidth;
	private float mBaseXInset;
	private float mBaseYInset;

	GUITexture MicBar;
	GUITexture MicBarOverlay;

	private Color ActiveColor = new Color(0.5f,0.5f,0.5f,1f);
	private Color ActiveColorOverlay = new Color(0.5f,0.5f,0.5f,0.2313f);


	void Start()
	{
		silenceProfile = 0f;
		whisperCalib = 0f;
		screamCalib = 0f;
		talkCalib = 0f;

		ReadingsPickedUp = 0;
		CurrentCalibRead = 0f;

		// Peaks start at negative infinity so the first sample always becomes the peak.
		whisperPeak = float.NegativeInfinity;
		talkPeak = float.NegativeInfinity;
		screamPeak = float.NegativeInfinity;
		silencePeak = float.NegativeInfinity;

		SilenceSampleArray = new System.Collections.ArrayList(NumberOfReadings);
		WhisperSampleArray = new System.Collections.ArrayList(NumberOfReadings);
		TalkSampleArray = new System.Collections.ArrayList(NumberOfReadings);
		ScreamSampleArray = new System.Collections.ArrayList(NumberOfReadings);

		mCState = CalibrationState.Calib_PreBegin;

		mPhone = (MicrophoneController)FindObjectOfType(typeof(MicrophoneController));

		if (!mPhone)
		{
			this.enabled = false;
		}

		whisperMarker = GameObject.Find("MarkerWhisperCalib").guiTexture;
		talkMarker = GameObject.Find("MarkerTalkCalib").guiTexture;
		screamMarker = GameObject.Find("MarkerScreamCalib").guiTexture;

		if(!whisperMarker || !talkMarker || !screamMarker)
		{
			this.enabled = false;
		}

		mBaseXInset = whisperMarker.pixelInset.x;
		mBaseYInset = whisperMarker.pixelInset.y;

		MicBar = GameObject.Find("CalibratedMicCalib").guiTexture;
		MicBarOverlay = GameObject.Find("CalibratedMicCalibOverlay").guiTexture;

		// Update places markers at raw calibration values times this bar width.
		mBarWidth = MicBar.pixelInset.width;

		// SetVisibleState looks up CalibMainMenuUI and expects one to exist in the scene.
		SetVisibleState(VisibleAtStart);
	}

	void Update () 
	{
		float micInput = mPhone.GetDecibels();

		switch (mCState)
		{
		case CalibrationState.Calib_Silence:
			// Silence uses the loudest reading so far as its profile; the sample list is filled,
			// but the profile does not use it.
			silencePeak = (micInput > silencePeak) ? micInput : silencePeak;
		
			SilenceSampleArray.Add(micInput);
		
			if (SilenceSampleArray.Count > NumberOfReadings)
			{
				SilenceSampleArray.RemoveAt(0);
			}

			silenceProfile = silencePeak;
			
			ReadingsPickedUp++;
			CurrentCalibRead = silenceProfile;
			break;

		case CalibrationState.Calib_Whisper:
			// A reading equal to the gate passes; anything quieter skips the frame without
			// touching the samples or CurrentCalibRead.
			if (micInput < silenceProfile * MinMultiplierPerProfile)
			{
				break;
			}

			whisperPeak = (micInput > whisperPeak) ? micInput : whisperPeak;
		
			WhisperSampleArray.Add(micInput);
		
			if (WhisperSampleArray.Count > NumberOfReadings)
			{
				WhisperSampleArray.RemoveAt(0);
			}
		
			float averageMicWhisper = 0.0f;
			for (int i = 0; i < WhisperSampleArray.Count; i++)
			{
				averageMicWhisper += (float)WhisperSampleArray[i];
			}
			// The average is recomputed over the whole window every frame, up to NumberOfReadings
			// additions.
			whisperCalib = averageMicWhisper/WhisperSampleArray.Count;
			CurrentCalibRead = whisperCalib;
			break;

		case CalibrationState.Calib_Talk:
			// Talk is gated on the whisper average, so a whisper level of 0.3 requires at least
			// 0.36 with the default multiplier.
			if (micInput < whisperCalib * MinMultiplierPerProfile)
			{
				break;
			}
			talkPeak = (micInput > talkPeak) ? micInput : talkPeak;

			TalkSampleArray.Add(micInput);

			if (TalkSampleArray.Count > NumberOfReadings)
			{
				TalkSampleArray.RemoveAt(0);
			}

			float averageMicTalk = 0.0f;
			for (int i = 0; i < TalkSampleArray.Count; i++)
			{
				averageMicTalk += (float)TalkSampleArray[i];
			}
			talkCalib = averageMicTalk/TalkSampleArray.Count;

			ReadingsPickedUp++;
			CurrentCalibRead = talkCalib;
			break;

		case CalibrationState.Calib_Scream:
			if (micInput < talkCalib * MinMultiplierPerProfile)
			{
				break;
			}
			screamPeak = (micInput > screamPeak) ? micInput : screamPeak;
		
			ScreamSampleArray.Add(micInput);
		
			if (ScreamSampleArray.Count > NumberOfReadings)
			{
				ScreamSampleArray.RemoveAt(0);
			}

			float averageMicScream = 0.0f;
			for (int i = 0; i < ScreamSampleArray.Count; i++)
			{
				averageMicScream += (float)ScreamSampleArray[i];
			}
			screamCalib = averageMicScream/ScreamSampleArray.Count;
	
			ReadingsPickedUp++;
			CurrentCalibRead = screamCalib;
			break;

		default: break; // Not reading, pause
		}

		// Markers are repositioned every frame, even while paused, so they return to the base
		// inset after BeginCalibSetValues zeroes the levels. Example: whisperCalib 0.2 on a
		// 200-pixel bar with base x 10 gives x = 50.
		whisperMarker.pixelInset = new Rect(whisperCalib * mBarWidth + mBaseXInset, 
		                                    mBaseYInset, 
		                                    mMarkersPixelInsetWidth, 
		                                    mMarkersPixelInsetHeight);

		talkMarker.pixelInset = new Rect(talkCalib * mBarWidth + mBaseXInset, 
		                                 mBaseYInset, 
		                                 mMarkersPixelInsetWidth, 
		                                 mMarkersPixelInsetHeight);		
		
		screamMarker.pixelInset = new Rect(screamCalib * mBarWidth + mBaseXInset, 
		                                    mBaseYInset, 
		                                    mMarkersPixelInsetWidth, 
		                                    mMarkersPixelInsetHeight);


		// Debug/Demo mode
		if (Input.GetKeyDown(KeyCode.Alpha5))
		{
			// Debug keys 5 to 0 jump straight to PreBegin, Silence, Whisper, Talk, Scream and
			// Done; key 4 loads scene index 1.
			SwitchToState(CalibrationState.Calib_PreBegin);
		}
		if (Input.GetKeyDown(KeyCode.Alpha6))
		{
			SwitchToState(CalibrationState.Calib_Silence);
		}
		if (Input.GetKeyDown(KeyCode.Alpha7))
		{
			SwitchToState(CalibrationState.Calib_Whisper);
		}
		if (Input.GetKeyDown(KeyCode.Alpha8))
		{
			SwitchToState(CalibrationState.Calib_Talk);
		}
		if (Input.GetKeyDown(KeyCode.Alpha9))
		{
			SwitchToState(CalibrationState.Calib_Scream);
		}
		if (Input.GetKeyDown(KeyCode.Alpha0))
		{
			SwitchToState(CalibrationState.Calib_Done);
		}
		if (Input.GetKeyDown(KeyCode.Alpha4))
		{
			ChangeLevel();
		}
	}

	void OnGUI()
	{
	}

	void Calibrate()
	{

		float levelRange = screamCalib - silenceProfile;
		if (levelRange <= 0f)
		{
			return; // no range between silence and scream: nothing to save
		}
		// Example: silence 0.1 and scream 0.6 give a range of 0.5 and a multiplier of 2.
		SampleMultiplier = 1f / levelRange;

		SaveToProfile();

		// Expects an EchoControlMicCalibrated in the scene; its GetNewCalibration is called only
		// after SaveToProfile has written the new values.
		EchoControlMicCalibrated ec = (EchoControlMicCalibrated) FindObjectOfType(typeof(EchoControlMicCalibrated));
		ec.GetNewCalibration();
	}

	void SaveToProfile()
	{
		// CalibMicAnalyse.LoadFromProfile reads these keys back, except SampleMul.
		PlayerPrefs.SetFloat("SilenceProf", silenceProfile);
		PlayerPrefs.SetFloat("SampleMul", SampleMultiplier);
		PlayerPrefs.SetFloat("WhisperCalib", whisperCalib);
		PlayerPrefs.SetFloat("TalkCalib", talkCalib);
		PlayerPrefs.SetFloat("ScreamCalib", screamCalib);
	}

	public float GetSilenceProfile
	{
		get{ return silenceProfile; }
	}

	public float GetSampleMul
	{
		get{ return SampleMultiplier; }
	}

	public float GetWhisperCalib
	{
		get{ return whisperCalib; }
	}

	public float GetTalkCalib
	{
		get{ return talkCalib; }
	}

	public float GetScreamCalib
	{
		get{ return screamCalib; }
	}

	public void SwitchToState(CalibrationState state)
	{
		mCState = state;

		// Entering any stage other than Transit clears the previous stage's readings, which lets
		// CalibMainMenuUI treat a CurrentCalibRead of 0 as no usable input; Transit keeps them.
		if (state != CalibrationState.Calib_Transit)
		{
			ReadingsPickedUp = 0;
			CurrentCalibRead = 0;
		}

		if (mCState == CalibrationState.Calib_Done)
		{
			Calibrate();
		}
	}

	public void BeginCalibrate()
	{
		print("CalibrateMic : Begin Calibrate");
		Calibrate();
	}

	public void BeginCalibSetValues()
	{
		// Clears levels, peaks and sample windows so a new run neither averages with nor is gated
		// by an earlier run's values; SwitchToState resets ReadingsPickedUp instead.
		silenceProfile = 0f;
		whisperCalib = 0f;
		screamCalib = 0f;
		talkCalib = 0f;

		whisperPeak = float.NegativeInfinity;
		talkPeak = float.NegativeInfinity;
		screamPeak = float.NegativeInfinity;
		silencePeak = float.NegativeInfinity;

		SilenceSampleArray.Clear();
		WhisperSampleArray.Clear();
		TalkSampleArray.Clear();
		ScreamSampleArray.Clear();
	}

	private void ChangeLevel()
	{
		Application.LoadLevel(1);
	}

	public void SetVisibleState(bool state)
	{
		if (state)
		{
			MicBar.color = ActiveColor;
			MicBarOverlay.color = ActiveColorOverlay;
			talkMarker.color = ActiveColor;
			whisperMarker.color = ActiveColor;
			screamMarker.color = ActiveColor;
			// Showing clears IsInactive first, so the ResetAllButtons that follows repaints the
			// buttons in FadeColor. Hiding only sets the flag, so the buttons keep their color
			// until the next SetButtonState.
			CalibMainMenuUI ui = GameObject.FindObjectOfType<CalibMainMenuUI>();
			ui.IsInactive = false;
			ui.ResetAllButtons();
		}
		else
		{
			MicBar.color = Color.clear;
			MicBarOverlay.color = Color.clear;
			talkMarker.color = Color.clear;
			whisperMarker.color = Color.clear;
			screamMarker.color = Color.clear;
			GameObject.FindObjectOfType<CalibMainMenuUI>().IsInactive = true;
		}
	}
}
