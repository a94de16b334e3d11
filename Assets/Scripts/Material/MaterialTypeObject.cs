/*
 * Plays a material-specific contact sound when an object carrying EchoThrown hits this one,
 * through the ContactSoundManager on the scene object named "_ContactManager". Start disables the
 * component if that object or its manager is missing, and OnCollisionEnter returns early while the
 * component is disabled. Loudness grows with impact speed.
 */
using UnityEngine;

public class MaterialTypeObject : MonoBehaviour 
{
	public MaterialType ObjectMaterial;

	[System.NonSerialized]
	public MaterialType PrevObjMaterial;

	[System.NonSerialized]
	public bool MatExistInGlobal = true;
	
	private GameObject mContactObj;
	private ContactSoundManager mContactManager;

	public bool AllowContactSounds = true;

	public float ContactVolume = 0.5f;
	public float FootstepsVolume = 0.5f;
	public float InitialPulseAlpha = 1.0f;
	public float PulseRange = 10.0f;

	void Start () 
	{
		mContactObj = GameObject.Find("_ContactManager");
		if(!mContactObj)
		{
			enabled = false;
			return;
		}
		
		mContactManager = mContactObj.GetComponent<ContactSoundManager>();
		if(!mContactManager)
		{
			enabled = false;
			return;
		}
	}

	void OnCollisionEnter(Collision col)
	{
		if(!AllowContactSounds || !enabled)
		{
			return;
		}

		GameObject echoObj = col.gameObject;
		EchoThrown thrown = echoObj.GetComponent<EchoThrown>();
		
		if(!thrown)
		{
			return;
		}

		// The first contact of a thrown object makes no sound; clearing the flag lets every later
		// hit play.
		if(thrown.DisableFirstContact)
		{
			thrown.DisableFirstContact = false;
			return;
		}

		float maxVelocity = thrown.VelocityforMaxLoudness;
		float maxRangeOfSound = thrown.MaxRangeOfSound;
		float loudnessMultiplier = thrown.LoudnessMultiplier * ContactVolume;
		float curVelocity = col.relativeVelocity.magnitude;

		// Clamping the speed keeps the speed ratio between 0 and 1. For example, a max of 10, a
		// hit at 5, a LoudnessMultiplier of 2 and a ContactVolume of 0.5 give (5/10) * 1 = 0.5.
		if(curVelocity > maxVelocity)
		{
			curVelocity = maxVelocity;
		}

		float soundLoudness = ((curVelocity / maxVelocity) * loudnessMultiplier);

		{
			// The sound is placed at the first contact point and heard up to the thrown object's
			// MaxRangeOfSound.
			mContactManager.PlaySoundOfTypeAtPos(col.contacts[0].point, ObjectMaterial, soundLoudness, maxRangeOfSound);	
		}
	}

	public MaterialType GetObjectMaterial()
	{
		return ObjectMaterial;
	}
}
