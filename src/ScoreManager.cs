/// <summary>
/// Shows the player's gem count.
/// </summary>
public class ScoreManager : Singleton<ScoreManager> {
	public string gemCurrency = "gems";

	public int Gems { get; private set; }

	public void UpdateFromSISFunds() {
		Gems = SIS.DBManager.GetFunds(gemCurrency);
		UnityEngine.Debug.Log("Gems: " + Gems);
	}
}
