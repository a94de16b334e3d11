/*
 * Asks for microphone permission. It then records the default device into a looping one-second 48
 * kHz clip and plays that clip through a muted looping AudioSource. Each Update, while mPhoneBegin
 * and EnableMicRead are set, AnalyzeSound reads the source's latest output, optionally filters it,
 * and stores a decibel level and a pitch. The getters return these values, or 0 while the
 * microphone has not started. Other scripts poll mPhoneBegin and read the live clip through
 * GetSampleReading.
 */
using UnityEngine;
using System.Collections;

public class MicrophoneController : MonoBehaviour
{
	public enum MicFilters
	{
		MicFilter_None,
		MicFilter_LP,
		MicFilter_HP,
	}

	private const int MAX_READING = 16;
	/// <summary>
	/// This is the reference frequency for the semitone calculation in GetSemitoneDiffFromC4.
	/// </summary>
	private const float FreqA4 = 440.0f;

	public MicFilters MicActiveFilter;
	public bool EnableMicRead = true;
	public bool RejectBlowing = false;
	public float RMS_MIN_VALUE = 0.1f;	//Default min threshold for audio reading
	public float FilterCutoffFreq = 500;//Cutoff freq for the filter.

	AudioClip mPhone;
	AudioSource mSource;
	int prevPos;

	public FFTWindow SpectrumWindow = FFTWindow.BlackmanHarris;
	bool HasPermission = false;

	float mSampleValue = 0.0f;
	float rmsValue;
	float dbValue;
	float pitchValue;

	[System.NonSerialized]
	public bool mPhoneBegin = false;

	float mMinPeak;
	float mMaxPeak;

	public int numberSamples = 1024;
	public float SpectrumThreshold = 0.002f;
	float[] samples;


	/// <summary>
	/// Start runs as a coroutine and waits for the user to answer the permission request before
	/// touching the device.
	/// </summary>
	IEnumerator Start()
	{
		HasPermission = true;
		yield return Application.RequestUserAuthorization(UserAuthorization.Microphone);
		if(!Application.HasUserAuthorization(UserAuthorization.Microphone))
		{
			print("Permission not granted. Terminating Microphone.");
			HasPermission = false;
		}
		
		if(HasPermission)
		{
			MicrophoneInitialise();
		}
	}

	void MicrophoneInitialise()
	{
		if(Microphone.devices.Length > 0) 
		{
			for(int i = 0; i < Microphone.devices.Length; ++i)
			{
				print("[Microphone] Device Detected : " + Microphone.devices[i]);
			}
			
			print("[Microphone] Default Device : " + Microphone.devices);
			
			// A null device name selects the default microphone. With looping on, the one-second
			// buffer is overwritten every second, so record positions run from 0 to 47999 and then
			// wrap.
			mPhone = Microphone.Start(null, true, 1, 48000);
			mPhoneBegin = true;
			
			Debug.Log( "[Microphone]Start");
			
			mSampleValue = 0;
			
			// The peaks start at opposite infinities, so the first sample read sets both of them.
			mMinPeak = Mathf.Infinity;
			mMaxPeak = -Mathf.Infinity;
			
			// The object needs at least one AudioSource; the first one carries the microphone
			// clip.
			mSource = GetComponents<AudioSource>()[0];
			mSource.clip = mPhone;
			mSource.mute = true;
			mSource.loop = true;
			
			// This blocks the main thread until the device has written its first sample, so
			// playback starts only after recording has begun.
			while(!(Microphone.GetPosition(null) > 0)){} // Wait until the recording has started. 
			
			mSource.Play(); // Play the audio source!
		}
		else
		{
			mPhone = null;
			Debug.Log("[Microphone]No existing Microphone Attached.");
			mPhoneBegin = false;
			return;
		}
	}

	//Polling AudioClip for sound burst
	void Update()
	{
		if(mPhoneBegin && EnableMicRead)
		{
			AnalyzeSound();
		}
	}

	void ReadMicrophone()
	{
		float[] samples = new float[1];
		
		// The last written sample sits one before the record position. At position 0 it wraps to
		// the clip's last index, which is 47999 for this clip.
		int micPosition = Microphone.GetPosition(null) - 1;
		
		if(micPosition < 0)
		{
			micPosition = mPhone.samples - 1;
		}
		
		mPhone.GetData(samples, micPosition);

		mSampleValue = samples[0];
		
		if(mSampleValue < mMinPeak)
		{
			mMinPeak = mSampleValue;
		}

		if(mSampleValue > mMaxPeak)
		{
			mMaxPeak = mSampleValue;
		}
	}

	void OnAudioRead(float[] data)
	{
	}

	void AnalyzeSound()
	{
		// GetSpectrumData needs a power-of-two length from 64 to 8192, and the default of 1024
		// meets that.
		float[] data = new float[numberSamples];
		mSource.GetOutputData(data, 0);

		//Freq checks
		if(MicActiveFilter == MicFilters.MicFilter_HP)
		{
			data = SoundFilters.Sound_HighPassFilter(data, FilterCutoffFreq, 48000);
		}
		else if (MicActiveFilter == MicFilters.MicFilter_LP)
		{
			data = SoundFilters.Sound_LowPassFilter(data, FilterCutoffFreq, 48000);
		}

		// The filter only affects the decibel value. The spectrum below is read straight from the
		// source, so the pitch comes from unfiltered audio.
		dbValue = SoundAnalyser.AnalyseDecibelLevel(data, RMS_MIN_VALUE);

		float[] spectrum = new float[data.Length];
		mSource.GetSpectrumData(spectrum, 0, SpectrumWindow);

		pitchValue = SoundAnalyser.AnalysePitchValue(spectrum, SpectrumThreshold);
	}

	//Obsolete
	void AnalyzeSound_()
	{
		int position = Microphone.GetPosition(null);
		
		// This uses the same wrap-around count as the record scripts, and it overwrites the
		// numberSamples field that AnalyzeSound uses as its buffer length.
		numberSamples = position < prevPos? 48000 - prevPos + position : position - prevPos; 
		
		print("[Mic]Check pos : " + position);
		
		if(numberSamples > 0)
		{
			samples = new float[numberSamples];
			mPhone.GetData(samples, prevPos);
			prevPos = position;
			print("[Mic] Read numSamples : " + numberSamples);

			//Freq checks
			if(MicActiveFilter == MicFilters.MicFilter_HP)
			{
				samples = SoundFilters.Sound_HighPassFilter(samples, FilterCutoffFreq, 48000);
			}
			else if (MicActiveFilter == MicFilters.MicFilter_LP)
			{
				samples = SoundFilters.Sound_LowPassFilter(samples, FilterCutoffFreq, 48000);
			}

			dbValue = SoundAnalyser.AnalyseDecibelLevel(samples, RMS_MIN_VALUE);

			mSource.clip = AudioClip.Create("spectrumSrc", numberSamples, 1, 48000, false, false);
			mSource.mute = true;
			mSource.loop = true;
			mSource.Play();

			mSource.clip.SetData(samples, 0);

			float[] spectrum = new float[samples.Length];

			mSource.GetSpectrumData(spectrum, 0, SpectrumWindow);

			pitchValue = SoundAnalyser.AnalysePitchValue(spectrum, SpectrumThreshold);
		}
	}

	//Getter methods
	public bool IsMicAlive()
	{
		return mPhoneBegin;
	}

	public float GetSampleValue()
	{
		return (mPhoneBegin == true)? mSampleValue : 0.0f;
	}

	public float GetAbsSampleValue()
	{
		return (mPhoneBegin)? Mathf.Abs(mSampleValue) : 0.0f;
	}

	public float GetDecibels()
	{
		return (mPhoneBegin)? dbValue : 0.0f;
	}

	public float GetPitch()
	{
		return (mPhoneBegin)? pitchValue : 0.0f;
	}

	public int GetSemitoneDiffFromC4()
	{
		// The result is the number of semitones above C4, rounded up. For example, 440 Hz gives
		// 0*12 + 9 = 9, and 880 Hz gives 12 + 9 = 21.
		return (mPhoneBegin && pitchValue > 0.0f)? Mathf.CeilToInt((Mathf.Log(pitchValue / FreqA4) / Mathf.Log(2.0f)) * 12 + 9) : 0; // C4 is 9 semitones below A4
	}

	public AudioClip GetSampleReading()
	{
		return mSource.clip;
	} 

	public AudioClip GetMPhone()
	{
		return mPhone;
	}

	void OnGUI()
	{
	}

	void End()
	{
		Debug.Log( "[Microphone]End");
		Microphone.End(null);
	}
}
