/*
 * Opens the door once, on the player's interaction message or remoteActivate: plays the default
 * animation and passes OpenSound and EchoRange to SoundEffectCreator at the door; repeat calls are
 * ignored.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class OpenDoor : MonoBehaviour {

	public AudioClip OpenSound;
	public float EchoRange = 10f;
	private bool isOpen = false;

	void OnPlayerInteract(){
		Open();
	}

	public void remoteActivate(){
		Open();
	}

	void Open(){
		if( isOpen ) {
			return;
		}
		isOpen = true;
		animation.Play();
		SoundEffectCreator.CreateSoundEffectEchoObject(false, transform.position, OpenSound, 1.0f, EchoRange, false);
	}
}
