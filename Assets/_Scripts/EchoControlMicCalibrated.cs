/*
 * Turns microphone loudness into echo pulses. Start loads calibration thresholds from PlayerPrefs.
 * Each frame PollMicrophone reads the MicrophoneController on the parent and keeps the loudest
 * clamped sample in checkSample. Every PollInterval seconds, a peak at or above WhisperCal is
 * mapped to a range, logged, and emitted as a sound-effect echo, and then the peak is cleared.
 * GetNewCalibration re-reads the same keys after recalibration.
 */
using UnityEngine;

public class EchoControlMicCalibrated: MonoBehaviour 
{
    public float MAX_RANGE = 20.0f;
	public float WHISPER_RANGE = 5.0f;
	public float TALK_RANGE = 10.0f;

    public int NumberIntervals = 10;
    public bool ClipToInterval = true;
    
	public bool SnappedWhisper=true;
	public float PollInterval=1.0f;
	public float VoicePulseRate=0.8f;

    public bool Interpolate = true;
    public float InterpolationTime = 0.1f; // How long it takes to go from min range to max range

    
	float RawSample;
	float SilenceProfile;
	float SampleMultiplier;
	
	float WhisperCal;
	float TalkCal;
	float ScreamCal;
   
	float CurrentRange;
	float FinalRange;
    

  
	float checkSample;
	float finalSample;

	float manSample;
	float PollTime;

	EchoEmitter echoemitter;

	// Use this for initialization
	void Start() 
	{
		
        
		CurrentRange=0.0f;
		
			// The keys and defaults here must match GetNewCalibration, or the two paths would
			// disagree.
			SilenceProfile=PlayerPrefs.GetFloat("SilenceProf", 0.0f);
			WhisperCal=PlayerPrefs.GetFloat("WhisperCalib", 0.3f);
			SampleMultiplier=PlayerPrefs.GetFloat("SampleMul",1.0f);
			
			ScreamCal=PlayerPrefs.GetFloat("ScreamCalib", 1.0f);
			TalkCal=PlayerPrefs.GetFloat("TalkCalib", 0.5f);
    
			try {
				echoemitter = GetComponent<EchoEmitter>();
				echoemitter.Range = 0.0f;
			} catch (System.Exception ex) {
				Debug.LogException(ex);
			}
      echoemitter.Intensity=1.0f;
	  
      checkSample=0.0f;
      PollTime=0.0f;
	}
    
    
    // Update is called once per frame
	void Update() 
	{
		PollMicrophone();
		
		PollTime+=Time.deltaTime;
		if(PollTime>=PollInterval){
			// Subtracting the interval instead of zeroing it keeps leftover time, so pulses stay
			// on a steady cadence.
			PollTime-=PollInterval;
			if (checkSample>= WhisperCal) {
				float actualrange;
					// With the default calibration (silence 0, talk 0.5, scream 1) and ranges
					// 5/10/20, a peak of 0.4 gives 5+(0.4/0.5)*5=9, and 0.75 gives
					// 10+(0.25/0.5)*10=15.
					if (checkSample<TalkCal)
						actualrange=WHISPER_RANGE+((checkSample-SilenceProfile)/(TalkCal-SilenceProfile))*(TALK_RANGE-WHISPER_RANGE);
					else
						actualrange=TALK_RANGE+((checkSample-TalkCal)/(ScreamCal-TalkCal))*(MAX_RANGE-TALK_RANGE);

				Analytic.LogEvent("Player:VoicePulse",actualrange,transform.position);
				SoundEffectCreator.CreateSoundEffectEchoObject(false, transform.position, 
				null, 
				0f, actualrange, 
					VoicePulseRate, 
				1f, true);
			}
      	// Clears the peak so the next window measures only new samples.
      	checkSample=0.0f;
		}
      
	}

    void PollMicrophone()
    {
		// Needs a parent that has a MicrophoneController; the component is looked up again on
		// every call.
		MicrophoneController micc=transform.parent.gameObject.GetComponent<MicrophoneController>();
		if(micc.IsMicAlive()==true){

			float finalSample=micc.GetDecibels();

			// adjust for silence profile
			if (finalSample < SilenceProfile)
			{
				// Readings below the silence level count as zero, and readings above ScreamCal are
				// capped, so the top branch never goes past MAX_RANGE.
				finalSample = 0.0f;
			}
			else if (finalSample > ScreamCal)
			{
				finalSample = ScreamCal;
			}
			// Keeps the maximum sample seen since the last poll window.
			checkSample=(finalSample >checkSample)? finalSample : checkSample;
		}
    }
    
	/// <summary>
	/// Uses the same piecewise mapping as Update but writes CurrentRange, and returns 0 for
	/// anything below WhisperCal.
	/// </summary>
	void SetLightRange(float micRange)
	{
		if (micRange <= SilenceProfile)
		{
			CurrentRange = 0.0f;
		}
		else if (micRange < WhisperCal)
		{
			CurrentRange = 0.0f;
		}
		else if (micRange < TalkCal)
		{
			CurrentRange = WHISPER_RANGE + ((micRange - SilenceProfile) / (TalkCal - SilenceProfile)) * ( TALK_RANGE - WHISPER_RANGE);
		}
		else
		{
			CurrentRange = TALK_RANGE + ((micRange - TalkCal) / (ScreamCal - TalkCal)) * ( MAX_RANGE - TALK_RANGE);
		}
		
		
	}
	
	void OnGUI()
	{
    }
	
	public void ManualSample(float sample)
	{
		manSample = sample;
	}
	
	/// <summary>
	/// Reads the range of a Light on this GameObject, not CurrentRange.
	/// </summary>
	public float GetLightRange()
	{
		return GetComponent<Light>().range;
	}
	
	public void GetNewCalibration()
	{
			SilenceProfile=PlayerPrefs.GetFloat("SilenceProf", 0.0f);
			SampleMultiplier=PlayerPrefs.GetFloat("SampleMul",1.0f);
			ScreamCal=PlayerPrefs.GetFloat("ScreamCalib", 1.0f);
			TalkCal=PlayerPrefs.GetFloat("TalkCalib", 0.5f);
			WhisperCal=PlayerPrefs.GetFloat("WhisperCalib", 0.3f);
		print ("Calibration - Silence : "+SilenceProfile+" | SampleMul : "+SampleMultiplier);
	}
	
	public float	GetSilenceValue(){
		return (SilenceProfile);
	}
	public float	GetWhisperValue(){
		return(WhisperCal);
	}
	public float	GetTalkValue(){
		return(TalkCal);
	}
	public float	GetScreamValue(){
		return(ScreamCal);
	}
}
