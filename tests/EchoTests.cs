/*
 * Drives the echo system frame by frame and checks what it publishes: global shader vectors and
 * floats, the rows of the "_EchoMgr" texture, the trail emitters left behind when an emitter is
 * destroyed, and the intensity and colour written to reactive props' materials. Each test builds
 * the manager and main camera first, then emitters and props, each activated last so it starts
 * with its fields already set. Results are read back through small helpers that decode the texture
 * and filter the trails.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EchoTests : GameTest
{
	// The echo manager (its trail decay curve set as the scene would) and the main camera at the origin, looking along +z.
	static EchoManager Manager(AnimationCurve decay = null)
	{
		var go = Make("_EchoManager");
		var manager = go.AddComponent<EchoManager>();
		// Left null, the manager keeps its own TrailIntensityDecay curve.
		if (decay != null) manager.TrailIntensityDecay = decay;
		go.SetActive(true);
		var eye = Make("Main Camera");
		// Unity returns the camera tagged MainCamera as Camera.main; tests expect emitters behind
		// it (negative z) to stay out of the texture rows.
		eye.tag = "MainCamera";
		eye.AddComponent<Camera>();
		eye.SetActive(true);
		return manager;
	}

	static EchoEmitter Emitter(Vector3 at, float range)
	{
		var go = Make("Echo", at);
		var e = go.AddComponent<EchoEmitter>();
		e.Range = range;
		go.SetActive(true);
		return e;
	}

	static Material Reactor(Vector3 at, bool online = true)
	{
		var go = Make("Prop", at);
		go.AddComponent<MeshRenderer>();
		go.AddComponent<EchoLocateReactive>().Online = online;
		go.SetActive(true);
		return go.renderer.material;
	}

	/// <summary>
	/// Each texel of the global "_EchoMgr" texture is read as a Color32 and decoded by FixedPoint
	/// into one float; row 1 holds range, x, y, z in columns 2 to 5.
	/// </summary>
	static float Pixel(int x, int y) { return FixedPoint.FromColor32((Color32)((Texture2D)Shader.GetGlobalTexture("_EchoMgr")).GetPixel(x, y)).ToFloat(); }
	static float[] Row(int y) { return new[] { Pixel(2, y), Pixel(3, y), Pixel(4, y), Pixel(5, y) }; }
	static float Global(string name) { return Shader.GetGlobalFloat(name); }
	/// <summary>
	/// Trails are the emitters of type TRAIL in EchoMgmt.Emitters; here they appear when an emitter
	/// is destroyed.
	/// </summary>
	static List<EchoEmitter> Trails() { return EchoMgmt.Emitters.Where(e => e.Type == EchoEmitter.EmitterType.TRAIL).ToList(); }

	[Fact]
	public void EmitterFeedsTheEchoShader()
	{
		Manager();
		Emitter(new Vector3(1, 2, 5), 4);
		Run(0.1f);
		// Slot 00 packs position into xyz and range into w: (1, 2, 5) with range 4 gives (1, 2, 5,
		// 4).
		Assert.Equal(new Vector4(1, 2, 5, 4), Shader.GetGlobalVector("_EchoObjPosRange00"));
		Assert.Equal(1f, Global("_EchoBufCount"));
		Assert.Equal(2f, Global("_EchoDataCount"));
		Assert.Equal(new[] { 4f, 1, 2, 5 }, Row(1));
	}

	[Fact]
	public void OnlyTrailsInViewGoToTheTextureNearestFirst()
	{
		Manager();
		Emitter(new Vector3(0, 0, 9), 1);
		Emitter(new Vector3(0, 0, -6), 1);
		Emitter(new Vector3(1, 0, 4), 1).NoRenderCircle = true;
		Run(0.1f);
		// Only two of the three emitters are counted, and the one behind the camera at z = -6
		// still fills vector slot 01; the texture rows hold only the trails in front, z = 4 in row
		// 1 before z = 9 in row 2.
		Assert.Equal(2f, Global("_EchoBufCount"));
		Assert.Equal(new Vector4(0, 0, -6, 1), Shader.GetGlobalVector("_EchoObjPosRange01"));
		Assert.Equal(3f, Global("_EchoDataCount"));
		Assert.Equal(new[] { 1f, 1, 0, 4 }, Row(1));
		Assert.Equal(new[] { 1f, 0, 0, 9 }, Row(2));
	}

	[Fact]
	public void NoEchoAreaBlanksTheFeedWhileThePlayerIsInIt()
	{
		Manager();
		Emitter(new Vector3(0, 0, 5), 3);
		var area = Make("NoEcho", new Vector3(20, 0, 0));
		area.AddComponent<BoxCollider>().isTrigger = true;
		area.AddComponent<NoEchoAreaTrigger>();
		area.SetActive(true);
		var player = Make("_GamePlayer", area.transform.position);
		player.tag = "Player";
		player.AddComponent<CharacterController>();
		player.SetActive(true);
		Run(0.1f);
		Emitter(new Vector3(0, 0, 8), 3);   // made in the area: no trail
		Run(0.3f);
		// While the player is in the area both counts read zero, and exactly one trail exists.
		Assert.Equal(new[] { 0f, 0f }, new[] { Global("_EchoBufCount"), Global("_EchoDataCount") });
		Assert.Single(Trails());
		player.transform.position = Vector3.zero;
		// Leaving the area does not restore the feed at once: it is still blank 0.4 s later, and
		// back with both emitters 0.2 s after that.
		Run(0.4f);
		Assert.Equal(0f, Global("_EchoBufCount"));
		Run(0.2f);
		Assert.Equal(new[] { 2f, 3f }, new[] { Global("_EchoBufCount"), Global("_EchoDataCount") });
		player.transform.position = area.transform.position;
		Run(0.1f);
		// After OnObjectTriggered the feed stays on even with the player back inside the area.
		area.SendMessage("OnObjectTriggered");
		Run(0.6f);
		Assert.Equal(2f, Global("_EchoBufCount"));
	}

	[Fact]
	public void ReactorInRangeLightsUpAndTheTrailFadesAway()
	{
		// The decay curve starts at 1 and ends at -0.1, below zero, so a trail following it fades
		// out and is removed within the 0.8 s checked below.
		Manager(new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, -0.1f)));
		EchoEmitter echo = Emitter(Vector3.zero, 3);
		echo.EchoColor = Color.red;
		// With range 3 from the origin only the prop at z = 2 is reached; the one at z = 5 is out
		// of range and the one at z = 1 is offline.
		Material near = Reactor(new Vector3(0, 0, 2)), far = Reactor(new Vector3(0, 0, 5)), offline = Reactor(new Vector3(0, 0, 1), false);
		Run(0.1f);
		Assert.Equal(1f, near.GetFloat("_EchoIntensity"));
		Assert.Equal(Color.red, near.GetColor("_LightColor"));
		Assert.Equal(new[] { 0f, 0f }, new[] { far.GetFloat("_EchoIntensity"), offline.GetFloat("_EchoIntensity") });
		EchoEmitter trail = Trails().Single();
		Assert.Equal(3f, trail.Range);
		// Destroying the emitter leaves its trail to decay alone: 0.3 s on, its intensity and the
		// green channel of its colour both sit between 0.1 and 0.9, so the colour is no longer
		// pure red.
		Object.Destroy(echo.gameObject);
		Run(0.3f);
		Assert.InRange(trail.Intensity, 0.1f, 0.9f);
		Assert.InRange(trail.EchoColor.g, 0.1f, 0.9f);
		Run(0.5f);
		// The lit prop keeps part of its light after the trail is gone.
		Assert.InRange(near.GetFloat("_EchoIntensity"), 0.4f, 0.9f);
		Assert.False(trail);
		Assert.Empty(Trails());
	}

	[Fact]
	public void AWeakerEchoLeavesATrailThatJoinsTheDecayMidway()
	{
		Manager(new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, -0.1f)));
		EchoEmitter strong = Emitter(new Vector3(0, 0, 5), 1), weak = Emitter(new Vector3(10, 0, 5), 1);
		weak.Intensity = 0.5f;
		// One 0.02 s frame registers both emitters before they are destroyed, each then leaving a
		// trail.
		Engine.Frame(0.02f);
		Object.Destroy(strong.gameObject);
		Object.Destroy(weak.gameObject);
		Run(0.35f);   // the half-intensity trail starts halfway down the curve and dies first
		Assert.Equal(0f, Trails().Single().transform.position.x);
	}

	[Fact]
	public void OverlappingTrailsAreMerged()
	{
		Manager();
		var sources = new[] {
			Emitter(new Vector3(0, 0, 10), 5), Emitter(new Vector3(2, 0, 10), 1),         // inside the first: merged
			Emitter(new Vector3(30, 0, 10), 2), Emitter(new Vector3(30.5f, 0, 10), 1.5f), // alike and close: merged
			Emitter(new Vector3(60, 0, 10), 5), Emitter(new Vector3(62, 0, 10), 1),       // inside a weaker one: kept
			Emitter(new Vector3(-30, 0, 10), 1) };
		// Halving the intensity of the emitter at x = 60 keeps the one at x = 62 inside it as a
		// separate trail, so five positions remain; the merged pairs keep x = 0 and x = 30.
		sources[4].Intensity = 0.5f;
		Engine.Frame(0.02f);
		foreach (EchoEmitter e in sources) Object.Destroy(e.gameObject);
		Run(0.1f);
		Assert.Equal(new[] { -30f, 0, 30, 60, 62 }, Trails().Select(t => t.transform.position.x).OrderBy(x => x));
	}

	[Fact]
	public void SphereMeetsABoxOnlyWhenItReachesItOnEveryAxis()
	{
		Vector3 box = new Vector3(10, 0, 0), half = Vector3.one;
		// The box spans x 9 to 11; the centre at x 12.5 is 1.5 from that face and y 0.5 lies
		// inside, so radius 2 reaches it.
		Assert.True(EchoLogic.SphereAABBCollision(new Vector3(12.5f, 0.5f, 0), 2f, box, half));
		Assert.False(EchoLogic.SphereAABBCollision(Vector3.zero, 2f, box, half));	// far on the negative side
		Assert.False(EchoLogic.SphereAABBCollision(new Vector3(10, 5, 0), 2f, box, half));	// over it on x and z only
	}

	[Fact]
	public void EchoSourceGrowsToAReactorUntilItsDurationEnds()
	{
		Manager();
		var go = Make("Lamp");
		var source = go.AddComponent<EchoSource>();
		source.Duration = 1f;
		source.EchoColor = Color.green;
		go.SetActive(true);
		Material prop = Reactor(new Vector3(1.5f, 0, 0));
		// Half-way through the 1 s duration the echo has not reached the prop 1.5 away; at its end
		// it has, carrying the source's green.
		Run(0.5f);
		Assert.Equal(0f, prop.GetFloat("_EchoIntensity"));
		Run(0.5f);
		Assert.Equal(1f, prop.GetFloat("_EchoIntensity"));
		Assert.Equal(Color.green, prop.GetColor("_LightColor"));
		Run(1f);
		Assert.InRange(prop.GetFloat("_EchoIntensity"), 0.4f, 0.9f);
		// OnPlayerInteract starts the source again, lighting the prop fully within another second.
		go.SendMessage("OnPlayerInteract");
		Run(1f);
		Assert.Equal(1f, prop.GetFloat("_EchoIntensity"));
	}

	[Fact]
	public void LightPulseGivesTheEmitterTheLightsRange()
	{
		Manager();
		var go = Make("Pulse");
		go.AddComponent<Light>();
		go.AddComponent<Animation>();
		go.AddComponent<LightPulseControl>();
		go.SetActive(true);
		Material prop = Reactor(new Vector3(0, 0, 2.5f));
		Run(0.1f);
		// Until StartPulse the light's range is 0; StartPulse plays the default clip, named by an
		// empty string.
		Assert.Equal(0f, go.light.range);
		go.SendMessage("StartPulse");
		Assert.Equal(new[] { "" }, go.animation.played);
		go.light.range = 3f;   // as the pulse animation drives it
		Run(0.1f);
		// The object's EchoEmitter takes the light's range of 3, enough to reach the prop 2.5
		// away.
		Assert.Equal(3f, go.GetComponent<EchoEmitter>().Range);
		Assert.Equal(1f, prop.GetFloat("_EchoIntensity"));
	}
}
