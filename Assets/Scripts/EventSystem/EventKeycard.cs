/*
 * Scripts the keycard event: picking up the card (OnObjectTriggered) frees the enemy, powers the
 * gate and breaks the old door; looking at the key switch then opens its cover; and once the gate
 * has risen past a threshold, the enemy is warped to an escape point and set to chase after a
 * delay. Start must run first, since it caches the gate and registers the handlers on the key
 * switch and the final stop area.
 */
using UnityEngine;

public class EventKeycard : MonoBehaviour {
	
	public GameObject Door;
	public GameObject KeySwitch;
	public GameObject KeySwitchCover;
	public GameObject KeyCard;
	public GameObject Enemy;
	
	public GameObject EnemyEscapeGroundFloor;
    public GameObject EnemyEscapeSecondFloor;
	public GameObject EnemyFinalStopArea;
	
	public float EnemyEscapeWhenGateRaisedPercent = 0.1f;
	public float EnemyEscapeTimeSecs = 1.5f;
	public float HouseCenter;
	
    public GameObject HintDialog;
    public GameObject OldDoor;
    public GameObject BrokenDoor;
    public AudioClip breakDoorSound;

	/// <summary>
	/// Fraction of the gate's travel from its original height to its open height, recomputed each
	/// physics step; the previous step's value is kept alongside it.
	/// </summary>
	public float _InGameGateRaise;
	public float _InGameGateRaisePrev;
	public bool _InGameHasOpenedCover;
	public bool _InGameEnemyHasEscaped;
	
	public AudioClip ambStart;
	public AudioClip ambLoop;
	
	public AudioClip ambChaseStart;
	public AudioClip ambChaseLoop;
	
	public AudioClip KeyCoverUnlock;

	private TurnGate gate;
	
	// Use this for initialization
	void Start () {
		Debug.Log("EventKeycard Start");
		gate = Door.GetComponent<TurnGate>();
        EnemyFinalStopArea.GetComponent<EventBoxTrigger>().EnterCallback += EnterBlockArea;
		KeySwitch.GetComponent<KeyCardButton>().OnObjectInViewCallback = OnButtonInView;
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void FixedUpdate() {
		_InGameGateRaisePrev = _InGameGateRaise;
		float movementrange = gate._InGameOpenY - gate._InGameOriginalY;
		_InGameGateRaise = (gate.transform.position.y - gate._InGameOriginalY) / movementrange;
		float relvalue = EnemyEscapeWhenGateRaisedPercent;
		// Both this step and the previous one must be above the threshold, and IsInvoking stops a
		// second escape from being scheduled while one is pending. Example: original 0, open 4 and
		// gate at 0.6 give 0.15, which is above the default 0.1.
		if (relvalue < _InGameGateRaise && relvalue < _InGameGateRaisePrev && !_InGameEnemyHasEscaped && !IsInvoking("PerformEnemyEscape"))
		{
			Invoke("PerformEnemyEscape", EnemyEscapeTimeSecs);
		}
		
		if (EnemyFinalStopArea.collider.bounds.Contains(Enemy.transform.position)) {
		}
	}
	
	void SetEnemyFinalIdle() {
		Debug.Log("SetEnemyFinalIdle");
		Enemy.GetComponent<EnemyAIScript>().enabled = false;
		Enemy.GetComponent<EnemyController>().MotionFinalIdle();
		Enemy.GetComponent<NavMeshAgent>().Stop();
	}
	
	void EnterBlockArea(Collider other) {
		Debug.Log("EventKeycard.EnterBlockArea " + other.gameObject);
		EnemyAIScript ai = other.gameObject.GetComponent<EnemyAIScript>();
        if (ai)
        {
        }
	}
	
	void PerformEnemyEscape() {
		Debug.Log ("PerformEnemyEscape");
        NavMeshAgent tmpnav = Enemy.GetComponent<NavMeshAgent>();
        // Picks the second-floor escape point when the enemy stands above HouseCenter, and the
        // ground-floor one otherwise.
        tmpnav.Warp( (Enemy.transform.position.y > HouseCenter) ? EnemyEscapeSecondFloor.transform.position : EnemyEscapeGroundFloor.transform.position);
        Enemy.GetComponent<EnemyController>().MotionResetToIdle();
        EnemyAIScript ai = Enemy.GetComponent<EnemyAIScript>();
        ai.ForceFoundPlayer = true;
        ai.RageBeforeChase = true;
        _InGameEnemyHasEscaped = true;
        // Turns on the stop area's collider so its EventBoxTrigger starts reporting entries to
        // EnterBlockArea.
        EnemyFinalStopArea.collider.enabled = true;
        
		AmbientSoundPlayer ambsource = FindObjectOfType<AmbientSoundPlayer>();
		ambsource.RemoveAmbientLayer("beginmid", true, 1.0f);
		ambsource.RemoveAmbientLayer("enemySpotted", true, 1.0f);
        ambsource.AddAmbientLayer("chase", 0.8f, ambChaseStart, ambChaseLoop, true);
	}
	
	private void OnButtonInView() {
		// Runs only once, and only after the card pickup has set the gate online.
		if (gate.Online && !_InGameHasOpenedCover) {
            Debug.Log ("OnButtonInView");
			KeySwitchCover.animation.Play();
			_InGameHasOpenedCover = true;
			KeySwitch.audio.clip = KeyCoverUnlock;
			KeySwitch.audio.loop = false;
			KeySwitch.audio.Play();
		}
	}
	
	void OnObjectTriggered() {
		Debug.Log("EventKeycard OnObjectTriggered");
        Enemy.SetActive(true);
		KeyCard.SetActive(false);
		gate.Online = true;
		Destroy(HintDialog);
		OldDoor.SetActive(false);
		BrokenDoor.SetActive(true);
		SoundEffectCreator.CreateSoundEffectEchoObject(false, BrokenDoor.transform.position, breakDoorSound, 5.0f, 10.0f, false, Color.white);
        FindObjectOfType<AmbientSoundPlayer>().AddAmbientLayer("beginmid", 0.8f, ambStart, ambLoop, true);
	}
	
}
