using UnityEngine;

/// <summary>
/// A shot along the beam: a bump that travels from its side's end at speed (beam lengths per
/// second), fading to nothing over duration.
/// </summary>
public class EnergyBeamShot {
	const float bumpHalfWidth = 0.1f;	// beam fraction

	float duration;
	float speed;
	float amplitude;
	FightSide side;
	float age;

	public EnergyBeamShot(float duration, float speed, float amplitude, FightSide side) {
		this.duration = duration;
		this.speed = speed;
		this.amplitude = amplitude;
		this.side = side;
	}

	/// <summary>
	/// Ages the shot; false once it is over.
	/// </summary>
	public bool Update(float dt) {
		age += dt;
		return age < duration;
	}

	/// <summary>
	/// The bump's height at t, the distance from evalSide's end as a beam fraction; nothing on the
	/// other side's half.
	/// </summary>
	public float Eval(FightSide evalSide, float t) {
		if (evalSide != side) {
			return 0f;
		}
		float bump = Mathf.Max(0f, 1f - Mathf.Abs(t - speed * age) / bumpHalfWidth);
		return amplitude * (1f - age / duration) * bump;
	}
}
