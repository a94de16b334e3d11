using UnityEngine;

public class SoundTriggered : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	/// <summary>
	/// Public so other scripts or messages can start this object's AudioSource.
	/// </summary>
	public void OnObjectTriggered() {
		audio.Play();
	}
}
