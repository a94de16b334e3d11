/*
 * Plays this object's AudioSource when an OnObjectTriggered message arrives. It logs an analytics
 * event and starts subtitles if a SubtitlesActivator is attached. TriggerOnce allows only one
 * play, and OnlyPlayWhenEnd skips triggers while the clip is playing. A blocked trigger with
 * TriggerStopWhenPlaying set stops a playing clip and its subtitles instead.
 */
using UnityEngine;

public class ObjectTriggerSound : MonoBehaviour 
{
	bool hasRun = false;

	public bool TriggerOnce = true;
	public bool OnlyPlayWhenEnd = true;
	public bool TriggerStopWhenPlaying = true;

	// Use this for initialization
	void Start ()
	{
		//if no audiosource is attached, there is no point in having this script.
		if(!audio)
		{
			enabled = false;
			return;
		}
		
		audio.playOnAwake = false;
		audio.Stop();
	}

	void OnObjectTriggered()
	{
		if(!enabled)
		{
			return;
		}

		bool processSound = true;

		if(TriggerOnce)
		{
			if(!hasRun)
			{
				// hasRun is set on the first trigger even if OnlyPlayWhenEnd then blocks that
				// play.
				hasRun = true;
			}
			else
			{
				processSound = false;
			}
		}

		if(OnlyPlayWhenEnd)
		{
			if(audio.isPlaying)
			{
				processSound = false;
			}
		}

		SubtitlesActivator subComp = GetComponent<SubtitlesActivator>();

		if(processSound)
		{
			Analytic.LogEvent(audio.clip.name, transform.position);
			audio.Play();

			if(subComp != null)
			{
				subComp.StartSubtitles();
			}
		}		
		else
		{
			// With the default settings, a second trigger during playback stops the sound, so one
			// trigger starts playback and the next one stops it.
			if(TriggerStopWhenPlaying)
			{
				if(audio.isPlaying)
				{
					if(subComp != null)
					{
						subComp.StopSubtitles();
					}

					audio.Stop();
					processSound = true;
				}
			}
		}
	}
}
