/*
 * Plays the ElevatorOpen and ElevatorClose clips on the required Animation component. Opening also
 * spawns an echo sound object at the elevator through SoundEffectCreator and keeps the returned
 * object in _InGameSound.
 */
using UnityEngine;

[RequireComponent(typeof (Animation))]
public class ElevatorScript : MonoBehaviour {
	
    public AudioClip CloseSound;
    public AudioClip ArriveAndOpenSnd;
    public GameObject _InGameSound;
    public float EchoRange = 50f;
    public Color EchoColor = Color.white;

	public void AnimateOpen()
    {
        // PlayMode.StopAll stops any other playing clip, so opening cuts off a close that is still
        // running.
        animation.Play("ElevatorOpen",PlayMode.StopAll );
        _InGameSound = SoundEffectCreator.CreateSoundEffectEchoObject(false, this.transform.position, ArriveAndOpenSnd, 1f, EchoRange, false, EchoColor,this.gameObject);
    }

    public void AnimateClose()
    {
        animation.Play("ElevatorClose", PlayMode.StopAll);
    }

	// Use this for initialization
	void Start () {

	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
