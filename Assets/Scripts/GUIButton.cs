/*
 * Turns a GUITexture into a clickable menu button that dispatches named methods through Unity's
 * SendMessage and BroadcastMessage. Start disables the component when it cannot dispatch a click,
 * then finds the MainMenu on the grandparent transform, which Update uses for sounds and to gate
 * hover highlighting. Each frame, Update highlights the button and plays the hover sound. If
 * TriggerActive is set, it fires OnClickFunction, and it can also fire OnReleaseFunction once the
 * mouse button comes up.
 */
using UnityEngine;

[RequireComponent(typeof(GUITexture))]
public class GUIButton : MonoBehaviour
{	

	public bool TriggerActive = true;
	public FunctionType mType = FunctionType.ToOtherObject;
	public FunctionType mReleaseType = FunctionType.ToOtherObject;
	public string OnClickFunction;
	public bool HoldTrigger = false;
	public AudioClip HoverSound;
	public AudioClip ClickSound;
	public GameObject OtherObject;
	public bool haveTriggerRelease = false;
	public string OnReleaseFunction;
	public GameObject ReleaseOtherObject;
	private MainMenu ref_mainMenu;
	private bool isHovering = false;
	private Color norm = Color.white;
	private Color hover = Color.white;
	private GUILayer gui;
	private bool isTriggered = false;
	
	void Start () {
		gui = Camera.main.GetComponent<GUILayer>();
		if (!gui){
			enabled = false;
		}else if (string.IsNullOrEmpty(OnClickFunction)){
			enabled =false;
		}else if (mType == FunctionType.ToOtherObject && OtherObject == null){
			enabled =false;
		}
		print(("GUI : " + guiTexture + " " + enabled));
		// The idle colour is white at 0.3 alpha, while the hover colour stays fully opaque white.
		norm.a = .3f;
		isTriggered = false;
		ref_mainMenu = transform.parent.parent.GetComponent<MainMenu>();
		isHovering = false;
	}
	
	void Update () {
		if (ref_mainMenu.GetAudioLogState()){
		guiTexture.color = norm;
			if (guiTexture.HitTest(Input.mousePosition)){
				guiTexture.color = hover;
				// isHovering makes the hover sound play once each time the pointer enters, not
				// every frame.
				if (HoverSound && !isHovering){
					isHovering = true;
					ref_mainMenu.PlaySound(HoverSound);
				}
			}else{
				isHovering = false;
			}
		}
		if (!TriggerActive){ return; }
		bool doIt = false;
		// Without HoldTrigger, only the frame of the press fires; with it, every frame the button
		// is held over the texture fires again.
		if (!HoldTrigger) {
			if (Input.GetMouseButtonDown(0) && guiTexture.HitTest(Input.mousePosition)) {
				doIt = true;
			}
		} else {
			if (Input.GetMouseButton(0) && guiTexture.HitTest(Input.mousePosition)) {
				doIt = true;
			}
		}
		if (doIt){
			if (ClickSound)
			{
				ref_mainMenu.PlaySound(ClickSound);
			}
			isTriggered = true;
			switch (mType){
			case FunctionType.OnSelf:
				SendMessage(OnClickFunction);
				break;
			case FunctionType.OnChild:
				BroadcastMessage(OnClickFunction);
				break;
			case FunctionType.ToOtherObject:
				OtherObject.BroadcastMessage(OnClickFunction);
				break;
			}
		}
		if (haveTriggerRelease){
			// The release is not hit-tested, so letting go anywhere after a click fires it.
			if (Input.GetMouseButtonUp(0) && isTriggered){
				isTriggered = false;
				switch (mReleaseType){
				case FunctionType.OnSelf:
					SendMessage(OnReleaseFunction);
					break;
				case FunctionType.OnChild:
					BroadcastMessage(OnReleaseFunction);
					break;
				case FunctionType.ToOtherObject:
					ReleaseOtherObject.BroadcastMessage(OnReleaseFunction);
					break;
				}
			}
		}else{
			isTriggered = false;
		}
	}
	public void SetTriggerState(bool state){
		TriggerActive = state;
	}
}
