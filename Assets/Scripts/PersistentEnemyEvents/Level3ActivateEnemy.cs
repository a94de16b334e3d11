/*
 * On player entry or a direct call, switches on the enemy's AI, zeroes a shader value on its first
 * child mesh material and removes the trigger.
 */
using UnityEngine;

public class Level3ActivateEnemy : MonoBehaviour {

	public GameObject Enemy;

	void OnTriggerEnter(Collider other) {
		if (other.gameObject.tag == "Player") {
			TriggerActivated();
		}
	}

	public void TriggerActivated() {
		EnemyAIScript tmpai = Enemy.GetComponent<EnemyAIScript>();
		
		tmpai.enabled = true;	
		
		Enemy.GetComponentInChildren<SkinnedMeshRenderer>().materials[0].SetFloat("_EchoEditOutline",0);	
		Destroy(gameObject);
	}

}
