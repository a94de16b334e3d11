using UnityEngine;

public class ExampleViewportTriggerOutcome : MonoBehaviour {

    public AudioClip clip;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnObjectInView()
    {
        SoundEffectCreator.CreateSoundEffectEchoObject(false, transform.position, clip, 1f, 30f, true);
        // Destroying this object means the in-view outcome happens only once.
        Destroy(gameObject);
    }
}
