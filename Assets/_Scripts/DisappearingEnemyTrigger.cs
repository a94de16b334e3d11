/*
 * Reacts only to a collider tagged Player. A starter trigger activates Victim, or destroys itself
 * if Victim is gone. An ender trigger destroys an active Victim and then itself.
 */
using UnityEngine;
public class DisappearingEnemyTrigger : MonoBehaviour {
	public bool starter;
	public bool ender;
	public GameObject Victim;
	 void OnTriggerEnter(Collider other){
		if (other.gameObject.tag=="Player"){
			if (starter==true){
				if (Victim!=null){
					Victim.SetActive(true);
				}else{
					Destroy(this.gameObject);
				}
			}
			if (ender==true){
				// An inactive or missing Victim leaves the ender in place, so it can fire on a
				// later entry.
				if(Victim!=null && Victim.activeSelf==true){
					Victim.SetActive(false);
					Destroy(Victim);
					Destroy(this.gameObject);
				}
			}
		}
	}
}
