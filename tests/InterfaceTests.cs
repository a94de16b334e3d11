/*
 * Checks on-screen behaviour: hint labels, fades, the FPS display, GUI menu buttons and viewport
 * triggers. What was drawn is read from GUI.shownLabels. Single key or button presses each get one
 * Engine.Frame, so they land on exactly one frame.
 */
using UnityEngine;
using Xunit;

public class InterfaceTests : GameTest
{
	[Fact]
	public void HintShowsInItsAreaButNotWhilePaused()
	{
		Level.BuildSettings();
		Level.BuildPlayer(new Vector3(0, 1, 0));
		var area = Make("HintArea", new Vector3(0, 1, 0));
		var box = area.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(3, 3, 3);
		area.AddComponent<HintDialog>().tipText1 = "Shout to see.";
		area.SetActive(true);
		Run(0.2f);
		Assert.Contains("Shout to see.", GUI.shownLabels);
		// Pause is pressed, released and pressed again, one frame each, before the paused state is
		// checked.
		Input.SetButton("Pause", true); Engine.Frame();
		Input.SetButton("Pause", false); Engine.Frame();
		Input.SetButton("Pause", true); Engine.Frame();
		Assert.Equal(new[] { "Menu" }, Application.additiveLevelsLoaded);
		Assert.Equal(0f, Time.timeScale);
		Assert.DoesNotContain("Shout to see.", GUI.shownLabels);
		// The _Menu object is expected to be destroyed by DeactivatePauseMenu, after which the
		// hint is drawn again.
		var menu = Make("_Menu");
		menu.SetActive(true);
		MenuManager.DeactivatePauseMenu();
		Run(0.1f);
		Assert.False(menu);
		Assert.Contains("Shout to see.", GUI.shownLabels);
		// The box is 3 m wide around the player's start, reaching 1.5 m each way. A second at the
		// walking speed of 3 m/s carries the player about 3 m forward, well outside it.
		Input.SetAxis("Vertical", 1f);
		Run(1f);
		Assert.DoesNotContain("Shout to see.", GUI.shownLabels);
	}

	[Fact]
	public void FadeMovesAtItsSpeedThenStops()
	{
		var fade = Make("~BlackScreen").AddComponent<Fade>();
		fade.FadeSpeed = 2f;
		fade.gameObject.SetActive(true);
		Run(0.25f);
		// The numbers imply the alpha starts at 1 and falls at FadeSpeed per second: 1 - 2 × 0.25
		// = 0.5. By 0.55 s it would pass 0, so it stops at 0 and the fade disables itself.
		Assert.Equal(0.5f, fade.CurrentAlpha, 2);
		Run(0.3f);
		Assert.Equal(0f, fade.CurrentAlpha);
		Assert.False(fade.enabled);
	}

	[Fact]
	public void F7CyclesTheFpsDisplay()
	{
		Make("FPS").AddComponent<FPSDisplay>().gameObject.SetActive(true);
		Run(0.1f);
		Assert.StartsWith("FPS:", Assert.Single(GUI.shownLabels));
		string[] shown = new string[3];
		for (int i = 0; i < 3; i++)
		{
			// Each F7 press gets its own frame plus a release frame, so every press counts once.
			// The three presses step to the msecs view, then to an empty label, then back to plain
			// FPS.
			Input.SetKey(KeyCode.F7, true); Engine.Frame();
			shown[i] = Assert.Single(GUI.shownLabels);
			Input.SetKey(KeyCode.F7, false); Engine.Frame();
		}
		Assert.Contains("msecs:", shown[0]);
		Assert.Equal("", shown[1]);
		Assert.StartsWith("FPS:", shown[2]);
		Assert.DoesNotContain("msecs:", shown[2]);
	}

	[Fact]
	public void MenuButtonSendsClickAndReleaseToTheirObjects()
	{
		var eye = Make("Camera");
		eye.tag = "MainCamera";
		eye.AddComponent<Camera>();
		eye.AddComponent<GUILayer>();
		eye.SetActive(true);
		var fade = Make("~BlackScreen").AddComponent<Fade>();
		fade.StartAlpha = 0f;
		fade.gameObject.SetActive(true);
		var red = Make("~Red").AddComponent<Fade>();
		red.TargetAlpha = 1f;
		red.gameObject.SetActive(true);
		var button = MenuButton("MainMenu", "DoFadeIn");
		GameObject play = button.gameObject, menu = GameObject.Find("MainMenu");
		menu.GetComponent<MainMenu>().AudioLogListShowing = true;
		button.haveTriggerRelease = true;
		button.OnReleaseFunction = "DoFadeOut";
		button.OtherObject = fade.gameObject;
		button.ReleaseOtherObject = red.gameObject;
		button.ClickSound = Clip("click", 1f);
		// (100, 100) misses the button and (530, 390) lands on it. The miss leaves the texture dim
		// at 0.3 alpha and sends nothing.
		Input.mousePosition = new Vector3(100, 100, 0);
		Input.SetMouseButton(0, true); Run(0.1f);
		Assert.Equal(0.3f, play.guiTexture.color.a);
		Assert.Equal(0f, fade.CurrentAlpha);
		Input.SetMouseButton(0, false); Engine.Frame();
		Input.mousePosition = new Vector3(530, 390, 0);
		Input.SetMouseButton(0, true); Run(0.25f);
		Assert.Equal(1f, play.guiTexture.color.a);
		Assert.InRange(fade.CurrentAlpha, 0.2f, 0.25f);
		Assert.Equal("click", menu.audio.clip.name);
		Assert.True(menu.audio.isPlaying);
		// Release sends DoFadeOut to ReleaseOtherObject, the red fade, while the first fade keeps
		// rising from the click.
		Input.SetMouseButton(0, false); Run(0.5f);
		Assert.Equal(0.5f, red.CurrentAlpha, 1);
		Assert.InRange(fade.CurrentAlpha, 0.7f, 0.75f);
	}

	[Fact]
	public void TurningToTheKeySwitchAndEnemyBringsThemIntoView()
	{
		Level.BuildSettings();
		GameObject player = Level.BuildPlayer(new Vector3(0, 1, 0));
		var lamp = Make("Lamp", new Vector3(0, 1, 0.5f));
		lamp.AddComponent<EchoSource>().EchoRange = 3f;
		lamp.SetActive(true);
		var key = Make("KeySwitch", new Vector3(1, 1.6f, -3));
		key.AddComponent<ObjectTriggerViewport>();
		int seen = 0;
		key.AddComponent<KeyCardButton>().OnObjectInViewCallback = () => seen++;
		key.SetActive(true);
		GameObject enemy = Level.BuildEnemy(new Vector3(0, 0, -6));
		var sting = enemy.AddComponent<EnemyStingTrigger>();
		sting.AmbClipPool = new[] { Clip("sting", 3f) };
		sting.playerAmb = player.GetComponentInChildren<AmbientSoundPlayer>();
		sting.enemyScript = enemy.GetComponent<EnemyAIScript>();
		enemy.AddComponent<ObjectTriggerViewport>();
		Run(0.3f);
		Assert.Equal(0, seen);
		Assert.True(sting.enemyScript._InGameSeenPlayer);
		for (int i = 0; i < 3; i++)
		{
			// Each turn is one frame of Mouse X at 36, then 0.1 s still, so the viewport triggers
			// can react before the next turn.
			Input.SetAxis("Mouse X", 36f); Engine.Frame();
			Input.SetAxis("Mouse X", 0f); Run(0.1f);
		}
		Assert.Equal(2, seen);
		Assert.Contains(sting.playerAmb.GetComponents<AudioSource>(), a => a.clip && a.clip.name == "sting" && a.isPlaying);
	}
}
