using UnityEngine;

public class SoundEndDeath : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Removes the object once it has no AudioSource or playback stops.
		if( !audio || !audio.isPlaying) {
			Destroy( this.gameObject );
		}
	}
}
