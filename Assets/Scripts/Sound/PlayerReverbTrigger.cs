/*
 * Lets a trigger collider drive the scene's PlayerReverbLogic: when an object carrying GameInput
 * enters, the chosen action adds, modifies or removes the reverb layer named by key, and a
 * one-time trigger then stops responding.
 */
using UnityEngine;

public class PlayerReverbTrigger : MonoBehaviour 
{
	public string key;
	public ReverbTriggerAction TriggerAction = ReverbTriggerAction.ReverbTrigger_Add;
	public AudioReverbPreset preset = AudioReverbPreset.Off;
	public float minDistance;
	public float maxDistance;
	public bool InitialGrowth = false;
	public float TargetMinDist;
	public float TargetMaxDist;
	public float TimeOfAction;
	public bool OneTimeTrigger = false;
	public bool fadeOut = false;
	private bool allow;
	private PlayerReverbLogic revLogic;
	
	// Use this for initialization
	void Start () 
	{
		allow = true;
		revLogic = (PlayerReverbLogic)FindObjectOfType(typeof(PlayerReverbLogic));
		// With no PlayerReverbLogic found, the component switches itself off and revLogic stays
		// null.
		if(!revLogic)
		{
			enabled = false;
			return;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	void OnTriggerEnter(Collider col)
	{
		GameInput player = col.gameObject.GetComponent<GameInput>();
		if(player && allow)
		{
			
			if(TriggerAction == ReverbTriggerAction.ReverbTrigger_Add)
			{
				// minDistance and maxDistance are the zone's starting radii; the Target values and
				// TimeOfAction only matter when InitialGrowth is set and TimeOfAction is above
				// zero.
				revLogic.AddReverbLayer(key, preset, minDistance, maxDistance, InitialGrowth, TargetMinDist, TargetMaxDist, TimeOfAction);
			}
			else if(TriggerAction == ReverbTriggerAction.ReverbTrigger_Modify)
			{
				revLogic.ModifyReverbLayer(key, preset, TargetMinDist, TargetMaxDist, TimeOfAction);
			}
			else
			{
				revLogic.RemoveReverbLayer(key, fadeOut, TimeOfAction);
			}
			// With OneTimeTrigger false, allow stays true and every later entry repeats the
			// action.
			allow = !OneTimeTrigger;
		}
	}
}
