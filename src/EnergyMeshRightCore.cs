/// <summary>
/// The core strip of the beam's right half, from the middle (the vertex shared with the left half)
/// to the right source.
/// </summary>
public class EnergyMeshRightCore : MagicMesh {
	EnergyBeam beam;

	public EnergyMeshRightCore(EnergyBeam energyBeam) {
		beam = energyBeam;
	}

	public override void Update() {
		BuildStrip(beam.vertices, beam.sizes, beam.colors, beam.LeftCount - 1, beam.RightCount, beam.rightCoreThickness);
	}
}
