/// <summary>
/// The glow strip around the beam's right half, its width scaled by the performance setting.
/// </summary>
public class EnergyMeshRightGlow : MagicMesh {
	EnergyBeam beam;

	public EnergyMeshRightGlow(EnergyBeam energyBeam) {
		beam = energyBeam;
	}

	public override void Update() {
		float widthMult = SingletonPersistent<Performance>.Instance.settings.energyBeamGlowWidthMultiplier;
		BuildStrip(beam.glowVertices, beam.sizes, beam.glowColors, beam.LeftGlowCount - 1, beam.RightGlowCount, beam.rightGlowThickness * widthMult);
	}
}
