using UnityEngine;

/// <summary>
/// The fire projectile: flies to its target in the given time trailing a core trail, follow
/// particles weaving along it and flamelet sprites, and removes itself once the last one is gone.
/// </summary>
public class Fire : MonoBehaviourBase {
	public tk2dSpriteCollectionData spriteCollectionData;
	public string coreSpriteName = "FireCore";
	public GameObject flameletSpritePrefab;
	public float flameletSize = 1f;
	public int maxParticles = 100;
	public float coreEmitRate = 60f;		// particles per second while flying
	public float followEmitRate = 40f;
	public float flameletEmitRate = 20f;
	public float lifespanMin = 0.3f;
	public float lifespanMax = 0.6f;

	public MagicParticleSystem<FireCoreTrailParticle> coreTrailPS;
	public MagicParticleSystem<MagicParticle> followTrailPS;
	MagicParticleSystem<FlameletParticle> flameletPS;
	FireMesh fireMesh;

	Vector3 startPosition;
	Transform target;
	float flightTime;
	float flightTimer;

	void Awake() {
		coreTrailPS = new MagicParticleSystem<FireCoreTrailParticle>(maxParticles);
		followTrailPS = new MagicParticleSystem<MagicParticle>(maxParticles, () => new FireFollowParticle());
		followTrailPS.data = coreTrailPS;
		flameletPS = new MagicParticleSystem<FlameletParticle>(maxParticles);
		flameletPS.data = this;
		fireMesh = new FireMesh(this);
		gameObject.AddComponent<MeshFilter>().sharedMesh = fireMesh.mesh;
		gameObject.AddComponent<MeshRenderer>();
	}

	/// <summary>
	/// Starts the flight from the current position to target, arriving after time seconds.
	/// </summary>
	public void Launch(Transform flightTarget, float time) {
		startPosition = transform.position;
		target = flightTarget;
		flightTime = time;
		flightTimer = 0f;
	}

	void Update() {
		float dt = Time.deltaTime;
		if (flightTimer < flightTime) {
			flightTimer += dt;
			Vector3 velocity = (target.position - startPosition) / flightTime;
			Vector3 p = Vector3.Lerp(startPosition, target.position, Mathf.Min(1f, flightTimer / flightTime));
			transform.position = p;
			coreTrailPS.Emit(coreEmitRate * dt, p, velocity, 1f, lifespanMin, lifespanMax, maxParticles);
			followTrailPS.Emit(followEmitRate * dt, p, velocity, 1f, lifespanMin, lifespanMax, maxParticles);
			flameletPS.Emit(flameletEmitRate * dt, p, velocity, 1f, lifespanMin, lifespanMax, maxParticles);
		}
		coreTrailPS.Step(dt);
		followTrailPS.Step(dt);
		flameletPS.Step(dt);
		fireMesh.Update();

		if (flightTimer >= flightTime && coreTrailPS.Count + followTrailPS.Count + flameletPS.Count == 0) {
			GameManager.Destroy(gameObject);
		}
	}
}
