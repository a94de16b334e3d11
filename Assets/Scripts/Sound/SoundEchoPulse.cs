/*
 * Animates an EchoEmitter as an expanding pulse: each frame the range eases from StartRange toward
 * EndRange along a quarter sine, intensity holds until the range passes a fade distance and then
 * falls linearly, and the object destroys itself once time is up, its audio has stopped and
 * intensity is zero. InitValues must run before the first Update, as SoundEffectCreator does right
 * after adding the component.
 */
using System;
using UnityEngine;

public class SoundEchoPulse : MonoBehaviour
{

    public float StartRange = 0.0f;
    public float EndRange = 0.0f;
    public float CurrRange = 0.0f;
    public float startIntensity;
    public float CurrIntensity;
    public float RangeSpeed;
    public float IntensitySpeed;

    public float curTime;
    public float timeToHitMaxRange;
    public float endTime;
    public float fadeTime;
    public float fadeDist;
    public float diffDist;

    public bool sustained;
    EchoEmitter echoemitter;

    /// <summary>
    /// Reads and writes the sibling EchoEmitter's Range.
    /// </summary>
    float echoRange
    {
        get
        {
            return echoemitter.Range;
        }

        set
        {
            echoemitter.Range = value;
        }
    }
    void Awake()
    {
        echoemitter = GetComponent<EchoEmitter>();
    }

    // Use this for initialization
    void Start ()
    {
	    try
	    {
		    echoemitter = GetComponent<EchoEmitter>();
		    echoemitter.Range = 0;
	    }
	    catch (Exception e)
	    {
		    Debug.LogException(e);
	    }
    }
    
    // Update is called once per frame
    void Update ()
    {
        if(curTime < endTime)
        {
            curTime += Time.deltaTime;
			
            if(curTime <= timeToHitMaxRange)
            {
			    // Example: curTime 1 of endTime 2 gives angle PI/4, sine about 0.707, so a range
			    // from 0 to 10 sits near 7.07.
			    float percent = (curTime / endTime) * Mathf.PI * 0.5f;
                CurrRange = (Mathf.Sin(percent) * (EndRange - StartRange) + StartRange);
            }
            else
            {
                CurrRange = EndRange;
            }
        }

        // fadeTime is a fraction of EndRange: 0.6 with EndRange 10 keeps full intensity up to
        // range 6, then drops it to zero at range 10.
        fadeDist = fadeTime * EndRange;
        diffDist = EndRange - fadeDist;
        if (CurrRange < fadeDist)
        {
            CurrIntensity = startIntensity;
        }
        else
        {
            CurrIntensity = startIntensity - ((CurrRange - fadeDist) / diffDist) * startIntensity;
        }

		echoRange = CurrRange;
        echoemitter._InGameIntensity = CurrIntensity;

        // All three conditions must hold, so a clip still playing keeps the object alive after the
        // pulse ends.
        if ((curTime >= endTime) && (!audio.isPlaying) && CurrIntensity <= 0.0f)
        {
            CurrRange = 0.0f;
            echoRange = CurrRange;
            CurrIntensity = 0.0f;
            Destroy(this.gameObject);
        }

    }

    public void InitValues(float startRange, float endRange, float intensity, float timeForMaxRange, float pulseTime, float beginFadePercent)
    {
        StartRange = startRange;
        EndRange = endRange;
        timeToHitMaxRange = timeForMaxRange;
        RangeSpeed = ((EndRange - startRange) / timeToHitMaxRange);
        startIntensity = intensity;
        CurrIntensity = intensity;
        IntensitySpeed = (intensity / pulseTime);
        curTime = 0.0f;
        CurrRange = startRange;
        endTime = pulseTime;
		fadeTime = beginFadePercent;
    }

}
