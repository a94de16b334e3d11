/*
 * Plays random AudioPool clips on the attached audio source. Each clip is followed by a random
 * pause of 0 to MaxDelayBetweenClipSec seconds, and the picker avoids the last CountForRepeat
 * picks. BeginJukebox resets the history and picks the first clip and delay. Update counts the
 * delay down only while nothing plays.
 */
using UnityEngine;
using System.Collections.Generic;

/*
The requirement...
1. Load Files from Pool.
2. Play it at random..
*/
public class SoundJukebox : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if(Active) {
			BeginJukebox();
		}
	}
	
	/// <summary>
	/// Recent picks, oldest first. The oldest is dropped once the count exceeds CountForRepeat.
	/// </summary>
	List<int> prevAudioIDs = new List<int>();
	int GetRandomID() {
		var size = AudioPool.Length;
		if( size == 0 ) {
			return -1;
		}
		var res = (int)(Random.Range(0f,1f) * size );
		if( res >= size ) {
			res = size-1;
		}
		if( prevAudioIDs.Count > 0 ) {
			var cnt = 0;
			// Rerolls at most size - 1 times, so a repeat can still come back. With one clip the
			// loop breaks at once and 0 is returned again.
			while( prevAudioIDs.Contains(res) ) {
				cnt++;
				if(cnt >= size) {
					break;
				}
				res = (int)(Random.Range(0f,1f) * size ); //randomize more
				if( res >= size ) {
					res = size-1;
				}
			}
		}
		prevAudioIDs.Add(res);
		if( prevAudioIDs.Count > CountForRepeat ) {
			prevAudioIDs.RemoveAt(0);
		}
		return res;
	}
	float GetRandomDelayTime() {
		return Random.Range(0f,1f) * MaxDelayBetweenClipSec;
	}
	
	public int CountForRepeat = 1;
	
	public AudioClip[] AudioPool;
	public float MaxDelayBetweenClipSec = 5;
	public bool Active = true;
	
	
	float mCurrentDelay = 0;
	bool mGetNewAudioClip = false;
	
	int mNextID = 0;
	
	public void BeginJukebox() {
		print ( "[Jukebox]Begin" );
		prevAudioIDs.Clear();
		mNextID = GetRandomID();
		mCurrentDelay = GetRandomDelayTime();
		Active = true;
	}
	
	public void StopJukebox() {
		print ( "[Jukebox]End" );
		Active = false;
	}
	
	// Update is called once per frame
	void Update () {
		if( !Active || AudioPool.Length == 0 ) {
			return;
		}
		// The pause is counted only while silent, so it starts after the current clip ends.
		if( !audio.isPlaying ) { //not playing = ready to play;
			mCurrentDelay -= Time.deltaTime;
			if( mCurrentDelay <= 0 ) {
				//play!
				audio.clip = AudioPool[mNextID];
				audio.Play();
				print ( "[Jukebox]Play new clip - " + audio.clip.name );
				
				mNextID = GetRandomID();
				mCurrentDelay = GetRandomDelayTime();
			}
		} else {
			// Looping is forced off, so a clip always ends and the next one can be picked.
			audio.loop = false;//no loop
		}
	}
}
