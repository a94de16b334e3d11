/*
 * Plays the first AudioSource's clip through a chain of filters, one chunk at a time, on a second
 * AudioSource. Each chunk is 44100 interleaved floats read from the first source at pos. The chunk
 * passes through NodeList in order, becomes a new clip, and plays on the second source while the
 * first plays muted. The next chunk is built only after the second source stops. The chain runs
 * automatically only when no SoundSourceEcho or SoundEchoPulse sits on the object. SoundFilters
 * holds the static filters, which work on float arrays.
 */
using UnityEngine;

/*
receive spec datas.
create filtered audio data.
*/

[AddComponentMenu("Sound/SoundFilterSystem")]
public class SoundFilterSystem: MonoBehaviour {
	
	public SoundFilterNode[] NodeList;
	
	/// <summary>
	/// Set in Start every time, so it is never saved from the inspector.
	/// </summary>
	[System.NonSerialized]
	public bool ToAutoRun;
	
	AudioSource mSource;
	
	/// <summary>
	/// Read offset into the first clip, counted in frames. It is reset only in Start.
	/// </summary>
	int pos;
	
	// Use this for initialization
	void Start () {
		//Being Attached on Emitter or Listener means the Sound Based on them.
		if( GetComponent<SoundSourceEcho>() || GetComponent<SoundEchoPulse>() ) {
			ToAutoRun = false;
		} else {
			ToAutoRun = true;
		}
		mSource = GetComponent<AudioSource>();
		if( !mSource ) {
			enabled = false;
			return;
		}
		
		for( var i=0; i<NodeList.Length; ++i ) {
			print( "Type [ "+NodeList[i].FilterType + " ] mem : " + NodeList[i].GetHashCode()
				    + " - inner : " + NodeList[i].floatList.Length
					+ " / " + NodeList[i].intList.Length );
			for( var j=0; j<NodeList[i].floatList.Length; ++j ) {
				print( "FloatList : [" + j +"] - " + NodeList[i].floatList[j] );
			}
			for( var k=0; k<NodeList[i].intList.Length; ++k ) {
				print ( "intList : [" + k + "] - " + NodeList[i].intList[k] );
			}
		}
		
		pos = 0;
	}
		
	// Update is called once per frame
	void Update () {
		if( ToAutoRun ) {
			AudioSource[] msources = GetComponents<AudioSource>();
			// Index 1 requires a second AudioSource on the object.
			if( msources[1].isPlaying ) {
				return; //the next filtered part once the last has played
			}
			
			var nc = msources[0].clip.channels;
			var nf = msources[0].clip.frequency;
			var nsamples = 44100;
			
			var data = new float[ nsamples ];
			msources[0].clip.GetData(data, pos);
			// The offset moves by frames, not floats. In stereo, 44100 floats advance it by 22050
			// frames.
			pos += nsamples / nc;
			
			if( NodeList.Length > 0 ) {
				for( var i=0; i<NodeList.Length; ++i ) {
					// Each node's output feeds the next one. HighPass and LowPass read
					// floatList[0] as the cutoff in Hz, and KeyChange reads intList[0] as
					// semitones. KeyChange changes the chunk's length: +12 halves it.
					switch( NodeList[i].FilterType ) {
					case SoundFilterType.Filter_HighPass:
						data = SoundFilters.Sound_HighPassFilter(data, NodeList[i].floatList[0], nf);
						break;
					case SoundFilterType.Filter_LowPass:
						data = SoundFilters.Sound_LowPassFilter(data, NodeList[i].floatList[0], nf);
						break;
					case SoundFilterType.Filter_KeyChange:
						data = SoundFilters.Sound_KeyChange(data, NodeList[i].intList[0], nf );
						break;
					}
				}
			}
			
			AudioClip clip = AudioClip.Create("Filtered",data.Length / nc, nc, nf, true, false);
			clip.SetData(data,0);
			
			// The previous filtered clip is destroyed before it is replaced, so generated clips do
			// not pile up.
			Destroy(msources[1].clip);
			msources[1].clip = clip;
			msources[0].Play();
			msources[0].mute = true;
			msources[1].Play();
			
		}
		
	}
}

public class SoundFilters {
	
	const float MAX = 32767f;
	const float MIN = -32767f;
	
	/// <summary>
	/// First-order recursive high-pass: each output is alpha times (previous output + input
	/// change). With cutoff 500 and rate 44100, RC ≈ 0.000318, dt ≈ 0.0000227 and alpha ≈ 0.933.
	/// The first output is always 0.
	/// </summary>
	public static float[]  Sound_HighPassFilter( float[] samples_in, float cutoff, float rate ) {
		var RC = 1 / ( 2*Mathf.PI*cutoff);
		var dt = 1/rate;
		var alpha = RC / (RC+dt);
		var n = samples_in.Length;
		var samples_out = new float[n];
		samples_out[0] = 0;
		for( var i=1; i<n; ++i ) {
			var val = alpha * ( samples_out[i-1] + samples_in[i] - samples_in[i-1] );
			val = Mathf.Clamp( val, MIN, MAX );
			samples_out[i] = val;
		}
		return samples_out;
	}
	
	/// <summary>
	/// Recursive fourth-order low-pass. Each output is b0 times the current input minus a1 to a4
	/// times the four previous outputs, and K normalises the coefficients.
	/// </summary>
	public static float[] Sound_LowPassFilter( float[] samples_in, float cutoff, float rate ) {
		var r = 2.0;
		var c = 1.847759065022573512f;
		// fs, ss and sss hold rate squared, cubed and to the fourth power. At 44100, the fourth
		// power is about 3.8e18, so these are kept in double.
		double fs = rate * rate;
		var ss = rate * fs;
		var sss = rate * ss;
		
		double wc = 2 * Mathf.PI * cutoff;
		var wcc = wc * wc;
		var wccc = wcc * wc;
		var wcccc = wccc * wc;
		var K = 1f / (sss + (r+c) *  wc * ss + ( 2 + r*c) * wcc * fs + ( r + c ) * wccc * rate + wcccc ) ;
		
		var b0 = K * wcccc;
        var a1 = -K * (4 * sss + 3 * (r + c) * wc * ss + 2 * (2 + r * c) * wcc * fs + (r + c) * wccc * rate);
        var a2 = K * (6 * sss + 3 * (r + c) * wc * ss + (2 + r * c) * wcc * fs);
        var a3 = -K * (4 * sss + (r + c) * wc * ss);
        var a4 = K * sss;
		
		var n = samples_in.Length;
		var samples_out = new float[n];
		for( var i=0; i<n; ++i ) {
			var x0 = samples_in[i];
			// Before index 4, missing earlier outputs count as 0.
			var x1 = i > 0 ? samples_out[i-1] : 0;
			var x2 = i > 1 ? samples_out[i-2] : 0;
			var x3 = i > 2 ? samples_out[i-3] : 0;
			var x4 = i > 3 ? samples_out[i-4] : 0;
			var val = (float)( b0*x0 - a1*x1 - a2*x2 - a3*x3 - a4*x4 );
			samples_out[i] = val;
		}
		return samples_out;
	}
	
	//pitch distortion
	// + : chipmunk-like
	// - : dragon voice-like;
	public static float[] Sound_KeyChange( float[] samples_in, int keyChange, float rate ) {
		// Resamples by linear interpolation at a speed of 2^(key/12). For +12 the speed is 2, the
		// output is half as long, and each output reads every second input sample.
		var speedToChange = Mathf.Pow( 2, keyChange / 12f ) ;
		
		
		var newSize = (int)( samples_in.Length * ( 1f / speedToChange) );
		var samples_out = new float[newSize];
		
		for( var i=0; i<newSize; ++i ) {
			var p = i * speedToChange; // back to original sample value
			int p0 = (int)p;
			
			var w = p - p0;
			
			var cf0 = samples_in[p0];
			
			var p1 = p0 +1; //next adjacent sample
			float val;
			// An output whose next input sample would fall past the end is set to 0.
			if( p1 >= samples_in.Length ) {
				val = 0; //target end.
			} else {
				var cf1 = samples_in[p0+1];
				val = cf0 + ( cf1 - cf0) * w;
			}
			samples_out[i]= val;
		}
		return samples_out;
	}
}
