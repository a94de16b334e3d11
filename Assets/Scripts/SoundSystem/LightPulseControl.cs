/*
 * Lets an animation on the light drive the echo: both ranges start at zero, StartPulse plays the
 * animation, and each frame copies the light range to the EchoEmitter while it exceeds 0.01.
 */
using UnityEngine;

[AddComponentMenu("Echo/EchoLightControl")]
[RequireComponent(typeof(EchoEmitter))]
public class LightPulseControl : MonoBehaviour 
{
	bool mEchoAlive;
	float mElapsedTimer;
	
	EchoEmitter echoemitter;
	
	// Use this for initialization
	void Start () {
		GetComponent<Light>().range = 0.0f;
		mEchoAlive = false;
		try
		{
			echoemitter = GetComponent<EchoEmitter>();
			echoemitter.Range = 0.0f;
		}
		catch (System.Exception e) {
			Debug.LogException(e);
		}
	}
	
	// Update is called once per frame
	void Update () {
	    mElapsedTimer += Time.deltaTime;
		mEchoAlive = light.range > 0.01f ? true : false;
		if (mEchoAlive)
		{
			(echoemitter).Range = light.range; 
		}
	}
	
	void StartPulse()
	{
		GetComponent<Animation>().Play();
		mEchoAlive = true;
	}
}
