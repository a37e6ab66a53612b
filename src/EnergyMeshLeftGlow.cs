/// <summary>
/// The glow strip around the beam's left half, its width scaled by the performance setting.
/// </summary>
public class EnergyMeshLeftGlow : MagicMesh {
	EnergyBeam beam;

	public EnergyMeshLeftGlow(EnergyBeam energyBeam) {
		beam = energyBeam;
	}

	public override void Update() {
		float widthMult = SingletonPersistent<Performance>.Instance.settings.energyBeamGlowWidthMultiplier;
		BuildStrip(beam.glowVertices, beam.sizes, beam.glowColors, 0, beam.LeftGlowCount, beam.leftGlowThickness * widthMult);
	}
}
