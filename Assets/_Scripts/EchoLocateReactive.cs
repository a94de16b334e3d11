/*
 * A surface lit by echoes. Start registers it in EchoMgmt.Reactors and, while Online, in
 * ActiveReactors. EchoLogic.EchoAreaActivate calls CallForPulse, which sets the shader colour,
 * sets full intensity and re-enables the script. Update then decays mPulseDuration, first quickly
 * and then slowly, down to a floor, and writes the result to the material's _EchoIntensity.
 */
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// A single GameObject that reacts to Echolocation.
/// </summary>
public class EchoLocateReactive : MonoBehaviour
{
    public float MaxIntensity = 1f;
    public float SustainTimePerRange = 0.1f;
    public float SustimeTimeDecayFactor = 1.5f; // number to divide the time to faster decay sustain
    public float EndPulseSustainIntensity = 0.7f;
    public float TimeToEndSustain = 30.0f;
    public float EndSustainIntensity = 0.35f;

    const string EchoShaderName = "Echo/EchoShader";
    const string IntensityTag = "_EchoIntensity";
    const string LightColorTag = "_LightColor";

    /// <summary>
    /// Goes through renderer.material, so each read and write touches this renderer's own material
    /// instance.
    /// </summary>
    public float mIntensity
    {
        get
        {
            return renderer.material.GetFloat(IntensityTag);
        }
        set
        {
            renderer.material.SetFloat(IntensityTag, value);
        }
    }

    long mElapsedTimer;
    private float mPulseDuration;
    public bool Online;

    void Awake()
    {
    }

    private bool _PrevOnline;

    private bool BeginEndPulseSustain = false;

    void Start(){
        mIntensity = 0f;
        EchoMgmt.Reactors.Add(this);
        // The inverted previous value forces UpdateOnlineChange to see a change, so an Online
        // reactor is added on the first call.
        _PrevOnline = !Online;
        UpdateOnlineChange();
    }
    




    void OnDestroy()
    {
        EchoMgmt.Reactors.Remove(this);
        EchoMgmt.ActiveReactors.Remove(this);
    }

    void Update()
    {
        

        UpdateEchoLocate(Time.deltaTime);
    }

    void UpdateOnlineChange()
    {
        if (Online != _PrevOnline)
        {
            if (Online)
            {
                EchoMgmt.ActiveReactors.Add(this);
            }
            else
            {
                EchoMgmt.ActiveReactors.Remove(this);
            }
        }
        _PrevOnline = this.Online;
    }

    /// <summary>
    /// Begin a pulse on the echo.
    /// </summary>
    /// <param name="range"></param>
    private void StartPulse(float range, Color color)
    {
        // With MaxIntensity 1, range 10 and SustainTimePerRange 0.1, the duration is 2.
        mPulseDuration = MaxIntensity + range * SustainTimePerRange;// default to +100%

        mIntensity = MaxIntensity;

        renderer.material.SetColor(LightColorTag, color);
        this.enabled = true;
    }

    private void UpdateEchoLocate(float delta)
    {
        // The duration doubles as intensity, capped at MaxIntensity, so the glow stays at maximum
        // until the duration drops below it.
        mIntensity = mPulseDuration > MaxIntensity ? MaxIntensity : mPulseDuration;
        if (mPulseDuration > 0)
        {
            if (mPulseDuration > EndPulseSustainIntensity)
            {
                // Fast phase: with a factor of 1.5, going from 2 down to 0.7 takes 1.3*1.5=1.95 s.
                mPulseDuration -= delta / SustimeTimeDecayFactor;
            }
            else if (mPulseDuration <= EndPulseSustainIntensity)
            {
                // Slow phase: at 1/30 per second, going from 0.7 to 0.35 takes 10.5 s.
                mPulseDuration -= delta / TimeToEndSustain;
            }

            if (mPulseDuration <= EndSustainIntensity)
            {
                // Held at the floor, so a lit reactor keeps a dim glow indefinitely.
                mPulseDuration = EndSustainIntensity;
                mIntensity = mPulseDuration;

                
            }
        }


        // when end pulse finally zeroes out, disable script attachment
        if (mPulseDuration < EndSustainIntensity)
        {
            // The duration starts at 0 before any pulse, so the first Update sets intensity 0 and
            // disables the script until StartPulse re-enables it.
            this.enabled = false;
        }

    }

    public void CallForPulse(float range, Color color)
    {
        // Offline reactors ignore pulses.
        if (!Online) return;
        StartPulse(range, color);

    }
}
