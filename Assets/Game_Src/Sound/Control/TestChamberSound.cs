/*
 * Loops forever: it beeps at Speaker1 and sends Enemy's NavMeshAgent there, then 3 seconds later
 * beeps at Speaker2 and sends Enemy there, then waits 3 more seconds. Alternate switches between
 * the two halves.
 */
using UnityEngine;
using System.Collections;

public class TestChamberSound : MonoBehaviour {
	public GameObject Speaker1 = null;
	public GameObject Speaker2 = null;
	
	public AudioClip SpeakerBeep = null;
	
	public GameObject Enemy = null;
	
	bool Alternate = false;
	
	// Use this for initialization
	void Start () {
		StartCoroutine( SoundStart() );
	}
	
	public IEnumerator SoundStart() {
		
		try {
			if( !Alternate ) {
				//play1
				SoundEffectCreator.CreateSoundEffectEchoObject(false, Speaker1.transform.position, SpeakerBeep, 1,10,false);
				
				//EnemyPointTrack
				var walkpoint = Speaker1.transform.position;
				// The destination keeps the enemy's own height, so it lies on the enemy's level.
				walkpoint.y = Enemy.transform.position.y;
				Enemy.GetComponent<NavMeshAgent>().SetDestination( walkpoint ); 
				
				Alternate = true;
			}
		} catch( System.Exception e ) {
			Debug.LogException(e);
		}
		
		// C# does not allow yield return inside a try block that has a catch, so the waits sit
		// between the try blocks. A missing reference is logged and the cycle keeps running.
		yield return new WaitForSeconds(3f);
		
		try {
			if( Alternate ) {
				//play2
				SoundEffectCreator.CreateSoundEffectEchoObject(false, Speaker2.transform.position, SpeakerBeep, 1, 10, false);
				
				//EnemyPointTrack
				var walkpoint = Speaker2.transform.position;
				walkpoint.y = Enemy.transform.position.y;
				Enemy.GetComponent<NavMeshAgent>().SetDestination( walkpoint );
				
				Alternate = false;
			}	
		} catch ( System.Exception e ) {
			Debug.LogException(e);
		}
		
		yield return new WaitForSeconds(3f);
		
		// Each cycle starts a fresh coroutine instead of looping, so one full cycle takes 6
		// seconds.
		StartCoroutine(SoundStart());
	}
}
