/*
 * Shows one character's card in a menu as unlocked or locked, based on the profile entry at
 * characterID. OnEnable finds the child UI objects once and then refreshes the card each time it
 * is shown. UpdateCard sets the interactable flag, which gates both pointer handlers. Pointer-down
 * only fires the upgrade button's "Pressed" animator trigger. A click opens the character pop-up
 * on top of the menu stack and passes it this card's index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class CharacterCardScript : MonoBehaviour , IPointerClickHandler , IPointerDownHandler {
	public int characterID;							// Used to display correct use card
	public Sprite[] characterSprites;				// (0) Locked and below 5, (1) 5, (2) 10, (3) 15, (4) 20
	public Color characterInactiveColor = new Color(0 , 0 , 0 , 0.8f);	// Some transparency
	public Color characterActiveColor = new Color (1 , 1 , 1 , 1);		// 0% transparency
	public Color cardInactiveColor = new Color (0.32f , 0.016f , 0.016f , 0.5f); 	// For button background
	public Color cardActiveColor = new Color (0.32f , 0.016f , 0.016f , 1);
	/// <summary>
	/// A value of -1 or below plays no sound on click.
	/// </summary>
	public int sfxID = -1;
	// Cached references
	private Image characterImage;
	private Text  characterLevel;
	private Text  characterName;
	private GameObject upgradeButton;
	private GameObject reminderImage;
	private Outline characterOutline;
	private Image characterCard;
	private Animator upgradeButtonAnimator;
	
	/// <summary>
	/// Only UpdateCard writes this flag, so a locked card ignores all pointer input.
	/// </summary>
	private bool interactable;

	/// POP UP CHARACTER UI Linking
	public PopUpCharacterScript popUpCharacterUI;
	private Menu popUpCharacterMenu;
	public MenuManager menuMgr;

	public void OnPointerDown (PointerEventData _data) {
		if (interactable) {
			if (upgradeButtonAnimator != null) {
				upgradeButtonAnimator.SetTrigger("Pressed");
			}	
		}
	}

	public void OnPointerClick (PointerEventData _data) {
		if (interactable) {
			PreparePopUpCharacterUI();
			if (sfxID >-1) {AudioCenter.instance.PlaySFX(sfxID);}
		}
	}

	void Start () {
		// PreparePopUpCharacterUI uses the Menu component cached here.
		popUpCharacterMenu = popUpCharacterUI.gameObject.GetComponent<Menu>();
		FindAllObjects();
	}

	void OnEnable () {
		// Unity calls OnEnable before Start, so the references are found here first;
		// FindAllObjects then skips the lookup once characterImage is set.
		if (characterImage == null) {
			FindAllObjects();
		}
		UpdateCard();
	}

	public void UpdateCard (int index) {
		characterID = index;
		UpdateCard();
	}

	public void UpdateCard () {											// PROFILE
		CharacterClass tempCharacter = ProfileManager.characters[characterID];
		if (tempCharacter != null && tempCharacter.charUnlocked) {
			characterImage.color = characterActiveColor;
			characterCard.color = cardActiveColor;
			characterOutline.enabled = true;
			upgradeButton.SetActive(true);
			characterLevel.text = tempCharacter.charLvl.ToString();
			characterName.text = LanguageManager.characterName[characterID];
			// The sprite set changes every five levels and is capped at 4. For example, level 12
			// gives 12/5 = 2, and level 23 gives 4 after the cap.
			int setIndex = Mathf.FloorToInt(tempCharacter.charLvl/5);
			if (setIndex>4) {setIndex = 4;}
			characterImage.sprite = characterSprites[setIndex];
			// The reminder needs the next level's cost, charEvo1[charLvl+1], which is read only
			// while charLvl is below charMaxLvl.
			if (ProfileManager.allowCharacterGrow && tempCharacter.charLvl < tempCharacter.charMaxLvl && ProfileManager.evo1 >= tempCharacter.charEvo1[tempCharacter.charLvl+1]) {
				reminderImage.SetActive(true);
			} else {
				reminderImage.SetActive(false);
			}
			interactable = true;
		} else {
			characterImage.color = characterInactiveColor;
			characterImage.sprite = characterSprites[0];
			characterCard.color = cardInactiveColor;
			characterOutline.enabled = false;
			upgradeButton.SetActive(false);
			characterLevel.text = "-";
			characterName.text = "???";
			interactable = false;
		}
	}

	private void FindAllObjects () {
		if (characterImage == null) {
			characterImage = 			transform.Find("characterImage").GetComponent<Image>();
			characterLevel = 			transform.Find("NameBackground/LevelBox/Level").GetComponent<Text>();
			characterName =				transform.Find("NameBackground/Name").GetComponent<Text>();
			upgradeButton = 			transform.Find("NameBackground/ButtonUpgrade").gameObject;
			if (upgradeButton != null) {
				upgradeButtonAnimator=	upgradeButton.GetComponent<Animator>();
			}
			reminderImage = 			transform.Find("NameBackground/ButtonUpgrade/Reminder").gameObject;
			characterOutline = 			GetComponent<Outline>();
			characterCard = 			GetComponent<Image>();
		}
	}

	public void PreparePopUpCharacterUI() {
		// The pop-up is shown first and then filled with this card's character.
		menuMgr.ShowMenuOnTop(popUpCharacterMenu);
		popUpCharacterUI.PrepareCard(characterID);
	}
}
