/*
 * Draws a raw microphone level meter by stretching this object's GUITexture width to the current
 * reading, clamped to 0..1, while keeping its original position and height.
 */
using UnityEngine;

public class RawMicAnalyse : MonoBehaviour
{
	public GameObject playerPtr;


	private MicrophoneController mPhone;
	private float mDecibel;
	
	private float mXInset;
	private float mYInset;

	private float mWidth;
	private float mHeight;
	
	// Use this for initialization
	void Start()
	{
		if (!playerPtr)
		{
			this.enabled = false;
		}
		else
		{
			mPhone = playerPtr.GetComponent<MicrophoneController>();
			if(!mPhone)
			{
				this.enabled = false;
			}
		}

		mXInset = guiTexture.pixelInset.x;
		mYInset = guiTexture.pixelInset.y;
		
		mWidth = guiTexture.pixelInset.width;
		mHeight = guiTexture.pixelInset.height;

	}
	
	// Update is called once per frame
	void Update()
	{
		mDecibel = mPhone.GetDecibels();
		// Example: a 200-pixel texture and a reading of 0.25 give a 50-pixel bar; readings above 1
		// fill it.
		mDecibel = Mathf.Clamp(mDecibel, 0.0f, 1.0f);
		
		float x = mXInset;
		float y = mYInset;
		float width = mWidth * mDecibel;
		float height = mHeight;
		
		guiTexture.pixelInset = new Rect(x, y, width, height);
	}
}
