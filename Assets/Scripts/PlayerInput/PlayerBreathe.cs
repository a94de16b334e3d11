/*
 * Loops a breathing clip on an AudioSource that Start creates on a child object. SetRunning swaps
 * between the calm and running clips, and SetNoSound stops or resumes the source. Both setters
 * ignore a call that repeats the current state, so the clip is not restarted every frame.
 */
using UnityEngine;

public class PlayerBreathe : MonoBehaviour {

    public AudioClip BreatheClip;
    public AudioClip RunBreatheClip;
    public float Volume = 0.5f;

    // On its own child, so the player's first AudioSource stays the microphone's
    private AudioSource breathSource;
    private bool IsRunning = false;
    private bool NoSound = false;

    void Start()
    {
        GameObject breath = new GameObject("Breath");
        breath.transform.position = transform.position;
        breath.transform.parent = transform;

        breathSource = breath.AddComponent<AudioSource>();
        breathSource.clip = BreatheClip;
        breathSource.volume = Volume;
        breathSource.loop = true;
        breathSource.Play();
    }

    public void SetNoSound(bool state)
    {
        if (state == NoSound)
        {
            return;
        }
        NoSound = state;

        if (NoSound)
        {
            breathSource.Stop();
        }
        else
        {
            breathSource.Play();
        }
    }

    public void SetRunning(bool running)
    {
        if (running == IsRunning)
        {
            return;
        }
        IsRunning = running;

        // While silenced, the clip is only swapped, and a later SetNoSound(false) plays it from
        // the start.
        breathSource.clip = (IsRunning) ? RunBreatheClip : BreatheClip;
        if (!NoSound)
        {
            breathSource.Play();
        }
    }
}
