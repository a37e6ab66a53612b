/*
 * Draws an animated beam between two characters' magic source points as two colored halves that
 * meet at a middle point placed a fraction param of the way from left to right. Start, which
 * SetActive also calls on first use, finds the left, middle, right and other children, builds four
 * mesh objects, and sizes the shared per-point vertex, size and color arrays from the performance
 * settings. While on, each Update advances the noise clocks, places the three points, ages shots,
 * refills the arrays in UpdateVertices, then refreshes meshes, sparks, flares, splash and lights.
 * FixedUpdate runs a damped spring on the middle that ImpactMiddle kicks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class EnergyBeam : MonoBehaviourBase {
	public float splashParticleRate = 2.0f;
	public float splashParticleLifespan = 0.8f;
	public CharBase leftChar;
	public CharBase rightChar;
	public GameObject splashSpritePrefab;
	
	private Transform left;
	private Transform middle;
	private Transform right;
	private Transform other;
	private ParticleSystem sparks;
	/// <summary>
	/// Multiples of the normal spark rate and start speed that BurstSparks jumps the filtered
	/// values to; Update then eases them back down.
	/// </summary>
	public float sparksBurstRateMult = 15.0f;
	public float sparksBurstSpeedMult = 4.0f;
	private float sparksNormalRate;
	private float sparksNormalSpeed;
	/// <summary>
	/// The filtered rate and speed are what the sparks system gets each frame; each frame they move
	/// 10% toward sparksRate and sparksSpeed, which Start sets to the normal values.
	/// </summary>
	private float filteredSparksRate;
	private float sparksRate;
	private float filteredSparksSpeed;
	private float sparksSpeed;
	
	public float sideSparksRate = 30.0f;
	public float sideSparksSpeed = 100.0f;
	public float sideSparksBeamLength = 0.2f;
	public float sideSparksOffsetZ = -1.0f;
	private ParticleSystem sideSparks;
	
	public Vector3 splashVelRand = new Vector3(50f, -10f, 0f);
	public float splashOffsetZ = -1.0f; 
	
	/// <summary>
	/// Fraction of the way from the left end to the right end where the middle point sits; it
	/// splits the points between the halves in LeftCount and scales the middle's wobble by
	/// param*(1-param).
	/// </summary>
	public float param = 0.5f;
	
	/// <summary>
	/// Beam resolution; Start replaces this default with the performance settings' point count
	/// before any per-point array is allocated.
	/// </summary>
	private int numPoints = 20;
	public float leftCoreThickness = 1.0f;
	public float leftGlowThickness = 5.0f;
	public float rightCoreThickness = 1.0f;
	public float rightGlowThickness = 5.0f; 
	public float smoothGlow = 1.0f;
	public float midFreq = 1.0f;
	public float midAmpX = 1.0f;
	public float midAmpY = 1.0f;
	public float midOffsetY = 1.0f;
	public int midOctaves = 5;
	public float travelingAmp = 1.0f;
	public float travelingFreq = 1.0f;
	public float travelingSpeed = 1.0f;
	public float travelingAmpMult = 0.7f;
	public float travelingFreqMult = 2.0f;
	public int travelingOctaves = 1;
	public float jagDensity = 0.05f;
	public float jagAmplitude = 2.0f;
	public float evolvingAmp = 1.0f;
	public float evolvingFreq = 1.0f;
	public float evolvingTravelFreq = 1.0f;
	public float evolvingTravelSpeed = 1.0f;
	public float evolvingSpeed = 1.0f;
	public float evolvingTravelSpeedAmp = 0.5f;
	public float evolvingTravelSpeedFreq = 0.5f;
	public float evolvingTravelSpeedAmpMult = 0.7f;
	public float evolvingTravelSpeedFreqMult = 2.0f;
	public float evolvingAmpMult = 0.7f;
	public float evolvingTravelFreqMult = 2.0f;
	public float evolvingFreqMult = 2.0f;
	public int evolvingOctaves = 1;
	public float sizeMin = 0.3f;
	public float sizeMax = 0.7f;
	public float sizeAmp = 1.0f;
	public float sizeFreq = 1.0f;
	public float sizeTravelFreq = 1.0f;
	public float sizeTravelSpeed = 1.0f;
	public float sizeSpeed = 1.0f;
	public float sizeTravelSpeedAmp = 0.5f;
	public float sizeTravelSpeedFreq = 0.5f;
	public float sizeTravelSpeedAmpMult = 0.7f;
	public float sizeTravelSpeedFreqMult = 2.0f;
	public float sizeAmpMult = 0.7f;
	public float sizeTravelFreqMult = 2.0f;
	public float sizeFreqMult = 2.0f;
	public int sizeOctaves = 1;
	public float chaoticAmp = 1.0f;
	public float chaoticFreq = 1.0f;
	public float chaoticTravelFreq = 1.0f;
	public float chaoticTravelSpeed = 1.0f;
	public float chaoticSpeed = 1.0f;
	public float chaoticAmpMult = 0.7f;
	public float chaoticTravelFreqMult = 2.0f;
	public float chaoticFreqMult = 2.0f;
	public int chaoticOctaves = 1;
	public float lightZOffset = -30.0f;
	
    public float criticalStrikeOffsetZ = -2f;
	
	public float energyBallOffsetZ = -1.5f;
	
	public float shotAmplitudeBase = 1.0f;

    public float shotDuration = 1.0f;

    public float shotSpeed = 5.0f;

	/// <summary>
	/// Found lazily so the middle child can be reached before or during Start.
	/// </summary>
	public Transform Middle { 
		get {
			if (middle == null) {
				middle = transform.Find("middle");
			}
			return middle;
		}
	}

	public int NumPoints {
		get { return numPoints; }
	}

	public Color LeftColor {
		get {
			return _leftColor;
		}
		set {
			_leftColor = value;
			UpdateLightColors();
		}
	}
	
	public Color RightColor {
		get {
			return _rightColor;
		}
		set {
			_rightColor = value;
			UpdateLightColors();
		}
	}
	
	private Color _leftColor;
	private Color _rightColor;

	private bool _on;
	private bool _splashOn;

	private LensFlare leftFlare;
	private LensFlare middleFlare;
	private LensFlare rightFlare;
	
	private MagicParticleSystem<SplashParticle> splashPS;
	
	private float travelingTime = 0.0f;
	
	private float evolvingTime = 0.0f;
	private float evolvingTravelTimeLeft = 0.0f;
	private float evolvingTravelTimeRight = 0.0f;
	
	private float sizeTime = 0.0f;
	private float sizeTravelTimeLeft = 0.0f;
	private float sizeTravelTimeRight = 0.0f;
	
	private float chaoticTime = 0.0f;
	private float chaoticTravelTime = 0.0f;

	private GameObject leftCoreMeshGO;
	private GameObject leftGlowMeshGO;
	private GameObject rightCoreMeshGO;
	private GameObject rightGlowMeshGO;
	
	private EnergyMeshLeftCore leftCoreMesh;
	private EnergyMeshLeftGlow leftGlowMesh;
	private EnergyMeshRightCore rightCoreMesh;
	private EnergyMeshRightGlow rightGlowMesh;
	
	public Material leftCoreMaterial;
	public Material leftGlowMaterial;
	public Material rightCoreMaterial;
	public Material rightGlowMaterial;
	
	public tk2dSpriteCollectionData spriteCollectionData;
	public string spriteName;
	
	public bool doLights = false;
	public GameObject sideLightPrefab;
	Light middleLight;
	Light leftLight;
	Light rightLight;
	
	public tk2dSprite criticalStrikeSprite;
	float criticalStrikeParam = 0.0f;
	Vector3 criticalStrikeBaseScale;
	bool criticalStrikeActive = false;

	bool blockEnabled = false;
	public GameObject energyBallPrefab;
	EnergyBall energyBall = null;
	
	List<EnergyBeamShot> shots;

	Vector3[] _glowVertices;
	Color[] _glowColors;
	int[] _glowIndices;
	float[] _glowSizes;
	
	Vector3[] _vertices;
	float[] _sizes;
	Color[] _colors;
	int[] _indices;
	
	/// <summary>
	/// Points on the left half, including the shared middle point. Example with 20 points and param
	/// 0.25: round(4.75) is 5, giving 6 points. Clamped to at least 2 and, if it would take every
	/// point, to numPoints-1, so each half keeps a point.
	/// </summary>
	public int LeftCount {
		get {
			int c = (int)Mathf.Round(param * (numPoints-1)) + 1;
			// don't allow right/left count (param) to go to extremes
			if (c < 2) return 2;
			if (c == numPoints) c = numPoints - 1;
			return c;
		}
	}
	/// <summary>
	/// The middle point is counted in both halves, so with 20 points and LeftCount 6 this gives 15,
	/// and the two counts add to numPoints+1.
	/// </summary>
	public int RightCount {
		get {
			int c = numPoints - LeftCount + 1;
			// don't allow right/left count (param) to go to extremes
			if (c < 2) return 2;
			if (c == numPoints) c = numPoints - 1;
			return c;
		}
	}
	
	public int LeftGlowCount {
		get {
			return LeftCount;
		}
	}
	public int RightGlowCount {
		get {
			return RightCount;
		}
	}

	public float CriticalStrikeParam {
		get {
			return criticalStrikeParam;
		}
		set {
			criticalStrikeParam = value;
			UpdateCriticalStrike();
		}
	}
	
	public bool CriticalStrikeActive {
		get {
			return criticalStrikeActive;
		}
	}

	public bool BlockEnabled {
		get {
			return blockEnabled;
		}
	}

	public float[] glowSizes {
		get {
			return _glowSizes;
		}
	}

	public Color[] glowColors {
		get {
			return _glowColors;
		}
	}
	
	public Vector3[] glowVertices {
		get {
			return _glowVertices;
		}
	}

	public float[] sizes {
		get {
			return _sizes;
		}
	}

	public Color[] colors {
		get {
			return _colors;
		}
	}

	public Vector3[] vertices {
		get {
			return _vertices;
		}
	}

	/// <summary>
	/// Refills the core and glow per-point arrays that the mesh classes read. Point i sits at
	/// t=i/(numPoints-1); the first LeftCount points lerp from the left end to the middle, the rest
	/// from the middle to the right end, then each gets vertical noise, a size and its half's
	/// color. Needs the arrays and shot list that Start creates.
	/// </summary>
	void UpdateVertices() {
		Vector3 P0 = left.localPosition;
		Vector3 P3 = right.localPosition;
		Vector3 M = middle.localPosition;
			
		int leftCount = LeftCount;
		for (int i = 0; i < numPoints; i++) {
			float t = (float)i / (numPoints-1);
			Vector3 p;
			if (i < leftCount) {
				// _t is the position within the left half: 0 at the left end, 1 at the middle.
				float _t = t / param;
				p = P0 * (1.0f - _t) + M * _t;
				// The last left point is snapped exactly onto the middle, since rounding in
				// LeftCount can leave its t short of or past param.
				if (i == (leftCount-1)) {
					_t = 1.0f;
					p = M;
					t = param;
				}
				float shotAmp = 0.0f;
				// Shots are evaluated by distance from the left end here; the right half passes
				// 1-t, its distance from the right end.
				for (int j = 0; j < shots.Count; j++) {
					shotAmp += shots[j].Eval(FightSide.Left, t);
				}
				// Damping is zero at the left end (t=0) and at the middle (_t=1) and capped at
				// 0.15, so noise never moves the joints.
				float dmp = Mathf.Min(t * (1.0f - _t), 0.15f);
				float amp = ValueNoise.FractalNoise(t + travelingTime, travelingOctaves, travelingAmp, travelingFreq, travelingAmpMult, travelingFreqMult) * dmp;
				// Lerp clamps, so a summed shot amplitude of 1 or more cuts the noise to 10%,
				// calming the beam where a shot passes.
				if (shotAmp > 0.0f) {
					amp *= Mathf.Lerp(1.0f, 0.1f, shotAmp);
				}
				p += new Vector3(0f, amp, 0f);
				// Random jags on the left half only, with odds per point per call scaled by play
				// speed.
				if (UnityEngine.Random.value < jagDensity * playSpeed) {
					p += new Vector3(0f, jagAmplitude * dmp * UnityEngine.Random.Range(-0.5f, 0.5f), 0f);
				}
				_colors[i] = _leftColor;
				float s = ValueNoise.FractalNoise(t + sizeTravelTimeLeft, sizeTime, sizeOctaves, sizeAmp, sizeTravelFreq, sizeFreq, sizeAmpMult, sizeFreqMult, sizeFreqMult);
				// Size grows with the square of _t, thinnest at the left end and thickest at the
				// middle; with defaults at _t=0.5: 0.3+0.4*0.25 = 0.4 before noise and the shot
				// boost.
				float _t2 = _t * _t;
				_sizes[i] = Mathf.Lerp(sizeMin, sizeMax, _t2) + s;
				_sizes[i] *= (1f + shotAmplitudeBase * shotAmp);
			} else {
				float _t = (t - param) / (1.0f - param);
				p = M * (1.0f - _t) + P3 * _t;
				float shotAmp = 0.0f;
                for (int j = 0; j < shots.Count; j++) {
                    shotAmp += shots[j].Eval(FightSide.Right, 1f-t);
                }
				// Zero at the middle (_t=0) and at the right end (t=1), mirroring the left half's
				// damping.
				float dmp = Mathf.Min(_t * (1.0f - t), 0.15f);
				// The right half takes its wobble from the evolving noise settings and the right
				// travel clock instead of the traveling settings.
				float amp = ValueNoise.FractalNoise(1f - t + 10000f + evolvingTravelTimeRight, evolvingTime, evolvingOctaves, evolvingAmp, evolvingTravelFreq, evolvingFreq, evolvingAmpMult, evolvingFreqMult, evolvingFreqMult) * dmp;
                if (shotAmp > 0.0f) {
                    amp *= Mathf.Lerp(1.0f, 0.1f, shotAmp);
                }
				p += new Vector3(0f, amp, 0f);
				_colors[i] = _rightColor;
				float s = ValueNoise.FractalNoise(t + sizeTravelTimeRight, sizeTime, sizeOctaves, sizeAmp, sizeTravelFreq, sizeFreq, sizeAmpMult, sizeFreqMult, sizeFreqMult);
				// Squared distance from the right end, so this half is also thickest at the
				// middle.
				float _t2 = (1.0f - _t) * (1.0f - _t);
				_sizes[i] = Mathf.Lerp(sizeMin, sizeMax, _t2) + s;
				_sizes[i] *= (1f + shotAmplitudeBase * shotAmp);
			}
			_vertices[i] = p;
			// Glow points copy each core point's color and position.
			_glowColors[i] = _colors[i];
			_glowVertices[i] = p;
		}
	}
	
	/// <summary>
	/// Creates the energy ball once and subscribes BlockComplete to its timer. While blockEnabled,
	/// Update holds the ball at the middle and stops spark and splash emission.
	/// </summary>
	public void BlockActivate(float time, Color blockColor) {
		if (energyBall == null) {
			energyBall = Singleton<GameManager>.Instance.InstantiateDynamic(energyBallPrefab).GetComponent<EnergyBall>();
            energyBall.OnTimerComplete += BlockComplete;
		}
		energyBall.transform.position = middle.transform.position;
		// Adds the ball's remaining time, so a repeated block extends the current one instead of
		// restarting it.
		energyBall.Activate(time + energyBall.TimeRemaining, blockColor);
		blockEnabled = true;
	}
	
	/// <summary>
	/// Starts a one-second block, then marks the ball permanent.
	/// </summary>
	public void BlockPermanent(Color blockColor) {
		BlockActivate(1f, blockColor);
		energyBall.SetPermanent(true);
	}
	
	public bool IsBlockPermanent() {
		return energyBall != null && energyBall.IsPermanent;
	}
	
	void BlockComplete() {
		blockEnabled = false;
	}

	public void AddShot(FightSide side, float amplitude) {
		shots.Add(new EnergyBeamShot(shotDuration, shotSpeed, amplitude, side));
	}

	public void CriticalStrikeSetActive(bool active)
	{
		criticalStrikeActive = active;
		criticalStrikeSprite.gameObject.SetActive(active);
	}
	
	void UpdateCriticalStrike() {
		if (criticalStrikeActive)
		{
			criticalStrikeSprite.transform.position = this.GetCriticalStrikePosition();
			criticalStrikeSprite.gameObject.SetActive(true);
			// Pow(x,1) is just x, so the scale is a random 0.1 to 1.1 times the scale saved in
			// Start, redrawn on every call.
			criticalStrikeSprite.scale = (0.1f + UnityEngine.Mathf.Pow(UnityEngine.Random.Range(0f, 1f), 1f)) * criticalStrikeBaseScale;
		}
	}
	
	public Vector3 GetCriticalStrikePosition() {
		return GetBeamPosition(Mathf.Clamp01(criticalStrikeParam)) + new Vector3(0f, 0f, criticalStrikeOffsetZ);
	}
	
	/// <summary>
	/// Position at t in [0,1] from the ends' local positions, using the same segment lerp and noise
	/// as UpdateVertices but without shots, jags or the point-count split.
	/// </summary>
	Vector3 GetBeamPosition(float t) {
		Vector3 P0 = left.localPosition;
		Vector3 P3 = right.localPosition;
		Vector3 M = middle.localPosition;
		Vector3 p;
		if (t < param) {
			float _t = t / param;
			p = P0 * (1.0f - _t) + M * _t;
			float dmp = Mathf.Min(t * (1.0f - _t), 0.15f);
			float amp = ValueNoise.FractalNoise(t + travelingTime, travelingOctaves, travelingAmp, travelingFreq, travelingAmpMult, travelingFreqMult) * dmp; 
			p += new Vector3(0f, amp, 0f);
		} else {
			float _t = (t - param) / (1.0f - param);
			p = M * (1.0f - _t) + P3 * _t;
			float dmp = Mathf.Min(_t * (1.0f - t), 0.15f);
			float amp = ValueNoise.FractalNoise(1f - t + 10000f + evolvingTravelTimeRight, evolvingTime, evolvingOctaves, evolvingAmp, evolvingTravelFreq, evolvingFreq, evolvingAmpMult, evolvingFreqMult, evolvingFreqMult) * dmp;
			p += new Vector3(0f, amp, 0f);
		}
		return p;
	}

	void UpdateLightColors() {
		if (doLights) {
			leftLight.color = _leftColor;
			rightLight.color = _rightColor;
			// The middle light gets the sum of both colors, which can exceed 1 per channel.
			middleLight.color = _leftColor + _rightColor;
		}
	}
	
	void UpdateLights() {
		if (doLights) {
			Vector3 tail = new Vector3(0f, 0f, lightZOffset);
			Vector3 M = middle.transform.position;
			Vector3 L = left.transform.position;
			Vector3 R = right.transform.position;
			middleLight.transform.position = M + tail;
			// Side lights sit 10% of the way from each end toward the middle, all moved along z by
			// lightZOffset.
			leftLight.transform.position = Vector3.Lerp(L, M, 0.1f) + tail;
			rightLight.transform.position = Vector3.Lerp(R, M, 0.1f) + tail;
		}
	}

	public GameObject setupMeshGO(string name) {
		GameObject go = new GameObject(name);
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>();
		// Parented under the other child so SetActive can hide all four meshes with it.
		go.transform.parent = other;
		go.transform.localScale = Vector3.one;
		return go;
	}

	public void Start ()
	{
		// SetActive calls Start if needed, so the later engine call must not build everything a
		// second time.
		if (isStarted) {
			return;
		}
		
		splashPS = new MagicParticleSystem<SplashParticle>(50);
		splashPS.data = this;

		left = transform.Find("left");
		middle = this.Middle;
		right = transform.Find("right");
		other = transform.Find("other");
		
		leftCoreMeshGO = setupMeshGO("LeftCoreMesh");
		leftGlowMeshGO = setupMeshGO("LeftGlowMesh");
		rightCoreMeshGO = setupMeshGO("RightCoreMesh");
		rightGlowMeshGO = setupMeshGO("RightGlowMesh");
		
		leftCoreMesh = new EnergyMeshLeftCore(this);
		leftGlowMesh = new EnergyMeshLeftGlow(this);
		rightCoreMesh = new EnergyMeshRightCore(this);
		rightGlowMesh = new EnergyMeshRightGlow(this);

		leftCoreMeshGO.GetComponent<MeshFilter>().sharedMesh = leftCoreMesh.mesh;
		leftCoreMeshGO.GetComponent<MeshRenderer>().material = leftCoreMaterial;
		
		leftGlowMeshGO.GetComponent<MeshFilter>().sharedMesh = leftGlowMesh.mesh;
		leftGlowMeshGO.GetComponent<MeshRenderer>().material = leftGlowMaterial;
		
		rightCoreMeshGO.GetComponent<MeshFilter>().sharedMesh = rightCoreMesh.mesh;
		rightCoreMeshGO.GetComponent<MeshRenderer>().material = rightCoreMaterial;
		
		rightGlowMeshGO.GetComponent<MeshFilter>().sharedMesh = rightGlowMesh.mesh;
		rightGlowMeshGO.GetComponent<MeshRenderer>().material = rightGlowMaterial;
		
		leftFlare = left.Find("Flare").GetComponent<LensFlare>();
		middleFlare = middle.Find("Flare").GetComponent<LensFlare>();
		rightFlare = right.Find("Flare").GetComponent<LensFlare>();
		
		sparks = middle.Find("sparks").GetComponent<ParticleSystem>();
		sideSparks = middle.Find("sideSparks").GetComponent<ParticleSystem>();

		// The inspector's emission rate and speed become the baseline that bursts and filtering
		// return to.
		sparksNormalRate = sparks.emission.rate.constantMax;
		sparksNormalSpeed = sparks.startSpeed;
		
		filteredSparksRate = sparksNormalRate;
		sparksRate = sparksNormalRate;
		filteredSparksSpeed = sparksNormalSpeed;
		sparksSpeed = sparksNormalSpeed;
		
		if (doLights) {
			middleLight = CreateSideLight("middleLight");
			leftLight = CreateSideLight("leftLight");
			rightLight = CreateSideLight("rightLight");
		}

		// Read before allocation; every per-point array shares this length.
		numPoints = SingletonPersistent<Performance>.Instance.settings.energyBeamPointCount;
		
		_vertices = new Vector3[numPoints];
		_sizes = new float[numPoints];
		_colors = new Color[numPoints];
		_indices = new int[numPoints];
		_glowVertices = new Vector3[numPoints];
		_glowSizes = new float[numPoints];
		_glowColors = new Color[numPoints];
		_glowIndices = new int[numPoints];
		for (int i = 0; i < numPoints; i++) {
			_indices[i] = i;
			_glowIndices[i] = i;
		}

		// Saved before the sprite is hidden; UpdateCriticalStrike scales from it.
		criticalStrikeBaseScale = criticalStrikeSprite.scale;
		CriticalStrikeSetActive(false);

		shots = new List<EnergyBeamShot>();

		// Fills the arrays once from the children's starting positions, so the meshes have data
		// before the first Update.
		UpdateVertices();

		// Set before SetActive(false), which would otherwise call Start again.
		isStarted = true;

		SetActive(false);
	}
	
	float totalTime = 0f;
	private bool isStarted = false;

	/// <summary>
	/// Damped spring for the middle's offset, stepped at the physics rate even while the beam is
	/// off. Example from rest with offset (0,1,0) and a 0.02 step: velocity becomes (0,-2,0) and
	/// offset 0.96. Damping removes 10% of velocity per step, so its strength depends on the fixed
	/// timestep.
	/// </summary>
	void FixedUpdate() {
		float springConstant = 100f;
		Vector3 springForce = -middleSpringOffset * springConstant;
		float dampConstant = 0.1f;
		middleSpringVelocity += springForce * Time.fixedDeltaTime - dampConstant * middleSpringVelocity;
		middleSpringOffset += middleSpringVelocity * Time.fixedDeltaTime; 
	}

	/// <summary>
	/// Spawns a light from sideLightPrefab, parents it under the light manager and starts it dark.
	/// </summary>
	private Light CreateSideLight(String name)
	{
		GameObject lightGO = Singleton<GameManager>.Instance.InstantiateDynamic(sideLightPrefab);
		lightGO.name = name;
		lightGO.transform.parent = Singleton<LightManager>.Instance.LightParent;

		Light light = lightGO.GetComponent<Light>();
		light.intensity = 0.0f;

		return light;
	}
	
	public void Update () {
		// Splash particles step even while the beam is off, so ones already emitted finish their
		// life.
		splashPS.Step(Time.deltaTime * playSpeed);
		
		if (_on) {
			float dt = Time.deltaTime * playSpeed;
			totalTime += dt;
			// Travel speeds wander slowly with noise; the 1000 offset gives the right half a
			// different wander from the left.
			float tl = evolvingTravelSpeed + ValueNoise.Noise(totalTime * evolvingTravelSpeedFreq) * evolvingTravelSpeedAmp;
			float tr = evolvingTravelSpeed + ValueNoise.Noise(totalTime * evolvingTravelSpeedFreq + 1000f) * evolvingTravelSpeedAmp;
			float sizeL = sizeTravelSpeed + ValueNoise.Noise(totalTime * sizeTravelSpeedFreq) * sizeTravelSpeedAmp;
			float sizeR = sizeTravelSpeed + ValueNoise.Noise(totalTime * sizeTravelSpeedFreq + 1000f) * sizeTravelSpeedAmp;
			evolvingTravelTimeLeft += dt * tl;
			evolvingTravelTimeRight += dt * tr;
			evolvingTime += dt * evolvingSpeed;
			sizeTravelTimeLeft += dt * sizeL;
			sizeTravelTimeRight += dt * sizeR;
			sizeTime += dt;
			travelingTime += dt * travelingSpeed;
			chaoticTime += dt * chaoticSpeed;
			chaoticTravelTime += dt * chaoticTravelSpeed;

			Vector3 P0 = leftChar.MagicSourceTransform.position;
			Vector3 P3 = rightChar.MagicSourceTransform.position;
			// Middle on the straight line between the casters, then a noise wobble scaled by
			// param*(1-param), which peaks at 0.25 for param 0.5 and is zero at either end, then
			// the spring offset.
			Vector3 M = P0 * (1.0f - param) + P3 * param;
			M += new Vector3(ValueNoise.FractalNoise(totalTime, 3, midAmpX, midFreq, 0.707f, 2.0f), ValueNoise.FractalNoise(totalTime, 3, midAmpY, midFreq, 0.707f, 2.0f) + midOffsetY, 0f) * param * (1.0f - param);
			M += middleSpringOffset;
			left.localPosition = P0;
			right.localPosition = P3;
			middle.localPosition = M;

			// Expired shots are removed; stepping i back keeps the shot that slides into slot i
			// from being skipped.
			for (int i = 0; i < shots.Count; i++) {
				bool alive = shots[i].Update(dt);
				if (!alive) {
					shots.RemoveAt(i);
					i -= 1;
				}
			}
			
			UpdateVertices();
			
			leftCoreMesh.Update();
			leftGlowMesh.Update();
			rightCoreMesh.Update();
			rightGlowMesh.Update();

			sparks.startColor = 0.5f * (_leftColor + _rightColor);
			
			var emission = sparks.emission;
			// Emission uses the filtered rate, or none while a block is up.
			emission.rate = new ParticleSystem.MinMaxCurve(blockEnabled ? 0f : filteredSparksRate);
			
			sparks.startSpeed = filteredSparksSpeed;
			
			// Filtering is per frame, not per second. Example: normal rate 10 with a 15x burst
			// gives 150, then 0.9*150+0.1*10 = 136 on the next frame.
			filteredSparksRate = 0.9f * filteredSparksRate + 0.1f * sparksRate;
			filteredSparksSpeed = 0.9f * filteredSparksSpeed + 0.1f * sparksSpeed;
			
			leftFlare.color = _leftColor;
			rightFlare.color = _rightColor;
			middleFlare.color = 0.5f * (_leftColor + _rightColor);

			if (criticalStrikeActive) {
				UpdateCriticalStrike();
			}

			if (_splashOn && !blockEnabled) {
				Vector3 vel = new Vector3(
					splashVelRand.x * UnityEngine.Random.Range(-1f, 1f),
					splashVelRand.y * UnityEngine.Random.Range(0.7f, 1.0f),
					0f
				);
				
				// Particles start at the middle, offset along z by splashOffsetZ, with x speed
				// random within plus or minus splashVelRand.x and y speed 70 to 100% of
				// splashVelRand.y; the rate follows Time.timeScale.
				splashPS.Emit(splashParticleRate * Time.timeScale, M + new Vector3(0f, 0f, splashOffsetZ), vel, 1f, splashParticleLifespan, splashParticleLifespan, 1);
			}
			
			if (blockEnabled && energyBall != null) {
				energyBall.transform.position = M + new Vector3(0f, 0f, energyBallOffsetZ);
			}
			
			UpdateLights();
		}
	}

	public void SetActive(bool active)
	{
		if (!isStarted) {
			Start();
		}
		
		_on = active;
		_splashOn = active;

		middle.gameObject.SetActive(active);
		right.gameObject.SetActive(active);
		left.gameObject.SetActive(active);
		other.gameObject.SetActive(active);
		if (doLights) {
			leftLight.gameObject.SetActive(active);
			middleLight.gameObject.SetActive(active);
			rightLight.gameObject.SetActive(active);
		}

		if (energyBall != null) {
			energyBall.SetActive(active);
		}
	}

	int performState = 0;
	/// <summary>
	/// Steps performState one per call through 1 to 6 and back to 0: each step hides another part
	/// of the beam until 6 turns it off, and 0 turns everything back on. The first call lands on 1.
	/// </summary>
	public void ToggleActive()
	{
		performState += 1;
		if (performState > 6) {
			performState = 0;
		}
		
		switch (performState) {
			case 0:
				// on
				SetActive(true);
				leftCoreMeshGO.SetActive(true);
				rightCoreMeshGO.SetActive(true);
				leftGlowMeshGO.SetActive(true);
				rightGlowMeshGO.SetActive(true);
				break;
			case 1:
				// stop drawing lights
				if (doLights) {
					middleLight.gameObject.SetActive(false);
				}
				break;
			case 2:
				// stop drawing lights
				if (doLights) {
					leftLight.gameObject.SetActive(false);
					rightLight.gameObject.SetActive(false);
				}
				break;
			case 3:
				// stop drawing the middle
				middle.gameObject.SetActive(false);
				break;
			case 4:
				// stop drawing core meshes
				leftCoreMeshGO.SetActive(false);
				rightCoreMeshGO.SetActive(false);
				break;
			case 5:
				// stop drawing glow meshes
				leftGlowMeshGO.SetActive(false);
				rightGlowMeshGO.SetActive(false);
				break;
			case 6:
				// off
				SetActive(false);
				break;
		}
	}

	public void ImpactMiddle(Vector3 velocity) {
		// The kick decays through the spring in FixedUpdate.
		middleSpringVelocity += velocity;
	}

	public void BurstMiddleFlare() {
		middleFlare.gameObject.GetComponent<FlareBrightnessNoise>().BurstIntensity(4f);
	}

	public void BurstSparks() {
		// Jumps the filtered values up; Update eases them back toward the targets by 10% per
		// frame.
		filteredSparksRate = sparksBurstRateMult * sparksNormalRate;
		filteredSparksSpeed = sparksBurstSpeedMult * sparksNormalSpeed;
	}

	private float playSpeed = 1.0f;
	
	Vector3 middleSpringOffset = new Vector3(0f, 0f, 0f);
	Vector3 middleSpringVelocity = new Vector3(0f, 0f, 0f);
	/// <summary>
	/// Scales the beam's own time step, jag odds and splash stepping, and sets the sparks' playback
	/// speed, so it needs Start to have run.
	/// </summary>
	public float PlaySpeed {
		get { return playSpeed; }
		set {
			playSpeed = value;
			sparks.playbackSpeed = playSpeed;
			sideSparks.playbackSpeed = playSpeed;
		}
	}
}
