/*
 * Builds a standalone echo object at a position: an AudioSource playing the clip, registered with
 * AudioSetting, plus an EchoEmitter driven either by SoundSourceEcho for streamed sound or by a
 * timed SoundEchoPulse. Each shorter overload fills the omitted values with defaults (start range
 * 0, DEFAULT_PULSE_TIME, intensity equal to volume, no fade offset, white, no owner) and forwards,
 * directly or through another overload, to the full version.
 */
using UnityEngine;

public class SoundEffectCreator
{
    private const float DEFAULT_PULSE_TIME = 2.0f;
    private static Color DEFAULT_ECHO_COLOR = Color.white;

    public static GameObject CreateSoundEffectEchoObject(bool StreamSound, Vector3 position, AudioClip soundclip, float volume, float startRange, float echoRange, float pulseTime, float initialIntensity, float pulseBeginFadeDistPercent, bool fixedRange, Color echoColor, GameObject ownerID)
    {
        GameObject echoobject = new GameObject("SFX Echo Source");
        echoobject.transform.position = position;
        echoobject.AddComponent<AudioSource>();
        echoobject.audio.clip = soundclip;
        echoobject.audio.volume = volume;
        echoobject.audio.mute = false;
		// A null clip still gets an AudioSource and the echo components; with nothing playing, a
		// SoundEchoPulse can end as soon as its time and intensity run out.
		if(soundclip != null)
		{
        echoobject.audio.Play();
		}
        // An AudioSetting must exist in the scene, since the lookup result is used without a null
        // check.
        AudioSetting.FindObjectOfType<AudioSetting>().AddAudioToMonitor(echoobject.audio, true);
 
        /////Add Echo Script
        EchoEmitter emitter = echoobject.AddComponent<EchoEmitter>();
        emitter.EchoColor = echoColor;
        // The streamed path uses echoRange as SoundSourceEcho's maximum and sets AutoKillAtEnd;
        // startRange, pulseTime, initialIntensity and the fade percent are not used here.
        if (StreamSound)
        {
			SoundSourceEcho soundsourceecho = echoobject.AddComponent<SoundSourceEcho>();
			soundsourceecho.MaxRange =  echoRange;
			soundsourceecho.FixedRange = fixedRange;
			soundsourceecho.FixedVolume = volume;
			soundsourceecho.AutoKillAtEnd = true;
        }
        else
        {
            SoundEchoPulse soundechopulse = echoobject.AddComponent<SoundEchoPulse>();
            // pulseTime is passed both as the time to reach full range and as the total pulse
            // time, so the range eases out over the whole pulse.
            soundechopulse.InitValues(startRange, echoRange, initialIntensity, pulseTime, pulseTime, pulseBeginFadeDistPercent); //args: start, end, intensity, timetohitmax, pulseTime
        }

        emitter.OwnerID = ownerID;
        // The EchoEmitter tag must be defined in the project's tag list, or Unity reports an error
        // on assignment.
        echoobject.tag = "EchoEmitter";

        return echoobject;
    }

    public static GameObject CreateSoundEffectEchoObject(bool StreamSound, Vector3 position, AudioClip soundclip, float volume, float startRange, float echoRange, float pulseTime, float initIntensity, float pulseBeginFadeDistPercent, bool fixedRange)
    {
        return CreateSoundEffectEchoObject(StreamSound, position, soundclip, volume, startRange, echoRange, pulseTime, initIntensity, pulseBeginFadeDistPercent, fixedRange, DEFAULT_ECHO_COLOR, null);
    }

    public static GameObject CreateSoundEffectEchoObject(bool StreamSound, Vector3 position, AudioClip soundclip, float volume, float startRange, float echoRange, float pulseTime, float initIntensity, bool fixedRange)
    {
        return CreateSoundEffectEchoObject(StreamSound, position, soundclip, volume, startRange, echoRange, pulseTime, initIntensity, 0.0f, fixedRange, DEFAULT_ECHO_COLOR, null);
    }

    public static GameObject CreateSoundEffectEchoObject(bool StreamSound, Vector3 position, AudioClip soundclip, float volume, float echoRange, float pulseTime, bool fixedRange, Color echoColor)
    {
        // Here volume doubles as the pulse's initial intensity, and the pulse starts from range 0.
        return CreateSoundEffectEchoObject(StreamSound, position, soundclip, volume, 0, echoRange, pulseTime, volume, 0.0f, fixedRange, echoColor, null);
    }

    public static GameObject CreateSoundEffectEchoObject(bool StreamSound, Vector3 position, AudioClip soundclip, float volume, float echoRange, float pulseTime, bool fixedRange)
    {
        return CreateSoundEffectEchoObject(StreamSound, position, soundclip, volume, 0, echoRange, pulseTime, volume, 0.0f, fixedRange, DEFAULT_ECHO_COLOR, null);
    }

    public static GameObject CreateSoundEffectEchoObject(bool StreamSound, Vector3 position, AudioClip soundclip, float volume, float echoRange, bool fixedRange)
    {
        // Without a pulse time, a pulse lasts DEFAULT_PULSE_TIME, 2 seconds.
        return CreateSoundEffectEchoObject(StreamSound, position, soundclip, volume, 0, echoRange, DEFAULT_PULSE_TIME, volume, 0.0f, fixedRange, DEFAULT_ECHO_COLOR, null);
    }

    public static GameObject CreateSoundEffectEchoObject(bool StreamSound, Vector3 position, AudioClip soundclip, float volume, float echoRange, bool fixedRange, Color echoColor, GameObject ownerID)
    {
        return CreateSoundEffectEchoObject(StreamSound, position, soundclip, volume, 0, echoRange, DEFAULT_PULSE_TIME, volume, 0.0f, fixedRange, echoColor, ownerID);
    }

    public static GameObject CreateSoundEffectEchoObject(bool StreamSound, Vector3 position, AudioClip soundclip, float volume, float echoRange, bool fixedRange, Color echoColor)
    {
        return CreateSoundEffectEchoObject(StreamSound, position, soundclip, volume, 0, echoRange, DEFAULT_PULSE_TIME, volume, 0.0f, fixedRange, echoColor, null);
    }

    public static GameObject CreateSoundEffectEchoObject(bool StreamSound, Vector3 position, AudioClip soundclip, float volume, float echoRange, float pulseTime, float initIntensity, bool fixedRange)
    {
        return CreateSoundEffectEchoObject(StreamSound, position, soundclip, volume, 0, echoRange, pulseTime, initIntensity, 0.0f, fixedRange, DEFAULT_ECHO_COLOR, null);
    }

    public static GameObject CreateSoundEffectEchoObject(Vector3 position, AudioClip soundclip, float echoRange, Color echoColor, GameObject ownerID)
    {
        // Gives a non-streamed pulse at volume 1 with intensity 1, start range 0, a 2 second pulse
        // and fixedRange false, routed through the owner-aware overload.
        return CreateSoundEffectEchoObject(false, position, soundclip, 1.0f, echoRange, false, echoColor, ownerID);
    }

}
