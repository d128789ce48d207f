/*
 * Fills the pop-up from ProfileManager's data for one character. On grow, it spends the next
 * level's coins and diamonds, raises the level, reports the spending, and redraws this card and
 * the menu's cards. PrepareCard must run before Grow, because Grow works on the character that
 * PrepareCard stored.
 */
using UnityEngine;
using UnityEngine.UI;

// the character pop-up (the Menu "PopUpCharacter"): a character card opens it and calls PrepareCard
public class PopUpCharacterScript : MonoBehaviour {
	public CharactersMenuScript charactersMenu;		// its cards are refreshed after a grow

	public OneCharacterSprites[] characterSprites;	// per character: (0) below 5, (1) 5, (2) 10, (3) 15, (4) 20
	public Image characterImage;
	public Text characterName;
	public Text characterLevel;
	public Text damageNow;
	public Text damageNext;
	public Text growCoins;							// price of the next level
	public Text growDiamonds;

	private int characterID;

	public void PrepareCard (int _characterID) {
		characterID = _characterID;
		CharacterClass tempCharacter = ProfileManager.characters[characterID];
		int lvl = tempCharacter.charLvl;

		characterName.text = LanguageManager.characterName[characterID];
		characterLevel.text = lvl.ToString();
		// One sprite set per five levels: level 12 gives 12 / 5 = 2, the set for 10. From level 25
		// on, the index stays at 4, the last set.
		int setIndex = lvl / 5;
		if (setIndex > 4) {
			setIndex = 4;
		}
		characterImage.sprite = characterSprites[characterID][setIndex];
		// charDamage, charEvo1 and charEvo2 are read by level: entry lvl is the current level, and
		// entry lvl + 1 is the next one.
		damageNow.text = tempCharacter.charDamage[lvl].ToString();

		if (lvl < tempCharacter.charMaxLvl) {
			damageNext.text = tempCharacter.charDamage[lvl + 1].ToString();
			growCoins.text = tempCharacter.charEvo1[lvl + 1].ToString();
			growDiamonds.text = tempCharacter.charEvo2[lvl + 1].ToString();
		} else {
			damageNext.text = "-";
			growCoins.text = "-";
			growDiamonds.text = "-";
		}
	}

	// the grow button's onClick
	public void Grow () {
		CharacterClass tempCharacter = ProfileManager.characters[characterID];
		if (!ProfileManager.allowCharacterGrow || !tempCharacter.charUnlocked || tempCharacter.charLvl >= tempCharacter.charMaxLvl) {
			return;
		}

		int coins = tempCharacter.charEvo1[tempCharacter.charLvl + 1];
		int diamonds = tempCharacter.charEvo2[tempCharacter.charLvl + 1];
		if (ProfileManager.evo1 < coins || ProfileManager.evo2 < diamonds) {
			return;
		}

		ProfileManager.addCoins(-coins);
		ProfileManager.AddDiamonds(-diamonds);
		ProfileManager.UpgradeCharacter(characterID);

		// negative: spent
		if (coins > 0) {
			AnalyticsManager.Instance.ResourceEvent(-coins, "Coins", "Character", tempCharacter.fileName);
		}
		if (diamonds > 0) {
			AnalyticsManager.Instance.ResourceEvent(-diamonds, "Gems", "Character", tempCharacter.fileName);
		}

		// Redrawn after the upgrade, so the card shows the new level and the price of the one
		// after it.
		PrepareCard(characterID);
		charactersMenu.UpdateAllCards();
	}
}
