/*
 * While active, grows an echo radius from 0 toward EchoRange at PulseSpeed units per second and
 * passes it to EchoLogic.EchoAreaActivate every frame. A non-negative Duration switches it off
 * after that many seconds. Player interaction toggles it on and off.
 */
using UnityEngine;

[RequireComponent(typeof(EchoEmitter))]
public class EchoSource : MonoBehaviour {
	public float EchoRange = 2.0f;
	public bool IsActive = true;
	/// <summary>
	/// A negative value means active forever.
	/// </summary>
	public float Duration = -1.0f;
	public float PulseSpeed = 2.0f;
	public Color EchoColor = Color.white;
	private float mCurEchoRange;
	private float mCurEchoRangeSq;
	private float mCurDuration;
	private bool mIsForever;
	// Use this for initialization
	private EchoEmitter echoemitter;
	void Start () {
		mCurEchoRange = 0.0f;
		mCurDuration = Duration;
		mIsForever = (Duration < 0.0f);
		try {
			echoemitter = this.GetComponent<EchoEmitter>();
			echoemitter.Range = 0.0f;
		} catch (System.Exception e) {
			Debug.LogException(e);
		}
	}
	
	// Update is called once per frame
	void Update () {
		float deltaTime = Time.deltaTime;
		if (IsActive) {
			if (mCurEchoRange < EchoRange) {
				// With the defaults, a range of 2 at a speed of 2 per second, the full range is
				// reached after 1 second.
				mCurEchoRange += PulseSpeed * deltaTime;
				if (mCurEchoRange >= EchoRange) {
					mCurEchoRange = EchoRange;
				}
				mCurEchoRangeSq = mCurEchoRange * mCurEchoRange;
			}
			EchoLogic.EchoAreaActivate(this.gameObject, mCurEchoRange, EchoColor);
			if (!mIsForever) {
				mCurDuration -= deltaTime;
				if (mCurDuration <= 0.0f) {
					IsActive = false;
				}
			}
		} else {
			// The reset makes the next activation pulse out from zero.
			mCurEchoRange = 0.0f;
		}
	}
	public void OnPlayerInteract() {
		ToggleActive();
	}
	
	public void ToggleActive() {
		IsActive = !IsActive;
		// Each reactivation restarts the countdown from Duration.
		if (IsActive && !mIsForever) mCurDuration = Duration;
	}
	
	void OnDrawGizmosSelected() {
		Gizmos.color = Color.Lerp(Color.cyan, Color.clear, 0.5f);
		Gizmos.DrawWireSphere(transform.position, EchoRange);
	}
}
