using UnityEngine;

public class TriggerDetect : MonoBehaviour {
	

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// Logs the name of the object owning the entering collider's rigidbody.
	/// </summary>
	void OnControllerColliderEnter( Collider c ) {
		print ( c.attachedRigidbody.gameObject.name + " entered" );
	}
}
