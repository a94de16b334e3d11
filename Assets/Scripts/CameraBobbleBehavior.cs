/*
 * Serializable bobbing settings for speed, amount and horizontal motion; both timers are
 * runtime-only and never saved.
 */
using UnityEngine;

[System.Serializable]
public class CameraBobbleBehavior
{
	public bool Allowed = true;
	public float bobSpeed = 0.6f;
	public float bobAmount = 0.1f;
	[System.NonSerialized]
	public float bobTimer = 0;
	public bool bobHorizontal = true;
	[System.NonSerialized]
	public float bobTimerX = 0;
}
