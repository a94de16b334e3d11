/*
 * Spawns echo sound objects at this position, but only while the "_GamePlayer" object is within
 * AliveDistance, or always if that object is missing or AliveByDistance is off. In timed mode, a
 * random AudioPool clip plays every Interval seconds. Otherwise sounds alternate: when the last
 * spawned sound ends, an AudioPool clip follows an IntervalSoundPool clip and the reverse.
 * StartFromInterval decides whether the first sound is the interval sound or an AudioPool clip.
 */
using UnityEngine;

//Sound that is played over time.

public class SoundEffectPlayer: MonoBehaviour {
	
	public AudioClip[] AudioPool;			//Repeatable clipPool
	public AudioClip[] IntervalSoundPool;   //PoolSound at intervals
	public bool IntervalByTime = true;
	public float Interval = 2f;
	public bool StartFromInterval = true;
	
	public bool StreamSound = false;
	
	public float Volume = 1f;
	public float MaxRange = 20f;
	
	public bool AliveByDistance = true;
	public float AliveDistance = 50f;
	
	public float PulseTime = 2f;
	
	public bool HostileSound = false;
	
	/// <summary>
	/// Time accumulator for timed mode. Subtracting Interval keeps the leftover time: with Interval
	/// 2 and 2.03 accumulated, 0.03 carries over.
	/// </summary>
	float CurInterval = 0;
	bool PlayFirst = false;
	/// <summary>
	/// True once an AudioPool clip has been started, so the next sound in alternating mode comes
	/// from IntervalSoundPool.
	/// </summary>
	bool playingActualSound = false;
	
	GameObject SoundRef;
	
	GameObject player = null;
	// Use this for initialization
	void Start () {
		// When StartFromInterval is false, PlayFirst makes the first live frame play an AudioPool
		// clip right away.
		PlayFirst = !StartFromInterval;
		playingActualSound = StartFromInterval;
		//caution : to detect player!
		player = GameObject.Find("_GamePlayer"); // <-- faster option..
		if( !player ){
			print("No PlayerDetected!");
		}
		if( !IntervalByTime && IntervalSoundPool.Length == 0 ) {
			print("No IntervalSounds. Disabling.");
			enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		var IsAlive = true;
		if( AliveByDistance && player ) {
			var dif = player.transform.position - transform.position ;
			var difRange = dif.magnitude;
			if( difRange > AliveDistance ) {
				IsAlive = false;
			}
		}
		if( IsAlive ) {
			var shouldplayInterval = false;
			if( PlayFirst ) {
				PlayFirst = false;
				shouldplayInterval = true;
			} else if( IntervalByTime ) {
				CurInterval += Time.deltaTime;
				if( CurInterval > Interval ) {
					CurInterval -= Interval;
					shouldplayInterval = true;
				}
			} else if( playingActualSound ) {
				
				// A destroyed SoundRef compares as false in Unity, so a removed sound object
				// counts as finished.
				if( !SoundRef || ( SoundRef && !SoundRef.audio.isPlaying ) ) {
					playingActualSound = false;
					PlayRandomSound( IntervalSoundPool );
				}
				
			} else {
				//play if sound alreay freed
				if( !SoundRef || ( SoundRef && !SoundRef.audio.isPlaying ) ) {
					shouldplayInterval = true;
				}
			}
			
			if( shouldplayInterval ) {
				shouldplayInterval = false;
				playingActualSound = true;
				
				PlayRandomSound( AudioPool );	
			}
		}
	}
	
	void PlayRandomSound( AudioClip[] soundList ) {
		if( soundList.Length == 0 ) {
			return;
		}
		// Random.value can return exactly 1, which would give an index equal to Length, so that
		// case is clamped to the last entry.
		var rndNumber = (int)(Random.value * soundList.Length);
		if( rndNumber == soundList.Length ) {
			rndNumber = soundList.Length -1;
		}
		
		if( HostileSound ) {
			SoundRef = SoundEffectCreator.CreateSoundEffectEchoObject(
			StreamSound, transform.position, soundList[rndNumber], 
			Volume, MaxRange, PulseTime, false,Color.red);
		} else {
			SoundRef = SoundEffectCreator.CreateSoundEffectEchoObject(
			StreamSound, transform.position, soundList[rndNumber], 
			Volume, MaxRange, PulseTime, false);
		}
		
		// Each spawned emitter is flagged as an environment sound.
		SoundRef.GetComponent<EchoEmitter>().IsEnvironmentSound = true;
	}
}
