/*
 * When triggered, plays a random AudioPool clip as an echo sound at a SoundSourceLocator found
 * under this object's parent, or at this object if there is none. It then logs an analytics event
 * with this object's position.
 */
using UnityEngine;

public class TriggerLockedDoor : MonoBehaviour {

	public AudioClip[] AudioPool;
	
	AudioClip LockedSound;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	int GetRandomID() {
		var size = AudioPool.Length;
		if( size == 0 ) {
			return -1;
		}
		var res = (int)(Random.Range(0f,1f) * size );
		if( res >= size ) {
			res = size-1;
		}
		return res;
	}
	
	void OnObjectTriggered() {
		LockedSound = AudioPool[GetRandomID()];
		// GetComponentInChildren searches the parent itself and all of its children.
		var targetdoorlocatorSound = transform.parent.GetComponentInChildren<SoundSourceLocator>();
		var targetPos = (targetdoorlocatorSound != null) ? targetdoorlocatorSound.transform.position : transform.position;
		SoundEffectCreator.CreateSoundEffectEchoObject(false, targetPos, LockedSound, 1, 10, false);
		
		Analytic.LogEvent("Interact:LockedDoor", transform.position);
	}
}
