/*
 * Handles impacts of a throwable object. After an initial quiet period, each collision plays a
 * random clip from CollisionSoundPool at the first contact point, with loudness set by relative
 * speed. It also passes damage to its own Destructible unless carried, and to the other object's
 * Destructible when that object has no EchoThrown.
 */
using UnityEngine;

[RequireComponent(typeof(Obtainable))]
[RequireComponent(typeof(Rigidbody))]
public class EchoThrown : MonoBehaviour {
	public AudioClip[] CollisionSoundPool;
	public float VelocityforMaxLoudness = 10;
	public float LoudnessMultiplier = 1.0f;
	public bool FixedRange;
	public float MaxRangeOfSound = 20.0f;
	public bool DisableFirstSound = true;
	public float DisableTime = 1.0f;
	[System.NonSerialized]
	public bool DisableFirstContact = false;
	[System.NonSerialized]
	public bool IsCarried = false;
	public float CarriedSoundModifier = 0.15f;
	private float PrevVelocityVolume;
	// Use this for initialization
	void Start () {
		PrevVelocityVolume = 0;
		DisableFirstContact = DisableFirstSound;
		IsCarried = false;
	}
	
	// Update is called once per frame
	void Update () {
		// Counts DisableTime down. Until it reaches zero, collisions are ignored entirely.
		if (DisableFirstSound) {
			DisableTime -= Time.deltaTime;
			if (DisableTime <= 0.0f) DisableFirstSound = false;
		}
	}
	
	public void SetCarrySound(bool state) {
		IsCarried = state;
	}
	
	void OnCollisionEnter(Collision col) {
		if (DisableFirstSound) {
			Debug.Log(this.gameObject + " disabled first contact.");
			return;
		}
		float velVol = col.relativeVelocity.magnitude;
		// Speed is capped at VelocityforMaxLoudness and then scaled to 0..1. With the default of
		// 10, a hit at 5 gives 0.5 and a hit at 15 gives 1. Carrying then multiplies the result by
		// CarriedSoundModifier, 0.15 by default.
		if (velVol > VelocityforMaxLoudness) velVol = VelocityforMaxLoudness;
		PrevVelocityVolume = velVol;
		PrevVelocityVolume /= VelocityforMaxLoudness;
		if (IsCarried) PrevVelocityVolume *= CarriedSoundModifier;
		if (CollisionSoundPool.Length > 0) {
			int index = (int)(Random.value * CollisionSoundPool.Length);
			// Guards against Random.value returning exactly 1, which would index one past the end.
			if (index >= CollisionSoundPool.Length) {
				index = CollisionSoundPool.Length-1;
			}
			SoundEffectCreator.CreateSoundEffectEchoObject(false, col.contacts[0].point, CollisionSoundPool[index], PrevVelocityVolume, MaxRangeOfSound, FixedRange);
		}
		if (!IsCarried) {
			Destructible destructible = this.GetComponent<Destructible>();
			if (destructible) {
				destructible.ReceiveDamage(velVol, PrevVelocityVolume);
			}
		}
		
		GameObject otherObj = col.gameObject;
		if (otherObj.GetComponent<EchoThrown>() == null) {
			Destructible destructible = otherObj.GetComponent<Destructible>();
			if (destructible) {
				destructible.ReceiveDamage(velVol, PrevVelocityVolume);
			}
		}
	}
	
	
	void OnGUI() {
	}
}
