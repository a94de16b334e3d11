using UnityEngine;

public class EchoCollider : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnCollisionEnter (Collision coll) {
		Debug.Log("Entering Collision");
		// One collision can report several contact points, so a single hit may log several name
		// pairs.
		foreach(ContactPoint contact in coll.contacts){
			print("This collider is named: "+ contact.thisCollider.name);
			print("The Other collider is named: " + contact.otherCollider.name);
		}
	}
	
	void OnTriggerEnter (Collider coll) {
		print("This collider is named: " + coll.name);
	}
}
