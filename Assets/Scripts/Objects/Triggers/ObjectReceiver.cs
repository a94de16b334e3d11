using UnityEngine;

public class ObjectReceiver : MonoBehaviour 
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	/// <summary>
	/// Reached by name through SendMessage; needs an EchoSource on this object.
	/// </summary>
	public void OnObjectTriggered()
	{
		Debug.Log(name + " Triggered.");
		GetComponent<EchoSource>().IsActive = true;
	}

	public void OnObjectReleased()
	{
		Debug.Log(name + " Released.");
		GetComponent<EchoSource>().IsActive = false;
	}
}
