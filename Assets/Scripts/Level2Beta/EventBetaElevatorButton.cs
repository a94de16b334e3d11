/*
 * Ends the level from the elevator: the first press closes the elevator, blocks its exits and,
 * after DoorFullyClosedTime, swaps the ambient music and declares a win unless the player has
 * already lost.
 */
using UnityEngine;

public class EventBetaElevatorButton : MonoBehaviour {

    public GameObject Enemy;
    public GameObject Elevator;
    public GameObject[] ElevatorBlock;

    public AudioClip ClipStart;
    public AudioClip ClipLoop;
	public AudioClip	ButtonPressSound;
	public AudioClip	ElevatorCloseSound;

	private bool pressed;
	
	public float DoorFullyClosedTime = 1.0f;

	public bool cliploop = true;
	// Use this for initialization
	void Start () {
		pressed = false;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnObjectTriggered() {
		// Placed before the pressed check, so every press makes the button sound.
		SoundEffectCreator.CreateSoundEffectEchoObject(false, gameObject.transform.position, ButtonPressSound, 1.0f, 10.0f, false);
		
		
		if (pressed)
			return;
		
		pressed = true;
		enabled = false;
		Debug.Log ("EventBetaElevatorButton");
        Elevator.animation.Play("ElevatorClose");
        foreach (GameObject el in ElevatorBlock)
        {
            // Enables each blocker's collider as the doors close.
            el.collider.enabled = true;
        }	
		// audio
		SoundEffectCreator.CreateSoundEffectEchoObject(false, Elevator.transform.position, ElevatorCloseSound, 1.0f, 10.0f, false);
		
		Invoke("DoorFullyClosed", DoorFullyClosedTime);
    }
    
    public void DoorFullyClosed() {
    	AmbientSoundPlayer ambsource = (AmbientSoundPlayer) FindObjectOfType(typeof(AmbientSoundPlayer));
        if (ambsource)
        {
        	ambsource.AddAmbientLayer("endSound", 1.0f, ClipStart, ClipLoop, cliploop);
        	// Stops the chase layer at once, with no fade.
        	ambsource.RemoveAmbientLayer("chasebegin", false, 0.0f);
        }
        PlayerLogic playerlogic = FindObjectOfType<PlayerLogic>();
        // A loss registered during the closing delay takes precedence over the win.
        if (!playerlogic.GameOver)
        {
        	playerlogic.GameWin(false);
        }
    }
}
