/*
 * Serializable fatigue and panting settings, with three runtime counters excluded from
 * serialization so they start at zero whenever the object is created or loaded.
 */
using UnityEngine;

[System.Serializable]
public class CrouchFatigueBehavior
{
	public bool allowed = true;
	public AudioClip[] PantSoundPool;
	public float SafeTime = 3;
	public float MaxFatigueTime = 8;
	public float MaxSpeedPercentAtFatique = 0.2f;
	public bool PantEnabled = true;
	public float PantTime = 6;
	public float PantMaxVolume = 1;
	public float PantInterval = 0.8f;
	public float PantMaxRange = 15;
	public float FatigueReducPerSec = 0.4f;
	/// <summary>
	/// These timers are hidden from the Inspector and not saved with the scene.
	/// </summary>
	[System.NonSerialized]
	public float CurrentFatigueTime = 0;
	[System.NonSerialized]
	public float CurrentPantTime = 0;
	[System.NonSerialized]
	public float RecoverTimer = 0;
}
