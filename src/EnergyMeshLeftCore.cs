/// <summary>
/// The core strip of the beam's left half, from the left source to the middle.
/// </summary>
public class EnergyMeshLeftCore : MagicMesh {
	EnergyBeam beam;

	public EnergyMeshLeftCore(EnergyBeam energyBeam) {
		beam = energyBeam;
	}

	public override void Update() {
		BuildStrip(beam.vertices, beam.sizes, beam.colors, 0, beam.LeftCount, beam.leftCoreThickness);
	}
}
