/*
 * Calls GameWin on the entering player once; trigger events also reach disabled components, hence
 * the enabled check.
 */
using UnityEngine;

public class WinTrigger : MonoBehaviour {
	
	public bool fadegreen;
	
	void OnTriggerEnter (Collider other)
	{
		if (enabled && other.gameObject.tag == "Player")
		{
			(other.gameObject.GetComponent(typeof (PlayerLogic)) as PlayerLogic).GameWin(fadegreen);
			enabled = false;
		}
	}
}
