/*
 * When triggered, plays the door sound at this object and tells the PlayerLogic found in the scene
 * to win, passing the fade flag.
 */
using UnityEngine;

public class TriggerToNextStage : MonoBehaviour {
	
	public bool fadegreen;
	
	public AudioClip OpenDoorSound;
	
	public void OnObjectTriggered(){
		SoundEffectCreator.CreateSoundEffectEchoObject(false, gameObject.transform.position, OpenDoorSound, 1.0f, 10.0f, false);
		Debug.Log(gameObject.name + ": TriggerToNextStage");
		FindObjectOfType<PlayerLogic>().GameWin(fadegreen);
    }
}
