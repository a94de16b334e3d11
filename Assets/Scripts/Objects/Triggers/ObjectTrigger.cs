using UnityEngine;

public class ObjectTrigger : MonoBehaviour 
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

	//On Trigger:> Call all the target scripts it is attached to, and tells it is being triggered.
	public void OnPlayerInteract()
	{
		// With no targets, the message goes to this object's own components.
		if(TriggerObjects.Length > 0)
		{
			for(int i = 0; i < TriggerObjects.Length; ++i)
			{
				// By default SendMessage logs an error if nothing handles it.
				TriggerObjects[i].SendMessage("OnObjectTriggered");
			}
		}
		else
		{
			SendMessage("OnObjectTriggered");
		}
	}
}
