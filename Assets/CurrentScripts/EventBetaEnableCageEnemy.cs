/*
 * When OnObjectTriggered runs, enables the enemy's AI and sets ForceFoundPlayer. Five seconds
 * later, Invoke finds EnableEnemyAfter by name and clears that flag; the AI stays enabled.
 */
using UnityEngine;

public class EventBetaEnableCageEnemy : MonoBehaviour 
{
	public GameObject enemy;
	
	void OnObjectTriggered()
	{
		print("EventBetaEnableCageEnemy");
		EnemyAIScript enemysc = enemy.GetComponent<EnemyAIScript>();
		enemysc.enabled = true;
		enemysc.ForceFoundPlayer = true;
		Invoke("EnableEnemyAfter", 5f);
	}
	
	void EnableEnemyAfter()
	{
		print("EnableCageEnemyAfter");
		EnemyAIScript enemysc = enemy.GetComponent<EnemyAIScript>();
		enemysc.ForceFoundPlayer = false;
	}
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
