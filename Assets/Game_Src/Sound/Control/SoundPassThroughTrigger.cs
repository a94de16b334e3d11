/*
 * When a collider enters the trigger, spawns one echo sound object with a random clip from
 * clipPool at that collider's position. When ControllersOnly is set, only objects with a
 * CharacterController or EnemyController count.
 */
using UnityEngine;

public class SoundPassThroughTrigger : MonoBehaviour {
	
	public AudioClip[] clipPool;
	public bool ControllersOnly = true;
	public float volume = 1;
	public float range = 10;
	public float pulseTime = 2;
	
	GameObject referenceObj;
	
	// Use this for initialization
	void Start () {
	
	}
	
	void OnTriggerEnter(Collider col) {
		// No new sound starts while the previously spawned object still exists. Once it is
		// destroyed, it compares as null and a new sound is allowed.
		if( !referenceObj ) {
			var isPlayerEnemy = !ControllersOnly;
			if( ControllersOnly ) {
				if( col.gameObject.GetComponent<CharacterController>() ) {
					isPlayerEnemy = true;
				}
				if( !isPlayerEnemy && col.gameObject.GetComponent<EnemyController>() ) { //Also auotmatically excludes null objects.
					isPlayerEnemy = true;
				}
			}
			
			if( isPlayerEnemy ) {
				// Clamped because Random.value can reach 1.
				var rndNumber = (int)(Random.value * clipPool.Length);
				if( rndNumber == clipPool.Length ) {
					rndNumber = clipPool.Length -1;
				}
				var clip = clipPool[rndNumber];
				referenceObj = SoundEffectCreator.CreateSoundEffectEchoObject(
					false, col.transform.position, clip, volume, range, pulseTime, true );
			}
		}
	}
}
