/*
 * Fades a trail emitter. FixedUpdate advances a fade clock, more slowly or quickly by
 * NotContainPlayerFadeSpeedMultiplier when the player is outside. It samples the
 * TrailIntensityDecay curve from EchoMgmt, caps the result at the parent's intensity, optionally
 * blends the colour toward white, and destroys the object once the curve goes negative.
 */
using System.Linq;

using UnityEngine;

[RequireComponent(typeof(EchoEmitter))] 
public class EchoEmitTrailBehaviour : MonoBehaviour {

    public float _InGameTrailFadeTime;
    public bool _InGameTrailIsActive;
    private AnimationCurve _TrailDecay;

    public bool IsTrailActive()
    {
        return _InGameTrailFadeTime < EchoMgmt.TrailIntDecayTotalTime;
    }

    EchoEmitter self;
    
    void Start () {
        self = this.GetComponent<EchoEmitter>();
        _TrailDecay = EchoMgmt.Instance.TrailIntensityDecay;
        
        // Starts the clock at the time that matches the current intensity, so the fade carries on
        // from there rather than beginning at full strength.
        _InGameTrailFadeTime = EchoMgmt.TrailDecayIntensityToTime(self.Intensity);
    }
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void FixedUpdate () {

        // just to be safe
        if (_TrailDecay == null)
        {
            // Re-running Start captures the curve, but it also resets the fade clock.
            this.Start();
        }

        _InGameTrailFadeTime += Time.fixedDeltaTime * (self._InGamePlayerInside ? 1.0f : EchoMgmt.Instance.NotContainPlayerFadeSpeedMultiplier);
        
        float intensity = _TrailDecay.Evaluate(_InGameTrailFadeTime);
        
        // Fraction of the total decay time; for example, halfway through gives a colour midway
        // between the parent's colour and white.
        float tmp = _InGameTrailFadeTime / EchoMgmt.TrailIntDecayTotalTime;
        // The trail never grows brighter than the emitter that spawned it.
        self.Intensity = Mathf.Min(intensity, self._InGameParentIntensity);
            
          if(self.TrailBlendToWhite)  
            self.EchoColor = Color.Lerp(self._InGameParentColor, Color.white,tmp);

        // destroy when we are done
        if (intensity < 0.0f)
        {
            Destroy(this.gameObject);
        }
    }
}
