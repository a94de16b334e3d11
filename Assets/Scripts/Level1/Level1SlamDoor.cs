/*
 * When the player enters, swaps the open door for the locked one with an echoing slam, starts a
 * non-looping ambient layer and removes the trigger.
 */
using UnityEngine;

public class Level1SlamDoor : MonoBehaviour {

	public AudioClip SlamSound;
	public AudioClip AmbSound;
	
	public GameObject TexturedDoor;
	public GameObject LockedDoor;
	
	void OnTriggerEnter(Collider other) {
        if (other.gameObject.tag == "Player")
        {
        	SlamTheDoor();
        }
    }
    
    void SlamTheDoor() {
    	SoundEffectCreator.CreateSoundEffectEchoObject(false, LockedDoor.transform.position, SlamSound, 1.0f, 30.0f, false, Color.white);
        Destroy(TexturedDoor);
        LockedDoor.SetActive(true);
        // Destroy takes effect after the frame, so the ambient code below still runs.
        Destroy(gameObject);
        
        AmbientSoundPlayer ambsource = FindObjectOfType<AmbientSoundPlayer>();
        ambsource.AddAmbientLayer("doorslam", 0.8f, null, AmbSound, false);
    }
}
