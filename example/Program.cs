// The host's part, as Unity's player loop would do it: builds one small level (Level.cs), feeds the microphone the
// WAV file given, runs frames for the seconds given, quits and prints the game's log.
// Usage: dotnet run --project example -- voice.wav [seconds]
using System;
using System.Globalization;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		if (args.Length < 1) { Console.Error.WriteLine("usage: dotnet run --project example -- voice.wav [seconds]"); return 2; }
		Environment.SetEnvironmentVariable(Microphone.Setting, args[0]);
		float seconds = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 10f;
		Application.logToConsole = false;
		Application.RegisterLogCallback((message, stack, type) => Console.WriteLine("{0,6:F2} {1}", Time.time, message));
		Application.levelNames = new[] { "MainMenu", "Menu", "Level1" };
		Application.LoadLevel(2);
		Engine.Frame();

		// The calibration the player saved on the calibration screen.
		PlayerPrefs.SetFloat("SilenceProf", 0.01f);
		PlayerPrefs.SetFloat("WhisperCalib", 0.05f);
		PlayerPrefs.SetFloat("TalkCalib", 0.15f);
		PlayerPrefs.SetFloat("ScreamCalib", 0.4f);

		for (float t = 0f; t < seconds; t += 1f / 60f)
		{
			if (GameObject.Find("_GamePlayer") == null) // at the start, and after the level is reloaded
			{
				Level.BuildSettings();
				Level.BuildPlayer(new Vector3(0, 1, 0));
				// 6 m away, facing away from the player, patrolling; it kills within 1.5 m of the player's centre.
				GameObject enemy = Level.BuildEnemy(new Vector3(6, 0, 0), new Vector3(6, 0, 3), new Vector3(6, 0, -3));
				enemy.transform.rotation = Quaternion.LookRotation(Vector3.right);
				enemy.GetComponent<EnemyAIScript>().HitRadius = 1.5f;
			}
			Engine.Frame();
		}
		Application.Quit();
		return 0;
	}
}
