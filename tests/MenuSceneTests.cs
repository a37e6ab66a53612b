/*
 * Builds the stage menu, the shop and the potion settings as scenes would hold them, and drives
 * their buttons. BuildStageMenu fills the shared fields with a StageData on Stage2, a dimmer, a
 * score manager, a snapping scroll view whose grid holds two pages, and a menu manager with a
 * page-dot prefab. The stage tests then run frames and check highlights, locks, dots, the saved
 * page and scene loads. Scene loads show up through callbacks registered with Host.RegisterScene.
 */
using UnityEngine;
using Xunit;

/// The stage chooser, the shop and the potion settings, built as their scenes hold them.
public class MenuSceneTests : EngineTest {
	/// <summary>
	/// Set by BuildStageMenu; xUnit gives each test a new instance, so they start empty.
	/// </summary>
	UIStageButton buttonA;
	UIStageButton buttonB;
	UISnapPageContents snap;
	StageMenuManager menu;
	GameObject dots;
	UIDimmer dimmer;

	static GameObject Child(string name, GameObject parent) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		return go;
	}

	/// The persistent StageData (on Stage2) and a StageMenu scene: two pages, two buttons made in reverse name order.
	void BuildStageMenu() {
		MenuStageTests.MakeStageData("Stage2");
		dimmer = new GameObject("Dimmer").AddComponent<UIDimmer>();
		dimmer.panel = Child("Panel", dimmer.gameObject);
		dimmer.panel.SetActive(false);
		new GameObject("Score").AddComponent<ScoreManager>();
		GameObject scroll = new GameObject("Scroll");
		scroll.AddComponent<UIScrollView>();
		scroll.AddComponent<BoxCollider>().size = new Vector3(200f, 100f, 0f);
		snap = scroll.AddComponent<UISnapPageContents>();
		snap.grid = Child("Grid", scroll).AddComponent<UIGrid>();
		buttonB = Child("StageB", Child("Page0", snap.grid.gameObject)).AddComponent<UIStageButton>();
		buttonA = Child("StageA", Child("Page1", snap.grid.gameObject)).AddComponent<UIStageButton>();
		// Only A gets a stage file and a highlight; only B gets a lock.
		buttonA.stageFile = MenuStageTests.StageFile("Stage1");
		buttonA.highlightObject = Child("Glow", buttonA.gameObject);
		buttonB.lockObject = Child("Lock", buttonB.gameObject);
		GameObject dotPrefab = Host.NewPrefab("Dot");
		dotPrefab.AddComponent<UIToggle>();
		dots = new GameObject("Dots");
		menu = new GameObject("Menu").AddComponent<StageMenuManager>();
		menu.pageGrid = snap.grid;
		menu.pageDotPrefab = dotPrefab;
		menu.pageDotParent = dots.transform;
	}

	[Fact]
	public void StageMenuFirstVisitThenStageChosen() {
		bool levelMenuBuilt = false;
		Host.RegisterScene("LevelMenu", () => levelMenuBuilt = true);
		BuildStageMenu();
		// First visit: A is highlighted, B locked, the collider grows by 1000 in x and y to 1200
		// by 1100, one dot per page appears with the first on and the second 30 to the right, and
		// page 0 shows.
		Run(0.1f);

		Assert.True(buttonA.highlightObject.activeSelf);
		Assert.True(buttonB.lockObject.activeSelf);
		Assert.Equal(new Vector3(1200f, 1100f, 0f), snap.GetComponent<BoxCollider>().size);
		Assert.Equal(2, dots.transform.childCount);
		Assert.True(dots.transform.GetChild(0).GetComponent<UIToggle>().value);
		Assert.Equal(30f, dots.transform.GetChild(1).localPosition.x);
		Assert.Equal(0, snap.Page);

		// StageData takes A's file and PlayerData saves page 0 at once; the dimmer shows within
		// 0.1 s and LevelMenu loads between 0.1 and 0.5 s, removing the menu.
		menu.StageButtonPressed(buttonA);
		Assert.Equal("Forest", SingletonPersistent<StageData>.Instance.clanInternalName);
		Assert.Contains("\"lastStagePageIndex\":0", PlayerPrefs.GetString("PlayerData"));
		Run(0.1f);
		Assert.True(dimmer.panel.activeSelf);
		Assert.False(levelMenuBuilt);
		Run(0.4f);
		Assert.True(levelMenuBuilt);
		Assert.True(menu == null);
		Assert.Equal("Stage1", SingletonPersistent<StageData>.Instance.stageFile.name);
	}

	[Fact]
	public void StageMenuSavedPageGemsAndBack() {
		bool introBuilt = false;
		Host.RegisterScene("Intro", () => introBuilt = true);
		// A saved page 1 is restored, and A is not highlighted.
		PlayerPrefs.SetString("PlayerData", "{\"lastStagePageIndex\":1}");
		BuildStageMenu();
		Run(0.1f);
		Assert.Equal(1, snap.Page);
		Assert.False(buttonA.highlightObject.activeSelf);

		// Two plus, one minus: 1 gem.
		menu.OnGemPlusClick();
		menu.OnGemPlusClick();
		menu.OnGemMinusClick();
		Assert.Equal(1, Singleton<ScoreManager>.Instance.Gems);

		// Back loads Intro and saves the page shown, 0.
		snap.Page = 0;
		menu.OnBackClick();
		Assert.True(introBuilt);
		Assert.Equal(0, SingletonPersistent<PlayerData>.Instance.SavedData.lastStagePageIndex);
	}

	[Fact]
	public void ShopTabsAndDrawLevelPause() {
		new GameObject("Draw").AddComponent<DrawLevelManager>();
		// The shop stays inactive in the scene until a button opens it.
		GameObject shopGo = new GameObject("Shop");
		shopGo.SetActive(false);
		GameObject tabs = Child("Tabs", shopGo);
		foreach (string tab in new[] { "Gems", "Potions", "Character", "Colors" }) {
			// Group 1 makes the four tabs one radio group.
			Child(tab + "Button", tabs).AddComponent<UIToggle>().group = 1;
		}
		TweenPosition panelTween = shopGo.AddComponent<TweenPosition>();
		panelTween.from = new Vector3(0f, -720f, 0f);
		panelTween.duration = 0.2f;
		Shop shop = shopGo.AddComponent<Shop>();
		shop.tabButtonsTransform = tabs.transform;
		shop.dimmerTween = new GameObject("ShopDim").AddComponent<TweenPosition>();
		bool? activated = null;
		// Records the last open state the shop reported.
		shop.onShopActivated += open => activated = open;
		Run(0.04f);

		// Opening on Potions moves the second tab to layer 5, pauses time and selects its toggle;
		// the panel still tweens from -720 to 0 within 0.3 s.
		shop.OpenTab(Shop.Tab.Potions);
		Assert.Equal(5, tabs.transform.GetChild(1).gameObject.layer);
		Assert.True(shop.IsOpen && activated == true);
		Assert.Equal(0f, Time.timeScale);
		Assert.True(tabs.transform.Find("PotionsButton").GetComponent<UIToggle>().value);
		Run(0.3f);
		Assert.Equal(Vector3.zero, shopGo.transform.localPosition);

		// Asking for another tab while open switches tabs and keeps the shop open.
		shop.ToggleOpen(true, Shop.Tab.Gems);
		Assert.True(shop.IsOpen);
		Assert.False(tabs.transform.Find("PotionsButton").GetComponent<UIToggle>().value);

		// Asking again for the tab already shown closes the shop: time resumes, and after 0.3 s it
		// is inactive at its start position.
		shop.ToggleOpen(true, Shop.Tab.Gems);
		Assert.True(activated == false);
		Assert.Equal(1f, Time.timeScale);
		Run(0.3f);
		Assert.False(shop.IsOpen || shopGo.activeSelf);
		Assert.Equal(panelTween.from, shopGo.transform.localPosition);
	}

	[Fact]
	public void PotionSettingsHideOnStart() {
		PotionsUpgradeData potions = new GameObject("Potions").AddComponent<PotionsUpgradeData>();
		potions.eyePotion = Child("Eye", potions.gameObject).AddComponent<PotionUpgradeData>();
		potions.eyePotion.purchaseMessage = "See the next spell";
		Run(0.04f);
		// The potion object hides itself on start but stays reachable through the singleton.
		Assert.False(potions.gameObject.activeSelf);
		Assert.Equal("See the next spell", Singleton<PotionsUpgradeData>.Instance.eyePotion.GetPurchaseMessage());
	}
}
