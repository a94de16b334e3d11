/*
 * Drives an enemy through a priority-ordered behaviour tree that StartBehaviourTree builds and
 * hands to the sibling BehaviourMachine, with IsAIMchContinue as the guard. Each guard call first
 * refreshes shared state: whether the player is seen, whether the enemy is inside its allowed
 * area, and whether it stands in a block area or faces a stop area. The tree's leaf coroutines
 * then read and change those _InGame fields. Separately, Update counts how long the NavMeshAgent
 * has stood still and eases the head's look direction toward its target, and that direction feeds
 * the field-of-view test. Start must finish, after finding the player, before OnEnable will
 * restart the tree.
 */
using UnityEngine;
using System.Collections;
using System.Linq;


/// <summary>
/// Reset fetches each of these sibling components with GetComponent, so requiring them makes Unity
/// add them together with this script.
/// </summary>
[RequireComponent(typeof(EnemyController))]
[RequireComponent(typeof(NavMeshAgent))]
[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(BehaviourMachine))]
[RequireComponent(typeof(Waypoints))]
// Read code from bottom up to understand behavior tree.
// Basically it works with patrolling around levels, investigating
// sounds, and determining if player is visible to get caught.
// Important that you understand how behavior trees and unity monobehavior
// works first BEFORE attempting to edit this script.
public class EnemyAIScript : MonoBehaviour
{
	/// <summary>
	/// Chooses what the enemy does when it is neither chasing nor investigating. IDLE ends the tree
	/// at IsToIdle, HOLD walks to the first waypoint and waits there, and PETROL falls through to
	/// waypoint patrolling.
	/// </summary>
	public enum State
	{
		IDLE,
		HOLD,
		PETROL,
	}
	/// <summary>
	/// Animation for a block area. TriggerIdleAnim acts on ATTACKGLASS, CAGE, WOODBLOCK and
	/// FINALIDLE, and SetIdleAnimState on the first three; both return false for the rest.
	/// </summary>
	public enum IdleState
	{
		IDLE,
		LEAN,
		ATTACKGLASS,
		EATING,
		CRYING,
		CAGE,
		WOODBLOCK,
		FINALIDLE,
	}
	/// <summary>
	/// Pairs an area, whose collider bounds BlockAreaUpdate tests against the enemy position, with
	/// the animation to play once the enemy is inside it.
	/// </summary>
	[System.Serializable]
	public class BlockAreaStruct
	{
		public GameObject Area;
		public IdleState Anim; 
	}

	/// <summary>
	/// Transform path that Reset looks up with transform.Find; if it is absent, Find returns null,
	/// the exception is logged by Awake, and the component lookups after it are skipped.
	/// </summary>
	private const string HeadName = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Spine1/Bip001 Neck/Bip001 Head";
	/// <summary>
	/// Child of the player whose EchoLocateReactive intensity must reach PlayerMinVisible before
	/// the player can be seen or hit.
	/// </summary>
	private const string PlayerVisibilityName = "Visibility";
	/// <summary>
	/// StartState is applied each time the tree starts; AfterAlert replaces it once
	/// CancelInvestigate ends an investigation or chase.
	/// </summary>
	public State StartState = State.PETROL;
	public State AfterAlert = State.PETROL;
	public IdleState IdleAnim = IdleState.IDLE;
	/// <summary>
	/// Standing seconds at an investigated point before HasTimeout lets CancelInvestigate run;
	/// TimeoutLowTalk is the earlier mark after which IsTimeoutLow allows the lost voice.
	/// </summary>
	public float LostTimeout = 5.0f;
	public float TimeoutLowTalk = 2.0f;
	public bool RageBeforeChase = false;
	/// <summary>
	/// Maps the distance in world units from the enemy to a sound emitter onto the chance of
	/// investigating it; the default single key gives 1.0 at every distance, so each sound outside
	/// the ignore areas gets marked.
	/// </summary>
	public AnimationCurve DistanceInvestigateProbability = new AnimationCurve(new Keyframe(0.0f, 1.0f));
	public float SightRange = 99.0f;
	/// <summary>
	/// Lower bound on the forward component of the look direction in LookTargetTurnUpdate.
	/// </summary>
	public float HeadTurnClamp = -0.5f;
	public bool		ForceTurnWhenNotMoving = false;
	public float HitRadius = 1.0f;
	/// <summary>
	/// Largest angle in degrees between the look direction and the direction to the player that
	/// SeePlayerUpdate accepts.
	/// </summary>
	public float FOVDeg = 45.0f;
	public float PlayerMinVisible = 0.01f;

	/// <summary>
	/// Optional box the enemy may act in; null makes every position count as inside. Start clears
	/// its rotation and scale so that its axis-aligned bounds fit the box.
	/// </summary>
	public GameObject InsideArea = null;
	/// <summary>
	/// Areas in which the player cannot be seen and sounds are not investigated; Start keeps only
	/// entries carrying EnemyIgnoreAreaTrigger.
	/// </summary>
	public GameObject[] IgnoreAreas;

	public BlockAreaStruct[] BlockAreas;
	/// <summary>
	/// Colliders tested ahead of the agent along its path; a hit stops the enemy as a block area
	/// would.
	/// </summary>
	public GameObject[] StopAreas;

	/// <summary>
	/// While set, starts a chase and keeps it going as if the player were seen.
	/// </summary>
	public bool ForceFoundPlayer = false;
	bool _InGameForceFoundPlayerPrev = false;
	public bool StricterKillCondition = false;

	public AudioClip SoundChangedAlert;
	public AudioClip SoundLost;
	public AudioClip SoundFinding;
	public AudioClip SoundFound;
	public AudioClip[] SoundIdleRandom;
	public Color EchoColor = Color.red;
	public float SoundIdleRandomMinWait = 1.0f;
	public float SoundIdleRandomMaxWait = 4.0f;
	public float SoundIdleRandomWait = 0.0f;
	public float VoiceRange = 20.0f;

	float PathfindingRefreshRadius = 2.0f; // if new destination to head towards is this far from current destination, refresh path
	/// <summary>
	/// Added to every marked point, from both the player and sounds; the zero value leaves them
	/// unchanged.
	/// </summary>
	Vector3 MarkPtOffset = new Vector3(0.0f, 0.0f, 0.0f);
	/// <summary>
	/// Offset from the enemy position to the eye point used for sight rays and head turning.
	/// </summary>
	public Vector3 HeadOffset = new Vector3(0.06478119f, 2.558344f, 0.100831f);

	private Waypoints waypoints;
	private NavMeshAgent navmeshagent;
	private Animator animator;
	
	private GameObject _InGamePlayer;
	private PlayerLogic _InGamePlayerLogic;
	private EnemyController self;
	private EchoLocateReactive _InGamePlayerVisibility;
	private Transform _InGameHead;

	private BehaviourMachine behaviourMachine;
	private BehaviourMch.Node root;
	/// <summary>
	/// Set only after Start completes, so OnEnable never runs the tree before the player and areas
	/// are found.
	/// </summary>
	private bool initialised = false;
	/// <summary>
	/// Index into waypoints.Path of the current patrol target, wrapped modulo the path length in
	/// SetWaypointPath.
	/// </summary>
	public int _InGameCurrPathID = 0;
	/// <summary>
	/// Point being chased or investigated; _InGameMarked tells whether it is valid and makes the
	/// head turn toward it.
	/// </summary>
	Vector3 _InGameMarkedPt;
	bool _InGameMarked = false;
	Vector3 _InGameLastMarkedPt;
	
	Vector3 _InGameHeadPos;
	/// <summary>
	/// Counted down every frame by Update and set to LostTimeout on reaching an investigate point.
	/// </summary>
	float _InGameTimeout;
	/// <summary>
	/// Seconds the agent has had no path and none pending; Update resets it to zero as soon as the
	/// agent walks. The timeouts and StopMovement read it.
	/// </summary>
	public float _InGameNotWalking;
	float _InGameHeadTurnSpeedM = 5.0f;
	Vector3 _InGameTargetDir;
	Vector3 _InGameLookDir = Vector3.forward;

	State _InGameIdleState;
	/// <summary>
	/// Counted down every frame; PlayVoice plays only while it is negative and then sets it to 2,
	/// so voices are at least two seconds apart.
	/// </summary>
	float _InGameLastVoice = 0.0f;
	/// <summary>
	/// Set by StartChasePlayer and cleared by CancelInvestigate; it routes the tree into the chase
	/// branch.
	/// </summary>
	public bool _InGameChasingPlayer = false;
	public GameObject _InGameRayHit = null;
	Ray _InGameRay;
	/// <summary>
	/// Makes the next SetWaypointPath resume from the closest waypoint instead of the next index.
	/// </summary>
	public bool _InGameToRestartPath = false;

	/// <summary>
	/// Refreshed by the guard each tick; read by the chase branches and by TryHitPlayer under
	/// StricterKillCondition.
	/// </summary>
	public bool _InGameSeenPlayer = false;

	/// <summary>
	/// Agent acceleration recorded in Start, so the walking and running modes can restore it after
	/// StopMovement raised it.
	/// </summary>
	float _InGameStdAccel;
	private EnemyIgnoreAreaTrigger[] _InGameIgnoreAreas = new EnemyIgnoreAreaTrigger[0];
	Bounds _InGameArea;
	public bool _InGameInValidArea = false;
	/// <summary>
	/// Each Prev field holds the previous tick's value, so IsTriggeredTrue can detect a change from
	/// false to true.
	/// </summary>
	bool _InGameInValidAreaPrev = false;

	public bool _InGameInBlockArea = false;
	bool _InGameInBlockAreaPrev = false;
	BlockAreaStruct _InGameHitBlockArea;
	/// <summary>
	/// While non-null, BlockAreaUpdate keeps the previous block and stop results instead of
	/// recomputing them.
	/// </summary>
	EnemyBlockAreaTrigger _InGameOnBlockArea = null;
	EnemyBlockAreaTrigger _InGameOnBlockAreaPrev = null;

	public bool _InGameAtStopArea = false;
	bool _InGameAtStopAreaPrev = false;
	/// <summary>
	/// Stays true until Update sees the agent walking again.
	/// </summary>
	public bool _InGameHadHitStopArea = false;

	public bool _InGameFrontBlocked = false;
	public bool _InGameFrontBlockedPrev = false;
	public Ray _InGameFrontRay;
	public RaycastHit _InGameFrontHit;
	public RaycastHit _InGameBlockedHitPt;
	public bool _InGameBlockedHit = false;
	public Ray _InGameBlockedHitRay;
	float _InGameDistance;
	float _InGameFloat;
	Vector3 _InGameVector3;

	/// <summary>
	/// Eases the look direction toward the target direction each frame, re-aiming the target at the
	/// marked point while one is set. With deltaTime 0.02 and turn speed 5, Slerp moves 10% of the
	/// way per frame. The result is rebuilt from its forward and sideways components, with the
	/// forward part raised to at least HeadTurnClamp and the vertical part kept.
	/// </summary>
	void LookTargetTurnUpdate()
	{
		// Eye point used here and by SeePlayerUpdate, refreshed every frame.
		_InGameHeadPos = transform.position + HeadOffset;

		if (_InGameMarked)
		{
			_InGameTargetDir = (_InGameMarkedPt - _InGameHeadPos);
		}

		_InGameLookDir = Vector3.Slerp(_InGameLookDir, _InGameTargetDir, Mathf.Clamp01(Time.deltaTime * _InGameHeadTurnSpeedM));

		// prevent looking too much downwards
		Vector3 fvec = transform.TransformDirection(Vector3.forward);
		Vector3 svec = transform.TransformDirection(Vector3.right);
		float _InGameForwardDotP = Vector3.Dot(fvec, _InGameLookDir);
		float _InGameStrafeDotP = Vector3.Dot(svec, _InGameLookDir);
		// A direction straight behind the body has a forward dot of -1, which the default clamp
		// raises to -0.5, swinging the look back toward the side.
		_InGameForwardDotP = Mathf.Max(HeadTurnClamp, _InGameForwardDotP);
		
		Vector3 LookDirNoVertical = fvec * _InGameForwardDotP + svec * _InGameStrafeDotP;
		LookDirNoVertical.y = _InGameLookDir.y;
		_InGameLookDir = LookDirNoVertical;

		// While the agent stands, the controller's ForceTurn flag is set with the look rotation as
		// the end rotation; Update clears the flag once the agent walks.
		if (ForceTurnWhenNotMoving && IsNotWalking())
		{
			self.ForceTurn = true;
			self.ForceTurnEndRotation = Quaternion.LookRotation(_InGameLookDir).eulerAngles;
		}
	}

	/// <summary>
	/// Keeps the previous result, then tests the position against the area's collider bounds;
	/// IsTriggeredOutOfArea compares the two so it fires once, on leaving.
	/// </summary>
	void CheckInsideAreaUpdate()
	{
		_InGameInValidAreaPrev = _InGameInValidArea;
		if (InsideArea == null)
		{
			_InGameInValidArea = true;
			return; // rest tof this method is invalid/redundant
		}

		_InGameInValidArea = InsideArea.collider.bounds.Contains(transform.position);
	}

	/// <summary>
	/// Returns true for the first area whose collider is enabled and whose bounds contain the
	/// enemy, storing it in hitblock; with no match, hitblock is left as it was and can still hold
	/// an older area.
	/// </summary>
	bool BlockAreaUpdate(ref BlockAreaStruct hitblock, BlockAreaStruct[] areas)
	{
		bool found = false;
		foreach (BlockAreaStruct block in areas)
		{
			if (block.Area.collider.enabled)
			{
				if (block.Area.collider.bounds.Contains(transform.position))
				{
					found = true;
					hitblock = block;
					break;
				}
			}
		}

		return found;
	}

	/// <summary>
	/// Refreshes block and stop state each guard tick. Block areas are tested against the position.
	/// Stop areas are raycast along the first path segment. A stop-area hit replaces the hit block
	/// area with a new entry whose Anim is the default IDLE, so TriggerIdleAnim returns false for
	/// it.
	/// </summary>
	void BlockAreaUpdate()
	{
		// Previous values are saved before the early return, so edge detection sees no change
		// while the results are held.
		_InGameAtStopAreaPrev = _InGameAtStopArea;
		_InGameInBlockAreaPrev = _InGameInBlockArea;
		_InGameFrontBlockedPrev = _InGameFrontBlocked;

		if (_InGameOnBlockArea != null)
		{
			_InGameOnBlockAreaPrev = _InGameOnBlockArea;
			return;
		}
		// Cleared each tick so the flags stay true only while the condition still holds.
		_InGameAtStopArea = false;
		_InGameInBlockArea = false;
		_InGameFrontBlocked = false;

		_InGameInBlockArea = BlockAreaUpdate(ref _InGameHitBlockArea, BlockAreas);
		// corners[0] is the path start and corners[1] the next turn, so the ray follows the
		// segment being walked; with fewer than two corners, no stop area is tested.
		Vector3[] corners = navmeshagent.path.corners;
		if (corners.Length >= 2)
		{
			Vector3 front = corners[1] - corners [0];
			_InGameFrontRay = new Ray(corners[0], front.normalized);
			// With radius 0.5 the test reaches 0.5 × 2 × 1.1 = 1.1 units ahead, since
			// FindBlockerHit adds 10%.
			float d = navmeshagent.radius * 2.0f;
			
			GameObject HitAreaObj = null;
			foreach (GameObject sa in StopAreas)
			{
				Collider cc = sa.collider;

				if (FindBlockerHit(ref _InGameFrontHit, cc, _InGameFrontRay, d))
				{
					_InGameFrontBlocked = true;
				}

				// The break keeps the first stop area hit.
				if (_InGameFrontBlocked)
				{
					HitAreaObj = sa;
					_InGameAtStopArea = true;

					_InGameHitBlockArea = new BlockAreaStruct();
					_InGameHitBlockArea.Area = sa;
					_InGameHadHitStopArea = true;
					// no other way to know why it is blocked

					_InGameBlockedHitRay = _InGameFrontRay;
					_InGameBlockedHitPt = _InGameFrontHit;
					break;
				}
			}
		}
		_InGameOnBlockAreaPrev = _InGameOnBlockArea;
	}

	/// <summary>
	/// Gathers the head transform and sibling components. Unity also calls Reset when the component
	/// is added or reset in the editor.
	/// </summary>
	void Reset()
	{
		_InGameHead = transform.Find(HeadName).gameObject.transform;
		waypoints = GetComponent<Waypoints>();
		navmeshagent = GetComponent<NavMeshAgent>();
		animator = GetComponent<Animator>();
		self = GetComponent<EnemyController>();
		behaviourMachine = GetComponent<BehaviourMachine>();
	}

	/// <summary>
	/// Logs a failure instead of rethrowing it, so Start still runs; Start's own catch disables the
	/// script if it meets a missing reference.
	/// </summary>
	void Awake()
	{
		try
		{
			Reset();
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
		}
	}

    // Use this for initialization
    void Start()
	{
		// Finds the player and its visibility and logic components, normalises the inside and
		// ignore areas, then starts the tree. Any exception disables this component and leaves
		// initialised false.
		_InGameCurrPathID = 0;
		_InGameMarked = false;

		try
		{
			_InGamePlayer = GameObject.FindGameObjectWithTag("Player");
			_InGamePlayerVisibility = _InGamePlayer.transform.Find(PlayerVisibilityName).gameObject.GetComponent<EchoLocateReactive>();
			_InGamePlayerLogic = _InGamePlayer.GetComponent<PlayerLogic>();
			_InGameStdAccel = navmeshagent.acceleration;
			// use inside area, zero rotation or else the calculation is gone wrong
			if (InsideArea)
			{
				// Bounds are axis-aligned, so a BoxCollider is required and its transform is
				// unrotated first; without one, the area is dropped and every position counts as
				// inside.
				if (InsideArea.GetComponent<BoxCollider>() == null)
				{
					Debug.LogError(string.Format("{0} does not have BoxCollider, can't use as enemy area", InsideArea));
					InsideArea = null;
				}
				else
				{
					InsideArea.transform.rotation = new Quaternion();
					_InGameArea = InsideArea.GetComponent<BoxCollider>().bounds;

					// enemy area scale must be 1 because bounds await
					InsideArea.transform.localScale = Vector3.one;
				}
			}

			// apply scale correctly for triggers
			_InGameIgnoreAreas = IgnoreAreas.Select(x => x.GetComponent<EnemyIgnoreAreaTrigger>()).Where(x => x != null).ToArray();
			// Ignore areas get the same reset, so their collider bounds, which
			// DetermineToInvestigate tests, fit the trigger shape.
			foreach (EnemyIgnoreAreaTrigger ignore in _InGameIgnoreAreas)
			{
				ignore.transform.localScale = Vector3.one;
				ignore.transform.rotation = new Quaternion();
			}

			// Logs the first stop area's bounds to the console.
			if (StopAreas.Length >= 1) print(StopAreas[0].collider.bounds);

			// Runs after the player lookup because the tree's guard reads the player and its
			// visibility component.
			StartBehaviourTree();
			initialised = true;			
		}
		catch (System.Exception e)
		{
			// Disabling stops the per-frame callbacks; initialised stays false, so a later
			// re-enable does not start the tree.
			enabled = false;
			Debug.LogException(e);
		}




	}

	void OnEnable()
	{
		if (initialised)
		{ // check for initialize so don't call Start as it's called only once, and Start won't be called if Awake returns null
			// Rebuilding resets the idle state and look direction on every re-enable.
			StartBehaviourTree();
		}
	}

	/// <summary>
	/// Re-enables the AI when another object sends this message; if Start had completed, OnEnable
	/// then restarts the tree.
	/// </summary>
	void OnObjectTriggered()
	{
		print(transform.position + " ObjectTriggered to Start AI");
		enabled = true;
	}

	/// <summary>
	/// Only logs the trigger, its position and whether it is an exit.
	/// </summary>
	public void OnBlockArea(EnemyBlockAreaTrigger blocker, bool exit = false)
	{
		print(string.Format("OnBlockArea '{0}' {1} exit?:{2}", blocker.gameObject, blocker.transform.position, exit));
	}

	void OnDisable()
	{
	}

	/// <summary>
	/// Runs every frame apart from the tree: it counts down the timeout and voice timers, tracks
	/// standing time and turns the head.
	/// </summary>
	void Update()
	{
		_InGameRayHit = null;
		_InGameTimeout -= Time.deltaTime;
		_InGameLastVoice -= Time.deltaTime;

		// fix head looking in direction of navagent path destination
		if (IsNotWalking())
		{
			_InGameNotWalking += Time.deltaTime;
		}
		else
		{
			// Walking again releases the forced turn that LookTargetTurnUpdate set while the agent
			// stood.
			self.ForceTurn = false;
			_InGameNotWalking = 0.0f;
			_InGameHadHitStopArea = false; // can be hit by stopping when reaching destination
		}

		LookTargetTurnUpdate();
	}

	/// <summary>
	/// Logs once when the machine's tick counter reads 3. While a stop area is found, it advances
	/// ResolveStopAreaCollide by a single MoveNext, which runs it only up to its first yield.
	/// </summary>
	void FixedUpdate()
	{
		if (behaviourMachine._InGameTick == 3)
		{
			print(string.Format("{0} {1} Enemy AI Started", transform.position, gameObject.name));
		}

		if (_InGameAtStopArea)
		{
			ResolveStopAreaCollide().MoveNext();
		}

		if (navmeshagent.hasPath)
		{

		}
	}

	/// <summary>
	/// Guard handed to the machine; its argument is not used. It refreshes sight, area and block
	/// state so tree nodes read values from the same tick, and returns true only while no kill is
	/// in progress and this component is enabled.
	/// </summary>
	bool IsAIMchContinue(bool b)
	{
		bool ret = true; // if always true, another tick will take the control when you are alt-tabbing

		_InGameSeenPlayer = SeePlayerUpdate();
		CheckInsideAreaUpdate();
		BlockAreaUpdate();
		
		_InGameForceFoundPlayerPrev = ForceFoundPlayer;

		return !self._InGameIsKillingPlayer && enabled == ret;
	}

	#region ismethod
	/// <summary>
	/// True once the player has lost or cleared the level; TryHitPlayer checks it first.
	/// </summary>
	bool IsGameEnd()
	{
		return _InGamePlayer.GetComponent<PlayerLogic>().GameOver ||
			_InGamePlayer.GetComponent<PlayerLogic>().GameClearForward;
	}

	/// <summary>
	/// Wraps the check as a coroutine that yields one value so it can serve as a Func node, as do
	/// the other methods ending in E.
	/// </summary>
	IEnumerator IsGameEndE()
	{
		yield return IsGameEnd();
	}

	bool HasWaypoints
	{
		get
		{
			// Checks the component before reading Path; an empty path gives false, which stops the
			// patrol branch.
			return waypoints && waypoints.Path.Length > 0 ? true : false;
		}
	}

	IEnumerator HasWaypointsE()
	{
		yield return HasWaypoints;
	}

	/// <summary>
	/// Standing means no current path and none being computed; checking pathPending keeps a
	/// destination that was just requested from counting as standing.
	/// </summary>
	public bool IsNotWalking()
	{
		return !navmeshagent.hasPath && !navmeshagent.pathPending;
	}
	
	IEnumerator IsNotWalkingE()
	{
		yield return IsNotWalking();
	}

	/// <summary>
	/// Picks the next patrol waypoint, or the closest one after CancelInvestigate set
	/// _InGameToRestartPath, wraps the index and sends the agent there. With 4 waypoints and index
	/// 3, the increment gives 4, which wraps to 0.
	/// </summary>
	IEnumerator SetWaypointPath()
	{
		if (_InGameToRestartPath)
		{
			_InGameCurrPathID = waypoints.FindClosestAsIndex(transform.position);
		}
		else
		{
			++_InGameCurrPathID;
		}
		_InGameToRestartPath = false;

		_InGameCurrPathID = _InGameCurrPathID % waypoints.Path.Length;
		Vector3 newpos = waypoints.Path[_InGameCurrPathID].transform.position;

		print("SetWaypointPath: _InGameCurrPathID:" + _InGameCurrPathID);

		navmeshagent.SetDestination(newpos);
		yield return true;
	}

	/// <summary>
	/// Aims the head along the body; LookTargetTurnUpdate overrides this while a point is marked.
	/// </summary>
	IEnumerator SetLookToFrontDirection()
	{
		_InGameTargetDir = transform.TransformDirection(Vector3.forward);
		yield return true;
	}

	/// <summary>
	/// The first waypoint serves as the hold point; both hold checks treat a squared distance under
	/// 3, about 1.73 units, as being there.
	/// </summary>
	Vector3 GetHoldPoint()
	{
		return waypoints.Path[0].transform.position;
	}

	bool IsAtHoldPoint() // hp
	{
		return (transform.position - GetHoldPoint()).sqrMagnitude < 3.0f ? true : false;
	}

	/// <summary>
	/// Checks the current path's end rather than the position, so GoToHoldPoint is not reissued
	/// while the agent is already heading there.
	/// </summary>
	bool IsGoingToHoldPoint()
	{
		return navmeshagent.hasPath && (navmeshagent.pathEndPosition - GetHoldPoint()).sqrMagnitude < 3.0f
			? true : false;
	}

	IEnumerator IsNotGoingToHoldPoint()
	{
		yield return !IsGoingToHoldPoint();
	}

	IEnumerator IsNotAtHoldPoint()
	{
		yield return !IsAtHoldPoint();
	}

	IEnumerator GoToHoldPoint()
	{
		navmeshagent.SetDestination(waypoints.Path[0].transform.position);
		yield return true;
	}

	/// <summary>
	/// High enough that the agent brakes almost at once; SetWalkingMode and SetRunningMode restore
	/// the recorded value.
	/// </summary>
	const float StopAcceleration = 999.0f;

	/// <summary>
	/// Stops the agent and drops its path but leaves acceleration unchanged, unlike StopMovement.
	/// </summary>
	IEnumerator SetIdling()
	{
		navmeshagent.Stop();
		navmeshagent.ResetPath();

		yield return true;
	}

	/// <summary>
	/// Brakes hard and drops the path, then waits whole fixed steps until Update has counted at
	/// least 0.05 seconds of standing, so later nodes find IsNotWalking true.
	/// </summary>
	IEnumerator StopMovement()
	{
		navmeshagent.acceleration = StopAcceleration;
		navmeshagent.Stop();
		navmeshagent.ResetPath();

		float minNotWalkingSecs = 0.05f;
		while (_InGameNotWalking < minNotWalkingSecs)
		{
			yield return new WaitForFixedUpdate();
		}

		yield return true;
	}

	IEnumerator SetWalkingMode()
	{
		navmeshagent.acceleration = _InGameStdAccel;
		navmeshagent.speed = self.WalkSpeed;

		yield return true;
	}

	IEnumerator SetRunningMode()
	{
		navmeshagent.acceleration = _InGameStdAccel;
		navmeshagent.speed = self.RunSpeed;

		yield return true;
	}

	IEnumerator IsHoldIdle()
	{
		yield return _InGameIdleState == State.HOLD;
	}

	/// <summary>
	/// Checks whether the controller holds any non-null echo triggers; DetermineToInvestigate then
	/// walks the same list.
	/// </summary>
	IEnumerator GetNewSound()
	{
		if (self._InGameEchoTriggers == null)
		{
			yield return false;
		}
		else
		{
			EchoEmitter[] valEchoTrig = self._InGameEchoTriggers.Where(x => x != null).ToArray();
			if (valEchoTrig.Length == 0)
			{
				yield return false;
			}
		}

		yield return true;
	}

	IEnumerator IsInvestigating()
	{
		yield return _InGameMarked ? true : false;
	}

	/// <summary>
	/// Plays the alert voice, subject to PlayVoice's spacing; PathToMarked after it sends the agent
	/// to the point DetermineToInvestigate marked.
	/// </summary>
	IEnumerator GoToNewSound()
	{
		print("GoToNewSound");
		PlayVoice(SoundChangedAlert);
		yield return true;
	}

	bool HasReachedInvestigatePoint()
	{
		return IsNotWalking();
	}

	/// <summary>
	/// Starts the lost countdown and faces front, running SetLookToFrontDirection inline with one
	/// MoveNext, which executes its body up to its only yield.
	/// </summary>
	IEnumerator JustReachedInvestigatePoint()
	{
		print("JustReachedInvestigatePoint");
		_InGameTimeout = LostTimeout;
		SetLookToFrontDirection().MoveNext();
		yield return true;
	}

	/// <summary>
	/// Measures standing time rather than _InGameTimeout: with LostTimeout 5, it passes once the
	/// agent has stood for more than 5 seconds.
	/// </summary>
	IEnumerator HasTimeout()
	{
		yield return _InGameNotWalking > LostTimeout ? true : false;
	}

	/// <summary>
	/// With the defaults 2 and 5, true for standing times strictly between 2 and 5 seconds;
	/// PlayVoice's spacing limits how often SayLost sounds in that window.
	/// </summary>
	bool IsTimeoutLow()
	{
		return _InGameNotWalking > TimeoutLowTalk && _InGameNotWalking < LostTimeout ? true : false;
	}

	IEnumerator SayLost()
	{
		PlayVoice(SoundLost);
		yield return true;
	}

	IEnumerator IsChasingPlayer()
	{
		yield return _InGameChasingPlayer;
	}

	IEnumerator IsNotChasingPlayer()
	{
		yield return !_InGameChasingPlayer;
	}

	bool IsForceFoundPlayer()
	{
		return ForceFoundPlayer;
	}

	IEnumerator IsForceFoundPlayerE()
	{
		yield return ForceFoundPlayer;
	}

	IEnumerator IsNotForceFoundPlayer()
	{
		yield return !ForceFoundPlayer;
	}

	/// <summary>
	/// Ends an investigation or chase: the idle state becomes AfterAlert, the mark and chase flags
	/// are cleared, and patrolling resumes from the waypoint closest to the enemy.
	/// </summary>
	IEnumerator CancelInvestigate()
	{
		print("CancelInvestigate");
		Analytic.LogEvent("Enemy:CancelInvestigate", transform.position);
		_InGameIdleState = AfterAlert;
		_InGameLastMarkedPt = _InGameMarkedPt;
		_InGameMarked = false;
		_InGameChasingPlayer = false;
		_InGameToRestartPath = true; // indicates current pathfinding is outdated
		yield return true;
	}

	/// <summary>
	/// Runs the cheap tests first and the raycast last. The player must not be cheat-invisible and
	/// must be visible enough, within SightRange of the eye and within FOVDeg of the look
	/// direction. It must also be outside every ignore area, and the first collider hit from the
	/// eye must belong to the player object itself.
	/// </summary>
	bool SeePlayerUpdate()
	{
		if (IsPlayerInvisible())
		{
			return false;
		}

		if (_InGamePlayerVisibility.mIntensity < PlayerMinVisible) // must not be too invisible
		{
			return false;
		}

		Vector3 direction = _InGamePlayer.transform.position - _InGameHeadPos;
		if (direction.magnitude > SightRange) // must be in range
		{
			return false;
		}
		// Both vectors are normalised because the look direction is not unit length after the
		// clamp in LookTargetTurnUpdate; a dot of 0.8 gives about 36.9 degrees, inside the default
		// 45.
		float DotP = Vector3.Dot(_InGameLookDir.normalized, direction.normalized); // must be in FOV
		float deg = Mathf.Rad2Deg * Mathf.Acos(DotP);
		if (deg > FOVDeg)
		{
			return false;
		}

		// must be outside of ignore area
		foreach (EnemyIgnoreAreaTrigger Ignore in _InGameIgnoreAreas)
		{
			if (Ignore._InGamePlayerIsInside)
			{
				return false;
			}
		}

		_InGameRay = new Ray(_InGameHeadPos, direction.normalized);
		RaycastHit hit;
		_InGameRayHit = null;
		if (!Physics.Raycast(_InGameRay, out hit))
		{
			return false; // must not have no obstacles
		}

		// The hit transform must be the player's own, so a hit on a child object's collider counts
		// as something in between.
		_InGameRayHit = (hit.transform).gameObject;
		if (_InGameRayHit != _InGamePlayer)
		{
			return false; // must not be something in between
		}

		return true;
	}

	IEnumerator SeenPlayerE()
	{
		yield return _InGameSeenPlayer;
	}

	/// <summary>
	/// Begins a chase with either the rage motion or the found voice, not both; the chase branch,
	/// which sits higher in the tree, reads the flag set here.
	/// </summary>
	IEnumerator StartChasePlayer()
	{
		if (RageBeforeChase)
		{
			self.MotionRageTrigger();
		}
		else
		{
			PlayVoice(SoundFound);
		}
		_InGameChasingPlayer = true;
		Analytic.LogEvent("Enemy:ChasePlayerTrigger", transform.position);
		yield return true;
	}

	/// <summary>
	/// Marks the player's current position each time the chase branch sees the player, so
	/// PathToMarked follows them.
	/// </summary>
	IEnumerator MarkPlayer()
	{
		_InGameMarkedPt = _InGamePlayer.transform.position + MarkPtOffset;
		_InGameMarked = true;
		yield return true;
	}

	/// <summary>
	/// Looks for echo emitters within HitRadius of the enemy whose own Range also reaches the
	/// player.
	/// </summary>
	IEnumerator IsHearPlayerAtHitRange()
	{
		float hitRadiusSq = HitRadius * HitRadius;
		if ((_InGamePlayer.transform.position - transform.position).sqrMagnitude > hitRadiusSq)
		{
			yield return false;
		}

		var echoclose = self._InGameEchoTriggers
			.Where(x => (x.gameObject.transform.position - transform.position).sqrMagnitude < hitRadiusSq);
		echoclose = echoclose.Where(x => (x.gameObject.transform.position - _InGamePlayer.transform.position).sqrMagnitude < x.Range * x.Range);
		var playerclose = echoclose.ToArray();
		
		if (playerclose.Length > 0)
		{
			yield return true;
		}
		else
		{
			yield return false;
		}
	}
	
	/// <summary>
	/// Ends the game with a loss when the kill conditions hold: the game is still running, the
	/// player is not cheat-invisible, within HitRadius and visible enough, and, with
	/// StricterKillCondition, currently seen.
	/// </summary>
	IEnumerator TryHitPlayer()
	{
		if (IsGameEnd())
		{
			yield return false;
		}

		if (_InGamePlayerLogic.CheatInvisible)
		{
			yield return false;
		}

		// Uses full 3D distance; with HitRadius 1, a player 0.9 units away qualifies.
		float dist = Vector3.Distance(transform.position, _InGamePlayer.transform.position);

		if (dist > HitRadius)
		{
			yield return false;
		}

		if (_InGamePlayerVisibility.mIntensity < PlayerMinVisible)
		{
			yield return false;
		}

		if (StricterKillCondition && !_InGameSeenPlayer)
		{
			yield return false;
		}

		Analytic.LogEvent("Enemy:KilledPlayer", transform.position);
		print("GameOver!");
		_InGamePlayerLogic.GameLose(gameObject);
		yield return true;
	}

	/// <summary>
	/// Requests a new path only when the current path end has drifted from the marked point,
	/// comparing squared distance with PathfindingRefreshRadius; for 2, a drift beyond about 1.41
	/// units re-plans.
	/// </summary>
	IEnumerator PathToMarked()
	{
		if ((navmeshagent.pathEndPosition - _InGameMarkedPt).sqrMagnitude > PathfindingRefreshRadius)
		{
			navmeshagent.SetDestination(_InGameMarkedPt);
		}
		yield return true;
	}

	bool IsPlayerInvisible()
	{
		return _InGamePlayerLogic.CheatInvisible;
	}

	IEnumerator IsPlayerInvisibleE()
	{
		yield return IsPlayerInvisible();
	}

	IEnumerator IsPlayerNotInvisible()
	{
		yield return !IsPlayerInvisible();
	}

	IEnumerator IsToIdle()
	{
		yield return _InGameIdleState == State.IDLE;
	}

	IEnumerator IsInsideValidArea()
	{
		yield return _InGameInValidArea;
	}
	
	/// <summary>
	/// Detects a rising edge: true only when curr is true and differed last tick, logging the named
	/// analytics event when a name is given. prev false and curr true gives true; true and true
	/// gives false.
	/// </summary>
	bool IsTriggeredTrue(bool curr, bool prev, string logName)
	{
		if (curr && (prev != curr))
		{
			if (logName.Length > 0)
			{
				Analytic.LogEvent(logName, transform.position);
			}
			return true;
		}
		return false;
	}

	bool IsTriggeredTrue(bool curr, bool prev)
	{
		return IsTriggeredTrue(curr, prev, string.Empty);
	}

	IEnumerator IsTriggeredEnterBlockArea()
	{
		yield return IsTriggeredTrue(_InGameInBlockArea, _InGameInBlockAreaPrev, "Enemy:EnterBlockArea");
	}

	IEnumerator IsTriggeredEnterStopArea()
	{
		yield return IsTriggeredTrue(_InGameAtStopArea, _InGameAtStopAreaPrev, "Enemy:EnterStopArea");
	}

	/// <summary>
	/// Passes negated flags, so the edge fires on leaving the valid area instead of entering it.
	/// </summary>
	IEnumerator IsTriggeredOutOfArea()
	{
		yield return IsTriggeredTrue(!_InGameInValidArea, !_InGameInValidAreaPrev, "Enemy:TriggerOutOfArea");
	}

	/// <summary>
	/// Moves the agent back from the recorded hit point by one agent radius along the ray it
	/// travelled, placing it just clear of the stop area.
	/// </summary>
	IEnumerator ResolveStopAreaCollide()
	{
		if (!_InGameBlockedHit)
		{
			yield return false;
		}

		Vector3 newpt = _InGameBlockedHitPt.point - _InGameBlockedHitRay.direction * navmeshagent.radius;
		print(string.Format("ResolveStopAreaCollide teleport:{0} hitpt:{1}, dir:{2}, r:{3}", newpt, _InGameBlockedHitPt.point, _InGameBlockedHitRay.direction, navmeshagent.radius));
		navmeshagent.Warp(newpt);
		yield return true;
	}

	/// <summary>
	/// Casts only against the given collider and reaches 10% beyond dist.
	/// </summary>
	bool FindBlockerHit(ref RaycastHit hit, Collider cc, Ray ray, float dist)
	{
		return cc.Raycast(ray, out hit, dist * 1.1f);
	}

	/// <summary>
	/// Casts from the controller's older recorded position toward the current one, using the
	/// distance moved since then as range, so only a collider crossed in that step is hit.
	/// </summary>
	void FindBlockerHit(Collider cc)
	{
		Vector3 velo = transform.position - self._InGameLastLastPos;
		float speed = velo.magnitude;
		_InGameBlockedHitRay = new Ray(self._InGameLastLastPos, velo.normalized);
		_InGameBlockedHit = FindBlockerHit(ref _InGameBlockedHitPt, cc, _InGameBlockedHitRay, speed);
	}
	
	bool IsInsideBlockedArea()
	{
		return _InGameInBlockArea;
	}

	IEnumerator IsInsideBlockedAreaE()
	{
		yield return IsInsideBlockedArea();
	}

	IEnumerator IsNotInsideBlockedAreaE()
	{
		yield return !IsInsideBlockedArea();
	}

	bool IsFoundStoppage()
	{
		return _InGameAtStopArea;
	}

	IEnumerator IsFoundStoppageE()
	{
		yield return IsFoundStoppage();
	}

	IEnumerator IsNotFoundStoppageE()
	{
		yield return !IsFoundStoppage();
	}

	/// <summary>
	/// Calls the controller's one-off motion for the area animation and returns false for
	/// animations with none; FINALIDLE also snaps the enemy to the area's position and rotation.
	/// </summary>
	bool TriggerIdleAnim(IdleState anim)
	{
		switch (anim)
		{
		case IdleState.ATTACKGLASS:
			self.MotionAttackGlass();
			break;
		case IdleState.CAGE:
			self.MotionCageTrigger();
			break;
		case IdleState.WOODBLOCK:
			self.MotionWoodBlockTrigger();
			break;
		case IdleState.FINALIDLE:
			self.MotionFinalIdle();
			navmeshagent.Warp(_InGameHitBlockArea.Area.transform.position);
			transform.rotation = _InGameHitBlockArea.Area.transform.rotation;
			break;
		default:
			return false;
		}
		return true;
	}

	IEnumerator EnterBlockAreaAnimE()
	{
		yield return TriggerIdleAnim(_InGameHitBlockArea.Anim);
	}

	/// <summary>
	/// Sets the controller's lasting flag for the area animation; the other animations have none
	/// and return false.
	/// </summary>
	bool SetIdleAnimState(IdleState anim)
	{
		switch (anim)
		{
		case IdleState.ATTACKGLASS:
			self.AtkGlassState = true;
			break;
		case IdleState.CAGE:
			self.CageState = true;
			break;
		case IdleState.WOODBLOCK:
			self.WoodBlockState = true;
			break;
		default:
			return false;
		}
		return true;
	}

	IEnumerator SetBlockAreaStateE()
	{
		yield return SetIdleAnimState(_InGameHitBlockArea.Anim);
	}

	IEnumerator IsRaging()
	{
		yield return self.MotionIsRage();
	}

	IEnumerator IsKillingPlayer()
	{
		yield return self._InGameIsKillingPlayer;
	}

	IEnumerator IsFinalIdle()
	{
		yield return self.MotionIsFinalIdle();
	}

	/// <summary>
	/// Rolls once for each non-null emitter outside every ignore area and marks the first whose
	/// random value falls under the curve's probability at its distance. A curve value of 0.3 at 10
	/// units marks that sound about three times in ten.
	/// </summary>
	IEnumerator DetermineToInvestigate()
	{
		foreach (EchoEmitter e in self._InGameEchoTriggers)
		{
			if (e == null)
				continue;

			bool foundignore = false;
			foreach (EnemyIgnoreAreaTrigger ig in _InGameIgnoreAreas)
			{
				// Uses the ignore collider's bounds here, while the sight check uses the trigger's
				// own player-inside flag.
				if (ig.collider.bounds.Contains(e.transform.position))
				{
					foundignore = true;
					break;
				}
			}
			if (foundignore)
				continue;

			Vector3 delta = e.transform.position - transform.position;
			float dist = delta.magnitude;
			float p = DistanceInvestigateProbability.Evaluate(dist);
			float r = Random.value;
			if (r < p)
			{
				_InGameMarkedPt = e.transform.position + MarkPtOffset;
				_InGameMarked = true;
				Analytic.LogEvent("Enemy:Investigate:From", transform.position);
				Analytic.LogEvent("Enemy:Investigate:To", e.transform.position);
				yield return true;
			}
		}
		yield return false;
	}
	#endregion ismethod

	/// <summary>
	/// Builds the tree fresh and hands it to the machine. The root lists branches in priority
	/// order: kill in progress, rage or final idle, entering stop or block areas, and leaving the
	/// valid area. Then come hitting the player, continuing a chase, starting one, reacting to new
	/// sounds and continuing an investigation, followed by idle, hold, and finally waypoint patrol.
	/// </summary>
	void StartBehaviourTree()
	{
		// Resetting the idle state and look direction here makes each re-enable start from the
		// configured state.
		_InGameIdleState = StartState;
		_InGameLookDir = transform.TransformDirection(Vector3.forward); // setting vector3.forward will start the enemy to face towards us
		_InGameTargetDir = _InGameLookDir;

		// Func nodes wrap the coroutine methods above, and TriggerOn nodes pair a plain bool check
		// with the coroutine it guards, such as IsNotWalking with EnterBlockAreaAnimE.
		root = BehaviourMch.Selector(
			BehaviourMch.Func(IsKillingPlayer),
			
			BehaviourMch.Sequence(
				BehaviourMch.Selector(BehaviourMch.Func(IsRaging), BehaviourMch.Func(IsFinalIdle)),
				BehaviourMch.Selector(BehaviourMch.Func(TryHitPlayer), BehaviourMch.Func(SetIdling))
			),

			BehaviourMch.Sequence(
				BehaviourMch.Selector(
					BehaviourMch.Func(IsTriggeredEnterStopArea),
					BehaviourMch.Func(IsTriggeredEnterBlockArea)),

				BehaviourMch.Func(StopMovement),
				BehaviourMch.Func(EnterBlockAreaAnimE),
				BehaviourMch.Func(SetBlockAreaStateE)
			),

			BehaviourMch.Sequence(
				BehaviourMch.Func(IsTriggeredOutOfArea),
				BehaviourMch.Func(StopMovement)
			),

			BehaviourMch.Sequence(
				// first check routine
				BehaviourMch.Func(TryHitPlayer)
			),

			BehaviourMch.Sequence(
				BehaviourMch.Func(IsPlayerNotInvisible),
				BehaviourMch.Func(IsChasingPlayer),

				BehaviourMch.Sequence(
					BehaviourMch.Func(IsInsideValidArea),

					BehaviourMch.Selector(
						BehaviourMch.Func(TryHitPlayer), // the goal state is to hit player anyway

						// when player is in no valid area but leave us stepping continue path nontheless
						BehaviourMch.Sequence(
							BehaviourMch.Func(IsFoundStoppageE),
							BehaviourMch.TriggerOn(IsNotWalking, EnterBlockAreaAnimE),
							BehaviourMch.Func(SetBlockAreaStateE),
							BehaviourMch.EmptyNode()
						),

						// reset path following player, same as above actually
						BehaviourMch.Sequence(
							BehaviourMch.Selector(BehaviourMch.Func(SeenPlayerE), BehaviourMch.Func(IsForceFoundPlayerE)),
							BehaviourMch.Sequence(
								BehaviourMch.Func(MarkPlayer),
								BehaviourMch.Func(SetRunningMode),
								BehaviourMch.Func(PathToMarked),
								BehaviourMch.Delegate(BehaviourMch.DelegateAlwaysRunAndPass,
									BehaviourMch.Sequence(
										BehaviourMch.Func(IsInsideBlockedAreaE),
										BehaviourMch.TriggerOn(IsNotWalking, EnterBlockAreaAnimE),
										BehaviourMch.Func(SetBlockAreaStateE)
									)
								)
							)
						)
					)
				)
			),

			BehaviourMch.Sequence(
				BehaviourMch.Func(SeenPlayerE),
				BehaviourMch.Func(StartChasePlayer)     // start to hunt the player down (invalidates investigation)
			),

			BehaviourMch.TriggerOn(IsForceFoundPlayer, StartChasePlayer),

			BehaviourMch.Sequence(
				BehaviourMch.Func(GetNewSound), // if this returns false it'll go the remaining checks, else go back to investigate
				BehaviourMch.Func(IsInsideValidArea),	// if I see the object in wrong areas, don't investigate
				BehaviourMch.Func(SetWalkingMode),
				BehaviourMch.Func(DetermineToInvestigate),
				BehaviourMch.Func(GoToNewSound),
				BehaviourMch.Func(PathToMarked)
			),

			BehaviourMch.Sequence(
				BehaviourMch.Func(IsInvestigating),
				BehaviourMch.Delegate(BehaviourMch.DelegateAlwaysRunAndPass,
					BehaviourMch.Sequence(
						BehaviourMch.Selector(
							BehaviourMch.TriggerOn(
								HasReachedInvestigatePoint,
								JustReachedInvestigatePoint
							),
							BehaviourMch.Trigger(
								IsFoundStoppage,
								BehaviourMch.Sequence(
									BehaviourMch.Func(StopMovement),
									BehaviourMch.Func(JustReachedInvestigatePoint)
								),
								BehaviourMch.EmptyNode()
							)
						),
						BehaviourMch.Delegate(BehaviourMch.DelegateAlwaysRunAndPass,
							BehaviourMch.TriggerOn(IsTimeoutLow, SayLost)
						),
						BehaviourMch.Func(HasTimeout),
						BehaviourMch.Func(CancelInvestigate)
					)
				)
			),

			BehaviourMch.Func(IsToIdle),
			
			BehaviourMch.Sequence(
				BehaviourMch.Func(IsHoldIdle),
				BehaviourMch.Delegate(BehaviourMch.DelegateAlwaysRunAndPass,
					BehaviourMch.Selector(
						BehaviourMch.Sequence(
							BehaviourMch.Func(IsNotAtHoldPoint),
							BehaviourMch.Delegate(BehaviourMch.DelegateAlwaysRunAndPass,
								BehaviourMch.Sequence(
									BehaviourMch.Func(SetLookToFrontDirection),
									BehaviourMch.Func(IsNotGoingToHoldPoint),
									BehaviourMch.Func(GoToHoldPoint)
								)
							)
						),

						BehaviourMch.Trigger(
							IsAtHoldPoint,
							BehaviourMch.Sequence(
								BehaviourMch.Func(IsHoldIdle),
								BehaviourMch.Func(SetIdling)
							),
							BehaviourMch.EmptyNode()
						)
					)
				)
			),

			// go to waypoints
			BehaviourMch.Sequence(
				BehaviourMch.Func(SetLookToFrontDirection),				
				
				BehaviourMch.Selector(
					BehaviourMch.Func(IsNotWalkingE),
					BehaviourMch.Func(IsTriggeredEnterStopArea)
				),

				BehaviourMch.Func(HasWaypointsE),
				BehaviourMch.Func(SetWalkingMode),
				// next destination
				BehaviourMch.Func(SetWaypointPath)
			),
			BehaviourMch.EmptyNode() // if this doesn't exists then the tree fails entirely to Selector
		);

		// IsAIMchContinue is passed as the guard; it is where the sight, area and block state read
		// by the nodes gets refreshed.
		behaviourMachine.RunMachine(root, IsAIMchContinue);
	}
	
	/// <summary>
	/// When the object is selected, draws the target and look rays from the eye, the sight frustum,
	/// the hit radius, the marked point, the blocked hit, echo ranges and the agent's path; null
	/// references from state not yet set in the editor are swallowed.
	/// </summary>
	private void OnDrawGizmosSelected()
	{
		if (!enabled)
		{
			return; // not initialized for obvious reasons
		}

		try
		{
			Gizmos.color = Color.Lerp(Color.cyan, Color.clear, 0.5f);

			Gizmos.color = Color.Lerp(Color.magenta, Color.clear, 0.5f);
			Gizmos.DrawRay(_InGameHeadPos, _InGameTargetDir);

			Gizmos.color = Color.Lerp(Color.cyan, Color.clear, 0.5f);
			Gizmos.DrawRay(_InGameHeadPos, _InGameLookDir);

			// draw fov
			Matrix4x4 old = Gizmos.matrix;
			// Places the frustum at the eye facing the look direction; the old matrix is restored
			// so later gizmos are unaffected.
			Gizmos.matrix = Matrix4x4.TRS(_InGameHeadPos, Quaternion.LookRotation(_InGameLookDir), Vector3.one);
			Gizmos.DrawFrustum(Vector3.zero, FOVDeg, SightRange, 0.5f, 1f);
			Gizmos.matrix = old;

			Gizmos.color = Color.Lerp(Color.magenta, Color.clear, 0.5f);
			Gizmos.DrawWireSphere(transform.position, HitRadius);

			if (_InGameMarked)
			{
				Gizmos.DrawCube(_InGameMarkedPt, new Vector3(1.0f, 1.0f, 1.0f));
			}

			Gizmos.color = Color.red;
			try { Gizmos.DrawRay(_InGameBlockedHitRay); } catch (System.NullReferenceException) {} // editor thing
			if (_InGameBlockedHit)
			{
				Gizmos.DrawSphere(_InGameBlockedHitPt.point, 0.1f);
			}
			
			Gizmos.color = Color.Lerp(Color.magenta, Color.clear, 0.5f);
			try
			{
				foreach (EchoEmitter e in self._InGameEchoTriggers)
				{
					try
					{ // editor issue
						if (e == null)
							continue;
						Gizmos.DrawSphere(e.transform.position, e.Range);
					}
					catch (System.NullReferenceException) {}
				}				
			}
			catch (System.NullReferenceException) {}

			Gizmos.color = Color.Lerp(Color.green, Color.clear, 0.5f);
			if (navmeshagent.hasPath && (navmeshagent.path.corners.Length >= 2))
			{
				Vector3 front = navmeshagent.path.corners[1];
				Gizmos.DrawLine(transform.position, front);
				Gizmos.DrawCube(front, new Vector3(0.2f, 0.2f, 0.2f));
			}
			foreach (Vector3 c in navmeshagent.path.corners)
			{
				Gizmos.DrawCube(c, new Vector3(0.1f, 0.1f, 0.1f));
			}

			Gizmos.color = Color.green;
			try { Gizmos.DrawRay(_InGameFrontRay);} catch (System.NullReferenceException) {} // editor thing
		}
		catch (System.NullReferenceException) {} // editor thing
		catch (UnassignedReferenceException) {}
	}

	/// <summary>
	/// In debug builds, lists the controller's current echo triggers and shows whether the player
	/// is seen, in an area starting 500 pixels from the left.
	/// </summary>
	void OnGUI()
	{
		if (Debug.isDebugBuild)
		{
			GUILayout.BeginArea(new Rect(500, 10, Screen.width, Screen.height));
			foreach (EchoEmitter e in self._InGameEchoTriggers)
			{
				if (e != null)
				{
					GUILayout.Label(e.ToString());
				}
			}
			if (_InGameSeenPlayer)
			{
				GUILayout.Label("Enemy saw you");
			}
			GUILayout.EndArea();
		}
	}

	/// <summary>
	/// True when any ignore trigger lists the object among those inside it.
	/// </summary>
	private bool IsObjectInsideIgnoreArea(GameObject obj)
	{
		foreach (EnemyIgnoreAreaTrigger ignore in _InGameIgnoreAreas)
		{
			if (ignore.ObjectsInside.Contains(obj))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Spawns an echo sound object at the enemy with VoiceRange and EchoColor only when the
	/// two-second spacing has run out; calls in between are dropped without queuing, and failures
	/// are logged.
	/// </summary>
	private void PlayVoice(AudioClip clip)
	{
		try
		{
			if (_InGameLastVoice < 0.0f)
			{
				SoundEffectCreator.CreateSoundEffectEchoObject(true, transform.position, clip, 1.0f, VoiceRange, false, EchoColor, gameObject);
				_InGameLastVoice = 2.0f;
			}
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
		}
	}
}
