/*
 * Drives an enemy's Animator and NavMeshAgent. Motion methods set Animator parameters directly,
 * while the public state bools are mirrored into the Animator each fixed step. Update feeds move
 * speed and a time-loop value to the Animator and watches for edges: the Rage state ending, and
 * the agent gaining or losing a path. Those edges fire one-shot callbacks that are cleared after
 * use. Start must run first, because it caches the components that most methods use.
 */
using UnityEngine;
using System.Linq;

[RequireComponent(typeof (Animator))]
[RequireComponent(typeof (NavMeshAgent))]
[RequireComponent(typeof (AnimatorSound))]

public class EnemyController : MonoBehaviour 
{
	/// <summary>
	/// Values with the Motion. prefix are state paths compared through IsName; the others are
	/// Animator parameter names, and each must match the Animator Controller exactly.
	/// </summary>
	const string MoveSpeedTag 		= "MoveSpeed";
	const string TimeLoopTag 		= "TimeLoop";

	const string AnimIdleStateName	= "Motion.Idle";
	const string AnimWalkStateName	= "Motion.Walk";
	const string AnimRunStateName	= "Motion.Run";

	const string ResetToIdleTriggerTag = "ResetTrigger";

	const string LeanStateTag				= "LeanState";
	const string LeanTriggerTag 			= "LeanTrigger";

	const string AttackStateTag				= "AtkGlassState";
	const string AttackGlassTriggerTag 		= "AtkGlassTrigger";

	const string EatTriggerTag				= "EatTrigger";
	const string EatStateTag				= "EatState";

	const string BangHeadTriggerTag 		= "BangHeadTrigger";
	const string BangHeadStateTag			= "BangHeadState";

	const string CryTriggerTag 				= "CryTrigger";
	const string CryStateTag				= "CryState";

	const string CageTriggerTag				= "CageTrigger";
	const string CageStateTag				= "CageState";

	const string WoodBreakTag				= "Motion.WoodAttackBreak";

	const string WoodBlockStateTag			= "WoodBlockState";
	const string WoodBlockTriggerTag		= "WoodBlockTrigger";

	const string FlinchTriggerTag			= "FlinchTrigger";
	const string FlinchTypeTag				= "FlinchType";

	const string RageAnimTag 				= "Motion.Rage";
	const string RageTriggerTag       		= "RageTrigger";

	const string PlayerDeathTag 			= "Motion.PlayerDeath";

	const string FinalIdleTag				= "Motion.FinalIdle";
	const string FinalIdleTriggerTag		= "FinalIdleTrigger";

	const string KillPlayerTriggerTag 		= "EatPlayerTrigger";

	public const int AnimLayer 				= 0;

	private NavMeshAgent navmeshagent;
	private Animator animator;
	private AnimatorSound animcue;

	public float WalkSpeed = 2f;
	public float RunSpeed = 7f;

	#region Animation States
		public bool LeanState;

		public bool AtkGlassState;
		/// <summary>
		/// Each _InGame...Prev field holds the value mirrored on the previous fixed step, so
		/// AnimStateChangeUpdate can detect a false-to-true change.
		/// </summary>
		private bool _InGameAtkGlassStatePrev;

		public bool EatState;
		private bool _InGameEatStatePrev;

		public bool BangHeadState;
		private bool _InGameBangHeadStatePrev;

		public bool CryState;
		private bool _InGameCryStatePrev;

		public bool CageState;
		private bool _InGameCageStatePrev;

		public bool WoodBlockState;

		private bool _InGameAnimIsRage;
		private bool _InGameAnimIsRagePrev;
		
	#endregion

	public int TimeLoopModulus = 6;
	public bool _InGameIsKillingPlayer;

	#region Motion Callbacks
		public delegate void Callback();

		public Callback RageAnimDoneCallback;
		public Callback WoodBlockStartCallback;

		public Callback WoodBreakCallback;
	#endregion

	#region In Game Variable
		public Vector3 _InGameLastPos;
		public Vector3 _InGameLastLastPos;
		public float _InGameMoveSpeed;

		public bool _InGameNavHasPath;
		private bool _InGameNavHasPathPrev;
		public Callback NavFinishedPathCallback;

		public bool ForceTurn;
		public Vector3 ForceTurnEndRotation;
		public float ForceTurnSpeed = 300f;
		
		public bool ChangeColor;
		public Color ChangeColorTarget;
		public float ChangeColorSpeedPerSecs;

		public float _InGameAngleLeft;
		
		public int _InGameEchoTick;
		public EchoEmitter[] _InGameLastEchos = new EchoEmitter[]{};
		public EchoEmitter[] _InGameEchoTriggers = new EchoEmitter[]{};
		public EchoEmitter[] _InGameAllEchoTriggers = new EchoEmitter[]{};
	#endregion

	/// <summary>
	/// Each frame, adds every non-environment emitter whose own Range reaches this enemy to the
	/// accumulated set. Comparing squared distance with Range squared avoids a square root, and
	/// Union keeps each emitter only once.
	/// </summary>
	private void EchoListenUpdate()
	{
		var emitters = EchoMgmt.Emitters;

		var pos = transform.position;
		var emitters2 = emitters.Where(x => x.IsEnvironmentSound == false);
		emitters2 = emitters2.Where(x => (x.transform.position - pos).sqrMagnitude < x.Range*x.Range);
		
		_InGameAllEchoTriggers = _InGameAllEchoTriggers.Union(emitters2).ToArray();
	}

	/// <summary>
	/// Once per fixed step, keeps in _InGameAllEchoTriggers only emitters not yet in
	/// _InGameLastEchos and adds them to that list. For example, All {A,B} with Last {B} gives All
	/// {A} and Last {A,B}. Last keeps every emitter recorded so far.
	/// </summary>
	private void EchoListenTick()
	{
		if (_InGameLastEchos != null) 
		{
			var echos = _InGameAllEchoTriggers.Union(_InGameLastEchos);
			_InGameAllEchoTriggers = echos.Except(_InGameLastEchos).ToArray();
			_InGameLastEchos = echos.ToArray();
		}
		else
		{
			_InGameLastEchos = _InGameAllEchoTriggers.ToArray();
		}
		
		// Echoes owned by this object or tagged Enemy are dropped from the public trigger list,
		// but the tick counter still counts them.
		_InGameEchoTriggers = _InGameAllEchoTriggers.Where(x => x.OwnerID != gameObject).Where(x => !x.CompareTag("Enemy")).ToArray();
		_InGameEchoTick += _InGameAllEchoTriggers.Length;
	}

	/// <summary>
	/// Turns at ForceTurnSpeed degrees per second and clears ForceTurn once within one degree. At
	/// 300 with a 0.02 s frame that is 6 degrees a frame, so a 90 degree turn takes 15 frames.
	/// </summary>
	private void DoForceRotation()
	{
		if (ForceTurn)
		{
			var stopatq = Quaternion.Euler(ForceTurnEndRotation);
			
			_InGameAngleLeft = Quaternion.Angle(stopatq, transform.rotation);
			if (_InGameAngleLeft < 1f) 
			{
				ForceTurn = false;
			}
			else
			{
				transform.rotation = Quaternion.RotateTowards(transform.rotation,stopatq , ForceTurnSpeed * Time.deltaTime);
			}
		}
	}

	public AnimatorStateInfo GetCurrAnim()
	{
		if (animator) return animator.GetCurrentAnimatorStateInfo(AnimLayer);
		return default(AnimatorStateInfo);
	}

	public bool IsCurrMotionName(string name)
	{
		return GetCurrAnim().IsName(name);
	}

	public void MotionLean()
	{
		animator.SetBool(LeanStateTag, true);
	}
	
	public void MotionAttackGlass()
	{
		AtkGlassState = true;
	}

	/// <summary>
	/// Clears every state bool. FixedUpdate sets the mirrored ones back from their public fields on
	/// the next step unless those fields are cleared too.
	/// </summary>
	public void MotionResetVar()
	{
		var names = new string[]{
			LeanStateTag,
			AttackStateTag,
			EatStateTag,
			BangHeadStateTag,
			CryStateTag,
			CageStateTag,
			WoodBlockStateTag,
		};
		foreach (var n in names)
		{
			animator.SetBool(n, false);
		}
	}

	public bool MotionIsIdle()
	{
		return IsCurrMotionName(AnimIdleStateName);
	}
	public bool MotionIsDefault()
	{
		return MotionIsIdle()||MotionIsMoving();
	}
	public bool MotionIsAtkGlass()
	{
		return IsCurrMotionName("Motion.AttackGlass")||IsCurrMotionName("Motion.AttackGlassIdle");
	}
	public bool MotionIsCage()
	{
		return IsCurrMotionName("Motion.CageAnimEnter")||IsCurrMotionName("Motion.CageAnimLoop")||
				IsCurrMotionName("Motion.CageAttack");
	}
	public bool MotionIsMoving()
	{
		return IsCurrMotionName(AnimWalkStateName) || IsCurrMotionName(AnimRunStateName);
	}
	public bool MotionIsKillPlayer()
	{
		return IsCurrMotionName(PlayerDeathTag);
	}
	public void MotionResetToIdle()
	{
		MotionResetVar();
		// Fires the reset trigger only when not already idling, walking or running, so no trigger
		// is left pending in those states.
		if (!MotionIsDefault()) animator.SetTrigger(ResetToIdleTriggerTag);
	}

	public void MotionRageTrigger()
	{
		animator.SetTrigger(RageTriggerTag);
	}
	public void MotionRageTrigger(Callback cb)
	{
		RageAnimDoneCallback += cb;
		MotionRageTrigger();
	}

	public bool MotionIsRage()
	{
		return IsCurrMotionName(RageAnimTag);
	}

	public void MotionFlinchTrigger()
	{
		// Integer Random.Range excludes the upper bound, so FlinchType is 0 or 1.
		animator.SetInteger(FlinchTypeTag, UnityEngine.Random.Range(0,2));
		animator.SetTrigger(FlinchTriggerTag);
	}

	public void MotionCageTrigger()
	{
		animator.SetTrigger(CageTriggerTag);
		animator.SetBool(CageStateTag,true);
	}

	public void MotionWoodBlockTrigger()
	{
		animator.SetTrigger(WoodBlockTriggerTag);
		animator.SetBool(WoodBlockStateTag, true);
	}

	/// <summary>
	/// Marks the kill as in progress, which blocks MotionFinalIdle, and clears every other pending
	/// trigger so none can fire on top of the kill transition.
	/// </summary>
	public void MotionEatPlayerTrigger()
	{
		animator.SetTrigger(KillPlayerTriggerTag);
		_InGameIsKillingPlayer = true;
	
		animator.ResetTrigger(ResetToIdleTriggerTag);
		animator.ResetTrigger(LeanTriggerTag);
		animator.ResetTrigger(AttackGlassTriggerTag);
		animator.ResetTrigger(EatTriggerTag);
		animator.ResetTrigger(BangHeadTriggerTag);
		animator.ResetTrigger(CryTriggerTag);
		animator.ResetTrigger(CageTriggerTag);
		animator.ResetTrigger(WoodBlockTriggerTag);
		animator.ResetTrigger(FlinchTriggerTag);
		animator.ResetTrigger(RageTriggerTag);
		animator.ResetTrigger(FinalIdleTriggerTag);
	}

	public void MotionWoodBreak()
	{
		animator.SetBool(WoodBlockStateTag, false);
	}

	public void MotionFinalIdle()
	{
		if (!_InGameIsKillingPlayer) animator.SetTrigger(FinalIdleTriggerTag);
	}

	public bool MotionIsFinalIdle()
	{
		return IsCurrMotionName(FinalIdleTag);
	}

	public void MotionWoodBreak(Callback cb)
	{
		WoodBreakCallback += cb;
		MotionWoodBreak();
	}

	public bool MotionIsWoodBlock()
	{
		return IsCurrMotionName("Motion.WoodAnimEnter")||IsCurrMotionName("Motion.WoodAttackLoop")||
				IsCurrMotionName(WoodBreakTag);
	}

	/// <summary>
	/// Cue methods run their queued callback once and clear it; PlayerDeathCue instead messages the
	/// object tagged Player, if one exists.
	/// </summary>
	public void WoodBreakCue()
	{
		SendCallbackAndClear(ref WoodBreakCallback);
	}
	public void WoodBlockStartCue()
	{
		SendCallbackAndClear(ref WoodBlockStartCallback);
	}
	public void PlayerDeathCue()
	{
		print (transform.position+" PlayerDeathCue");
		
		var player = GameObject.FindGameObjectWithTag("Player");
		if (player) player.SendMessage("PlayerEatenCall");
	}

	/// <summary>
	/// Writes curr to the bool every call but fires the trigger only when prev is false and curr is
	/// true; the next call with both true does not fire it.
	/// </summary>
	private void AnimStateChangeUpdate(bool curr, ref bool prev, string statetag, string triggertag)
	{
		animator.SetBool(statetag, curr);
		if (curr && curr != prev)
		{
			animator.SetTrigger(triggertag);
		}
		prev = curr;
	}

	/// <summary>
	/// Clears after invoking so each callback runs only once; anything added to the same delegate
	/// during the call is cleared with it.
	/// </summary>
	private void SendCallbackAndClear(ref Callback cb)
	{
		if (cb != null)
		{
			cb();
			cb = null;
		}
	}

	public void WalkTo(Vector3 pos)
	{
		navmeshagent.speed = WalkSpeed;
		navmeshagent.SetDestination(pos);
	}
	
	public void RunTo(Vector3 pos)
	{
		navmeshagent.speed = RunSpeed;
		navmeshagent.SetDestination(pos);
	}

	/// <summary>
	/// cb fires once, when Update sees the agent's hasPath go from true to false.
	/// </summary>
	public void RunTo(Vector3 pos, Callback cb)
	{
		NavFinishedPathCallback += cb;
		RunTo(pos);
	}

	public void TurnTo(Vector3 eulerAngle)
	{
		ForceTurn = true;
		ForceTurnEndRotation = eulerAngle;
	}
	public void TurnTo(Quaternion angleq)
	{
		ForceTurn = true;
		ForceTurnEndRotation = angleq.eulerAngles;
	}

	/// <summary>
	/// Caches the required components; Start also calls this, so it runs at runtime as well as on
	/// an editor reset.
	/// </summary>
	void Reset()
	{
		navmeshagent = GetComponent<NavMeshAgent>();
		animator = GetComponent<Animator>();

		animcue = GetComponent<AnimatorSound>();
	}
	// Use this for initialization
	void Start () {
		Reset();
		
		// Seeding the last position keeps the first frame's MoveSpeed from measuring the distance
		// from the origin.
		_InGameLastPos = transform.position;
	}
	void FixedUpdate()
	{
		EchoListenTick();

		AnimStateChangeUpdate(AtkGlassState, 
			ref _InGameAtkGlassStatePrev, 
			AttackStateTag, AttackGlassTriggerTag);
		AnimStateChangeUpdate(EatState, 
			ref _InGameEatStatePrev, 
			EatStateTag, EatTriggerTag);

		AnimStateChangeUpdate(BangHeadState, 
			ref _InGameBangHeadStatePrev, 
			BangHeadStateTag, BangHeadTriggerTag);
		AnimStateChangeUpdate(CryState, 
			ref _InGameCryStatePrev, 
			CryStateTag, CryTriggerTag);
		AnimStateChangeUpdate(CageState, 
			ref _InGameCageStatePrev, 
			CageStateTag, CageTriggerTag);

	}
	void LateUpdate () 
	{

	}
	
	void Update () {
		EchoListenUpdate();

		// Whole seconds modulo TimeLoopModulus: at 13.7 s with 6, 13 % 6 gives 1.
		animator.SetInteger(TimeLoopTag, (int)Time.time % TimeLoopModulus);
		// Speed from the distance moved since the last frame: 0.1 units in 0.02 s gives 5.
		_InGameMoveSpeed = (_InGameLastPos-transform.position).magnitude/Time.deltaTime;
		animator.SetFloat(MoveSpeedTag, _InGameMoveSpeed);

		_InGameLastLastPos = _InGameLastPos;
		_InGameLastPos = transform.position;

		_InGameAnimIsRagePrev = _InGameAnimIsRage;
		_InGameAnimIsRage = MotionIsRage();
		// Rage has ended on the first frame the Rage state is not current after it was current the
		// frame before.
		if (!_InGameAnimIsRage && _InGameAnimIsRagePrev != _InGameAnimIsRage)
		{
			print (transform.position+" RageAnimDone");
			SendCallbackAndClear(ref RageAnimDoneCallback);
		}

		_InGameNavHasPathPrev = _InGameNavHasPath;
		_InGameNavHasPath = navmeshagent.hasPath;
		// Gaining a path resets the motion to idle; losing it fires the one-shot path callback.
		if (_InGameNavHasPathPrev != _InGameNavHasPath)
		{
			if (_InGameNavHasPath)
			{
				MotionResetToIdle();
			}
			else
			{
				SendCallbackAndClear(ref NavFinishedPathCallback);
			}
		}

		DoForceRotation();
	}
}
