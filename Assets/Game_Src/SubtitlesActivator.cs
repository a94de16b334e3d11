/*
 * Shows two-line subtitles timed to cues while the object's audio plays and the player is within
 * SustainDistance, and counts newly heard audiologs in PlayerPrefs. StartSubtitles begins a run
 * only when no run is active. Update advances cues by elapsed time and ends the run when the audio
 * stops, and StopSubtitles can end it early. OnGUI draws the lines and a temporary logs-collected
 * counter.
 */
using UnityEngine;

// This will cause the time cue fields to be revealed rather than
// a foldout
[System.Serializable]
public class SubtitlesTimeCue {
	/// <summary>
	/// Seconds after StartSubtitles when the lines appear. Cues must be in ascending order, because
	/// only the next cue is checked.
	/// </summary>
	public float cueTime;
	public string TextLine1;
	public string TextLine2;
}

public class SubtitlesActivator : MonoBehaviour {
	
	public float SustainDistance = 5f;
	
	public SubtitlesTimeCue[] SubtitlesCuePool;
	
	public GUISkin customGUI;
	
	GameObject player = null;
	
	int curCue = 0;
	bool beginRun = false;
	float curTime = 0;
	/// <summary>
	/// Cleared while a run is active, so repeated triggers do not restart the cue timeline.
	/// </summary>
	bool allow = true;
	
	bool show = false;
	string text1;
	string text2;
	
	Obtainable obtainRef;
	
	bool newLogCollected;
	int newLogDisplayTimer;
	
	void Start() {
		if( SubtitlesCuePool.Length == 0 ) {
			enabled = false;
			return;
		}
		beginRun = false;
		allow = true;
		curTime = 0;
		curCue = 0;
		show = false;
		var gameInput = FindObjectOfType<GameInput>();
		player = gameInput ? gameInput.gameObject : null;
		if( !player ) {
			enabled = false;
		}
		
		obtainRef = gameObject.GetComponent<Obtainable>();
		
	}
	
	void Update() {
		if( beginRun ) {
			curTime += Time.deltaTime;
			// At most one cue advances per frame.
			if( curCue < SubtitlesCuePool.Length && SubtitlesCuePool[curCue].cueTime <= curTime ) {
				text1 = SubtitlesCuePool[curCue].TextLine1;
				text2 = SubtitlesCuePool[curCue].TextLine2;
				curCue++;
			}
			
			
			
			if( !audio.isPlaying ) {
				beginRun = false;
				allow = true;
				show = false;
			}
			// Compares squared distances, so no square root is needed.
			if( (player.transform.position - transform.position ).sqrMagnitude >= (SustainDistance * SustainDistance) ) {
				show = false;
			} else {
				show = true;
			}
		}
	}
	
	public void StartSubtitles(){
		print("sub Trigger");
		if( allow) {
			beginRun = true;
			curTime = 0;
			curCue = 0;
			text1 = string.Empty;
			text2 = string.Empty;
			allow = false;
			show = true;
		}
		
		if(obtainRef.isAudiolog)
		{
			var prefstr = "logUnlock"+obtainRef.logNumber;
			// GetInt returns 0 for a missing key. Only the first collection sets the flag and
			// increments logCounter, and replays just print.
			if( PlayerPrefs.GetInt( prefstr ) == 0 ) {
				PlayerPrefs.SetInt(prefstr, 1);
				var curvalue = PlayerPrefs.GetInt("logCounter") + 1;
				PlayerPrefs.SetInt("logCounter",curvalue);
				
				newLogCollected = true;
			} else {
				print ("collected already");
			}
		}
	}
	
	public void StopSubtitles() {
		if( beginRun ) {

			beginRun = false;
			allow = true;
			show = false;
		}
	}

	void OnGUI() {
		GUI.skin = customGUI;
		if( beginRun && show && !MenuManager.PauseMenuActive) {
			GUI.Label( new Rect(0, Screen.height - 80, Screen.width, 50), text1, "subtitles" );
			GUI.Label( new Rect(0, Screen.height - 55, Screen.width, 50), text2, "subtitles" );
		}
		
		if( newLogCollected ) {
			var colVal = PlayerPrefs.GetInt("logCounter");
			GUI.Label( new Rect(0,50, 200, 32), colVal + "/8 Logs Collected", "newLogDisplay");
			
			newLogDisplayTimer ++;
			// This counts OnGUI calls, not frames, and OnGUI can run several times per frame.
			if( newLogDisplayTimer >= 300 ) {
				newLogCollected = false;
				newLogDisplayTimer = 0;
			}
		}
		
	}
}
