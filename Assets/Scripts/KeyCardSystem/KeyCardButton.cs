using UnityEngine;

public class KeyCardButton : MonoBehaviour {

	public delegate void Callback();
	public Callback OnObjectInViewCallback;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Forwards the view event to the subscriber. Nothing happens when none is set.
	/// </summary>
	private void OnObjectInView() {
		if (OnObjectInViewCallback != null) {
			OnObjectInViewCallback();
		}
	}
}
