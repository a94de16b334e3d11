/*
 * Raises a gate toward the height of the OpenHeight object for as long as a trigger is held, with
 * crank audio, and gives accept or deny feedback through the KeySwitch object's audio source.
 * OnObjectTriggered and OnObjectReleased set the isHolding flag, and Update reads that flag each
 * frame. When Online is false the gate never moves and only the deny clip plays. crankingSound
 * needs at least three entries.
 */
using UnityEngine;

public class TurnGate : MonoBehaviour {

	public AudioClip[] crankingSound;
	private bool isHolding = false;
	public bool Online = false;
	
	public AudioClip KeySwitchAccept;
	public AudioClip KeySwitchDeny;
	
	public GameObject KeySwitch;
	public GameObject OpenHeight;
	
	public float _InGameOriginalY = 0;
	public float _InGameOpenY = 0;
	
	public float RaiseSpeedPerSecs = 10f;
	// Use this for initialization
	void Start () {
		_InGameOriginalY = transform.position.y;
		// The open height is read only once here, so moving OpenHeight at runtime has no effect.
		_InGameOpenY = OpenHeight.transform.position.y;
	}
	
	// Update is called once per frame
	void Update () {
		if( isHolding ) {
			if( gameObject.transform.position.y < _InGameOpenY ){
				 var pos = gameObject.transform.position;
				 pos.y += RaiseSpeedPerSecs * Time.deltaTime;
				 gameObject.transform.position = pos ;
			} else {
				audio.Stop ();
			}
		}
				else if( audio.loop )
		{
			// The release clip plays with loop off, so this branch stops only the looping crank
			// sound and lets the release clip finish.
			audio.Stop ();
		}
	}
	
	void OnObjectTriggered(){
		if( Online ) {
			isHolding = true;
			audio.Stop ();
			audio.clip = crankingSound[2];
			audio.Play();
			audio.loop = true;
			
			KeySwitch.audio.clip = KeySwitchAccept;
			KeySwitch.audio.loop = false;
			KeySwitch.audio.Play();
		}
		else
		{
			KeySwitch.audio.clip = KeySwitchDeny;
			KeySwitch.audio.loop = false;
			KeySwitch.audio.Play();
		}
	}
	
	void OnObjectReleased(){
		if( Online ) {

			isHolding = false;
			audio.Stop ();
			audio.clip = crankingSound[1];
			audio.Play();
			audio.loop = false;
		}
	}
	
}
