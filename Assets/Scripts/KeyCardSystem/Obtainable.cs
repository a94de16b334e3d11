using UnityEngine;

//Marks an object the player can pick up.
public class Obtainable : MonoBehaviour {

	public bool isAudiolog = false;
	public int logNumber = 0;
}
