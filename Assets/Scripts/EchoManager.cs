/*
 * Each physics step, collects echo emitters from EchoMgmt and publishes them to shaders. Enabled
 * standard emitters that render a circle go into numbered global vectors plus a color column. Up
 * to MAX_DATA_IN_TEXTURE visible trail emitters, nearest to the camera first, are packed as
 * fixed-point bytes into rows of a small global texture. FixedUpdate runs UpdateShaderVariables
 * before UpdateVisibility, so the frustum flags used for trails come from the previous step. Awake
 * registers the instance in EchoMgmt and builds an intensity-to-time lookup from
 * TrailIntensityDecay. Start creates the texture that every later step writes into.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class EchoManager : MonoBehaviour {
	#region editor
	static private EchoProfiler.Obj profileUpdate = EchoProfiler.Profile ("EchoManager.Update");
	static private EchoProfiler.Obj profileUpload = EchoProfiler.Profile ("EchoManager.Upload");
	static private EchoProfiler.Obj profileFrustrum = EchoProfiler.Profile ("EchoManager.UpdateVisiblity");
	#endregion
	
	const string EchoDataCountTag = "_EchoDataCount";
	const string EchoBufCountTag = "_EchoBufCount";
	const string EchoMgrTextureTag = "_EchoMgr";
	const string EchoMgrTexWidthTag = "_EchoMgrW";
	const string EchoMgrTexHeightTag = "_EchoMgrH";
	const string EchoEditorOutlineTag = "_EchoEditOutline";
	/// <summary>
	/// Caps how many trail emitters get texture rows. Rows 1 to 20 are used, so this has to stay
	/// below the texture height set in InitGPUData.
	/// </summary>
	public const int MAX_DATA_IN_TEXTURE = 20;
	#region editor debug
	public bool ShowDebug = false;
	/// <summary>
	/// FixedUpdate counts this down each step. While it is above zero, both shader counts are set
	/// to zero and nothing is uploaded.
	/// </summary>
	public float OffEchoTimeLeft = 0.0f;
	#endregion
	#region internal
	// in-game
	public Texture2D _InGameGPUData;
	public int _InGameEmitterCount;
	public int _InGameEmitterCircle; // number of emitters sent to constbuf
	public int _InGameEmitterCircleMax;
	public int _InGameEmitterOutlineVisible; // number of emitters showing outline in frustrum, sent to texture
	public int _InGameEmitterOutlineMaxVisible;
	public Vector3 _InGameLastPos;
	public bool _InGameFixedUpdateRunning;
	public GameObject[] _InDebugShowActiveReactors; // debug gui for locate
	#endregion

	#region initializations
	/// <summary>
	/// Trail intensity over seconds. Awake copies its last key time into
	/// EchoMgmt.TrailIntDecayTotalTime, and that time bounds the lookup cache.
	/// </summary>
	public AnimationCurve TrailIntensityDecay = new AnimationCurve (new Keyframe (0.0f, 1.0f), new Keyframe (3.0f, 0.3f), new Keyframe (20.0f, 0.0f));
	public float NotContainPlayerFadeSpeedMultiplier = 1.3f;
	public float TrailGrowSecs = 0.05f;

	/// <summary>
	/// Creates the 8x32 data texture shared with shaders and publishes its size. Point filtering
	/// makes shaders read each texel's exact packed bytes instead of a blend of neighbouring
	/// texels.
	/// </summary>
	void InitGPUData ()
	{
		int width = 8;
		int height = 32;

		_InGameGPUData = new Texture2D (width, height, TextureFormat.ARGB32, false);
		_InGameGPUData.wrapMode = TextureWrapMode.Repeat;
		_InGameGPUData.filterMode = FilterMode.Point;
		Shader.SetGlobalTexture (EchoMgrTextureTag, _InGameGPUData);
		Shader.SetGlobalFloat (EchoMgrTexWidthTag, width);
		Shader.SetGlobalFloat (EchoMgrTexHeightTag, height);
	}
	#endregion
	
	#region runtime update
	IEnumerable<EchoEmitter> GetBasicEchoEmitters ()
	{
		return EchoMgmt.Emitters.Where (x => x.enabled).Where (x => x.Type == EchoEmitter.EmitterType.STANDARD).Where (x => !x.NoRenderCircle);
	}

	IEnumerable<EchoEmitter> GetTrailEchoEmitters ()
	{
		return EchoMgmt.Emitters.Where (x => x.enabled).Where (x => x.Type == EchoEmitter.EmitterType.TRAIL);
	}

	/// <summary>
	/// The nearest-first order makes the Take in UpdateShaderVariables keep the closest trails. The
	/// query is lazy, so it runs again each time it is enumerated.
	/// </summary>
	IEnumerable<EchoEmitter> GetVisibleTrails (Vector3 origin)
	{
		return EchoMgmt.Emitters.Where (x=>x.enabled).Where (x=>x.Type == EchoEmitter.EmitterType.TRAIL).Where (x=>x._InGameInsideFrustrum).OrderBy (x=>Vector3.Distance(x.transform.position, origin));
	}

	// put into const buffers automatically
	void SetEchoDataInConstBuf (EchoEmitter e, int j)
	{ // pos.xyz | display range
		// The index gets a two-digit suffix: emitter 3 writes _EchoObjPosRange03. The emitter's
		// color goes to texture column 6, row j + 1.
		Vector4 posRange = e.transform.position;
		posRange.w = e.DisplayRange;
		Shader.SetGlobalVector (string.Format ("_EchoObjPosRange{0:00}",j), posRange);
		SetEchoEmitterColorToGPU (e, 6, j + 1);
	}

	void SetEchoEmitterColorToGPU (EchoEmitter e, int x, int y)
	{
		Color echo_color = e.EchoColor;
		// Alpha carries the intensity. Alpha 1 with Intensity 0.4 stores 0.4, which the ARGB32
		// format then rounds to 8 bits.
		echo_color.a *= e.Intensity; 
		_InGameGPUData.SetPixel (x, y, echo_color);
	}

	void SetEchoDataInTexture (EchoEmitter e, int j)
	{
		// Layout of row j: column 1 holds the color, column 2 the display range, and columns 3 to
		// 5 the position x, y, z. Each of these values is a FixedPoint split into four bytes.
		SetEchoEmitterColorToGPU (e, 1, j);
		// dispay range
		FixedPoint range = new FixedPoint(e.DisplayRange);
		_InGameGPUData.SetPixel (2, j, range.ToColor32());
		// pos
		FixedPoint posX = new FixedPoint( e.transform.position.x);
		FixedPoint posY = new FixedPoint( e.transform.position.y);
		FixedPoint posZ = new FixedPoint( e.transform.position.z);
		_InGameGPUData.SetPixel (3, j, posX.ToColor32());
		_InGameGPUData.SetPixel (4, j, posY.ToColor32());
		_InGameGPUData.SetPixel (5, j, posZ.ToColor32());
	}


	void Upload ()
	{
		profileUpload.Start ();
		// Changes made with SetPixel reach the GPU only after Apply.
		_InGameGPUData.Apply ();
		profileUpload.Stop ();
	}
	
	void UpdateShaderVariables ()
	{
		// OffEchoTimeLeft is reduced only in FixedUpdate, so this blackout lasts that many seconds
		// of physics steps.
		if (OffEchoTimeLeft > 0.0f) {
			Shader.SetGlobalInt (EchoBufCountTag, 0);
			Shader.SetGlobalFloat (EchoDataCountTag, 0);
			return;
		}

		profileUpdate.Start ();


		// Falls back to the last known camera position when there is no main camera.
		Vector3 playerPos = Camera.main ? Camera.main.transform.position : _InGameLastPos;
		_InGameLastPos = playerPos;


		// put into const buffers automatically
		int x = 0;
		{
			var bufEmitters = GetBasicEchoEmitters ();
			foreach (var e in bufEmitters) {
				SetEchoDataInConstBuf (e, x);
				x++;
			}
			Shader.SetGlobalInt (EchoBufCountTag, x);
			_InGameEmitterCircle = x;
			_InGameEmitterCircleMax = Mathf.Max (_InGameEmitterCircle, _InGameEmitterCircleMax);
		}


		// put into the texture
		int y = 1;
		{
			var texEmitters = GetVisibleTrails (playerPos);

			// Only the nearest MAX_DATA_IN_TEXTURE trails get rows, starting at row 1. Row 0 is
			// not written here.
			var orderedTexEmitters = texEmitters.Take (MAX_DATA_IN_TEXTURE);
			foreach (var e in orderedTexEmitters) {
				SetEchoDataInTexture (e, y);
				e._InGameInGPUCount ++;
				y++;
			}

			// The value sent is one more than the number of trails written, because y starts at 1:
			// three trails send 4.
			Shader.SetGlobalFloat (EchoDataCountTag, y);


			// in-game stats
			_InGameEmitterOutlineVisible = texEmitters.Count ();
			// The visible count includes trails past the cap, because texEmitters.Count() runs the
			// uncapped query again.
			_InGameEmitterOutlineMaxVisible = Mathf.Max (_InGameEmitterOutlineVisible, _InGameEmitterOutlineMaxVisible);
		}
		profileUpdate.Stop ();

		Upload ();
	}

	
	/// <summary>
	/// Called from Start. Sets _EchoEditOutline to 0 on the material of every MeshRenderer and
	/// SkinnedMeshRenderer found in the scene.
	/// </summary>
	void OffEditorOutline ()
	{
		MeshRenderer[] mrs = GameObject.FindObjectsOfType<MeshRenderer>();
		foreach(MeshRenderer mr in mrs){
			mr.renderer.material.SetFloat(EchoEditorOutlineTag, 0);
		}

		var smrs = GameObject.FindObjectsOfType<SkinnedMeshRenderer>();
		foreach(var mr in smrs){
			mr.renderer.material.SetFloat(EchoEditorOutlineTag, 0);
		}
	}
	
	
	void UpdateVisibility ()
	{
		// Without a main camera, every emitter keeps its previous flags.
		if (Camera.main == null) return;

		profileFrustrum.Start ();

		var planes = GeometryUtility.CalculateFrustumPlanes (Camera.main);

		var player = GameObject.FindObjectOfType<PlayerLogic> ();
		var playerPos = new Vector3 (0.0f, 0.0f, 0.0f);
		if (player) {
			playerPos = player.transform.position;
		}

		foreach (var e in EchoMgmt.Emitters) {

			// An emitter counts as visible when the camera is within its DisplayRange, even if it
			// is outside the frustum, or when its frustum test passes.
			e._InGameInsideFrustrum = (e.transform.position - Camera.main.transform.position).magnitude < e.DisplayRange || e.IsInsideFrustrum (planes);
			if (player) {
				// Player containment uses Range rather than DisplayRange. If no PlayerLogic
				// exists, this flag is left unchanged.
				e._InGamePlayerInside = ((e.transform.position - playerPos).magnitude < e.Range) ? true : false;
			}
		}

		EchoEmitter[] trails = GetTrailEchoEmitters ().ToArray ();
		EchoLogic.OptimiseTrails (trails);
		profileFrustrum.Stop ();
	}
	
	/// <summary>
	/// Builds an inverse of TrailIntensityDecay. The curve is sampled at 2048 evenly spaced times
	/// over TrailIntDecayTotalTime, and each time it falls past the next threshold, the midpoint
	/// time of that step is stored. Entry k ends up holding the time at which intensity drops to (k
	/// + 1) / 1024, and entry 1023 holds time 0. The cache is filled from the top index down.
	/// </summary>
	void BuildTrailIntToTimeLookupCache() {
		System.Diagnostics.Stopwatch watch = new System.Diagnostics.Stopwatch();
		watch.Start();
		AnimationCurve curve = TrailIntensityDecay;
		const int size1 = 1024;
		const int size2 = size1 * 2;
		float totalTime = EchoMgmt.TrailIntDecayTotalTime;//should bee the last key time
		// With the default last key at 20 seconds, each sample step is 20 / 2048, about 0.0098
		// seconds.
		float averageTime = totalTime / size2;
		const float cache_step = 1.0f / size1;
		EchoMgmt.TrailIntensityToTimeCache = new float[size1];
		float lastTrailIntTime, trailIntTime;
		lastTrailIntTime = trailIntTime = 0.0f;
		float lastCheck, cur;
		lastCheck = cur = curve.Evaluate(trailIntTime);
		int i = size1 - 1;
		EchoMgmt.TrailIntensityToTimeCache[i--] = 0.0f;
		float check = 1.0f - cache_step;
		// step swipe the line trailIntTime with 1/2048
		for (int x = 0; x < size2; x++) {
			trailIntTime = lastTrailIntTime + averageTime;
			cur = curve.Evaluate(trailIntTime);
			// The while loop handles a drop that crosses several thresholds in one step. A rising
			// stretch of the curve writes nothing, and entries never reached stay 0.
			while (cur <= check && check <= lastCheck) {
				// cache is filled backwards
				if(i >= 0){
					EchoMgmt.TrailIntensityToTimeCache[i] = (lastTrailIntTime + trailIntTime) / 2.0f;
					i-- ;
				}
				check -= cache_step;
			}
			lastTrailIntTime = trailIntTime;
			lastCheck = cur;
		}
		watch.Stop();
	}
	#endregion
	
	void OnPreRender() {
	}
	
	#region lifetime
	void Awake ()
	{
		EchoMgmt.InstanceObj = this.gameObject;
		EchoMgmt.Instance = this;
		// This must be set before the cache is built, because the sweep length comes from it.
		EchoMgmt.TrailIntDecayTotalTime = TrailIntensityDecay.keys [TrailIntensityDecay.length - 1].time;
		BuildTrailIntToTimeLookupCache();
	}
	
	void Start ()
	{
		InitGPUData ();
		OffEditorOutline ();
	}

	
	void OnDestroy() {
		EchoMgmt.InstanceObj = null;
		// Reports the peak counts for the loaded level to Analytic.
		Analytic.LogEvent ("EchoShader:mCircleMax:" + Application.loadedLevelName, _InGameEmitterCircleMax);
		Analytic.LogEvent ("EchoShader:OutlineMaxVisible:" + Application.loadedLevelName, _InGameEmitterOutlineMaxVisible);
	}
	
	void FixedUpdate ()
	{
		// The flag stays true if an earlier step threw before clearing it, and that raises this
		// warning.
		if (_InGameFixedUpdateRunning) {
			Debug.LogWarning ("EchoManager.FixedUpdate not completed yet");
		}
		
		_InGameFixedUpdateRunning = true;
		OffEchoTimeLeft -= Time.fixedDeltaTime;
		UpdateShaderVariables ();
		UpdateVisibility ();
		
		if (ShowDebug) {
			_InDebugShowActiveReactors = EchoMgmt.ActiveReactors.Select (x => x.gameObject).ToArray ();
		}
		
		_InGameEmitterCount = EchoMgmt.Emitters.Count;
		_InGameFixedUpdateRunning = false;
	}
	
	void OnGUI ()
	{
		// The debug listing appears only in debug builds with ShowDebug set. Const-buffer entries
		// show their column-6 texel. Trail numbers follow GetTrailEchoEmitters order, not the
		// distance order used for texture rows.
		if (!Debug.isDebugBuild || !ShowDebug)
			return;

		GUILayout.BeginArea (new Rect (20, 50, Screen.width, Screen.height));
		int x = 0;
		GUILayout.Label ("ConstBuf");
		foreach (var e in GetBasicEchoEmitters()) {
			GUILayout.Label (string.Format ("{0} {1}", _InGameGPUData.GetPixel(6,x + 1), e.ToString()));
			x++;
		}
		x = 1;
		GUILayout.Label ("TextureData:");
		foreach (var e in GetTrailEchoEmitters()) {
			GUILayout.Label (string.Format ("{0} {1}", x, e.ToString()));
			x++;
		}
		GUILayout.EndArea ();
		
	}

	void OnApplicationQuit ()
	{
		EchoProfiler.OutputResult ();

		print ("_InGameEmitterOutlineMaxVisible:" + _InGameEmitterOutlineMaxVisible);
		print ("_InGameEmitterCircleMax:" + _InGameEmitterCircleMax);
	}
	#endregion
}
