/*
 * Refreshes EchoMgmt's echo off-time every physics step while the player stays inside; triggering
 * the object destroys the area.
 */
using UnityEngine;

public class NoEchoAreaTrigger : MonoBehaviour {
	
	public float SetSecs = 0.5f;
	
	void OnTriggerStay(Collider c)
	{
		if (c.gameObject.CompareTag("Player"))
		{
			EchoMgmt.Instance.OffEchoTimeLeft =  SetSecs;
		}
	}
	
    void OnObjectTriggered(){
        RemoveArea();
    }

    private void RemoveArea() {
        Destroy(this.gameObject);
    }
	

}
