/*
 * Static pause control: activation loads the menu scene additively (by name in the editor, by
 * build index 1 in a build) and freezes time, while deactivation restores the time scale and
 * destroys the object named _Menu. The flag makes a repeated call in either direction log a
 * message and return.
 */
using UnityEngine;

public  class MenuManager {
		
	public static bool PauseMenuActive = false;
	
	 public static void ActivatePauseMenu () {
		if(PauseMenuActive)
		 { Debug.Log("Pause Menu Already activated");
		   return;
		 }
			
		Debug.Log ("Activate Pause Menu " +
		           "Application.levelCount:" + Application.levelCount +
		           " Application.loadedLevel:" + Application.loadedLevel +
		           " Application.loadedLevelName:" + Application.loadedLevelName);
		
		 if(Application.isEditor)
		 {
			Application.LoadLevelAdditive("Menu");
		 }
		 else
		 {
		 	Application.LoadLevelAdditive(1);
		 }
		Time.timeScale = 0;
		PauseMenuActive = true;
	}
	
	public static void DeactivatePauseMenu () {
		if (!PauseMenuActive)
		 { Debug.Log("Pause Menu not activated");
		  return;
		 }
		Debug.Log("Deactivate pause menu");
		
		Time.timeScale = 1;
		PauseMenuActive = false;
		Object.Destroy(GameObject.Find("_Menu"));
		
	}
	
	public static float SFXVolume;
	public static float MusicVolume;
}
