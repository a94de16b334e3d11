/*
 * Shows the saved calibration alongside live microphone input. Start reads the marker and bar
 * layout from named scene objects, then loads the stored silence, whisper, talk and scream levels
 * from PlayerPrefs. SetValues turns those levels into fractions of the silence-to-scream range,
 * places one marker per level along the bar and sets begin. From then on, Update stretches this
 * object's GUITexture to the live reading's fraction of that range.
 */
using UnityEngine;

public class CalibMicAnalyse : MonoBehaviour
{
	public GameObject mPlayer;

	private MicrophoneController mPhone;
	/// <summary>
	/// Stays false until SetValues has run, so Update does not draw with unset ranges.
	/// </summary>
	private bool begin;

	private float mBarWidth;
	private float mBaseXInset;
	private float mBaseYInset;

	private GUITexture whisperMarker;
	private GUITexture talkMarker;
	private GUITexture screamMarker;

	private float silenceVal;
	private float whisperVal;
	private float talkVal;
	private float screamVal;

	private float levelRange;
	private float whisperPercentage;
	private float talkPercentage;
	private float screamPercentage;
	
	private float SampleMultiplier;

	private Color ActiveColor = new Color(0.5f,0.5f,0.5f,1f);
	private Color ActiveColorOverlay = new Color(0.5f,0.5f,0.5f,0.2313f);

	private float mXBarInset;
	private float mYBarInset;
	private float mBarHeight;
	
	public int mPixelInsetSize = 64;

	void Start ()
	{
		begin = false;
		
		if (!mPlayer)
		{
			this.enabled = false;
		}

		// Mic Component Ref
		mPhone = mPlayer.GetComponent<MicrophoneController>();
		if (!mPhone)
		{
			this.enabled = false;
		}

		// GUI Components Ref
		whisperMarker = GameObject.Find("MarkerWhisperCalib").guiTexture;
		talkMarker = GameObject.Find("MarkerTalkCalib").guiTexture;
		screamMarker = GameObject.Find("MarkerScreamCalib").guiTexture;

		if(!whisperMarker || !talkMarker || !screamMarker)
		{
			this.enabled = false;
		}

		// Marker positions are measured from the whisper marker's original inset, so all three
		// markers share its starting x and y.
		mBaseXInset = whisperMarker.pixelInset.x;
		mBaseYInset = whisperMarker.pixelInset.y;

		// Calibrated Mic BarRef
		GUITexture bar = GameObject.Find("CalibratedMicCalib").guiTexture;

		if (!bar)
		{
			this.enabled = false;
		}

		mBarWidth = bar.pixelInset.width;

		mXBarInset = bar.pixelInset.x;
		mYBarInset = bar.pixelInset.y;

		mBarHeight = bar.pixelInset.height;

		LoadFromProfile();
	
	}

	void Update ()
	{
		if (begin)
		{
			// Get Mic level
			float micInput = mPhone.GetDecibels();
			
			// Only show input above silence
			if (micInput > silenceVal)
			{
				// Convert to bar width then convert to XPos
				float percentage = (micInput - silenceVal)/(levelRange);
			
				// Clamp into range
				if (percentage < 0f) percentage = 0f;
				// Example: silence 0.1 and scream 1.0 give a range of 0.9. A reading of 0.3 yields
				// 0.2/0.9 ≈ 0.22, so a 200-pixel bar is drawn about 44 pixels wide.
				if (percentage > 1f) percentage = 1f;

				float x = mXBarInset;
				float y = mYBarInset;
				float width = mBarWidth*percentage;
				float height = mBarHeight;

				guiTexture.pixelInset = new Rect(x,y,width,height);
			}
			else
			{
				// Readings at or below silence collapse the bar to zero width instead of a
				// negative width.
				guiTexture.pixelInset = new Rect(mXBarInset,mYBarInset,0f,mBarHeight);
			}
		}
	
	}

	public void SetValues(float silence,float whisper,float talk,float scream)
	{
		silenceVal = silence;
		whisperVal = whisper;
		talkVal = talk;
		screamVal = scream;

		// calculate range and the multiplier for range
		levelRange = scream - silence;

		// Calculate respective percentages
		whisperPercentage = (whisper - silence) / levelRange;
		// The fractions assume scream is above silence. With the default profile of 0, 0.1, 0.5
		// and 1, the markers sit at 10%, 50% and 100% of the bar width.
		whisperPercentage = Mathf.Clamp01(whisperPercentage);
		
		talkPercentage = (talk - silence) / levelRange;
		talkPercentage = Mathf.Clamp01(talkPercentage);	

		screamPercentage = (scream - silence) / levelRange;
		screamPercentage = Mathf.Clamp01(screamPercentage);	

		print(whisperPercentage+" : "+talkPercentage+" : "+screamPercentage);


		SampleMultiplier = 1f / levelRange;

		// Markers are squares with sides of mPixelInsetSize, placed at the whisper marker's base x
		// plus the fraction times the bar width.
		whisperMarker.pixelInset = new Rect(whisperPercentage * mBarWidth + mBaseXInset, 
		                                                 mBaseYInset, 
		                                                 mPixelInsetSize, 
		                                                 mPixelInsetSize);

		talkMarker.pixelInset = new Rect(talkPercentage * mBarWidth + mBaseXInset, 
		                                              mBaseYInset, 
		                                              mPixelInsetSize, 
		                                              mPixelInsetSize);		

		screamMarker.pixelInset = new Rect(screamPercentage * mBarWidth + mBaseXInset, 
		                                                 mBaseYInset, 
		                                                 mPixelInsetSize, 
		                                                 mPixelInsetSize);

		begin = true;
	}

	private void LoadFromProfile()
	{
		// These keys match the ones CalibrateMic.SaveToProfile writes; the defaults apply until a
		// calibration has been saved.
		silenceVal = PlayerPrefs.GetFloat("SilenceProf", 0f);
		whisperVal = PlayerPrefs.GetFloat("WhisperCalib", 0.1f);
		talkVal = PlayerPrefs.GetFloat("TalkCalib", 0.5f);
		screamVal = PlayerPrefs.GetFloat("ScreamCalib", 1f);

		SetValues(silenceVal,whisperVal,talkVal,screamVal);

	}

	public void SetVisibility(bool visible)
	{
		if (visible)
		{

			whisperMarker.color= ActiveColor;
			talkMarker.color= ActiveColor;
			screamMarker.color= ActiveColor;
		}
		else
		{
			// Hiding uses a fully transparent color rather than disabling the components.
			whisperMarker.color= Color.clear;
			talkMarker.color= Color.clear;
			screamMarker.color= Color.clear;
		}
	}
	
}
