/*
 * An echo source. Awake registers it with EchoMgmt and OnDestroy removes it. Start attaches a
 * companion by Type: STANDARD with CreateTrails gets EchoEmitCreateTrailBhvr, TRAIL gets
 * EchoEmitTrailBehaviour, and TRAIL with CreateTrails is disabled. Every FixedUpdate, a STANDARD
 * emitter pulses each active reactor within Range. Update snapshots the range so the trail creator
 * can detect shrinking.
 */
using System;
using UnityEngine;
using System.Linq;


/// <summary>
/// Represents an Echolocation event. 
/// </summary>
[AddComponentMenu("Echo/EchoEmitter")]
public class EchoEmitter : MonoBehaviour
{
    // some sounds are not affected by volume
    //  make calls to setRange () in order to change the range of a sound to it's effective range
    public bool IsEnvironmentSound;

    public bool NoRenderCircle;

    public bool IsMovingSound;

    /// <summary>
    /// Defaults to this GameObject in Awake; trails point it at their parent.
    /// </summary>
    public GameObject OwnerID;

    public Color EchoColor = Color.white;

    public EmitterType Type = EmitterType.STANDARD;

    public bool CreateTrails = true;

    public bool TrailBlendToWhite = true;

    public float _InGameRange;

    public float _InGameIntensity = 1.0f;
    public float _InGameLastRange;
    public float _InGameLastLastRange;
    public float _InGameRangeAverage;
    public float _InGameParentIntensity;
    public Color _InGameParentColor;
    public bool _InGameInsideFrustrum;
    public bool _InGamePlayerInside;
    public bool _InGameInGPU;
    public int _InGameInGPUCount;
    public int _InGamePrevInCPUCount;

    public float Range
    {
        get
        {
            return this._InGameRange;
        }
        set
        {
            this._InGameRange = value;
        }
    }

    public float DisplayRange
    {
        get
        {
            return this.Range;
        }
    }

    public float Intensity
    {
        get {
            return this._InGameIntensity;
        }
        set {
            this._InGameIntensity = value;
        }
    }

    public enum EmitterType
    {
        STANDARD = 1,
        TRAIL = 2,
    }

    // Use this for initialization
    void Awake()
    {
        // Runs before Start, so OwnerID is set before a trail copies it or ToString prints it.
        if (this.OwnerID == null)
            this.OwnerID = this.gameObject;
        EchoMgmt.Register(this);
    }

    // Use this for initialization
    void Start()
    {
        try
        {
            // A trail that spawns trails is rejected, and this emitter disables itself.
            if (CreateTrails && Type == EmitterType.TRAIL)
            {
                Debug.LogError("Invalid settings");
                this.enabled = false;
                return;
            }

            if (Type == EmitterType.STANDARD && CreateTrails)
                if (this.GetComponent<EchoEmitCreateTrailBhvr>() == null)
                    this.gameObject.AddComponent<EchoEmitCreateTrailBhvr>();

            if (Type == EmitterType.TRAIL)
                if (this.GetComponent<EchoEmitTrailBehaviour>() == null)
                    this.gameObject.AddComponent<EchoEmitTrailBehaviour>();
        }
        catch (NullReferenceException ne)
        {
            Debug.LogError(ne);
            this.enabled = false;
            return;
        }
    }

    void OnDestroy()
    {
        EchoMgmt.Deregister(this);
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    void Update()
    {
        
        // Snapshot taken in Update; EchoEmitCreateTrailBhvr compares it with Range and spawns a
        // new trail when it is larger.
        this._InGameLastRange = _InGameRange;
    }

    void FixedUpdate()
    {

        if (Type == EmitterType.STANDARD)
        {
            EchoLogic.EchoAreaActivate(this.gameObject, this.Range, this.EchoColor);
        }

        this._InGameLastLastRange = _InGameLastRange;
        float smooth = 0.9f;
        // An exponential moving average; starting from 0 with a last range of 10, it reads 1.0
        // after one step and 1.9 after two.
        this._InGameRangeAverage = smooth * this._InGameRangeAverage + (1 - smooth) * this._InGameLastRange;
    }

    public bool IsInsideFrustrum(Plane[] planes)
    {
        var inside = from x in planes
                     select x.GetSide(transform.position);

        // Inside only when the position is on the positive side of every plane; an empty array
        // counts as inside.
        return !inside.Contains(false);
    }

    void OnDrawGizmos()
    {
        // echo tila gets clear

        Color c;

        if (Type == EmitterType.STANDARD)
        {
            // Intensity 1 draws clear, and 0 draws full yellow.
            c = Color.Lerp(Color.yellow, Color.clear, this.Intensity);
        }
        else
        {
            if (this._InGameInGPU)
            {
                c = Color.yellow;
            }
            else
            {
                if (this._InGameInsideFrustrum)
                    c = Color.blue;
                else
                    c = Color.grey;
            }
            // Maps intensity into 0.5–1, so a trail at zero intensity is still drawn at half
            // colour.
            c = Color.Lerp(Color.black, c, this.Intensity * 0.5f + 0.5f);
        }

        // ** disaplay trail emitters differently than noraml emitters

        Gizmos.color = Color.Lerp(Color.clear, c, 0.7f);

        Gizmos.DrawWireSphere(transform.position, this._InGameRange);
    }

    public override string ToString()
    {
        var ownerName = "Nil";
        if (this.OwnerID)
            ownerName = OwnerID.name;
        return String.Format("{0}:[r:{1:0.0#},i:{2:0.##},c:{3}]<-{4} {5}", this.name, this.Range, this.Intensity, EchoLogic.ColorToHexString(this.EchoColor), ownerName, this.transform.position);
    }
}
