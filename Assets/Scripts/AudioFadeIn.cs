/*
 * Fades the attached audio in over timeoffade seconds. Start sets startingVolume and a per-second
 * step scaled by the MUS_Setting preference (default 1). Update adds the step each frame until
 * time is up, then sets endvolume, enables AffectByAudioSetting and disables itself.
 */
using UnityEngine;

public class AudioFadeIn : MonoBehaviour {

	public float startingVolume = 0;
	public float endvolume = 1;
	public float timeoffade = 3;
	float fadePerSec = 0;
	float timeElapsed = 0;
	void Start () {
        //shit happens if no audio
        if (!audio) { enabled = false; return; }
		audio.volume = startingVolume;
        fadePerSec = (endvolume-startingVolume)/timeoffade * PlayerPrefs.GetFloat("MUS_Setting", 1.0f);
		audio.Play ();
		audio.loop = true;
	}
	
	// Update is called once per frame
	void Update () {
		timeElapsed += Time.deltaTime;
		audio.volume += fadePerSec*Time.deltaTime;
		if(timeElapsed >= timeoffade){
			audio.volume = endvolume;
            GetComponent<AffectByAudioSetting>().enabled = true;//讓他受到局內音量調整
			enabled = false;
		}

	}
}
