/// <summary>
/// Spell colours, indexing Constants.magicColors in order: Red 0 through Gray 4.
/// </summary>
public enum MagicColor {
	Red, Green, Yellow, Blue, Gray
}
