using UnityEngine;

[System.Serializable]
public class ButtonTextArea
{
	public string text;
	/// <summary>
	/// Width stays 0 unless set in the Inspector.
	/// </summary>
	public int buttonWidth = 0;
}

[System.Serializable]
public class MainMenuLanguageTextTable
{
	//Language identify here.
	public string			Language;
	
	//Text panels for the buttons.
	public ButtonTextArea	PlayText;
	public ButtonTextArea	CalibrationText;
	public ButtonTextArea	AudioLogsText;
	public ButtonTextArea	HowToPlayText;
	public ButtonTextArea	OptionsText;
	public ButtonTextArea	CreditsText;
	public ButtonTextArea	QuitGameText;
	public ButtonTextArea	ResumeText;
	public ButtonTextArea 	RestartText;
	public ButtonTextArea 	ReturnToMainText;
	public ButtonTextArea	FullScreenText;
	public ButtonTextArea	ResolutionText;
	public ButtonTextArea	BGMText;
	public ButtonTextArea	SFXText;
	public ButtonTextArea	MouseInvertXText;
	public ButtonTextArea	MouseInvertYText;
	public ButtonTextArea	MouseSensitivityText;
	public ButtonTextArea	LanguageText;
}

//We need this class to be attached to a game object, with a component "Main Menu"
[RequireComponent(typeof(MainMenu))]
public class MainMenuLocalisation : MonoBehaviour 
{
	/// <summary>
	/// One entry per language, each a complete set of button labels. RequireComponent makes Unity
	/// add MainMenu alongside this component and keeps it from being removed.
	/// </summary>
	public MainMenuLanguageTextTable [] textTable;
}
