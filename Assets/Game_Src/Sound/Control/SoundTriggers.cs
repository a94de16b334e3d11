using UnityEngine;

public class SoundTriggers : MonoBehaviour {
	
	public GameObject GO;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnTriggerEnter( Collider other ) {
		// This compares against a literal, not Tags.Player, so renaming the tag means updating
		// both.
		if( other.gameObject.tag == "Player" ) {
			GO.audio.Play();
		}
	}
}
