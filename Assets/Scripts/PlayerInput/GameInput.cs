/*
 * Turns player input into first-person actions each frame: pausing, looking at and using objects,
 * picking up, throwing and dropping them, crouching, jump and landing notices, crouch fatigue,
 * camera bob and echo pulses. Start caches the player's components and named GUI textures,
 * disables the script if a required component is missing, and derives crouch rates from the
 * object's scale. Update is gated by game-over and pause state, then casts a ray from the camera
 * to find the looked-at object, which drives the crosshair and every interaction. Other scripts
 * feed in state through SetGameOver and the forced-crouch reference methods, and most messages go
 * out through SendMessage and BroadcastMessage.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof (Inventory))]

[RequireComponent(typeof (CharControlMotor))]


public class GameInput : MonoBehaviour {


    /// <summary>
    /// UseItemRange is the length of both camera raycasts in Update, so it bounds what can be
    /// highlighted, used, picked up or kept sustained.
    /// </summary>
    public float UseItemRange = 1.0f;
    public float ItemHoverDistance = 2.0f;
    public float ThrowForce = 10.0f;
    /// <summary>
    /// CrouchHeightPercent times the object's local Y scale gives the furthest the camera drops
    /// when crouched.
    /// </summary>
    public float CrouchHeightPercent = 0.5f;
    /// <summary>
    /// TimeToCrouchSec and TimeToCrouchRecoverSec are the seconds for a full drop and a full rise;
    /// Start turns them into per-second rates.
    /// </summary>
    public float TimeToCrouchSec = 0.4f;
    public float TimeToCrouchRecoverSec = 0.2f;
    public bool FootstepsEnabled = true;

    /// <summary>
    /// When false, OnControllerColliderHit still plays collision sounds but never pushes rigid
    /// bodies.
    /// </summary>
    public bool AllowRigidBodyInteraction = false;
    
    public Color DefaultColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    public Color HighLightedColor = new Color(0.5f, 0.5f, 0.5f, 1);

    public ButtonEcho KeyInputEcho = new ButtonEcho();
    public CrouchFatigueBehavior FatigueBehavior = new CrouchFatigueBehavior();
    public CameraBobbleBehavior CameraBobble = new CameraBobbleBehavior();

    /// <summary>
    /// PickedUpObj is the item carried in front of the camera; SustainedObj is an
    /// ObjectTriggerSustain target being held in use, during which the motor is not controllable.
    /// </summary>
    GameObject PickedUpObj;
    GameObject SustainedObj;

    /// <summary>
    /// IsInAir remembers last frame's grounded state so jump, in-air and landing messages fire once
    /// per transition.
    /// </summary>
    bool IsCrouching = false;
    bool IsInAir = false;
    /// <summary>
    /// ForcedCrouch is recomputed every frame from CrouchRefs being non-empty.
    /// </summary>
    bool ForcedCrouch = false;    

    float ObjScaleY = 0f;
    /// <summary>
    /// CurrCrouchValue is the current camera drop, kept between 0 and MaxCrouchValue.
    /// </summary>
    float CurrCrouchValue = 0f;
    float MaxCrouchValue = 0f;
    /// <summary>
    /// CrouchToVal and CrouchFromVal are drop and rise rates in units per second.
    /// </summary>
    float CrouchToVal = 0f;
    float CrouchFromVal = 0f;

    /// <summary>
    /// CameraInitPos is the camera's starting local position; every frame's crouch and bob offsets
    /// are applied to it rather than to the current position.
    /// </summary>
    Vector3 CameraInitPos = new Vector3();

    /// <summary>
    /// CrouchRefs holds each distinct GameObject currently asking for a forced crouch.
    /// </summary>
    ArrayList CrouchRefs;

    bool InventoryOpen = false;
    GUITexture crosshairRound, crosshairRoundBright;
	/// <summary>
	/// Five item slot textures looked up by name in Start.
	/// </summary>
	GUITexture[] gui_item = new GUITexture[5];
    GUITexture tab_round1, tab_round2, tab_round3, tab_round4, tab_round5;

    Inventory playerInv;

    Vector3 AxisMotor = new Vector3(0, 0, 0);

    Vector3 InitInvMousePosition;
    bool InvInitRun = true;
    int InvIndex = -1;

    /// <summary>
    /// InPauseMenu mirrors the pause menu state seen on earlier frames, so Update can notice the
    /// frame the menu closes and give control back.
    /// </summary>
    bool InPauseMenu;

    /// <summary>
    /// IsGameOver is set only through SetGameOver.
    /// </summary>
    bool IsGameOver = false;

    private CharControlMotor motor;
    private CharFPSInputControl fpsInput;
    private EchoControlMicCalibrated mEchoControl;
	private MainMenu mMainMenu;
    public GUISkin customSkin;

    // log collection display
    private bool newLogCollected = false;
    /// <summary>
    /// Counts OnGUI calls, not seconds or frames, while the new-log label is shown.
    /// </summary>
    private int newLogDisplayTimer = 0;

	// Use this for initialization
	void Start () 
    {
        // Each required component is checked in turn; the first one missing disables this script
        // and skips the rest of Start, so Update and OnGUI never run on a half-initialised object.
        motor = GetComponent<CharControlMotor>();
        if (!motor) { enabled = false; return; }

        playerInv = GetComponent<Inventory>();
        if (!playerInv) { enabled = false; return; }

        // The echo control is searched on this object and its children.
        mEchoControl = GetComponentInChildren<EchoControlMicCalibrated>();
        if (!mEchoControl) { enabled = false; return; }

        fpsInput = GetComponent<CharFPSInputControl>();
        if (!fpsInput) { enabled = false; return; }

        // charControl is the field declared beside OnControllerColliderHit, which reads its
        // velocity.
        charControl = GetComponent<CharacterController>();
        if (!charControl) { enabled = false; return; }


        // These named objects must exist in the scene, because the lookup result is used directly
        // to read its guiTexture.
        crosshairRound = GameObject.Find("~crosshairRound").guiTexture;
        crosshairRoundBright = GameObject.Find("~crosshairRoundBright").guiTexture;


        tab_round1 = GameObject.Find("~tab_round1").guiTexture;
        tab_round2 = GameObject.Find("~tab_round2").guiTexture;
        tab_round3 = GameObject.Find("~tab_round3").guiTexture;
        tab_round4 = GameObject.Find("~tab_round4").guiTexture;
        tab_round5 = GameObject.Find("~tab_round5").guiTexture;

        gui_item[0] = GameObject.Find("~gui_item1").guiTexture;
        gui_item[1] = GameObject.Find("~gui_item2").guiTexture;
        gui_item[2] = GameObject.Find("~gui_item3").guiTexture;
        gui_item[3] = GameObject.Find("~gui_item4").guiTexture;
        gui_item[4] = GameObject.Find("~gui_item5").guiTexture;

        // Clearing the colour hides all five tab highlights at start.
        tab_round1.color = Color.clear;
        tab_round2.color = Color.clear;
        tab_round3.color = Color.clear;
        tab_round4.color = Color.clear;
        tab_round5.color = Color.clear;

        PickedUpObj = null;
        SustainedObj = null;
        ForcedCrouch = false;
        IsInAir = false;

        // The scale is read once, so later scale changes do not alter crouch depth or rates.
        ObjScaleY = transform.localScale.y;

        // Example: local Y scale 2 and CrouchHeightPercent 0.5 give MaxCrouchValue 1; with 0.4 and
        // 0.2 seconds the rates are 2.5 and 5 units per second.
        MaxCrouchValue = ObjScaleY * CrouchHeightPercent;
        CrouchToVal = MaxCrouchValue / TimeToCrouchSec;
        CrouchFromVal = MaxCrouchValue / TimeToCrouchRecoverSec;

        // Assumes the player has a Camera somewhere in its hierarchy.
        CameraInitPos = GetComponentInChildren<Camera>().transform.localPosition;

        AxisMotor = new Vector3(0,0,0);

        InvInitRun = true;
        InvIndex = -1;
        // Seeding from the menu state avoids a false "menu just closed" on the first frame.
        InPauseMenu = MenuManager.PauseMenuActive;
        IsGameOver = false;

        // CrouchRefs exists only after Start, so the forced-crouch methods must not be called
        // before it runs.
        CrouchRefs = new ArrayList();
    }
	
	// Update is called once per frame
	void Update () 
    {
        // While game over, each frame only stops footsteps, silences breathing and hides both
        // crosshairs; no input is handled.
        if (IsGameOver == true)
        {
            BroadcastMessage("SetMoving", false, SendMessageOptions.DontRequireReceiver);
            // PlayerBreathe is fetched per frame and must be on the player.
            PlayerBreathe playBreathe = GetComponent<PlayerBreathe>();
            playBreathe.SetNoSound(true);

            crosshairRound.color = Color.clear;
            crosshairRoundBright.color = Color.clear;
        }
        else
        {           
            // Pause freezes movement and mouse look before opening the menu, then records the
            // menu's state.
            if (Input.GetButtonDown("Pause"))
            {
                motor.SetControllable(false);
                BroadcastMessage("DisableMouseLookState", true);
                
                MenuManager.ActivatePauseMenu();
                InPauseMenu = MenuManager.PauseMenuActive;
            }



            // Runs before the paused check below, so on the frame the menu closes movement and
            // mouse look come back and the rest of Update runs normally.
            if (InPauseMenu == true)
            {
                if (MenuManager.PauseMenuActive == false)
                {
                    InPauseMenu = MenuManager.PauseMenuActive;
                    motor.SetControllable(true);

                    BroadcastMessage("DisableMouseLookState", false);
                }
            }



            // A menu opened by any means keeps InPauseMenu true, silences breathing, pauses
            // footsteps and returns early, so no look, use, crouch or camera work happens while
            // paused.
            if (MenuManager.PauseMenuActive == true)
            {
                InPauseMenu = true;

                PlayerFootsteps pausedFootSteps = GetComponent<PlayerFootsteps>();
                PlayerBreathe pausedBreathe = GetComponent<PlayerBreathe>();
                pausedBreathe.SetNoSound(true);

                pausedFootSteps.SetIsPaused(InPauseMenu);
                return;
            }

            // Any outstanding reference forces a crouch regardless of the Crouch button.
            if (CrouchRefs.Count > 0)
            {
                ForcedCrouch = true;
            }
            else
            {
                ForcedCrouch = false;
            }


            // A sustained use ends as soon as the camera ray within UseItemRange hits nothing or
            // hits a different object.
            if (SustainedObj != null)
            {
                Camera cam = transform.GetComponentInChildren<Camera>();
                RaycastHit hit;
                bool keeping = true;
                if (Physics.Raycast(cam.transform.position, cam.transform.forward, out hit, UseItemRange))
                {
                    GameObject hitGameObj = hit.transform.gameObject;
                    if (hitGameObj != SustainedObj)
                    {
                        keeping = false;
                    }
                }
                else
                {
                    keeping = false;
                }

                if (keeping == false)
                {
                    // A NullReferenceException during the release message is swallowed so the
                    // reference is still cleared and control restored.
                    try
                    {
                        SustainedObj.SendMessage("OnPlayerRelease");
                    }
                    catch (System.NullReferenceException)
                    {
                    }

                    SustainedObj = null;
                    motor.SetControllable(true);
                }

            }



            // hitObj is the first collider along the camera's forward within UseItemRange, or
            // null; ~(1 << layer) masks in every layer except Player so the player's own collider
            // is skipped.
            GameObject hitObj = null;

            Camera currentCamera = transform.GetComponentInChildren<Camera>();
            RaycastHit hitLook;
            if (Physics.Raycast(currentCamera.transform.position, currentCamera.transform.forward, out hitLook, UseItemRange, ~(1 << LayerMask.NameToLayer("Player"))))
            {
                hitObj = hitLook.transform.gameObject;
            }

            // Highlight and unhighlight objects semi-transparenctly
            if (hitObj != null && hitObj != PickedUpObj)
            {
                // && binds tighter than ||, so the test reads as an enabled Obtainable or an
                // enabled ObjectTrigger; either shows the bright crosshair unless the object is
                // the one already carried.
                if (hitObj.GetComponent<Obtainable>() != null && hitObj.GetComponent<Obtainable>().enabled == true
                    || hitObj.GetComponent<ObjectTrigger>() != null && hitObj.GetComponent<ObjectTrigger>().enabled == true)
                {
                    crosshairRound.color = Color.clear;
                    crosshairRoundBright.color = DefaultColor;
                }
                else
                {
                    crosshairRound.color = DefaultColor;
                    crosshairRoundBright.color = Color.clear;

                }
            }
            else
            {
                crosshairRound.color = DefaultColor;
                crosshairRoundBright.color = Color.clear;

            }

            


            // The input branches form one else-if chain, so each frame at most one of Use down,
            // Use up, left press, left release, right press or G acts, in that priority.
            if (Input.GetButtonDown("Use"))
            {
                // Use interacts with anything except OpenDoor and TriggerLockedDoor objects, which
                // respond only to the left mouse button below.
                if (hitObj != null 
                    && hitObj.GetComponent<OpenDoor>() == null 
                    && hitObj.GetComponent<TriggerLockedDoor>()==null) {

                    GameObject hitObjSaved = hitObj;
                    hitObjSaved.SendMessage("OnPlayerInteract", SendMessageOptions.DontRequireReceiver);

                    // An ObjectTriggerSustain target is held in use and freezes movement until the
                    // button is released or the look ray leaves it.
                    if (hitObjSaved.GetComponent<ObjectTriggerSustain>())
                    {
                        SustainedObj = hitObjSaved;
                        motor.SetControllable(false);
                    }
                }

            }
            else if (Input.GetButtonUp("Use"))
            {
                // Releasing Use ends a sustained use the same way the look-away check does.
                if (SustainedObj != null)
                {
                    try
                    {
                        SustainedObj.SendMessage("OnPlayerRelease");
                    }
                    catch (System.NullReferenceException)
                    {
                    }

                    SustainedObj = null;
                    motor.SetControllable(true);
                }
            }
            else if (Input.GetMouseButtonDown(0))
            {
                // Doors, stage triggers, locked doors, the elevator button, key cards and key card
                // buttons take priority over pickup, so clicking one while carrying an item leaves
                // the item held.
                if (hitObj != null && (
                    hitObj.GetComponent<OpenDoor>()!= null
                    || hitObj.GetComponent<TriggerToNextStage>() != null
                    || hitObj.GetComponent<TriggerLockedDoor>()!=null
                    || hitObj.GetComponent<EventBetaElevatorButton>() != null
                    || hitObj.GetComponent<KeyCard>() != null
                    || hitObj.GetComponent<KeyCardButton>() != null
                    ))
                {
                    hitObj.SendMessage("OnPlayerInteract", SendMessageOptions.DontRequireReceiver);

                    if (hitObj.GetComponent<ObjectTriggerSustain>())
                    {
                        SustainedObj = hitObj;
                        motor.SetControllable(false);
                    }
                }
                else if (PickedUpObj == null)
                {
                    if (hitObj != null)
                    {
                        GameObject hitObject = hitObj;
                        Obtainable obtainableScript = hitObject.GetComponent<Obtainable>();
                        if (obtainableScript != null && obtainableScript.enabled == true)
                        {
                            // PlayerPrefs.GetInt returns 0 for a missing key, so only the first
                            // pickup of a given log number sets its key to 1 and increments
                            // logCounter; for logNumber 3 the key is "logUnlock3".
                            if (obtainableScript.isAudiolog)
                            {
                                string logKey = "logUnlock" + obtainableScript.logNumber;
                                if (PlayerPrefs.GetInt(logKey) == 0)
                                {
                                    PlayerPrefs.SetInt(logKey, 1);
                                    int logValue;
                                    logValue = PlayerPrefs.GetInt("logCounter") + 1;
                                    PlayerPrefs.SetInt("logCounter", logValue);
                                    // Starts the OnGUI counter label.
                                    newLogCollected = true;
                                }
                                else
                                {
                                    print("collected already");
                                }
                            }
                            Debug.Log("Pickup : " + hitObject.name);
                            Analytic.LogEvent("Pickup:Grab:" + hitObject.name, transform.position);
                            PickedUpObj = hitObject;

                            // GetComponentInChildren also checks the player object itself; when a
                            // rigidbody is found the item is tied to it with a joint.
                            Rigidbody attachedBody = GetComponentInChildren<Rigidbody>();

                            // The item is placed ItemHoverDistance in front of the camera and
                            // parented to it, so it follows the view.
                            hitObject.transform.position = currentCamera.transform.position + currentCamera.transform.forward * ItemHoverDistance;
                            hitObject.transform.parent = currentCamera.transform;
                            // Stops the carried item from colliding with the player's own
                            // collider; undone on throw or drop.
                            Physics.IgnoreCollision(PickedUpObj.transform.collider, this.transform.collider);
                            if (attachedBody)
                            {
                                // All three axes are limited to zero travel, and the 50-spring
                                // position drives pull the item back to its place and orientation
                                // whenever it is displaced.
                                ConfigurableJoint cj = hitObject.AddComponent<ConfigurableJoint>();
                                cj.connectedBody = attachedBody;
                                cj.xMotion = ConfigurableJointMotion.Limited;
                                cj.yMotion = ConfigurableJointMotion.Limited;
                                cj.zMotion = ConfigurableJointMotion.Limited;

                                SoftJointLimit sj;
                                sj = new SoftJointLimit();
                                sj.limit = 0;
                                sj.bounciness = 1f;
                                sj.spring = 50;
                                sj.damper = 1;

                                cj.linearLimit = sj;

                                JointDrive xDrive;
                                xDrive = new JointDrive();

                                xDrive.mode = JointDriveMode.Position;
                                xDrive.positionSpring = 50;
                                xDrive.positionDamper = 5;
                                xDrive.maximumForce = 50;

                                cj.xDrive = xDrive;
                                cj.yDrive = xDrive;
                                cj.zDrive = xDrive;

                                JointDrive twist;
                                twist = new JointDrive();

                                twist.mode = JointDriveMode.Position;
                                twist.positionSpring = 50;
                                twist.positionDamper = 5;
                                twist.maximumForce = 50;

                                cj.angularXDrive = twist;
                                cj.angularYZDrive = twist;


                                // Zero projection distance and angle let the joint snap the item
                                // straight back when it drifts.
                                cj.projectionMode = JointProjectionMode.PositionAndRotation;
                                cj.projectionDistance = 0;
                                cj.projectionAngle = 0;
                            }
                            // Gravity off and zeroed velocities keep the item from falling or
                            // keeping earlier momentum while carried.
                            hitObject.rigidbody.useGravity = false;
  
                            PickedUpObj.rigidbody.velocity = new Vector3(0f, 0f, 0f);
                            PickedUpObj.rigidbody.angularVelocity = new Vector3(0f, 0f, 0f);

                            // SetCarrySound goes to every script in the item's hierarchy; objects
                            // without a receiver are allowed.
                            PickedUpObj.BroadcastMessage("SetCarrySound", true, SendMessageOptions.DontRequireReceiver);
                        }
                    }
                }
                else
                {
                    // A left click while carrying throws the item: the joint is removed, collision
                    // with the player restored, the item unparented, gravity restored and an
                    // impulse of ThrowForce applied along the camera's forward.
                    Debug.Log("Pickup Release: " + PickedUpObj.name);
                    Analytic.LogEvent("Pickup:Release:" + PickedUpObj.name, transform.position);
                    ConfigurableJoint cj = PickedUpObj.GetComponent<ConfigurableJoint>();
                    if (cj)
                    {
                        // The joint is detached before Destroy, since Destroy takes effect at the
                        // end of the frame.
                        cj.connectedBody = null;
                        Destroy(cj);
                    }

                    PickedUpObj.BroadcastMessage("SetCarrySound", false, SendMessageOptions.DontRequireReceiver);

                    Physics.IgnoreCollision(PickedUpObj.transform.collider, this.transform.collider, false);

                    PickedUpObj.transform.parent = null;
                    PickedUpObj.rigidbody.detectCollisions = true;
                    PickedUpObj.rigidbody.useGravity = true;
                    PickedUpObj.rigidbody.AddForce(currentCamera.transform.forward * ThrowForce, ForceMode.Impulse);

                    PickedUpObj = null;
                }


                // Every left click is logged, with the object's name when something was looked at.
                if (hitObj != null)
                {
                    Analytic.LogEvent("Interact:Click:" + hitObj.name, transform.position);
                }
                else
                {
                    Analytic.LogEvent("Interact:Click");
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // Releasing the left button ends a sustained use, matching the Use release branch.
                if (SustainedObj != null)
                {
                    try
                    {
                        SustainedObj.SendMessage("OnPlayerRelease");
                    }
                    catch (System.NullReferenceException)
                    {
                    }

                    SustainedObj = null;
                    motor.SetControllable(true);
                }
            }
            else if (Input.GetMouseButtonDown(1))
            {
                // A right click drops the carried item with the same undo steps as a throw, but
                // with no impulse and no analytics event.
                if (PickedUpObj != null)
                {
                    Debug.Log("Pickup Release: " + PickedUpObj.name);
                    ConfigurableJoint cj = PickedUpObj.GetComponent<ConfigurableJoint>();
                    if (cj)
                    {
                        cj.connectedBody = null;
                        Destroy(cj);
                    }

                    PickedUpObj.BroadcastMessage("SetCarrySound", false, SendMessageOptions.DontRequireReceiver);

                    Physics.IgnoreCollision(PickedUpObj.transform.collider, this.transform.collider, false);

                    PickedUpObj.transform.parent = null;
                    PickedUpObj.rigidbody.detectCollisions = true;
                    PickedUpObj.rigidbody.useGravity = true;
                    PickedUpObj = null;
                }
            }
            else if (Input.GetKeyDown(KeyCode.G) && hitObj != null)
            {
                print("key g on to" + hitObj.name);
                Health hp;
                if((hp = hitObj.GetComponent<Health>())!=null)
                {
                    hp.Damage(10);
                }
            }

            // Crouching is recomputed each frame from the button or a forced crouch.
            IsCrouching = false;
            if (Input.GetButton("Crouch") || ForcedCrouch)
            {
                IsCrouching = true;
            }



            // Example: MaxCrouchValue 1 and CrouchToVal 2.5 at 60 fps add about 0.042 per frame,
            // reaching full drop in 0.4 seconds, where it is clamped.
            if (IsCrouching)
            {
                if (CurrCrouchValue <= MaxCrouchValue)
                {
                    CurrCrouchValue += CrouchToVal * Time.deltaTime;

                    if (CurrCrouchValue >= MaxCrouchValue)
                    {
                        CurrCrouchValue = MaxCrouchValue;
                    }
                }
            }
            else
            {
                // Rising uses the faster recover rate and clamps at 0, so the camera never goes
                // above its start height.
                if (CurrCrouchValue >= 0f)
                {
                    CurrCrouchValue -= CrouchFromVal * Time.deltaTime;
                    if (CurrCrouchValue <= 0)
                    {
                        CurrCrouchValue = 0f;
                    }
                }
            }

            // Jump is read only to tell whether leaving the ground was a jump or a fall.
            bool shouldJump = Input.GetButton("Jump");

            // Leaving the ground sends PlayerJumped if Jump is held, else PlayerInAir; touching
            // down sends PlayerLanded, each once per transition.
            if (GetComponent<CharacterController>().isGrounded != true)
            {
                if (IsInAir == false)
                {
                    IsInAir = true;

                    if (shouldJump)
                    {
                        BroadcastMessage("PlayerJumped");
                    }
                    else
                    {
                        BroadcastMessage("PlayerInAir");
                    }
                }
            }
            else
            {
                if (IsInAir == true)
                {
                    IsInAir = false;
                    BroadcastMessage("PlayerLanded");
                }
            }


            // CrouchParam carries the crouch flag and a speed factor to the motor.
            CrouchParam chParam = new CrouchParam();
            chParam.isCrouching = IsCrouching;

            // Fatigue grows by real time while crouching, capped at MaxFatigueTime; otherwise
            // RecoverTimer keeps the leftover fraction and each full second removes
            // FatigueReducPerSec, floored at 0.
            if (FatigueBehavior != null && FatigueBehavior.allowed == true)
            {
                if (IsCrouching == true)
                {
                    FatigueBehavior.CurrentFatigueTime += Time.deltaTime;
                    if (FatigueBehavior.CurrentFatigueTime >= FatigueBehavior.MaxFatigueTime)
                    {
                        FatigueBehavior.CurrentFatigueTime = FatigueBehavior.MaxFatigueTime;
                    }
                }
                else
                {
                    FatigueBehavior.RecoverTimer += Time.deltaTime;
                    if (FatigueBehavior.RecoverTimer >= 1.0f)
                    {
                        FatigueBehavior.CurrentFatigueTime -= FatigueBehavior.FatigueReducPerSec;
                        FatigueBehavior.RecoverTimer -= 1.0f;
                        if (FatigueBehavior.CurrentFatigueTime <= 0f)
                        {
                            FatigueBehavior.CurrentFatigueTime = 0f;
                        }
                    }
                }

                // Example: SafeTime 2, MaxFatigueTime 6, MaxSpeedPercentAtFatique 0.5 and fatigue
                // 4 give 0.5 × 2/4 = 0.25, so SpeedReduction is 0.75; at full fatigue it reaches
                // 0.5.
                if (FatigueBehavior.CurrentFatigueTime >= FatigueBehavior.SafeTime)
                {
                    float timeOverSafe = FatigueBehavior.CurrentFatigueTime - FatigueBehavior.SafeTime;
                    float maxTimeOverSafe = FatigueBehavior.MaxFatigueTime - FatigueBehavior.SafeTime;
                    float fatiguePercentage = (1 - FatigueBehavior.MaxSpeedPercentAtFatique) * (timeOverSafe / maxTimeOverSafe);

                    chParam.SpeedReduction = 1.0f - fatiguePercentage;
                }
                else
                {
                    chParam.SpeedReduction = 1.0f;
                }

                // Once fatigue reaches PantTime and the pool has clips, a pant plays every
                // PantInterval seconds; the interval is subtracted so leftover time carries over.
                if (FatigueBehavior.PantEnabled == true
                    && FatigueBehavior.PantSoundPool.Length > 0
                    && FatigueBehavior.CurrentFatigueTime >= FatigueBehavior.PantTime)
                {
                    FatigueBehavior.CurrentPantTime += Time.deltaTime;
                    if (FatigueBehavior.CurrentPantTime > FatigueBehavior.PantInterval)
                    {

                        FatigueBehavior.CurrentPantTime -= FatigueBehavior.PantInterval;

                        int randPant;
                        if (FatigueBehavior.PantSoundPool.Length > 1)
                        {
                            // Random.value can return exactly 1, which would give an index equal
                            // to Length, so it is clamped to the last clip.
                            randPant = (int)(Random.value * FatigueBehavior.PantSoundPool.Length);
                            if (randPant >= FatigueBehavior.PantSoundPool.Length)
                            {
                                randPant = FatigueBehavior.PantSoundPool.Length - 1;
                            }
                        }
                        else
                        {
                            randPant = 0;
                        }

                        float timeOverPant = FatigueBehavior.CurrentFatigueTime - FatigueBehavior.PantTime;
                        float maxTimeOverPant = FatigueBehavior.MaxFatigueTime - FatigueBehavior.PantTime;
                        // Example: PantTime 3, MaxFatigueTime 6, fatigue 4.5 and PantMaxVolume 1
                        // give volume 0.5.
                        float volume = (timeOverPant / maxTimeOverPant) * FatigueBehavior.PantMaxVolume;

                        SoundEffectCreator.CreateSoundEffectEchoObject(false, this.transform.position, FatigueBehavior.PantSoundPool[randPant], volume, FatigueBehavior.PantMaxRange, false);
                        print("Pant : " + FatigueBehavior.PantSoundPool[randPant].name);
                    }
                }
            }
            else
            {
                chParam.SpeedReduction = 1.0f;
            }

            // PlayerFootsteps and PlayerBreathe are fetched each frame and must be on the player.
            PlayerFootsteps playFootSteps = GetComponent<PlayerFootsteps>();
            PlayerBreathe playBreathe = GetComponent<PlayerBreathe>();

            // Paused frames returned early, so InPauseMenu is false here; this un-pauses footsteps
            // after the menu closes.
            playFootSteps.SetIsPaused(InPauseMenu);

            motor.SetCrouch(chParam);
            playFootSteps.SetCrouch(IsCrouching);

            // The motor's running state drives footsteps, breathing and the bob speed below.
            bool running = motor.IsRunning();
            playFootSteps.SetRunning(running);

            playBreathe.SetNoSound(false);
            playBreathe.SetRunning(running);

            // The camera offset is the crouch drop downward plus any bob.
            Vector3 camPos = new Vector3();
            camPos.y = -CurrCrouchValue;

            Vector3 camBobble = new Vector3();
            // Bob only runs while allowed and while the motor accepts control, so sustained uses
            // and pauses keep the camera still.
            if (CameraBobble != null && CameraBobble.Allowed == true && motor.canControl)
            {
                // waveslice advances the bob phase by 2π every bobSpeed seconds at step speed 1;
                // bobSpeed 0.5 gives two vertical bobs per second while walking.
                float waveslice = 2 * Mathf.PI / CameraBobble.bobSpeed;
                if (GetComponent<CharacterController>().isGrounded == false)
                {
                    CameraBobble.bobTimer = 0f;
                    camBobble.y = 0;
                }
                else
                {
                    float stepCycleY = 0f;
                    float stepCycleX = 0f;

                    float h = Mathf.Abs(Input.GetAxis("Horizontal"));
                    float v = Mathf.Abs(Input.GetAxis("Vertical"));

                    // Running uses the motor's run multiplier; crouching uses walk over crouch
                    // step interval, e.g. 0.5 / 1.0 = 0.5, so the bob slows to match slower steps.
                    float stepSpeed = (running) ? motor.movement.runSpeedMultiplier : (IsCrouching)? playFootSteps.WalkStepInterval/ playFootSteps.CrouchStepInterval : 1.0f;

                    // With no movement input the vertical phase resets, so the next step starts
                    // from sin(0) = 0.
                    if (h == 0.0f && v == 0.0f)
                    {
                        CameraBobble.bobTimer = 0.0f;
                    }
                    else
                    {
                        // The sine is sampled before advancing, so the first moving frame after a
                        // reset gives 0 and uses the zero-offset branch.
                        stepCycleY = Mathf.Sin(CameraBobble.bobTimer);
                        CameraBobble.bobTimer += waveslice * stepSpeed * Time.deltaTime;

                        // Subtracting 2π once keeps the phase bounded without changing the sine.
                        CameraBobble.bobTimer = (CameraBobble.bobTimer > 2 * Mathf.PI) ? CameraBobble.bobTimer - 2 * Mathf.PI : CameraBobble.bobTimer;


                        if (CameraBobble.bobHorizontal)
                        {
                            // Sideways sway has its own phase at half speed, one sway per two
                            // vertical bobs; it is not reset when input stops.
                            stepCycleX = Mathf.Sin(CameraBobble.bobTimerX);
                            CameraBobble.bobTimerX += waveslice * stepSpeed / 2 * Time.deltaTime;
                            CameraBobble.bobTimerX = (CameraBobble.bobTimerX > 2 * Mathf.PI) ? CameraBobble.bobTimerX - 2 * Mathf.PI : CameraBobble.bobTimerX;
                        }
                    }

                    if (stepCycleY != 0f)
                    {
                        float translateChange = stepCycleY * CameraBobble.bobAmount;
                        // Amplitude scales by the summed absolute axes clamped to 1, so a diagonal
                        // is no larger than straight movement and light stick input bobs less.
                        float totalAxes = h + v;
                        totalAxes = Mathf.Clamp01(totalAxes);
                        translateChange *= totalAxes;
                        camBobble.y = translateChange;

                        if (CameraBobble.bobHorizontal)
                        {
                            float translateChangeX = stepCycleX * CameraBobble.bobAmount;
                            translateChangeX *= totalAxes;
                            camBobble.x = translateChangeX;
                        }

                    }
                    else
                    {
                        camBobble.x = 0f;
                        camBobble.y = 0f;
                    }
                }
            }
            camPos += camBobble;
            // Rebuilding from CameraInitPos each frame keeps offsets from accumulating.
            GetComponentInChildren<Camera>().transform.localPosition = new Vector3(
                CameraInitPos.x + camPos.x,
                CameraInitPos.y + camPos.y,
                CameraInitPos.z + camPos.z
                );

            if (FootstepsEnabled)
            {
                // SetMoving lets footstep scripts follow the motor's moving state; receivers are
                // optional.
                BroadcastMessage("SetMoving", GetComponent<CharControlMotor>().IsMoving(), SendMessageOptions.DontRequireReceiver);
            }


            // The EchoPulse button spawns an echo object at the player with no audio clip.
            if (KeyInputEcho != null && KeyInputEcho.allowed && Input.GetButtonDown("EchoPulse"))
            {
                Analytic.LogEvent("Player:EchoPulseButton", transform.position);
                SoundEffectCreator.CreateSoundEffectEchoObject(false, this.transform.position, null, 1f, 15f, 2f, 1f, true);
            }
        }


    }



    /// <summary>
    /// Assigned in Start; used below to scale collision sound by the controller's speed.
    /// </summary>
    CharacterController charControl = null;
    public void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // The collision-sound script is looked up on the rigidbody's object when there is one,
        // otherwise on the collider's object.
        Rigidbody body = hit.collider.attachedRigidbody;
        EchoControllerCollide echoCollide;
        if (!body)
        {
            echoCollide = hit.collider.gameObject.GetComponent<EchoControllerCollide>();
        }
        else
        {
            echoCollide = hit.collider.attachedRigidbody.GetComponent<EchoControllerCollide>();
        }

        //if it's a scriptedphysicsobject, call it's collide method
        if (echoCollide)
        {
            // The sound is scaled by the controller's current speed and played at the contact
            // point.
            echoCollide.PlayCollisionSound(charControl.velocity.magnitude, hit.point);
        }

        if (AllowRigidBodyInteraction == false)
        {
            return;
        }

        //Check if the rigidbody is not null
        if (!body || body.isKinematic)
        {
            return;
        }

        //negative-y check. 
        if (hit.moveDirection.y < -0.3)
        {
            //if abs(y) > abs(1/3), the object should be launched away, ignore collision
            return;
        }

        // The push keeps only the horizontal part of the move direction and replaces the body's
        // velocity, discarding any earlier vertical velocity.
        Vector3 pushDir = new Vector3(hit.moveDirection.x, 0, hit.moveDirection.z);

        body.velocity = pushDir * 1f;
    }

    /// <summary>
    /// Every caller of this method shares the player's own object as one reference, so a single
    /// false clears it however many true calls came before.
    /// </summary>
    public void SetForcedCrouch(bool force)
    {
        // kept as a reference of the player's own: Update sets ForcedCrouch from the references
        if (force) AddForcedCrouchRef(gameObject); else RemoveForcedCrouchRef(gameObject);
    }

    /// <summary>
    /// Each distinct GameObject counts once; the crouch stays forced until every added reference is
    /// removed, so two overlapping zones both must release it.
    /// </summary>
    public void AddForcedCrouchRef(GameObject reference)
    {
        if (CrouchRefs.Contains(reference) == false)
        {
            CrouchRefs.Add(reference);
        }
    }

    public void RemoveForcedCrouchRef(GameObject reference)
    {
        // ArrayList.Remove does nothing when the reference is absent.
        CrouchRefs.Remove(reference);
    }
    
    public GameObject GetPickedUpObject()
    {
        return PickedUpObj;
    }

    public void SetPickedUpObject()
    {
    }

    /// <summary>
    /// True freezes movement and mouse look and switches Update to its game-over branch; false
    /// restores control and normal input.
    /// </summary>
    public void SetGameOver(bool state)
    {
        IsGameOver = state;
        if (IsGameOver == true)
        {
            motor.SetControllable(false);
        
            BroadcastMessage("DisableMouseLookState", true);
        }
        else
        {
            motor.SetControllable(true);
            BroadcastMessage("DisableMouseLookState", false);
        }

    }

    /// <summary>
    /// OnGUI can run several times per frame, so the 300-call display limit is not a fixed
    /// duration.
    /// </summary>
    public void OnGUI()
    {
        GUI.skin = customSkin;
        if (newLogCollected == true)
        {
            // Shows logCounter as a count out of 8.
            GUI.Label(new Rect(0, 50, 200, 32), PlayerPrefs.GetInt("logCounter") + "/8 Logs Collected", "newLogDisplay");
            newLogDisplayTimer++;
            if (newLogDisplayTimer >= 300)
            {
                newLogCollected = false;
                newLogDisplayTimer = 0;
            }
        }
    }

}
