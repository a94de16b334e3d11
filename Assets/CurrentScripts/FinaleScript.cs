/*
 * When the player enters, locks input and runs a timed finale coroutine. It aims the camera and
 * swaps ambient layers, opens the opposite door a second later, and three seconds after that
 * switches to the final layer, sets the black screen's alpha and calls GameWin.
 */
using UnityEngine;
using System.Collections;

public class FinaleScript : MonoBehaviour {

    public GameObject PlayerCam;
    public GameObject LookTarget;
    public GameObject OppositeDoor;
    public AudioClip ambLayer;
    public AudioClip finalLayer;
    private GameObject Player;
	
	void OnTriggerEnter (Collider col) 
	{
        if (col.gameObject.tag == "Player")
        {
            Player = col.gameObject;
            //lock controls
            col.gameObject.GetComponent<GameInput>().SetGameOver(true);
            StartCoroutine(FinaleSequence());
        }
		
	}

    public IEnumerator FinaleSequence()
    {
		// C# does not allow yield return inside a try that has a catch, so each step gets its own
		// block; an exception is logged and the later waits and steps still run.
		try {
        PlayerCam.transform.LookAt(LookTarget.transform);
		AmbientSoundPlayer amb = Player.GetComponentInChildren<AmbientSoundPlayer>();
		amb.RemoveAmbientLayer("nearend", true, 2f);
        amb.AddAmbientLayer("theend", 1f, null, ambLayer, false);
		} catch (System.Exception e) { Debug.LogException(e); }
        yield return new WaitForSeconds(1f);
		try {
        OppositeDoor.GetComponent<OpenDoor>().remoteActivate();
		} catch (System.Exception e) { Debug.LogException(e); }
        yield return new WaitForSeconds(3f);
		try {
        AmbientSoundPlayer amb = Player.GetComponentInChildren<AmbientSoundPlayer>();
		amb.RemoveAmbientLayer("theend", false, 0f);
        amb.AddAmbientLayer("therealend", 1f, null, finalLayer, false);
        GameObject.Find("~BlackScreen").GetComponent<Fade>().CurrentAlpha = 255f;

        Player.GetComponent<PlayerLogic>().GameWin(true);
		} catch (System.Exception e) { Debug.LogException(e); }
    }
	
	
}
