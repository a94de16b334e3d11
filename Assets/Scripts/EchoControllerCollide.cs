/*
 * Turns a collision speed into a sound. Speeds below minVelForSound are ignored; otherwise a
 * random clip from soundPool is played as an echo sound effect at the given position, using the
 * pulse settings from these fields.
 */
using UnityEngine;

public class EchoControllerCollide : MonoBehaviour {
	// Use this for initialization
	public AudioClip[] soundPool;
	public float initPulseSize;
	public float minVelForSound = 2.0f;
	public float maxVelForSound = 10.0f;
	public float endPulseSize = 10.0f;
	public float pulseSpeed = 2.0f;
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void PlayCollisionSound(float velMag, Vector3 pos) {
		if (velMag < minVelForSound) return;
		// The volume ramps linearly from minVelForSound to maxVelForSound. With the defaults 2 and
		// 10, a speed of 6 gives 0.5, and any speed from 10 up gives 1.
		float volume = Mathf.Clamp01((velMag - minVelForSound) / (maxVelForSound - minVelForSound));
		int index = (int)(Random.value * soundPool.Length);
		if (index >= soundPool.Length) {
			index = soundPool.Length-1;
		}
		AudioClip sound = soundPool[index];
		SoundEffectCreator.CreateSoundEffectEchoObject(false, pos, sound, volume, initPulseSize, endPulseSize, pulseSpeed, volume, 0.0f, true);
	}
}
