using UnityEngine;

public class LookAtTargetScript : MonoBehaviour {
	
	public GameObject Player;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (gameObject.activeSelf) {
			// Aims at the player's position flattened to y = 0.
			Vector3 cachedPlayerPos = new Vector3(Player.transform.position.x, 0.0f, Player.transform.position.z);
			gameObject.transform.LookAt(cachedPlayerPos);
		}
	}
}
