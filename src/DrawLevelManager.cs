using UnityEngine;

/// Runs a draw level; the level is paused while the shop is open.
public class DrawLevelManager : Singleton<DrawLevelManager> {
	public bool IsPaused { get; private set; }

	public void ShopStarted() {
		Singleton<Shop>.Instance.onShopActivated += OnShopActivated;
	}

	private void OnShopActivated(bool open) {
		IsPaused = open;
		Time.timeScale = open ? 0f : 1f;
	}
}
