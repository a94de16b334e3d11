/*
 * Keeps the menu scene lively by briefly showing one of two enemy models at random. Both models
 * start hidden. The MenuEvent coroutine picks a number from 0 to 7, shows Enemy1 on 0 or 1 and
 * Enemy2 on 2, waits six seconds and hides both again. The runningScript flag is set when a round
 * starts and cleared after both models are hidden, so Update starts the next round only after the
 * current one finishes.
 */
using UnityEngine;
using System.Collections;

public class MainMenuSceneScript : MonoBehaviour {

	public GameObject Enemy1;
	public GameObject Enemy2;
	bool runningScript;
	int randomNum;
	
	void Start ()
	{
		Enemy1.GetComponentInChildren<SkinnedMeshRenderer>().enabled = false; 
		Enemy2.GetComponentInChildren<SkinnedMeshRenderer>().enabled = false; 
		
		if(!runningScript)
		{
			StartCoroutine(MenuEvent());	
		}
	}
	
	void Update () 
	{
		if(!runningScript)
		{
			StartCoroutine(MenuEvent());
		}
	}
	
	public IEnumerator MenuEvent ()
	{
		runningScript = true;
		
		try
		{
			// The integer overload of Random.Range excludes its upper bound, so each round shows
			// Enemy1 2 times in 8, Enemy2 1 time in 8 and nothing 5 times in 8.
			randomNum = Random.Range(0,8);
			if(randomNum == 0 || randomNum == 1)
			{
				Enemy1.GetComponentInChildren<SkinnedMeshRenderer>().enabled = true; 
			}
			
			if(randomNum == 2)
			{
				Enemy2.GetComponentInChildren<SkinnedMeshRenderer>().enabled = true; 
			}
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
		}

		yield return new WaitForSeconds (6);
		
		try
		{
			Enemy1.GetComponentInChildren<SkinnedMeshRenderer>().enabled = false; 
			Enemy2.GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
			
			runningScript = false;
		}
		catch (System.Exception e)
		{
			Debug.LogException(e);
		}
	}
}
