/*
 * Forwards a player's press and release as OnObjectTriggered and OnObjectReleased messages to
 * every object in TriggerObjects, or to this object's own components when the array is empty. This
 * lets receivers such as ObjectReceiver switch on while the trigger is held and off when it is
 * released.
 */
using UnityEngine;

public class ObjectTriggerSustain : MonoBehaviour 
{
	public GameObject[] TriggerObjects;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void OnPlayerInteract()
	{
		if(TriggerObjects.Length > 0)
		{
			for(int i = 0; i < TriggerObjects.Length; ++i)
			{
				TriggerObjects[i].SendMessage("OnObjectTriggered");
			}
		}
		else
		{
			SendMessage("OnObjectTriggered");
		}
	}

	public void OnPlayerRelease()
	{
		if(TriggerObjects.Length > 0)
		{
			for(int i = 0; i < TriggerObjects.Length; ++i)
			{
				TriggerObjects[i].SendMessage("OnObjectReleased");
			}
		}
		else
		{
			SendMessage("OnObjectReleased");
		}
	}
}
