/*
 * Logs every entering collider's name and position; only a Player-tagged one triggers GameLose.
 */
using UnityEngine;

public class FallingDeath : MonoBehaviour {

    

	// Use this for initialization
	void Start () 
	{
		
	}
	
	void OnTriggerEnter(Collider other)
	{
        Analytic.LogEvent("Falling:" + other.gameObject.name, other.gameObject.transform.position);
		if ((other.gameObject.CompareTag("Player"))) 
		    other.GetComponent<PlayerLogic>().GameLose();
	}
}
