/*
 * on-screen display of framerate and update counts
 * check stopwatch instatiation and initalization for precision
 * 
 * on f7, toggles between NONE, MIN, and FULL views
 * NONE is overridden by Debug.isDebugBuild
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

public class FPSDisplay : MonoBehaviour {
	enum DisplayE {
		NONE,
		MIN,
		FULL,
	};
	Stopwatch stopwatch = new Stopwatch();
	Stopwatch stopwatchfixed = new Stopwatch();
	
	public int UpdateCount;
	public int FixedCount;
	public int DeltaUpdatePerFixed;
	public int DeltaFixedPerUpdate;
	public int UpdateDeltaTimeMsecs;
	public int FixedDeltaTimeMsecs;
	
	int UpdatePrevFixedCount;
	int FixedPrevUpdateCount;
	
	public float  UpdatePerSecs;
	public float  FixedPerSecs;
	DisplayE DisplayMode = DisplayE.MIN;

	// Use this for initialization
	void Start () {
		if (!Debug.isDebugBuild) { DisplayMode = DisplayE.NONE; } //prevents DisplayE.MIN and .FULL on release builds
		stopwatch.Start();
		stopwatchfixed.Start();
	}
	
	// Update is called once per frame
	void Update () {
		// The stopwatch measures the real time between Update calls. FixedUpdate uses its own
		// stopwatch the same way.
		stopwatch.Stop();
		
		UpdateCount += 1;
		// Fixed steps since the last Update: about 2 at 25 fps with a 0.02 s fixed step.
		DeltaFixedPerUpdate = FixedCount - UpdatePrevFixedCount; 
		UpdatePrevFixedCount = FixedCount;
		UpdateDeltaTimeMsecs = (int)stopwatch.ElapsedMilliseconds;
		// Milliseconds are truncated to int first: 16.9 ms becomes 16, giving 62.5. A 0 ms frame
		// gives Infinity, since float division does not throw.
		UpdatePerSecs = (1000f / UpdateDeltaTimeMsecs);
		
		stopwatch.Reset();
		stopwatch.Start();
		
		if (Input.GetKeyDown (KeyCode.F7)) { 
			// Cycles NONE, MIN, FULL and back. Start does not stop this in release builds.
			DisplayMode += 1;
			DisplayMode = (DisplayE)((int)DisplayMode % 3);
		}
	}
	
	void FixedUpdate()
	{
		stopwatchfixed.Stop();
		
		FixedCount += 1;
		DeltaUpdatePerFixed = UpdateCount - FixedPrevUpdateCount;
		FixedPrevUpdateCount = UpdateCount;
		FixedDeltaTimeMsecs = (int)stopwatchfixed.ElapsedMilliseconds;
		FixedPerSecs = (1000f / FixedDeltaTimeMsecs);
		
		stopwatchfixed.Reset();
		stopwatchfixed.Start();
	}
	
	void OnGUI()
	{
		//formatting for display options, MIN and FULL
		string s = string.Empty;
		switch (DisplayMode)
		{
		case DisplayE.MIN:
			s = string.Format("FPS:{0:#00.#},{1}",
				UpdatePerSecs, DeltaFixedPerUpdate);
			break;
		case DisplayE.FULL:
			s = string.Format("FPS:{0:#00.#},{1:#00.#}, msecs:{2},{3} d:{4},{5}",
				UpdatePerSecs, FixedPerSecs,
				UpdateDeltaTimeMsecs, FixedDeltaTimeMsecs,
				DeltaFixedPerUpdate, DeltaUpdatePerFixed);
			break;
		case DisplayE.NONE:
		default:
			break;
		}
		// Still called in NONE mode, with an empty string.
		GUILayout.Label(s);
	}
}
