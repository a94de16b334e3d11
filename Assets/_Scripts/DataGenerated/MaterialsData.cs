/*
 * Holds per-material default values (contact and footstep sound volumes, pulse alpha and pulse
 * range) as a serializable array on a ScriptableObject asset.
 */
using UnityEngine;


[System.Serializable]
public class MaterialPref
{
	[SerializeField]
	public MaterialType Mat;
	[SerializeField]
	public float DefaultContactSoundVol;
	[SerializeField]
	public float DefaultFootstepSoundVol;
	[SerializeField]
	public float DefaultPulseAlphaVal;
	[SerializeField]
	public float DefaultPulseRange;

}
[System.Serializable]
public class MaterialsData : ScriptableObject
{
	[SerializeField]
	public MaterialPref[] MaterialPool;


	void Init()
	{
		
	}

	void Update()
	{
		
	}

	public void SetDefaultValues()
	{

	}
}
