/*
 * Enables the SoundEffectPlayer on objectToStart when a collider carrying GameInput enters this
 * trigger, then disables itself.
 */
using UnityEngine;

public class BeginGoreTrigger1 : MonoBehaviour {

	public GameObject objectToStart;
	// Use this for initialization
	void Start () {
	
		if(!objectToStart) enabled = false;
	}

	void OnTriggerEnter( Collider col){
		GameInput sc = col.gameObject.GetComponent<GameInput>();
		if(sc){
			objectToStart.GetComponent<SoundEffectPlayer>().enabled = true;
			enabled = false;
		}
	}
}
