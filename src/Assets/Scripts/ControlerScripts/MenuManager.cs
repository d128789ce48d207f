using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuManager : MonoBehaviour {

	// Reference to the current displayed menu
	public Menu CurrentMenu;
	// Reference to current Animator object, that is playing
	[HideInInspector]
	public Animator openObject;

	// Reference to GameObjects, that will be disabled
	public GameObject[] disabledObjects;
	public Menu IntroMenu;

	public Menu mouseEnabledMenu;
	public bool mouseEnabled;
	
	private List<Menu> previousMenus; // Store previous menu, if it was temp

	public Animator menuAnimator;


	void Awake()
	{
		
	}

	// Initialize manager
	void Start ()
	{
		// The menu stack exists only after Start; ShowMenu checks for it, but the other stack
		// methods assume it is there.
		previousMenus = new List<Menu>();

		// Disable or only show needed objects on the scene
		if (disabledObjects != null)
		{
			// Objects are hidden before the first menu is shown, so a menu listed here and also
			// set as CurrentMenu is switched back on.
			for (int i = 0; i < disabledObjects.Length; i++)
			{
				disabledObjects[i].SetActive(false);
			}
		}

		// If there is exist menu that show in the begin then show it
		if (CurrentMenu != null)
		{
			ShowMenu(CurrentMenu);
		}

		// Create first window
		if (IntroMenu != null)
		{
			IntroMenu.gameObject.SetActive(true);
			IntroMenu.IsOpen = true;
		}
	}

	// Enable or disable gameObjects
	public void EnableObject(GameObject gameObject)
	{
		if (gameObject != null)
		{
			if (!gameObject.activeSelf)
			{
				gameObject.SetActive(true);
			}
		}
	}
	public void DisableObject(GameObject gameObject)
	{
		if (gameObject != null)
		{
			if (gameObject.activeSelf)
			{
				gameObject.SetActive(false);
			}
		}
	}

	/////////// PUBLIC METHODS ////////////

	// Play animation 
	public void PlayAnimation(string stateName)
	{
		menuAnimator.SetTrigger(stateName);
	}


	#region Scene managment
	
	public void LoadScene(string levelName)
	{
		// An empty name is logged and ignored; failures while loading are logged, not rethrown.
		if (levelName != String.Empty)
		{
			try
			{
				Application.LoadLevel(levelName);
			}
			catch(Exception e)
			{
				Debug.Log("Can't load scene: " + e.Message);
			}
		}
		else
		{
			Debug.Log("Can't load scene: Level name to set");
		}
		
	}

	
	#endregion

	#region Manage Menus

	// Show the menu in default state
	public void ShowMenu(Menu menu)
	{
		// The action fires only when MapUI is shown again while the flag is still set from the
		// previous map show. Showing any other menu, or arriving from IntroScene, clears the flag.
		// TempShowMenu and ShowMenuOnTop leave it unchanged.
		if (menu.name == "MapUI" && Application.loadedLevelName == "MapScene" && ProfileManager.previousScene != "IntroScene")
		{
			if (GlobalVariables.showAddWhenShowMap)
			{
				ZenvirixCMS.Instance.StartCMSAction("BackToMenu");
			}
			
			GlobalVariables.showAddWhenShowMap = true;
		}
		else
		{
			GlobalVariables.showAddWhenShowMap = false;
		}

		if (previousMenus != null)
		{
			// A full switch discards any temporary menus that are still stacked.
			previousMenus.Clear();
		}

		if (CurrentMenu != null)
		{
			CurrentMenu.IsOpen = false;
		}

		CurrentMenu = menu;
		CurrentMenu.gameObject.SetActive(true);
		CurrentMenu.IsOpen = true;

		EnableMouse();
	}

	/// <summary>
	/// Recomputed after each switch: mouseEnabled is true only while mouseEnabledMenu is current.
	/// </summary>
	private void EnableMouse()
	{
		if (CurrentMenu == mouseEnabledMenu)
		{
			mouseEnabled = true;
		}
		else
		{
			mouseEnabled = false;
		}
	}

	// Open menu, that is a temp menu for show - if temp menu was close, then show back prev menu
	public void TempShowMenu(Menu menu)
	{
		// The replaced menu is closed and pushed so CloseMenu can bring it back.
		if (CurrentMenu != null)
		{
			previousMenus.Add(CurrentMenu);
			CurrentMenu.IsOpen = false;
		}

		CurrentMenu = menu;
		CurrentMenu.gameObject.SetActive(true);
		CurrentMenu.IsOpen = true;

		EnableMouse();
	}


	// Show some open windows on top of other (no animation feedback) e.g. popup screens
	public void ShowMenuOnTop(Menu menu)
	{
		// The menu underneath keeps IsOpen, so it stays visible behind the popup.
		if (CurrentMenu != null)
		{
			previousMenus.Add(CurrentMenu);
		}

		CurrentMenu = menu;
		CurrentMenu.gameObject.SetActive(true);
		CurrentMenu.IsOpen = true;

		EnableMouse();
	}


	// Close menu and check if we need to go to previous menu
	public void CloseMenu(Menu menu)
	{
		// Close current menu
		if (menu != null)
		{
			menu.IsOpen = false;
		}

		// Check if previous menu exist
		int count = previousMenus.Count - 1;

		// If menu exist then open it and remove it from the list
		if (count > -1)
		{
			if (previousMenus[count] != null)
			{
				CurrentMenu = previousMenus[count];
				CurrentMenu.gameObject.SetActive(true);
				CurrentMenu.IsOpen = true;
				previousMenus.RemoveAt(count);
			}
		}

		EnableMouse();
	}

	public void ShowMenuMapBottom()
	{
		if (CurrentMenu != null)
		{
			// The previous menu is switched off at once without its close animation; the stack and
			// mouseEnabled are not updated.
			CurrentMenu.gameObject.SetActive(false);
		}

		// The element at index 9 must carry a Menu component.
		CurrentMenu = disabledObjects[9].GetComponent<Menu>();
		CurrentMenu.gameObject.SetActive(true);
		CurrentMenu.IsOpen = true;
	
	}

	public void ShowMenuStory()
	{
		if (CurrentMenu != null)
		{
			CurrentMenu.IsOpen = false;
		}

		// The element at index 10 must carry a Menu component; its IsOpen is left as it was.
		CurrentMenu = disabledObjects[10].GetComponent<Menu>();
		CurrentMenu.gameObject.SetActive(true);
	}
	#endregion

	#region Manage Animations

	// Play some animaiton by Open button, a pop up by Animator component
	// Or when the window is already open and remove it
	public void PlayOpenAnimation(Animator animator)
	{
		Debug.Log("Animator "+animator.gameObject.name);
		
		if (openObject)
		{
			Debug.Log("Animator "+openObject.gameObject.name);
		}
		
		// Show an object, if it is disabled
		if (!animator.gameObject.activeSelf)
		{
			animator.gameObject.SetActive(true);
		}

		// Open an object or Close opened one
		if (openObject != animator)
		{
			// Check if it is first open object, heck if to close the previous one
			if (openObject != null)
			{
				PlayStopAnimation(openObject);
			}
			
			animator.SetBool("IsOpen", true);
			openObject = animator;
		}
		else
		{
			PlayStopAnimation(openObject);
		}

	}

	public void PlayStopAnimation(Animator animator)
	{
		// Cleared before the bool is set, so a toggle always ends with nothing tracked after a
		// close.
		openObject = null;
		animator.SetBool("IsOpen", false);
	}
	

	#endregion
}
