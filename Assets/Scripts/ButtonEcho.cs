/*
 * Serializable settings: an enable flag, three echo levels, a growth time, and runtime-only
 * PulseTime.
 */
using UnityEngine;

[System.Serializable]
public class ButtonEcho
{
	public bool allowed = true;
	[System.NonSerialized]
	public float PulseTime = 0;
	public float SmallEcho = 0.3f;
	public float MedEcho = 0.7f;
	public float MaxEcho = 1;
	public float PulseGrowthTime = 3.5f;
}
