/*
 * Runs the elevator ambush as a chain of callbacks: when the player enters the wood block trigger,
 * the elevator opens and the enemy wakes, rages, runs to the blockage and starts hammering it.
 * FixedUpdate then watches the two EventBoxTrigger lists: a player inside the wood block zone
 * loses, while a player reaching the break zone, or the timeout running out, makes the enemy break
 * through. The Is* flags record progress and keep each step from repeating, and once the block is
 * broken the object destroys itself along with its triggers.
 */
using UnityEngine;
using System.Collections;

public class EventElevator : MonoBehaviour {
	
	enum Seq{
		Before,
		ActivatedEnemy,
		ReachedBlockage,
		BreakingBlock,
		BlockBroken
	}
	
	public GameObject Elevator;
    public GameObject Enemy;
	public GameObject Blockage;
	
	public GameObject WoodBlockTrigger;
	public GameObject BreakTrigger;
	
	public GameObject BlockagePoint;
	
	public float ForceBreakTimeoutSecs;
	

	public AudioClip BreakWoodLoopClip;
	
	
	public AudioClip ClipStart; 
	public AudioClip ClipLoop;
	
	public AudioClip BlockageBreakSound;
	
	public float EchoRange = 20.0f;
	public Color EchoColor = Color.red;
	
	
	public bool IsActivatedEnemy;
    public bool IsReachedBlockage;
    public bool IsBreakingBlock;
    public bool IsBlockBroken;
	
	
	/// <summary>
	/// Counts down every physics step; it only matters once ReachedBlockage sets it to
	/// ForceBreakTimeoutSecs.
	/// </summary>
	public float _InGameTimeout;
	
	private GameObject player;
	private PlayerLogic playerlogic;
	private EnemyController enemyctrl;
	private NavMeshAgent enemynav;
	private EnemyAIScript enemyai;
	
	private EventBoxTrigger woodblock;
	private EventBoxTrigger breaktrig;
    
	
	// Use this for initialization
	void Start () {
		enemyctrl = Enemy.GetComponent<EnemyController>();
		enemynav = Enemy.GetComponent<NavMeshAgent>();
		enemyai = Enemy.GetComponent<EnemyAIScript>();
		playerlogic = FindObjectOfType<PlayerLogic>();
		player = playerlogic.gameObject;
		
		woodblock = WoodBlockTrigger.GetComponent<EventBoxTrigger>();
		woodblock.EnterCallback += WoodBlockTriggerCall;
		breaktrig  = BreakTrigger.GetComponent<EventBoxTrigger>();
		breaktrig.EnterCallback += BreakTriggerCall;
	}
	
	// Update is called once per frame
	void Update () {
	}
    
    void FixedUpdate() {
    	_InGameTimeout -= Time.fixedDeltaTime;
    	// Polls the trigger's list of occupants instead of using its enter callback, so a player
    	// already standing inside when the enemy arrives is caught too.
    	if (IsReachedBlockage && !IsBlockBroken && woodblock._InGameInside.Exists( x => x == player))
    	{
			MakeKillPlayerAtWoodblock();
    	}
    	if (!IsBreakingBlock && !IsBlockBroken && IsReachedBlockage)
    	{
    		if (breaktrig._InGameInside.Exists( x => x == player))
    		{
    			MakeEnemyBreakBlock();
    		}
    		// Example: a 5-second timeout at a 0.02 s fixed step breaks the block about 250 steps
    		// after the enemy arrives. IsBreakingBlock keeps MakeEnemyBreakBlock from being called
    		// again.
    		if (_InGameTimeout < 0.0f)
    		{
    			// Enemy just breaks it
    			MakeEnemyBreakBlock();
    		}
    	}
    }
    
    void WoodBlockTriggerCall(Collider other) {
        if (other.gameObject == player && !IsActivatedEnemy)
        {
        	StartCoroutine(WakeEnemy());
        }
    }
    
    /// <summary>
    /// Subscribed in Start, but the break decision is made by polling the trigger's list in
    /// FixedUpdate.
    /// </summary>
    void BreakTriggerCall(Collider other) {
    }
    
    
    IEnumerator WakeEnemy() {
    	// Set before the wait so that re-entering the trigger during it cannot start a second
    	// coroutine.
    	IsActivatedEnemy = true;
    	Debug.Log ("Event OpenElevator");
    	Elevator.GetComponent<ElevatorScript>().AnimateOpen();
    	
    	yield return new WaitForSeconds(2.0f);
    	Debug.Log ("Enemy rage");
    	enemyctrl.EatState = false;
		enemyctrl.MotionRageTrigger(AfterEnemyRage);
		Vector3 delta = player.transform.position - Enemy.transform.position;
		// Zeroing the vertical component turns the enemy about the vertical axis only.
		Quaternion rot = Quaternion.LookRotation(new Vector3(delta.x, 0, delta.z));
		enemyctrl.TurnTo(rot);
	}
	
	void AfterEnemyRage() {
		Debug.Log ("AfterEnemyRage");
        MeshLinger tmpmesh =  enemyctrl.gameObject.GetComponent<MeshLinger>();
        // When the enemy has a MeshLinger, that component is enabled and the skinned mesh, on the
        // enemy or on a child, is hidden.
        if (tmpmesh)
        {
            tmpmesh.enabled = true;
            SkinnedMeshRenderer tmpsmesh = enemyctrl.gameObject.GetComponent<SkinnedMeshRenderer>();
            tmpsmesh = !tmpsmesh ? enemyctrl.gameObject.GetComponentInChildren<SkinnedMeshRenderer>() : tmpsmesh;
            if (tmpsmesh)
            {
                tmpsmesh.enabled = false;
            }
        }
		
		AmbientSoundPlayer ambsource = (AmbientSoundPlayer) FindObjectOfType(typeof(AmbientSoundPlayer));
        if (ambsource && ambsource.enabled)
        {
        	ambsource.AddAmbientLayer("chasebegin", 1.0f, ClipStart, ClipLoop, true);
        	ambsource.RemoveAmbientLayer("midLoop1Start", true, 2.0f);
        }
        
		enemyctrl.RunTo(BlockagePoint.transform.position, ReachedBlockage);
		enemyctrl.WoodBlockStartCallback += WoodBlockStartCue;
	}
	
	private void ReachedBlockage() {
		Debug.Log ("ReachedBlockage");
		IsReachedBlockage = true;
		enemyctrl.MotionWoodBlockTrigger();
		// Enabling the break trigger lets its EventBoxTrigger start listing the player for
		// FixedUpdate.
		BreakTrigger.SetActive(true);
		_InGameTimeout = ForceBreakTimeoutSecs;
		SoundEffectCreator.CreateSoundEffectEchoObject(true, enemyctrl.transform.position, BreakWoodLoopClip, 1.0f, 20.0f, false, EchoColor, enemyctrl.gameObject);
	}
	
	
	void WoodBlockStartCue() {
		enemyctrl.GetComponent<MeshLinger>().allowLinger = true;
	}
	
	void MakeEnemyBreakBlock() {
		IsBreakingBlock = true;
		enemyctrl.MotionWoodBreak(WoodBreakCall);
	}
    
    void MakeKillPlayerAtWoodblock() {
		Debug.Log ("MakeKillPlayerAtWoodblock");
    	playerlogic.GameLose(Enemy);
    	// Disabling stops FixedUpdate, so no further checks run after the loss.
    	enabled = false;
    }
	
	void WoodBreakCall () {
        IsBlockBroken = true;
		Debug.Log ("WoodBreakCall");
		enemyctrl.WoodBreakCallback -= WoodBreakCall;
		SoundEffectCreator.CreateSoundEffectEchoObject(transform.position, BlockageBreakSound,
                                                                   EchoRange, EchoColor, gameObject);
		Destroy(Blockage);
		enemyctrl.MotionResetToIdle();
		enemyai.enabled = true;
		enemyai.ForceFoundPlayer = true;
		Shutdown();
		
		// Still runs after Shutdown, because Destroy is deferred to the end of the frame.
		Analytic.LogEvent("Event:BetaElevatorWoodBreakPlayerPos", PlayerLogic.Instance.transform.position);
	}
	
	void Shutdown() {
		Debug.Log ("EventElevator Completion");
		Destroy(WoodBlockTrigger);
		Destroy(BreakTrigger);
		Destroy(this.gameObject);
	}
}
