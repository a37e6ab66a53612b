/// <summary>
/// The two duel sides; Left is 0 and Right 1, as the casts from int rely on.
/// </summary>
public enum FightSide {
	Left, Right
}
