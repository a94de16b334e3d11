/*
 * Tracks what is inside this trigger: a flag for a Player-tagged object and a list holding every
 * entering GameObject, with one entry removed on each exit.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyIgnoreAreaTrigger : MonoBehaviour 
{
	public bool _InGamePlayerIsInside;
	public List<GameObject> ObjectsInside = new List<GameObject>();

	// Use this for initialization
	void Start () 
	{
		print (collider.bounds.extents);
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "Player") _InGamePlayerIsInside = true;
		ObjectsInside.Add(other.gameObject);
	}
		
	void OnTriggerExit(Collider other)
	{
		if (other.gameObject.tag == "Player") _InGamePlayerIsInside = false;
		ObjectsInside.Remove(other.gameObject);
	}
}
