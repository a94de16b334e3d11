using UnityEngine;

[RequireComponent (typeof(GUITexture))]
public class Fade : MonoBehaviour 
{
	public float TargetAlpha = 0;
	public float StartAlpha = 1f; 

	//Fade speed is measured in units of alpha per second:
	public float FadeSpeed = 1f;

	public float CurrentAlpha
	{
		get { return guiTexture.color.a;}
		set
		{
			// Color is a struct, so it must be written back after changing a.
			Color c = guiTexture.color;
			c.a = value;
			guiTexture.color = c;
		}
	}
	
	void Awake () 
	{
	}

	void Start()
	{
		CurrentAlpha = StartAlpha;
	}

	void Update () 
	{
		//Beware the use of the "!=" operator on floats. Due to floating-point imprecision it may
		//never return true when comparing calculated float values. 
		//Better to check that the difference between the two floats is smaller than any error that
		//might be introduced.
		if ( Mathf.Abs(CurrentAlpha - TargetAlpha) < 0.0001 )
		{
			// Update stops here until DoFadeIn or DoFadeOut re-enables it.
			enabled = false;
		}
		else
		{
			// MoveTowards never overshoots; at FadeSpeed 1, alpha goes from 1 to 0 in one second.
			CurrentAlpha = Mathf.MoveTowards(CurrentAlpha, TargetAlpha, FadeSpeed * Time.deltaTime);
		}
	}

	public void DoFadeIn()
	{
		TargetAlpha = 1.0f;
		enabled = true;
	}

	public void DoFadeOut()
	{
		TargetAlpha = 0.0f;
		enabled = true;
	}
}
