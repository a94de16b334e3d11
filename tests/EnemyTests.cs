/*
 * Exercises enemy AI in scenes built by Level: patrolling waypoints, hearing echoes and walking to
 * them, chasing and killing a lit player, ignore areas, the behaviour-tree selector and sequence,
 * after-image copies, animation cues, leaving an assigned area and music stings. Echoes come from
 * SoundEffectCreator through the Echo helper. Most results are read as prefixes, counts or the
 * order of lines in the game's Log, so the asserted strings must match what the game logs exactly.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EnemyTests : GameTest
{
	static GameObject Echo(Vector3 at, float range, bool environment = false)
	{
		GameObject echo = SoundEffectCreator.CreateSoundEffectEchoObject(false, at, null, 1f, range, false);
		// An environment echo, as used below, lights the player without being heard by the enemy.
		echo.GetComponent<EchoEmitter>().IsEnvironmentSound = environment;
		return echo;
	}

	/// <summary>
	/// True if any logged line starts with the given text.
	/// </summary>
	bool Logged(string start) { return Log.Any(l => l.StartsWith(start)); }

	[Fact]
	public void PatrolsHearsAnEchoRunsAtTheLitPlayerAndKills()
	{
		Level.BuildSettings();
		Level.BuildPlayer(new Vector3(0, 1, 0));
		GameObject enemy = Level.BuildEnemy(new Vector3(6, 0, 0), new Vector3(6, 0, 3), new Vector3(6, 0, -3));
		enemy.transform.rotation = Quaternion.LookRotation(Vector3.right);
		// The enemy faces +x, away from the player at the origin, so it can only learn of the
		// player through the echo.
		enemy.GetComponent<EnemyAIScript>().HitRadius = 1.5f;
		Run(2.5f);	// to waypoint 1, then back towards waypoint 0
		Assert.Equal(new[] { "SetWaypointPath: _InGameCurrPathID:1", "SetWaypointPath: _InGameCurrPathID:0" }, Log.Where(l => l.StartsWith("SetWaypointPath")));
		Assert.InRange(enemy.transform.position.z, -2.5f, -1f);
		Echo(new Vector3(0, 1, 0), 10f);
		Run(3f);
		int heard = Log.IndexOf("[Analytic] Enemy:Investigate:To (0.0, 1.0, 0.0)");
		int chase = Log.FindIndex(l => l.StartsWith("[Analytic] Enemy:ChasePlayerTrigger"));
		int lost = Log.IndexOf("[Analytic] Player:GameOver:Level1 (0.0, 1.0, 0.0)");
		// The enemy must investigate the echo's point, then trigger the chase, then end the game,
		// in that log order.
		Assert.True(0 < heard && heard < chase && chase < lost);
		Assert.True(GameObject.Find("_GamePlayer").GetComponent<PlayerLogic>().GameOver);
		// Game over sets the red fade's target to full opacity.
		Assert.Equal(1f, GameObject.Find("~Red").GetComponent<Fade>().TargetAlpha);
	}

	[Fact]
	public void WalksToAnEchoAndGivesUpAfterLostTimeout()
	{
		Level.BuildSettings();
		Level.BuildPlayer(new Vector3(0, 1, 0));
		GameObject enemy = Level.BuildEnemy(new Vector3(6, 0, 0), new Vector3(6, 0, 3), new Vector3(6, 0, -3));
		enemy.GetComponent<EnemyAIScript>().LostTimeout = 1.5f;
		Echo(new Vector3(10, 0, -1), 9f);	// doesn't reach (light) the player
		Run(1f);
		// While walking to an echo the enemy moves at speed 2.
		Assert.Equal(2f, enemy.GetComponent<NavMeshAgent>().speed);
		// Steps at the default frame length until the enemy stands on the echo point, for at most
		// 300 frames.
		for (int i = 0; i < 300 && enemy.transform.position != new Vector3(10, 0, -1); i++) Engine.Frame();
		Run(1.4f);
		// LostTimeout of 1.5 s counts from arrival: nothing is cancelled at 1.4 s, and the cancel
		// is logged by 1.6 s.
		Assert.False(Logged("[Analytic] Enemy:CancelInvestigate"));
		Run(0.2f);
		Assert.Contains("[Analytic] Enemy:CancelInvestigate (10.0, 0.0, -1.0)", Log);
		Run(0.1f);	// back to the patrol, at the closest waypoint
		Assert.Equal("SetWaypointPath: _InGameCurrPathID:1", Log.Last(l => l.StartsWith("SetWaypointPath")));
		// Only two path lines are logged in the whole test, the last naming path 1.
		Assert.Equal(2, Log.Count(l => l.StartsWith("SetWaypointPath")));
	}

	[Fact]
	public void IgnoreAreaHidesThePlayerAndItsSounds()
	{
		Level.BuildSettings();
		GameObject player = Level.BuildPlayer(new Vector3(0, 1, 0));
		GameObject area = Make("Hideout", new Vector3(0, 1, 0));
		area.AddComponent<BoxCollider>().isTrigger = true;
		area.AddComponent<EnemyIgnoreAreaTrigger>();
		area.SetActive(true);
		GameObject enemy = Level.BuildEnemy(new Vector3(6, 0, 0));
		// Facing -x toward the player, the enemy would see it once lit; the ignore area at the
		// player's spot has to hide it.
		enemy.transform.rotation = Quaternion.LookRotation(-Vector3.right);
		enemy.GetComponent<EnemyAIScript>().IgnoreAreas = new[] { area };
		Run(0.5f);
		Echo(new Vector3(0, 1, 0), 10f);
		Run(3f);
		// An echo inside the area starts neither an investigation nor a chase.
		Assert.False(Logged("[Analytic] Enemy:Investigate") || Logged("[Analytic] Enemy:Chase"));
		Input.SetAxis("Vertical", 1f);	// steps out
		Run(1f);
		Input.SetAxis("Vertical", 0f);
		// Out of the area, an echo at the player's new position starts a chase.
		Echo(player.transform.position, 10f);
		Run(1f);
		Assert.True(Logged("[Analytic] Enemy:ChasePlayerTrigger"));
	}

	[Fact]
	public void KillsOnlyALitPlayerWithinHitRadius()
	{
		Level.BuildSettings();
		PlayerLogic player = Level.BuildPlayer(new Vector3(0, 1, 0)).GetComponent<PlayerLogic>();
		GameObject enemy = Level.BuildEnemy(new Vector3(0.8f, 0, 0));
		enemy.transform.rotation = Quaternion.LookRotation(Vector3.right);	// it doesn't see the player
		enemy.GetComponent<EnemyAIScript>().HitRadius = 1.5f;
		Run(0.5f);
		// At 0.8 along x the enemy is 1.28 m from the player's centre at (0, 1, 0), inside
		// HitRadius 1.5, yet nothing happens while the player is dark.
		Assert.False(player.GameOver);	// dark
		NavMeshAgent nav = enemy.GetComponent<NavMeshAgent>();
		nav.Warp(new Vector3(1.2f, 0, 0));	// 1.56 m from the player's centre
		Echo(new Vector3(0, 1, 0), 5f, true);	// lights the player, not heard
		Run(1f);
		Assert.False(player.GameOver);
		nav.Warp(new Vector3(1.1f, 0, 0));	// 1.49 m
		Run(0.1f);
		Assert.True(player.GameOver);
	}

	[Fact]
	public void SelectorPassesAtTheFirstPassSequenceStopsAtTheFirstFailure()
	{
		var visited = new List<string>();
		// Each leaf records its name when run, then yields its fixed result.
		IEnumerator Leaf(string n, bool r) { visited.Add(n); yield return r; }
		BehaviourMch.Node F(string n, bool r) { return BehaviourMch.Func(() => Leaf(n, r)); }
		var root = BehaviourMch.Sequence(
			BehaviourMch.Selector(F("a", false), F("b", true), F("c", true)),
			BehaviourMch.Selector(F("d", false), F("e", false)),
			F("f", true));
		var results = new List<bool>();
		GameObject go = Make("AI");
		// The callback stores each result and returns true while fewer than three are stored.
		go.AddComponent<BehaviourMachine>().RunMachine(root, b => { results.Add(b); return results.Count < 3; });
		go.SetActive(true);
		Run(0.1f);	// one run: the callback stops the next
		// The first selector stops at b, so c never runs; both children of the second fail, so the
		// sequence stops and f never runs.
		Assert.Equal("a b d e", string.Join(" ", visited));
		Assert.Equal(new[] { true, false }, results.Take(2));
	}

	[Fact]
	public void EchoesLeaveFadingAfterImages()
	{
		Level.BuildSettings();
		Level.BuildPlayer(new Vector3(0, 1, 0));
		GameObject enemy = Level.BuildEnemy(new Vector3(6, 0, 0));
		Make("Mesh", Vector3.zero, enemy).AddComponent<SkinnedMeshRenderer>().gameObject.SetActive(true);
		var linger = enemy.AddComponent<MeshLinger>();
		linger.enemyController = enemy.GetComponent<EnemyController>();
		Run(0.1f);
		// With MeshLinger attached, the enemy's own skinned mesh is hidden.
		Assert.False(enemy.GetComponentInChildren<SkinnedMeshRenderer>().enabled);
		Echo(new Vector3(6, 0, 1), 5f);
		Run(0.5f);
		// The echo beside the enemy leaves exactly one copy, and the copy has no AI script.
		GameObject copy = Assert.Single(linger.LingerList);
		Assert.Null(copy.GetComponent<EnemyAIScript>());
		Material mat = copy.GetComponentInChildren<SkinnedMeshRenderer>().materials[0];
		Assert.Equal(new[] { 1f, 0f }, new[] { mat.GetFloat("_EchoEditOutline"), mat.color.a });	// outlined by the enemy's alpha, itself clear
		float before = mat.GetFloat("_OutlineMaxIntensity");
		Run(1f);
		// The copy's outline intensity falls by 0.5 per second; by 2 s the copy is destroyed and
		// the list is empty.
		Assert.Equal(before - 0.5f, mat.GetFloat("_OutlineMaxIntensity"), 2);
		Run(1f);
		Assert.False(copy);
		Assert.Empty(linger.LingerList);
		GameObject area = Make("NoLinger", enemy.transform.position);	// none while it walks there
		area.AddComponent<BoxCollider>();
		area.AddComponent<NoLingerArea>().linger = linger;
		area.SetActive(true);
		enemy.GetComponent<Animator>().Play("Motion.Walk");
		Echo(enemy.transform.position, 5f);
		Run(0.5f);
		// An echo while the walk animation plays inside a NoLinger area makes no copy, and the
		// area object itself is destroyed.
		Assert.False(area);
		Assert.Empty(linger.LingerList);
		GameObject statue = Make("Statue");	// no enemy to watch: it only hides its mesh
		statue.AddComponent<SkinnedMeshRenderer>();
		statue.AddComponent<MeshLinger>();
		statue.SetActive(true);
		Run(0.1f);
		// A MeshLinger with no enemy controller set must update without logging a
		// NullReferenceException.
		Assert.DoesNotContain(Log, l => l.StartsWith("NullReferenceException"));
	}

	[Fact]
	public void AnimationCueFiresWhereTheLoopWrapsBetweenFrames()
	{
		GameObject walker = Make("Walker");
		walker.AddComponent<AnimatorSound>().FuncCues = new[] { new AnimatorSound.CueFunc { name = "Motion.Walk", time = 0.95f, CallFunc = "Step" } };
		walker.GetComponent<Animator>().Play("Motion.Walk");
		walker.SetActive(true);
		for (int i = 0; i < 5; i++) Engine.Frame(0.3f);	// from 0.9 to 1.2 the time loops past the cue
		// Five 0.3 s frames run to 1.5; the cue at 0.95 is never landed on exactly, yet Step is
		// sent exactly once.
		Assert.Single(Log, "SendMessage:Step");
	}

	[Fact]
	public void LeavingItsAreaStopsIt()
	{
		Level.BuildSettings();
		Level.BuildPlayer(new Vector3(0, 1, -10));
		GameObject area = Make("Area", new Vector3(6, 0, 0));
		area.AddComponent<BoxCollider>().size = new Vector3(4, 4, 4);
		area.collider.isTrigger = true;
		area.SetActive(true);
		GameObject enemy = Level.BuildEnemy(new Vector3(6, 0, 0), new Vector3(6, 0, 6));
		enemy.GetComponent<EnemyAIScript>().InsideArea = area;
		Run(3f);
		// The 4 m box around (6, 0, 0) spans z -2 to 2, so walking toward (6, 0, 6) the enemy
		// leaves it at z 2, logged once.
		Assert.Equal(new[] { "[Analytic] Enemy:TriggerOutOfArea (6.0, 0.0, 2.0)" }, Log.Where(l => l.StartsWith("[Analytic] Enemy:TriggerOutOfArea")));
	}

	[Fact]
	public void StingsPlayWhenItSeesThePlayerAndIsSeen()
	{
		Level.BuildSettings();
		GameObject player = Level.BuildPlayer(new Vector3(0, 1, 0));
		var amb = player.GetComponentInChildren<AmbientSoundPlayer>();
		GameObject enemy = Level.BuildEnemy(new Vector3(0, 0, 20));	// in the player's view, facing the player
		enemy.transform.rotation = Quaternion.LookRotation(-Vector3.forward);
		enemy.SetActive(false);
		var ai = enemy.GetComponent<EnemyAIScript>();
		var stinger = enemy.AddComponent<EnemyStinger>();
		stinger.spottedAmbStart = Clip("spotted", 2f); stinger.enemyScript = ai; stinger.ambPlayer = amb;
		var sting = enemy.AddComponent<EnemyStingTrigger>();
		sting.AmbClipPool = new[] { Clip("sting", 0.5f) }; sting.enemyScript = ai; sting.playerAmb = amb;
		// With a 1.5 s cooldown, the second look back comes 0.8 s after the first and falls inside
		// it; the third comes 2.1 s after the first and falls past it.
		stinger.CooldownTime = 1.5f;
		enemy.AddComponent<ObjectTriggerViewport>();
		enemy.SetActive(true);
		System.Func<string[]> playing = () => amb.GetComponents<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).ToArray();
		Run(0.5f);
		Assert.Empty(playing());	// seen, but it hasn't seen the dark player
		Echo(new Vector3(0, 1, 0), 5f, true);
		Run(0.5f);
		// Once the echo lights the player, the enemy sees it and the spotted clip starts.
		Assert.Equal(new[] { "spotted" }, playing());
		System.Action lookAwayAndBack = () => { Input.SetAxis("Mouse X", 6f); Run(0.2f); Input.SetAxis("Mouse X", 0f); Run(0.1f); };
		lookAwayAndBack();
		// Looking away and back at the enemy plays a sting beside the spotted clip.
		Assert.Equal(new[] { "spotted", "sting" }, playing());
		Run(0.5f);	// the sting is over, its cooldown not
		lookAwayAndBack();
		Assert.DoesNotContain("sting", playing());
		Run(1f);
		lookAwayAndBack();
		Assert.Contains("sting", playing());
	}
}
