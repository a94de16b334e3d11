/*
 * Sets the required EchoEmitter's Range each frame from how loud the playing clip is right now,
 * scaled by MaxRange, or to FixedVolume times MaxRange when FixedRange is set. When the audio
 * stops, Range drops to 0 and the object can destroy itself.
 */
using UnityEngine;

[AddComponentMenu("Echo/EchoAudioClip")]
[RequireComponent(typeof(EchoEmitter))]
public class SoundSourceEcho: MonoBehaviour {
	
	bool HasReading = false;
	float dbValue = 0;
	
	public int NumberSamples =1024;
	public float MaxRange =20f;
	
	public bool FixedRange = false;
	public float FixedVolume = 1f;   //0~1 + a
	
	EchoEmitter echoemitter;
	
	float echoRange {
		get {
			return echoemitter.Range;
		}
		set {
			echoemitter.Range = value;
		}
	}
	
	public bool AutoKillAtEnd = false;
	
	// Use this for initialization
	void Awake () {
		echoemitter = GetComponent<EchoEmitter>();
	}
	
	// Use this for initialization
	void Start () {
		if( !audio ) {
			HasReading = false;
			enabled = false;
		}
		try {
			echoemitter = GetComponent<EchoEmitter>();
			echoemitter.Range = 0;
		} catch ( System.Exception e ) {
			Debug.LogException(e);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if( !audio.isPlaying ) {
			echoRange = 0;
			HasReading = false;  //could also be : not analysing timing
			if( AutoKillAtEnd ) {
				Destroy(gameObject);
			}
			return;
		}
		
		if( !FixedRange ) {
			HasReading = true;
			var win = new float[NumberSamples];
			// The analysed window ends at the current play position. If that would start before
			// sample 0, it wraps to the clip's end. For example, timeSamples 300 with
			// NumberSamples 1024 gives -724, which becomes samples - 724.
			var index = audio.timeSamples - NumberSamples;
			if( index < 0 ) {
				index = audio.clip.samples + index;
			}
			audio.clip.GetData( win, index );
			dbValue = SoundAnalyser.AnalyseDecibelLevel( win, 0.1f );
			
			echoRange = dbValue * MaxRange;
		} else {
			echoRange = FixedVolume * MaxRange;
		}
	}
	
	public float GetDecibels() {
		// Returns 0 when the audio is stopped or FixedRange is on, because no analysis ran.
		return HasReading ? dbValue : 0;
	}
	
	public float GetEchoRange() {
		return echoRange;
	}
	
	void OnGUI () {
	}
}
