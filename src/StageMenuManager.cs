/*
 * Sets up the stage selection menu and saves which page of it was shown. Once SaveManager has
 * initialized, StartPages sorts the stage buttons, updates them, enlarges the scroll view's drag
 * collider, lays out page dots and restores the saved page. Choosing a stage loads its file into
 * StageData and saves the page. The menu then waits for the dimmer to finish activating before it
 * loads the level menu scene.
 */
using Boomlagoon.JSON;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StageMenuManager : Singleton<StageMenuManager>
{
	private JSONObject stages;
	public string levelMenuScene = "LevelMenu";
	public string backScene = "Intro";

	public UIGrid pageGrid;
	private UIScrollView dragPanel;
	public float dragPanelWidthExtend = 500f;
	public float dragPanelHeightExtend = 500f;
	public float dragPanelOffsetZ = 5f;

	public GameObject pageDotPrefab;
	public Transform pageDotParent;
	public float pageDotSpacingWidth = 60f;


	private void Start() {
		// Pages are built only after SaveManager initializes, because the buttons and the saved
		// page index depend on loaded save data.
		SingletonPersistent<SaveManager>.Instance.InvokeNowOrOnInitialize (StartPages);

		SingletonPersistent<MusicManager>.Instance.PlayMusic ("Intro", true);
	}
	
	private void StartPages(){
		UnityEngine.Object[] objs = FindObjectsOfType(typeof(UIStageButton));

		// Buttons are ordered by GameObject name, so scene object names decide their order.
		Array.Sort<UnityEngine.Object>(objs, (o1, o2) => {
			return (o1 as UIStageButton).gameObject.name.CompareTo((o2 as UIStageButton).gameObject.name);
		});

		UIStageButton prevButton = null;
		int index = 0;
		foreach (UnityEngine.Object obj in objs) {
			UIStageButton stageButton = obj as UIStageButton;

			// A saved page index below zero means no page has been saved, so the first button is
			// highlighted.
			if (index == 0 && SingletonPersistent<PlayerData>.Instance.SavedData.lastStagePageIndex < 0){
				stageButton.DoHighlight = true;
			}

			if (prevButton != null) {
				// Every button after the first in name order gets a star lock of 500 before it
				// updates.
				stageButton.LockStarsEarned = 500;
			}
			
			stageButton.UpdateButton ();

			prevButton = stageButton;
			index++;
		}

		dragPanel = NGUITools.FindInParents<UIScrollView>(pageGrid.gameObject);

		NGUITools.AddWidgetCollider (dragPanel.gameObject);
		BoxCollider boxCollider = dragPanel.GetComponent<BoxCollider>();

		Vector3 colliderSize = boxCollider.size;
		// The collider grows by the extend value on each side. With the default of 500, a
		// 1000-wide collider becomes 2000 wide.
		colliderSize.x += 2f * dragPanelWidthExtend;
		colliderSize.y += 2f * dragPanelHeightExtend;

		boxCollider.size = colliderSize;

		Vector3 colliderCenter = boxCollider.center;
		colliderCenter.z += dragPanelOffsetZ;

		boxCollider.center = colliderCenter;

		int numPages = pageGrid.transform.childCount;
		if (numPages > 1){
			for (int i = 0; i < numPages; i++){
				
				// Dots are centered on the parent. With 3 pages and spacing 60 they sit at -60, 0
				// and 60; with 4 pages they sit at -90, -30, 30 and 90.
				Vector3 localPos = new Vector3((i - 0.5f * (numPages - 1)) * pageDotSpacingWidth, 0f, 0f);
				
				GameObject pageDotObject = NGUITools.AddChild(pageDotParent.gameObject, pageDotPrefab);
				pageDotObject.transform.localPosition = localPos;

				UIToggle toggle = pageDotObject.GetComponent<UIToggle>();
				toggle.value = i == 0;
			}
		}

		dragPanel.GetComponent<UISnapPageContents>().Page = SingletonPersistent<PlayerData>.Instance.SavedData.lastStagePageIndex;
	}
	
	public void StageButtonPressed(UIStageButton button){
		SingletonPersistent<StageData>.Instance.LoadStageFile(button.stageFile);
		
		SaveMenuState ();

		// The scene loads only when the dimmer reports that it is fully active, so the switch
		// happens behind it.
		Singleton<UIDimmer>.Instance.OnActivated += LoadLevelMenuScene;
		Singleton<UIDimmer>.Instance.SetActive(true, true);
	}

	public void OnGemPlusClick(){
		SIS.DBManager.IncreaseFunds ("gems", 1);
		Singleton<ScoreManager>.Instance.UpdateFromSISFunds ();
	}
	
	public void OnGemMinusClick(){
		SIS.DBManager.IncreaseFunds ("gems", -1);
		Singleton<ScoreManager>.Instance.UpdateFromSISFunds ();
	}


	private void LoadLevelMenuScene(){
		SceneManager.LoadScene(levelMenuScene);
	}


	public void OnBackClick(){
		SaveMenuState ();
		
		SceneManager.LoadScene(backScene);
	}

	private void SaveMenuState(){
		// Returns early if StartPages has not yet found the scroll view, leaving the saved page
		// unchanged.
		if (dragPanel == null) {
			return;
		}
		SingletonPersistent<PlayerData>.Instance.SavedData.lastStagePageIndex = dragPanel.GetComponent<UISnapPageContents> ().Page;
		SingletonPersistent<PlayerData>.Instance.Save ();
	}
}
