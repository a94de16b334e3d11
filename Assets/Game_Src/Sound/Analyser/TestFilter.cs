/*
 * Replaces the attached clip once at start with a copy that is low-passed or high-passed at 500
 * Hz, or left unfiltered. Each GUI pass it also reads the spectrum and computes a pitch and a
 * semitone offset.
 */
using UnityEngine;

public class TestFilter : MonoBehaviour{
	// Use this for initialization
	public testFilter filterTest;

	public enum testFilter { Lowpass, Highpass, NoPass }
	void Start () {
		// Buffer for every interleaved sample. A 2-second stereo clip at 44100 Hz gives 176400
		// floats.
		var data = new float[ (int)(audio.clip.frequency*audio.clip.length*audio.clip.channels) ];
		audio.clip.GetData( data, 0 );
		
		float[] filter;
		if( filterTest == testFilter.Lowpass ) {
			filter = SoundFilters.Sound_LowPassFilter( data, 500, audio.clip.frequency );
		} else if ( filterTest == testFilter.Highpass ) {
			filter = SoundFilters.Sound_HighPassFilter( data, 500, audio.clip.frequency );
		} else {
			filter = data;
		}
		// The length is given in frames, so the float count is divided by the channel count:
		// 176400 / 2 = 88200.
		var newClip = AudioClip.Create("Filtered",filter.Length / audio.clip.channels, audio.clip.channels, audio.clip.frequency, false, false );
		newClip.SetData( filter, 0 );
		audio.clip = newClip;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnGUI() {
		
		float[] res = new float[1024];
		audio.GetSpectrumData( res, 0, FFTWindow.BlackmanHarris );
		var anResult = SoundAnalyser.AnalysePitchValue( res, 0.02f );
		
		var noteE5 = 267.63f;
		var result2 = anResult/ noteE5;
		 
		// Twelve times log2 of the frequency ratio, rounded up. A ratio of 2 gives 12.
		var keyChange = Mathf.CeilToInt( Mathf.Log(result2) / Mathf.Log(2) * 12 );
	}
}
