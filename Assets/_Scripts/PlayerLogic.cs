/*
 * Runs the player's level lifecycle: it keeps a static reference to its GameObject, restores a
 * checkpoint from PlayerPrefs when the player has died before, and saves one when asked. GameLose
 * and GameWin set flags and a Timeout, and Update counts that timeout down and then loads the
 * next, previous or same level. Shift plus F-keys set the same flags or toggle an invisibility
 * marker drawn in OnGUI, and cursor locking follows the pause menu. A DeathCount above zero on
 * PlayerLogicMgr at Start is what triggers a restore.
 */
using UnityEngine;

public class PlayerLogic : MonoBehaviour
{
	/// <summary>
	/// These keys only act while ShiftKeyPressed is set, which OnGUI copies from the current
	/// event's shift state.
	/// </summary>
	private const KeyCode SkipLevelKey = KeyCode.F4;
	private const KeyCode PreviousLevelKey = KeyCode.F3;
	private const KeyCode InvisibleKey = KeyCode.F1;
	private const KeyCode ShiftModifier = KeyCode.LeftShift;
	private const KeyCode ToggleKey = KeyCode.F2;
	
	public bool GameOver = false;
	public bool GameClearForward = false;
	public bool GameClearBackward = false;
	public float GameOverTimeout = 5.0f;
	/// <summary>
	/// Counts down every frame; a level switch happens on the first check where it is below zero
	/// while a game-over or clear flag is set.
	/// </summary>
	public float Timeout;
	public bool DebugCheckpointRestore = false;
	public bool ShiftKeyPressed = false;
	public bool CheatEnabled = false;
	public bool CheatInvisible = false;
	public AudioClip GameOverClip;
	/// <summary>
	/// Makes PlayerEatenCall run its sound and fades only once per level load; Start clears it.
	/// </summary>
	public bool _InGameEaten = false;
	
	private bool LockCursor = true;
	
	//Hack: Reset a few fields as a workaround before I could figure out why some fields are reinitialized
	public static void ResetGameToBeginning()
	{
		Time.timeScale = 1.0f;	//In case last time it wasn't reset to standard time speed
		// Clearing the checkpoint and both death counters means the next PlayerLogic.Start treats
		// the load as a fresh entry.
		DoDeleteCheckpoint();
		PlayerLogicMgr.Instance().DeathCount = 0;
		PlayerLogicMgr.Instance().GameSessionDeathCount = 0;
	}
	
    //Used by GameControl to quickly check if game is inplay
	public static GameObject Instance;
    void Awake()
    { 
        Instance = this.gameObject;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    void Start()
    {
		_InGameEaten = false;
		print ("PlayerLogic Start, current level:" + Application.loadedLevel);
        // Release builds hide and lock the cursor here; debug builds rely on Update, which locks
        // it whenever the pause menu is closed.
        if (!Debug.isDebugBuild)
        {
            Screen.showCursor = false;
			Screen.lockCursor = true;
			LockCursor = true;
		}
        //Reset back to the last checkpoint
        Debug.Log("PlayerLogicMgr.Instance().DeathCount:" + PlayerLogicMgr.Instance().DeathCount);
        // A positive death count means the level was reloaded after a death, so the checkpoint is
        // used; otherwise the load is logged as a level entry.
        if (PlayerLogicMgr.Instance().DeathCount > 0)
        {
            DoRestoreCheckpoint();
        }
        else
        {
            Analytic.LogEvent("Player:EnterLevel:" + Application.loadedLevelName);
        }
    }
	
	void DoRestoreCheckpoint()
	{
        print("DoRestoreCheckpoint");
		// Only a checkpoint saved in this same level index is restored.
		if(PlayerPrefs.GetInt("CheckpointMapName") == Application.loadedLevel)
		{
			print ("Player Checkpoint Restore!");
			if(Debug.isDebugBuild && DebugCheckpointRestore)
			{
				Debug.LogWarning("Pausing Game due to PlayerLogic.DebugCheckpointRestore");
				Debug.Break();
			}
			float x = PlayerPrefs.GetFloat("CheckpointX");
			float y = PlayerPrefs.GetFloat("CheckpointY");
			float z = PlayerPrefs.GetFloat("CheckpointZ");
			transform.position = new Vector3(x,y,z);
			
			// Only the yaw is restored; pitch and roll keep their scene values.
			Vector3 vEu = transform.eulerAngles;
			vEu.y = PlayerPrefs.GetFloat("CheckpointRY");
			transform.eulerAngles = vEu;
			
			Analytic.LogEvent("Player:CheckpointRestore:" + Application.loadedLevelName, transform.position);
			// Once applied, the checkpoint is deleted and has to be saved again to be restored
			// after a later death.
			DoDeleteCheckpoint();
		}
	}
	
	public void SaveCheckpoint(Transform CPbox)
	{
        print("SaveCheckpoint");
		// The analytics event records the player's position, while the saved values come from the
		// checkpoint box's transform.
		Analytic.LogEvent("Player:SaveCheckpoint:" + Application.loadedLevelName, transform.position);
		PlayerPrefs.SetFloat("CheckpointX", CPbox.position.x);
		PlayerPrefs.SetFloat("CheckpointY", CPbox.position.y);
		PlayerPrefs.SetFloat("CheckpointZ", CPbox.position.z);
		PlayerPrefs.SetFloat("CheckpointRY", CPbox.eulerAngles.y);
		PlayerPrefs.SetInt("CheckpointMapName", Application.loadedLevel);
	}
	
	// Update is called once per frame
	void Update()
	{		
		if(MenuManager.PauseMenuActive)
		{
			LockCursor = false;
		}
		else
		{
			LockCursor = true;
		}
		
		// Screen.lockCursor is only written when it differs from the wanted state.
		if(Screen.lockCursor != LockCursor)
		{
			if(LockCursor)
			{
				Screen.lockCursor = true;	
			}
			
			if(!LockCursor)
			{
				Screen.lockCursor = false;	
			}
		}
		
		Timeout -= Time.deltaTime;
		
		if(ShiftKeyPressed)
		{
			if(Input.GetKeyDown(SkipLevelKey))
			{
				GameClearForward = true;
			}
			if(Input.GetKeyDown(PreviousLevelKey))
			{
				GameClearBackward = true;
			}
			if(Input.GetKeyDown(InvisibleKey))
			{
				CheatInvisible = (!CheatInvisible);
			}
		}
		
		// Timeout only goes positive when GameLose or GameWin sets it, so a cheat key normally
		// switches level at once; forward wins over backward, and game over reloads the current
		// level.
		if(GameOver || GameClearForward || GameClearBackward)
		{
			if(Timeout < 0.0f)
			{
				if(GameClearForward == true)
				{
					// Example: with 5 levels, from level 4 the next is 0; a next level of 1 is
					// skipped to 2.
					int loadNo = (Application.loadedLevel +1) % Application.levelCount; 
					print(string.Format("From {0} Switch level to: {1}", Application.loadedLevel, loadNo));
					
					if(loadNo != 1) //skip launchpad
					{
						Application.LoadLevel(loadNo);
					}
					else
					{
						Application.LoadLevel((loadNo + 1) % Application.levelCount);
					}
				}
				else if(GameClearBackward == true)
				{
					// Adding levelCount keeps the index non-negative: from level 0 with 5 levels
					// the target is 4; a target of 1 becomes 0.
					int loadNo = (Application.loadedLevel -1 + Application.levelCount) % Application.levelCount; 
					print(string.Format("From {0} Switch level to: {1}", Application.loadedLevel, loadNo));
					
					if(loadNo != 1) //skip launchpad
					{
						Application.LoadLevel(loadNo);
					}
					else
					{
						Application.LoadLevel(loadNo - 1);
					}
				}
				else
				{
					print ("restart");
					Application.LoadLevel(Application.loadedLevel);
				}
			}
		}
	}
	
	public static void DoDeleteCheckpoint()
	{
		PlayerPrefs.DeleteKey("CheckpointX");
		PlayerPrefs.DeleteKey("CheckpointY");
		PlayerPrefs.DeleteKey("CheckpointZ");
		PlayerPrefs.DeleteKey("CheckpointRY");
		PlayerPrefs.DeleteKey("CheckpointMapName");
	}
	
	public void DoGameFadeOut()
	{
		Fade fade = GameObject.Find("~BlackScreen").GetComponent<Fade>();
		fade.TargetAlpha = 1.0f;
		// With the default GameOverTimeout of 5 the speed is 0.2.
		fade.FadeSpeed = 1.0f/GameOverTimeout;
		fade.enabled = true;
	}
	
	public void GameLose(GameObject enemy)
	{
		FindObjectOfType<GameInput>().SetGameOver(true);
			
		Analytic.LogEvent("Player:GameOver:" + Application.loadedLevelName, transform.position);
		PlayerLogicMgr.Instance().DeathCount ++;
		PlayerLogicMgr.Instance().GameSessionDeathCount ++;
		GameOver = true;

		// Any exception while switching to the enemy's camera, such as Transform.Find returning
		// null for the bone path, falls back to the red and black screen fades.
		try 
		{
			if (enemy != null)
			{

				MeshLinger enemyMeshLinger = enemy.GetComponent<MeshLinger>();
				if(enemyMeshLinger && enemyMeshLinger.enabled)
				{
					enemyMeshLinger.enabled = false;

					SkinnedMeshRenderer enemyRenderer = enemy.GetComponent<SkinnedMeshRenderer>();
					// Falls back to a SkinnedMeshRenderer in the children when the enemy root has
					// none.
					enemyRenderer = !enemyRenderer ? enemy.GetComponentInChildren<SkinnedMeshRenderer>() : enemyRenderer;
						
					if(enemyRenderer)
					{
						enemyRenderer.enabled = true; //In case we disable enemy model renderer for optimisation
						Debug.Log("Enabled render");
					}

					enemyMeshLinger.KillAllLingers();
				}
				Transform enemyCameraTransform = enemy.transform.Find("Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 R Clavicle/Bip001 R UpperArm/Bip001 R Forearm/Bip001 R Hand/Bip001 CameraDummy/Camera003/Camera");

				GameObject enemyCamera = enemyCameraTransform.gameObject;

				EnemyController enemycontroller = enemy.GetComponent<EnemyController>();
				// The main camera is turned off and the camera in the enemy's hand rig takes over
				// before the eat motion starts.
				Camera.main.enabled = false;
				enemyCamera.camera.enabled = true;

				enemycontroller.MotionEatPlayerTrigger();
			}

		}
		catch(System.Exception e)
		{
			Debug.LogException(e);
			Debug.Log("Old method gameover screen");
            GameObject.Find("~Red").GetComponent<Fade>().DoFadeIn();
            DoGameFadeOut();

        }

		// Set after either branch, so the reload is timed from the end of this call.
		Timeout = GameOverTimeout;
	}
	
	public void PlayerEatenCall()
	{
		print("PlayerEatenCall");
		// Repeat calls return here until the next level load clears the flag in Start.
		if(_InGameEaten)
			return;
		
		AmbientSoundPlayer ambientsoundplayer = GetComponentInChildren<AmbientSoundPlayer>();
		if(ambientsoundplayer)
		{
			ambientsoundplayer.RemoveAllAmbience();
			ambientsoundplayer.AddAmbientLayer( "gameover", 1.0f, null, GameOverClip, false);
		}
		
		AudioSource enemysound = GameObject.Find("Enemy").audio;
		if (enemysound) enemysound.Stop();
		_InGameEaten = true;
		
		Fade fade = GameObject.Find("~Red").GetComponent<Fade>();
		// The red overlay starts at half alpha and fades to clear at 1/GameOverTimeout, while the
		// black screen is made fully opaque at once.
		fade.CurrentAlpha = 0.5f;
		
		fade.TargetAlpha = 0.0f;
		fade.FadeSpeed = 1.0f/GameOverTimeout;
		fade.enabled = true;
		
		Fade fade2 = GameObject.Find("~BlackScreen").GetComponent<Fade>();
		fade2.CurrentAlpha = 1.0f;
	}

	public void GameLose()
	{
		GameLose(null);
	}
	
	void FadeOutWinSplash()
	{
        GameObject.Find("~Win").GetComponent<Fade>().DoFadeOut();
    }

    public void GameWin(bool green)
    {
        // A non-green win shows the loading splash; a green win instead shows ~Win at half alpha,
        // faded out 2 seconds later by FadeOutWinSplash.
        if (green == false)
        {
            GameObject.Find("~splash_loading").GetComponent<Fade>().DoFadeIn();
        }
        FindObjectOfType<GameInput>().SetGameOver(true);
			
		Analytic.LogEvent("Player:GameWin:" + Application.loadedLevelName, transform.position);
		Analytic.LogEvent("Player:GameWinAfterNumRetries:" + Application.loadedLevelName, PlayerLogicMgr.Instance().DeathCount);
		
		if(green)
		{
			Fade fade = GameObject.Find("~Win").GetComponent<Fade>();
			fade.TargetAlpha = 0.5f;
			fade.enabled = true;
			Invoke("FadeOutWinSplash", 2.0f);
		}
        DoGameFadeOut();
		// Winning reuses the forward-clear path, so Update loads the next level after
		// GameOverTimeout.
		GameClearForward = true;
		Timeout = GameOverTimeout;

        print("Game Win");
		// Only DeathCount resets; GameSessionDeathCount keeps counting until ResetGameToBeginning.
		PlayerLogicMgr.Instance().DeathCount = 0; //reset on win
		DoDeleteCheckpoint();
	}
	
	void OnGUI()
	{
		// The shift state is read from Event.current here, and Update acts on it on its next run.
		ShiftKeyPressed = Event.current.shift;
		GUILayout.BeginArea(new Rect(0, Screen.height - 30, 300, 30));
		if(CheatInvisible)
		{
			// A small label at the bottom-left marks the invisibility cheat as on.
			GUILayout.Label("i");
		}
		GUILayout.EndArea();
	}
}
