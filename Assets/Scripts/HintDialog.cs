/*
 * Shows two lines of hint text near the bottom of the screen, in the custom GUI skin, while the
 * object named _GamePlayer is inside this object's trigger collider and the pause menu is closed.
 * The trigger enter and exit callbacks toggle inTrigger by exact name match, and OnGUI reads that
 * flag.
 */
using UnityEngine;

public class HintDialog : MonoBehaviour {
    public string tipText1;
    public string tipText2;

    public GUISkin customGUI;

    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    bool inTrigger = false;
    void OnGUI()
    {
        GUI.skin = customGUI;
        if (inTrigger&& !MenuManager.PauseMenuActive)
        {
            // Both labels span the full screen width, 150 and 120 pixels up from the bottom edge.
            GUI.Label(new Rect(0,Screen.height-150,Screen.width,50), tipText1,"label");
            GUI.Label(new Rect(0,Screen.height-120,Screen.width,50), tipText2,"label");
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name == "_GamePlayer")
        {
            inTrigger = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.gameObject.name == "_GamePlayer")
        {
            inTrigger = false;
        }
    }
}
