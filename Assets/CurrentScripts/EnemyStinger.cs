/*
 * Controls when the sting may replay and adds or removes the spotted ambient layer as the enemy
 * starts or stops chasing. When the sting trigger disables itself, Update starts a CooldownTime
 * countdown. Update re-enables the trigger when the countdown ends, or while stings are allowed
 * and this object is out of the player's view. lastStateSpotted makes the layer change happen only
 * when the chase state changes.
 */
using UnityEngine;

public class EnemyStinger : MonoBehaviour {


    public AudioClip normalAmb;
    public AudioClip spottedAmbStart;
    public AudioClip spottedAmbLoop;
    public float CooldownTime = 5f;
    private float CurCooldown;
    private bool AllowSting;
    private bool IsInPlayerSight;
	private bool lastStateSpotted;
    
    private EnemyStingTrigger stingTrigger;
    public EnemyAIScript enemyScript;
    public AmbientSoundPlayer ambPlayer;


	// Use this for initialization
	void Start () {
		CurCooldown = 0f;
		AllowSting = true;
		lastStateSpotted = false;
        stingTrigger = GetComponent<EnemyStingTrigger>();
        // Update uses the trigger every frame, so this component turns itself off when there is
        // none on the same object.
        if (!stingTrigger) { enabled = false; }
		
        
	}
	
	// Update is called once per frame
	void Update () {
		if (CurCooldown > 0.0f)
		{
			CurCooldown -= Time.deltaTime;
			if (CurCooldown <= 0.0f)
			{
				CurCooldown = 0f;
				AllowSting = true;
				stingTrigger.enabled = true;
			}
			
		}

		if (AllowSting && !IsInPlayerSight)
		{
			stingTrigger.enabled = true;
		}

		if (AllowSting && !stingTrigger.enabled)
		{
			// the sting has played: none again until the cooldown is over
			AllowSting = false;
			CurCooldown = CooldownTime;
		}

		if (enemyScript._InGameChasingPlayer && !lastStateSpotted)
        {
            lastStateSpotted = true;
			ambPlayer.AddAmbientLayer("enemySpotted", 0.7f, spottedAmbStart, spottedAmbLoop, true);
            
        }
        else if (!enemyScript._InGameChasingPlayer && lastStateSpotted)
        {
			lastStateSpotted = false;
            ambPlayer.RemoveAmbientLayer("enemySpotted", true, 2f);
        }
        
	}

	public void OnObjectInView()
    {
		IsInPlayerSight = true;
        
    }

    public void OnObjectNotInView()
    {
		IsInPlayerSight = false;
        
    }
}
