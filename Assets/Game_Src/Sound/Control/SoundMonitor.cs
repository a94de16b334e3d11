using UnityEngine;

/// <summary>
/// Every callback here is empty, so attaching this component changes nothing.
/// </summary>
public class SoundMonitor : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	void OnGUI() {
	}
}
