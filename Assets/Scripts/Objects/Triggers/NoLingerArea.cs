using UnityEngine;

public class NoLingerArea : MonoBehaviour 
{

	public MeshLinger linger;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		//Linger in AOE area
		if(collider.bounds.Contains(linger.gameObject.transform.position))
		{
			// Acts once: disables lingering and removes the area on first entry.
			linger.allowLinger = false;
			Destroy(gameObject);
		}
	}
}
