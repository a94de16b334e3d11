/*
 * Trigger volume that tells an entering or leaving object's EnemyAIScript about itself through
 * OnBlockArea, passing true as the second argument on exit.
 */
using UnityEngine;

public class EnemyBlockAreaTrigger : MonoBehaviour
{
	public EnemyAIScript.IdleState BlockedAnimation;
	
	public bool Stopper;
	
	void OnTriggerEnter(Collider c)
	{
		print("EnemyBlockArea Enter: "+c.gameObject.name);
		
		var eai = c.gameObject.GetComponent<EnemyAIScript>();
		if (eai) eai.OnBlockArea(this);
	}
	
	void OnTriggerExit(Collider c)
	{
		print("EnemyBlockArea Exit: "+c.gameObject.name);
		
		var eai = c.gameObject.GetComponent<EnemyAIScript>();
		if (eai) eai.OnBlockArea(this,true);
	}
	
	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}
}
