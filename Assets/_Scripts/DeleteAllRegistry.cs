/*
 * Erases every PlayerPrefs key, either when this component is destroyed or through the static
 * call.
 */
using UnityEngine;

public class DeleteAllRegistry : MonoBehaviour {

	void OnDestroy () {

		//DestroyAll
		PlayerPrefs.DeleteAll();
		
	}
	public	static	void DeletePlayerPrefRegs(){
		
		//DestroyAll
		PlayerPrefs.DeleteAll();
	}
}
