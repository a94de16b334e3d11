using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class MainMenu : MonoBehaviour 
{
	//Is the audio-log list showing: the menu buttons only highlight on hover then.
	public bool AudioLogListShowing;

	public bool GetAudioLogState()
	{
		return AudioLogListShowing;
	}

	//Hover and click sounds of the menu buttons.
	public void PlaySound(AudioClip clip)
	{
		// Replacing the clip cuts off any sound still playing, so rapid hovers never overlap.
		audio.clip = clip;
		audio.Play();
	}

	//Resume button of the pause menu.
	public void Resume()
	{
		MenuManager.DeactivatePauseMenu();
	}

	//Calibration button: shows the calibration screen and starts its countdown.
	public void Calibration()
	{
		// Both a CalibrateMic and a CalibMainMenuUI must exist in the scene.
		FindObjectOfType<CalibrateMic>().SetVisibleState(true);
		FindObjectOfType<CalibMainMenuUI>().SetToState(CalibMainMenuUI.CalibUIStates.CalibUI_Begin);
	}
}
