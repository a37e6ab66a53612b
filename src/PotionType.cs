/// <summary>
/// Potion kinds, numbered 0 to 3 in declared order.
/// </summary>
public enum PotionType {
	Vision, ReviveWeak, ReviveStrong, NoTimer
}
