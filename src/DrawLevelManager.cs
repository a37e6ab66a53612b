using UnityEngine;

/// <summary>
/// Runs a draw level; the level is paused while the shop is open.
/// </summary>
public class DrawLevelManager : Singleton<DrawLevelManager> {
	public void ShopStarted() {
		Singleton<Shop>.Instance.onShopActivated += OnShopActivated;
	}

	private void OnShopActivated(bool open) {
		Time.timeScale = open ? 0f : 1f;
	}
}
