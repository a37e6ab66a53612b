/// <summary>
/// Stars of one level: the three low bits are the three stars.
/// </summary>
public class SavedLevelStars {
	public int bits;

	public SavedLevelStars(int bits) {
		this.bits = bits;
	}

	public int StarsEarned { get { return (bits & 1) + ((bits >> 1) & 1) + ((bits >> 2) & 1); } }
}
