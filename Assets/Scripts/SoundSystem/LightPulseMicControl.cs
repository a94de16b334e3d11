/*
 * Turns microphone loudness into light and echo range each frame: the parent's
 * MicrophoneController is sampled, quiet values are cut off and optionally snapped to steps, and
 * the shown value glides toward the target over InterpolationTime before being scaled by
 * MAX_RANGE. ManualSample lets other code inject a sample that lasts one frame, and the N and M
 * keys tune the cutoff, which is saved in PlayerPrefs.
 */
using UnityEngine;

[AddComponentMenu("Echo/EchoMicControl")]
[RequireComponent(typeof(EchoEmitter))]
public class LightPulseMicControl : MonoBehaviour 
{
	public float		MAX_RANGE = 80.0f;    // maximum attack value
	public float		CUT_OFF_MIC = 0.1f;    // below this is considered dB
    public int NumberIntervals = 10;
    public bool ClipToInterval = true;
	
	// real time range values
	float 			CurrentRange;
	float 			checkSample;
	public bool 	Interpolate = true;
	public float 	InterpolationTime = 0.2f;
	float 			CurrSampleValue;
	float			finalClippedValue;
	float			InterpolationVel;
		
	float			ManualClipVal;
	float			ManualInterpolVel;
	bool			ManualInterpolate;
	
	private EchoEmitter echoemitter;
	
	
	// Use this for initialization
	void Start () 
	{
		// setup range
		GetComponent<Light>().range = 0.0f;
		CurrentRange = 0.0f;
		CurrSampleValue = 0.0f;
		finalClippedValue = 0.0f;
		InterpolationVel = 0.0f;
		ManualInterpolVel = 0.0f;
		ManualInterpolate = false;
		try
		{
			echoemitter = GetComponent<EchoEmitter>();
			echoemitter.Range = 0.0f;
			echoemitter.EchoColor = light.color;
		}
		catch (System.Exception e) {
			Debug.LogException(e);
		}
		
		CUT_OFF_MIC = PlayerPrefs.GetFloat("CutOffMic", 0.1f);
	}
	
	// Update is called once per frame
	void Update () 
	{
		PollMicrophone();
        
        if (Interpolate)
        {
	        if (ManualInterpolate)
			{
	       		// A manual sample overrides the microphone velocity for this frame only, since
	       		// Update clears the manual flags at its end.
	       		InterpolationVel = ManualInterpolVel;
			}
	        
	        if (Mathf.Abs(InterpolationVel) > 0.001f)
	        {
				CurrSampleValue +=  InterpolationVel * Time.deltaTime;
	        }
	    }
		else if (ManualInterpolate)
		{
			// Without interpolation, the louder of the manual and microphone values wins.
			CurrSampleValue = (ManualClipVal > finalClippedValue) ? ManualClipVal : finalClippedValue;
		}
		else
		{
			CurrSampleValue = finalClippedValue;
		}		
		SetLightRange(CurrSampleValue);
		echoemitter.Range = CurrentRange;
		ManualInterpolVel = 0.0f;
		ManualInterpolate = false;
	}

	void PollMicrophone()
	{
		MicrophoneController mic = transform.parent.gameObject.GetComponent<MicrophoneController>();
		if (!mic.IsMicAlive())
		{
			// With no live microphone, the previous target and velocity stay in place and the
			// cutoff keys below are not read.
			return;
		}
		float dBSample = mic.GetDecibels();
		if (dBSample < CUT_OFF_MIC)
		{
			dBSample = 0.0f;
		}
		checkSample = dBSample;
		finalClippedValue = dBSample;
		
		if (ClipToInterval) {
			// Example: a cutoff of 0.1 and 10 intervals give steps of 0.09; a sample of 0.5 gives
			// 0.4/0.09 truncated to 4, so 0.36. A zeroed sample gives -1, which is clamped to 0.
			float interval = (1.0f - CUT_OFF_MIC) / NumberIntervals;
			int value = (int)((dBSample - CUT_OFF_MIC) / interval);
			value = value < 0 ? 0 : value;
			finalClippedValue = value * interval;
		}
			
		// Velocity that would reach the target in InterpolationTime; e.g. going from 0 to 0.36
		// over 0.2 s is 1.8 per second.
		InterpolationVel = (finalClippedValue - CurrSampleValue) / InterpolationTime;
		
		if (Input.GetKeyDown(KeyCode.N))
		{
			if (CUT_OFF_MIC > 0.0f)
			{
				CUT_OFF_MIC -= 0.005f;
				PlayerPrefs.SetFloat("CutOffMic", CUT_OFF_MIC);
			}
		}
		else if (Input.GetKeyDown(KeyCode.M))
		{
			if (CUT_OFF_MIC < 1.0f)
			{
				CUT_OFF_MIC += 0.005f;
				PlayerPrefs.SetFloat("CutOffMic", CUT_OFF_MIC);
			}
		}
	}
	
	
	void SetLightRange (float micRange){
		// E.g. 0.36 at the default 80 gives a range of 28.8.
		CurrentRange = micRange *  MAX_RANGE;
		GetComponent<Light>().range = CurrentRange;
	}
	
	void OnGUI() {
		GUILayout.BeginArea (new Rect(350, 0, 300, 300));
		GUILayout.Label("CutOffMic : " + CUT_OFF_MIC);
		GUILayout.Label("checkSample : " + checkSample);
		GUILayout.EndArea();
	}
	
	public void ManualSample(float sample) {
		ManualInterpolate = true;
		finalClippedValue = sample;
		if (ClipToInterval) {
			float interval = (1.0f - CUT_OFF_MIC) / NumberIntervals;
			int value = (int)((sample - CUT_OFF_MIC) / interval);
			value = value < 0 ? 0 : value;
			finalClippedValue = value * interval;
		}
		ManualClipVal = finalClippedValue;
		ManualInterpolVel = (finalClippedValue - CurrSampleValue) / InterpolationTime;
	}
	
	public float GetLightRange() {
		return GetComponent<Light>().range;
	}
}
