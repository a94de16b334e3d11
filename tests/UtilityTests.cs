/*
 * Exercises small utilities on their own: the order of a state machine's calls, the profiler's
 * count of EchoManager updates, the fixed-point self-test report in the log, and a component that
 * clears PlayerPrefs when destroyed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class UtilityTests : GameTest
{
	[Fact]
	public void StateMachineRunsItsStatesAndChangesBetweenThem()
	{
		var calls = new List<string>();
		var go = Make("Machine");
		var machine = go.AddComponent<StateMachine>();
		// Only state 0 has a Message handler, so the message sent while in state 1 adds no call.
		machine.StateMchStates = new[] {
			new StateMch.State { Enter = () => calls.Add("enter0"), Update = () => calls.Add("update0"), Exit = () => calls.Add("exit0"),
				Message = m => calls.Add("message0:" + m.msgID) },
			new StateMch.State { Enter = () => calls.Add("enter1"), Update = () => calls.Add("update1"), Exit = () => calls.Add("exit1") } };
		go.SetActive(true);
		Engine.Frame();
		machine.StateMchSendMessage(new StateMch.Message { msgID = 7 });
		// Changing to the current state causes no exit or enter, only another update0.
		machine.StateMchChange(0);
		Engine.Frame();
		machine.StateMchChange(1);
		Engine.Frame();
		machine.StateMchSendMessage(new StateMch.Message { msgID = 8 });
		Engine.Frame();
		machine.enabled = false;
		// The switch to state 1 shows exit0 and enter1 after a further update0, and disabling the
		// machine ends with exit1.
		Assert.Equal(new[] { "enter0", "update0", "message0:7", "update0", "update0", "exit0", "enter1", "update1", "exit1" }, calls);
	}

	static int StepsProfiled(IEnumerable<string> log)
	{
		// Reads the count from the last profiler report; with no report the regex runs on an empty
		// string and the result is 0.
		Match m = Regex.Match(log.LastOrDefault(l => l.StartsWith("=========== Profiler report")) ?? "", @"EchoManager\.Update: total:\S* count:(\d+)");
		return m.Success ? int.Parse(m.Groups[1].Value) : 0;
	}

	[Fact]
	public void ProfilerReportCountsTheEchoManagersSteps()
	{
		var go = Make("_EchoManager");
		go.AddComponent<EchoManager>();
		go.SetActive(true);
		var echo = Make("Echo");
		echo.AddComponent<EchoEmitter>();
		echo.SetActive(true);
		EchoProfiler.OutputResult();
		int before = StepsProfiled(Log);
		for (int i = 0; i < 10; i++) Engine.Frame(0.02f);
		// Quitting writes a final report, which must show exactly one more step for each of the
		// ten frames.
		Application.Quit();
		Assert.Equal(before + 10, StepsProfiled(Log));
		// The circle maximum of 1 matches the single emitter made above.
		Assert.Contains("_InGameEmitterCircleMax:1", Log);
	}

	[Fact]
	public void FixedPointSelfTestReportsLosslessRoundTrips()
	{
		FixedPoint.UnitTest();
		string report = Log.Single(l => l.StartsWith("[Fixed Point datatype unittest]"));
		Assert.Contains("0.5f to fixed12:1073774592", report);
		Assert.Contains("-3.14159 -> :  True 1073535937 -3.1415863", report);
		// Every one of the 56 round-trip lines must report True, and no False may appear anywhere.
		Assert.Equal(56, report.Split('\n').Count(l => l.Contains(" -> :  True ")));
		Assert.DoesNotContain("False", report);
	}

	[Fact]
	public void DeleteAllRegistryClearsThePrefsWhenDestroyed()
	{
		PlayerPrefs.SetInt("Checkpoint", 2);
		var go = Make("Registry");
		go.AddComponent<DeleteAllRegistry>();
		go.SetActive(true);
		Engine.Frame();
		// The keys survive while the component lives and are cleared only once it is destroyed.
		Assert.True(PlayerPrefs.HasKey("Checkpoint"));
		Object.Destroy(go);
		Engine.Frame();
		Assert.False(PlayerPrefs.HasKey("Checkpoint"));
	}
}
