/*
 * Saves the player's checkpoint at this trigger's transform whenever an object tagged Player
 * enters.
 */
using UnityEngine;

public class CheckpointTrigger : MonoBehaviour {

	void OnTriggerEnter(Collider other)
	{         
		if ( other.gameObject.tag == "Player" ) 
		{
			Debug.Log("Checkpoint!!");
			other.gameObject.GetComponent<PlayerLogic>().SaveCheckpoint(gameObject.transform);
		}     
	}
}
