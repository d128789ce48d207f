/*
 * Lives on a persistent object and turns the Escape key into a step back through menus, chosen by
 * the loaded scene and the MenuManager's current menu. On the map's top-level menu it asks for
 * confirmation through QuitQuestion when present, then calls Quit. Quit either starts an external
 * "Exit" action when ads are active or closes the application.
 */
using UnityEngine;

public class QuitManager : MonoBehaviour {

	/// <summary>
	/// Other code can clear this to stop Escape handling entirely.
	/// </summary>
	public static bool quitEnabled = true;
	
	public static QuitManager activeObject;
	MenuManager menuManagerScript = null;

	void Awake () {
		if (menuManagerScript != null) {
			menuManagerScript = GameObject.Find("Canvas").GetComponent<MenuManager>();
		}
		name = GetType().ToString();
		DontDestroyOnLoad (gameObject);
		activeObject = this;
	}

	/// <summary>
	/// Starts the external "Exit" action when StartAds is set (by ProfileManager.LevelWon at level
	/// index 15 and above) and RemoveAds is absent; otherwise quits.
	/// </summary>
	public void Quit() {
		if(!PreviewLabs.PlayerPrefs.HasKey("RemoveAds") && PreviewLabs.PlayerPrefs.HasKey("StartAds")) {
			ZenvirixCMS.Instance.StartCMSAction("Exit");
		}else {
			Debug.Log("QUIT");
			Application.Quit();
		}
	}

	void Update () {
		if (quitEnabled && Input.GetKeyUp (KeyCode.Escape) && !GlobalVariables.disableBackBtn) {
			ChangeMenu ();
		}
	}

	public void ChangeMenu() {		
		switch(Application.loadedLevelName) {
		case "MapScene":
			menuManagerScript = GameObject.Find("Canvas").GetComponent<MenuManager>();
			if (menuManagerScript != null && menuManagerScript.CurrentMenu != null) {
				Debug.Log("CURRENT MENU " + menuManagerScript.CurrentMenu.name);
				// The character popup returns to CharactersMenu; any other menu except MapUI
				// re-enables map interaction and shows MapUI.
				if (menuManagerScript.CurrentMenu.name == "PopUpCharacter") {
					AudioCenter.instance.PlaySFX(0);
					menuManagerScript.ShowMenu(GameObject.Find("Canvas").transform.FindChild("CharactersMenu").GetComponent<Menu>());
				}else if(menuManagerScript.CurrentMenu.name != "MapUI") {
					GameObject.Find("MapCanvas").transform.FindChild("MapHolder").GetComponent<MapScript>().AllowInteraction();
					AudioCenter.instance.PlaySFX(0);
					menuManagerScript.ShowMenu(GameObject.Find("Canvas").transform.FindChild("MapUI").GetComponent<Menu>());
				}else {
					GameObject quitQuestion = GameObject.Find("QuitQuestion");
					if(quitQuestion != null) {
						// Quit runs on confirm; Nothing is the empty cancel callback.
						quitQuestion.GetComponent<QuitQuestion>().Check(Quit,Nothing);
					}else {
						Quit();
					}
				}
			}
			break;
		case "GameScene":
			// Only handled when the loaded build index is above 1.
			if (Application.loadedLevel > 1) {
				menuManagerScript = GameObject.Find("GameSceneCanvas").GetComponent<MenuManager>();
				if (menuManagerScript != null && menuManagerScript.CurrentMenu != null) {
					GameObject mainCamera = GameObject.Find("Main Camera");
					// From the winner screen, level index 9 or above starts the external "Level"
					// action unless ads are hidden, then the wheel of fortune is shown.
					if (menuManagerScript.CurrentMenu.name == "WinnerScreen 1") {
						if(!ProfileManager.hideAds && ProfileManager.curLevel >= 9)
							ZenvirixCMS.Instance.StartCMSAction("Level");
						AudioCenter.instance.PlaySFX(0);
						menuManagerScript.ShowMenu(GameObject.Find("GameSceneCanvas").transform.FindChild("WheelOfFortune").GetComponent<Menu>());
					} else if (menuManagerScript.CurrentMenu.name == "WheelOfFortune" || menuManagerScript.CurrentMenu.name == "LooserScreen") {
						if(menuManagerScript.CurrentMenu.name == "LooserScreen") {
							if(!ProfileManager.hideAds && ProfileManager.curLevel >= 9)
								ZenvirixCMS.Instance.StartCMSAction("Level");
						}
						AudioCenter.instance.PlaySFX(0);
						mainCamera.GetComponent<GameSceneScript>().ExitToMap();
					} else if (menuManagerScript.CurrentMenu.name == "MoreMovesMenu") {
						AudioCenter.instance.PlaySFX(0);
						menuManagerScript.ShowMenu(GameObject.Find("GameSceneCanvas").transform.FindChild("LooserScreen").GetComponent<Menu>());
					} else if (mainCamera != null) {
						AudioCenter.instance.PlaySFX(0);
						mainCamera.GetComponent<GameSceneScript>().PauseGame();
					} else {
						PreviewLabs.PlayerPrefs.SetString("ShowStart", "false");
						PreviewLabs.PlayerPrefs.Flush();
						GlobalVariables.showAddWhenShowMap = false;

						Application.LoadLevel(Application.loadedLevel - 1);
					}
				}
			}
			break;
		}
	}

	void Load () {

	}
	void Nothing () {
		
	}
}
