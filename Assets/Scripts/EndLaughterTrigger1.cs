/*
 * When a collider carrying GameInput enters the trigger, stops the AudioSource on objectToEnd and
 * disables this component. With no target set, it disables itself at start.
 */
using UnityEngine;

public class EndLaughterTrigger1 : MonoBehaviour {
	public GameObject objectToEnd;
	// Use this for initialization
	void Start () {
		if (!objectToEnd) {
			this.enabled = false;
		} 
	}
	
	void OnTriggerEnter(Collider col) {
		GameInput player = col.gameObject.GetComponent<GameInput>();
		if (player) {
			objectToEnd.GetComponent<AudioSource>().Stop();
			this.enabled = false;
		}		
	}
}
