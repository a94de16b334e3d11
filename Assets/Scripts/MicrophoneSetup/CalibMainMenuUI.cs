/*
 * Runs the on-screen part of microphone calibration as a timed state machine that drives the
 * CalibrateMic component in the scene. SetToState enters a state through its SetDefault_ method.
 * That method switches CalibrateMic to the matching sampling stage, resets the countdown buttons,
 * highlights an instruction and sets a 3-second ClockTimer. Update counts the timer down and
 * lights one button per remaining whole second. When the timer runs out, Silent, Breathe, Talk and
 * Shout move on through a Wait state, or through Redo if CalibrateMic reported nothing. Begin is
 * only entered from outside, and Done logs the results and drops back to Inactive.
 */
using UnityEngine;

public class CalibMainMenuUI : MonoBehaviour
{
	public Color FadeColor = new Color(0.2f, 0.2f, 0.2f, 0.2f);
	public Color ActiveColor = new Color(1, 1, 1, 1);
	public Color InactiveColor = new Color(0, 0, 0, 0);
	/// <summary>
	/// Countdown lights indexed by whole seconds left; the timed states use indices 0 to 2 and the
	/// P debug key uses index 3.
	/// </summary>
	public GUITexture[] LoadingButtons;
	/// <summary>
	/// Instruction sprites; UpdateInstructions highlights indices 0 to 7, so at least eight entries
	/// are expected.
	/// </summary>
	public GUITexture[] instructionsArray;

	public enum CalibUIStates
	{
		CalibUI_Begin = 0,
		CalibUI_Silent,
		CalibUI_Wait1,
		CalibUI_Breathe,
		CalibUI_Wait2,
		CalibUI_Talk,
		CalibUI_Wait3,
		CalibUI_Shout,
		CalibUI_Done,
		CalibUI_Redo,
		CalibUI_Inactive,
		CalibUI_Default,
	};

	private CalibrateMic mCalib;
	private CalibUIStates mCurrentState;
	/// <summary>
	/// State to enter when a Wait or Redo state ends; it is set just before switching into that
	/// Wait or Redo state.
	/// </summary>
	private CalibUIStates mNextState;
	/// <summary>
	/// Seconds left in the current timed state; every SetDefault_ method except Done, Inactive and
	/// Default sets it to 3.
	/// </summary>
	private float ClockTimer;
	/// <summary>
	/// Index of the lit button, or -1 after ResetAllButtons so the next ChangeButtonActive call
	/// always repaints.
	/// </summary>
	private int ActiveButtonID;
	/// <summary>
	/// When true, SetButtonState paints every button InactiveColor whatever state is requested;
	/// CalibrateMic.SetVisibleState toggles it.
	/// </summary>
	public bool IsInactive;

	private int RedoBreatheCount;
	private int RedoTalkCount;
	private int RedoShoutCount;

	// Use this for initialization
	void Start()
	{
		// Change button color to dimmed color
		for (int i = 0; i < LoadingButtons.Length; ++i) 
		{
			LoadingButtons[i].color = FadeColor;
		}
		// Without an enabled CalibrateMic the script disables itself, so Update never runs with a
		// missing mCalib.
		mCalib = (CalibrateMic)GameObject.FindObjectOfType(typeof(CalibrateMic));
		if (!mCalib || !mCalib.enabled)
		{
			enabled = false;
			return;
		}

		ActiveButtonID = -1;
		IsInactive = true;
		// Because IsInactive is set, the reset inside SetDefault_Inactive paints all buttons
		// InactiveColor, replacing the FadeColor set above.
		SetToState(CalibUIStates.CalibUI_Inactive);
	}

	// Update is called once per frame
	void Update()
	{
		// The timer is decremented before the switch, so a state that just set 3.0 normally first
		// shows (int)2.98 = 2 and lights button 2, then 1, then 0.
		if (ClockTimer > 0.0f)
		{
			ClockTimer -= Time.deltaTime;
		}

		switch (mCurrentState)
		{
		case CalibUIStates.CalibUI_Inactive:
		{
			break;
		}
		case CalibUIStates.CalibUI_Begin:
		{
			ChangeButtonActive((int)ClockTimer);

			if (ClockTimer <= 0.0f)
			{
				// The reset and BeginCalibSetValues clear the buttons and CalibrateMic's previous
				// levels and samples before the first sampling stage starts.
				ResetAllButtons();
				Analytic.LogEvent("Calibration:Start");
				RedoBreatheCount = RedoTalkCount = RedoShoutCount = 0;
				mCalib.BeginCalibSetValues();

				SetToState(CalibUIStates.CalibUI_Silent);
			}
			break;
		}
		case CalibUIStates.CalibUI_Silent:
		{
			ChangeButtonActive((int)ClockTimer);

			if (ClockTimer <= 0.0f)
			{
				mNextState = CalibUIStates.CalibUI_Breathe;
				SetToState(CalibUIStates.CalibUI_Wait1);
			}
			break;
		}
		case CalibUIStates.CalibUI_Breathe:
		{
			ChangeButtonActive((int)ClockTimer);

			if (ClockTimer <= 0.0f)
			{
				// CalibrateMic.SwitchToState zeroed CurrentCalibRead when this stage began, and it
				// only changes once a sample clears that stage's loudness gate. A value of zero or
				// below therefore sends the stage through Redo and back.
				if (mCalib.CurrentCalibRead <= 0.0f)
				{
					mNextState = CalibUIStates.CalibUI_Breathe;
					Analytic.LogEvent("Calibration:Redo:Breathe");
					RedoBreatheCount++;
					SetToState(CalibUIStates.CalibUI_Redo);
				}
				else
				{
					mNextState = CalibUIStates.CalibUI_Talk;
					SetToState(CalibUIStates.CalibUI_Wait2);
				}
			}
			break;
		}
		case CalibUIStates.CalibUI_Talk:
		{
			ChangeButtonActive((int)ClockTimer);

			if (ClockTimer <= 0.0f)
			{
				if (mCalib.CurrentCalibRead <= 0.0f)
				{
					mNextState = CalibUIStates.CalibUI_Talk;
					Analytic.LogEvent("Calibration:Redo:Talk");
					RedoTalkCount++;
					SetToState(CalibUIStates.CalibUI_Redo);
				}
				else
				{
					mNextState = CalibUIStates.CalibUI_Shout;
					SetToState(CalibUIStates.CalibUI_Wait3);
				}
			}
			break;
		}
		case CalibUIStates.CalibUI_Shout:
		{
			ChangeButtonActive((int)ClockTimer);

			if (ClockTimer <= 0.0f)
			{
				if (mCalib.CurrentCalibRead <= 0.0f)
				{
					mNextState = CalibUIStates.CalibUI_Shout;
					Analytic.LogEvent("Calibration:Redo:Shout");
					RedoShoutCount++;
					SetToState(CalibUIStates.CalibUI_Redo);
				}
				else
				{
					SetToState(CalibUIStates.CalibUI_Done);
				}
			}
			break;
		}
		case CalibUIStates.CalibUI_Done:
		{
			// Logs how many retries each stage needed and the final values read from CalibrateMic,
			// including the SampleMul that Calibrate computed when Done was entered.
			Analytic.LogEvent("Calibration:Success:TotalRedo:Breathe", RedoBreatheCount);
			Analytic.LogEvent("Calibration:Success:TotalRedo:Talk", RedoTalkCount);
			Analytic.LogEvent("Calibration:Success:TotalRedo:Shout", RedoShoutCount);

			Analytic.LogEvent("Calibration:Success:SilenceProfile", mCalib.GetSilenceProfile);
			Analytic.LogEvent("Calibration:Success:SampleMul", mCalib.GetSampleMul);
			Analytic.LogEvent("Calibration:Success:WhisperCalib", mCalib.GetWhisperCalib);
			Analytic.LogEvent("Calibration:Success:TalkCalib", mCalib.GetTalkCalib);
			Analytic.LogEvent("Calibration:Success:ScreamCalib", mCalib.GetScreamCalib);
			mCurrentState = CalibUIStates.CalibUI_Inactive; // logged once: wait for the next Begin
			break;
		}
		case CalibUIStates.CalibUI_Wait1:
		{
			ChangeButtonActive((int)ClockTimer);

			if (ClockTimer <= 0.0f)
			{
				// Wait states check nothing themselves; they resume whichever sampling state was
				// stored in mNextState.
				SetToState(mNextState);
			}
			break;
		}
		case CalibUIStates.CalibUI_Wait2:
		{
			ChangeButtonActive((int)ClockTimer);

			if (ClockTimer <= 0.0f)
			{
				SetToState(mNextState);
			}
			break;
		}
		case CalibUIStates.CalibUI_Wait3:
		{
			ChangeButtonActive((int)ClockTimer);

			if (ClockTimer <= 0.0f)
			{
				SetToState(mNextState);
			}
			break;
		}
		case CalibUIStates.CalibUI_Redo:
		{
			// Redo lights no countdown button; after 3 seconds it clears the retry message and
			// re-enters the stage in mNextState, which zeroes CurrentCalibRead again.
			if (ClockTimer <= 0.0f)
			{
				SetText(string.Empty);
				SetToState(mNextState);
			}
			break;
		}
		default: break; // Nothing to update, or nothing to do
		}

		// Debug/Demo mode
		if (Input.GetKeyDown(KeyCode.P))
		{
			// Assumes LoadingButtons holds at least four entries.
			SetButtonState(3, true);
		}
	}

	public int GetState()
	{
		return (int)mCurrentState;
	}

	public void SetToState(CalibUIStates state)
	{
		mCurrentState = state;
		switch (state)
		{
		case CalibUIStates.CalibUI_Inactive:
			SetDefault_Inactive(); break;
		case CalibUIStates.CalibUI_Begin:
			SetDefault_Begin(); break;
		case CalibUIStates.CalibUI_Silent:
			SetDefault_Silent(); break;
		case CalibUIStates.CalibUI_Wait1:
			SetDefault_Wait1(); break;
		case CalibUIStates.CalibUI_Breathe:
			SetDefault_Breathe(); break;
		case CalibUIStates.CalibUI_Wait2:
			SetDefault_Wait2(); break;
		case CalibUIStates.CalibUI_Talk:
			SetDefault_Talk(); break;
		case CalibUIStates.CalibUI_Wait3:
			SetDefault_Wait3(); break;
		case CalibUIStates.CalibUI_Shout:
			SetDefault_Shout(); break;
		case CalibUIStates.CalibUI_Done:
			SetDefault_Done(); break;
		case CalibUIStates.CalibUI_Redo:
			SetDefault_Redo(); break;
		case CalibUIStates.CalibUI_Default:
			SetDefault_Default(); break;
		default://Unknown State
			break;
		}
	}

	public void SetButtonState(int id, bool active)
	{
		// IsInactive takes priority; otherwise active picks ActiveColor over FadeColor.
		LoadingButtons[id].color = IsInactive ? InactiveColor : active ? ActiveColor : FadeColor;
	}

	public void SetText(string text)
	{
		// Writes to the GUIText component on this same GameObject.
		guiText.text=text;
	}

	public void UpdateInstructions(int instructionNumber)
	{
		// Enable guitextures in array if not enabled
		for (int i=0;i<instructionsArray.Length;i++)
		{
			// Each entry is enabled and then dimmed to alpha 0.3 with its RGB kept, so at most one
			// entry stands out afterwards.
			if (!instructionsArray[i].enabled)
			{
				print(instructionsArray[i].color);
				instructionsArray[i].enabled=true;
			}
		
			// Dim all guitextures in array
			Color tempColour = instructionsArray[i].color;
			tempColour.a = 0.3f;
			instructionsArray[i].color = tempColour;
		}
	
		// Indices above 7 highlight nothing; Done passes 11, so every instruction stays dimmed.
		if(instructionNumber>7)
		{
			print(instructionsArray.Length);
		}
		else
		{
			//Highlight chosen instruction
			Color tempColour = instructionsArray[instructionNumber].color;
			// The chosen instruction is raised to alpha 0.5, against 0.3 for the rest.
			tempColour.a = 0.5f;
			instructionsArray[instructionNumber].color = tempColour;
		}
	}

	public void ResetAllButtons()
	{
		for (int i = 0; i < LoadingButtons.Length; ++i) 
			SetButtonState(i, false);
		
		ActiveButtonID = -1;
	}

	public void HideAllButtons(bool hide)
	{
		// Set colour to transparent (as oppsed to dimmed)
		for (int i = 0; i < LoadingButtons.Length; ++i) 
		{
			// Writes colors directly and ignores IsInactive.
			LoadingButtons[i].color = hide ? InactiveColor : FadeColor;
		}
	}

	//Default state: used for when there are unexpected behaviours
	void SetDefault_Default()
	{
		// Every instruction takes entry 0's RGB at alpha 0.3, which replaces any per-sprite tint.
		Color SpriteColour = instructionsArray[0].color;
		SpriteColour.a = 0.3f;
		for (int i=0;i<instructionsArray.Length;i++)
		{
			instructionsArray[i].guiTexture.color = SpriteColour;
		}
	}

	//Inactive state: used for when the scene is not this one
	void SetDefault_Inactive()
	{
		ResetAllButtons();
		SetText(string.Empty);
		// The same copy of entry 0's color, but at alpha 0, which hides every instruction sprite.
		Color SpriteColour = instructionsArray[0].color;
		SpriteColour.a = 0.0f;
		for (int i=0;i<instructionsArray.Length;i++)
		{
			instructionsArray[i].guiTexture.color = SpriteColour;
		}
	}
	
	// Set to Begin state: this is when calibration state first begins
	void SetDefault_Begin()
	{
		ResetAllButtons();
		UpdateInstructions(0);
		// Begin samples nothing; it is a 3-second lead-in before Update starts the Silent stage.
		ClockTimer = 3.0f;
	}

	// Set to Silent state: Ready to capture "silence" profile
	void SetDefault_Silent()
	{
		// Each sampling state has a CalibrateMic stage: Silent uses Calib_Silence, Breathe uses
		// Calib_Whisper, Talk uses Calib_Talk and Shout uses Calib_Scream. Wait and Redo use
		// Calib_Transit, where CalibrateMic stops sampling.
		mCalib.SwitchToState(CalibrateMic.CalibrationState.Calib_Silence);

		ResetAllButtons();
		UpdateInstructions(1);
		ClockTimer = 3.0f;
	}

	// Set to Wait 1 state : Waiting to move from Silent to Breathe state
	void SetDefault_Wait1()
	{
		mCalib.SwitchToState(CalibrateMic.CalibrationState.Calib_Transit);

		ResetAllButtons();
		UpdateInstructions(2);
		ClockTimer = 3.0f;
	}

	// Set to Breath state: Ready to capture "breathing" profile
	void SetDefault_Breathe()
	{
		mCalib.SwitchToState(CalibrateMic.CalibrationState.Calib_Whisper);

		ResetAllButtons();
		UpdateInstructions(3);
		ClockTimer = 3.0f;
	}

	// Set to Wait 2 state : Waiting to move from Breathe to Talk state
	void SetDefault_Wait2()
	{
		mCalib.SwitchToState(CalibrateMic.CalibrationState.Calib_Transit);

		ResetAllButtons();
		UpdateInstructions(4);
		ClockTimer = 3.0f;
	}

	// Set to Talk state : Ready to capture "talk" profile
	void SetDefault_Talk()
	{
		mCalib.SwitchToState(CalibrateMic.CalibrationState.Calib_Talk);

		ResetAllButtons();
		UpdateInstructions(5);
		
		UpdateInstructions(5);
		ClockTimer = 3.0f;
	}
	
	// Set to Wait 3 state : Waiting to move from Talk state to Shout state
	void SetDefault_Wait3()
	{
		mCalib.SwitchToState(CalibrateMic.CalibrationState.Calib_Transit);

		ResetAllButtons();
		UpdateInstructions(6);
		ClockTimer = 3.0f;
	}

	// Set to Shout state: Ready to capture "scream" profile
	void SetDefault_Shout()
	{
		mCalib.SwitchToState(CalibrateMic.CalibrationState.Calib_Scream);

		ResetAllButtons();
		UpdateInstructions(7);
		ClockTimer = 3.0f;
	}

	// Set to Done state: Calibration state is completed
	void SetDefault_Done()
	{
		// Both calls reach CalibrateMic.Calibrate, which saves the profile only when the scream
		// level is above silence.
		mCalib.BeginCalibrate();
		mCalib.SwitchToState(CalibrateMic.CalibrationState.Calib_Done);

		ResetAllButtons();
		UpdateInstructions(11);
	}

	// Set to Redo state: Calibration state is redone for Breathe, Talk or Shout state
	void SetDefault_Redo()
	{
		mCalib.SwitchToState(CalibrateMic.CalibrationState.Calib_Transit);

		ResetAllButtons();
		ClockTimer = 3.0f;
		// Unlike the other states, Redo leaves the instruction highlight unchanged and shows this
		// message until Update clears it.
		SetText("Insufficient Readings. Please be louder. Retrying.");
	}

	void ChangeButtonActive(int id)
	{
		// Repaints only when the whole-second index changes, so the buttons are reset once per
		// index change rather than every frame.
		if (id != ActiveButtonID)
		{
			ResetAllButtons();
			SetButtonState(id, true); 
			ActiveButtonID = id;
		}
	}

}
