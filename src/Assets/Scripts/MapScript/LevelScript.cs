using UnityEngine;

// look of a level on the map: index into MapScript.levelStyles
public enum LevelStyle
{
	Style0,
	Style1,
	Style2,
	Style3
}

// one level node of the map (a RectTransform inside MapHolder); MapScript reads and writes its state
public class LevelScript : MonoBehaviour
{
	// PlayerPrefs key of the level and the name of its file (Levels/Level_<levelID>), a number
	public string levelID;
	public LevelStyle levelStyle;

	// lottery modifier of the level
	public int level;

	// character unlocked by winning the level, -1 none
	public int characterToUnlock = -1;

	// help text shown after the first win, -1 none
	public int helpAfterLevelID = -1;

	// levels enabled, unlocked, and made bonus by the first win
	public LevelScript[] enableLevel = new LevelScript[0];
	public LevelScript[] activateLevel = new LevelScript[0];
	public LevelScript[] enableBonusForLevel = new LevelScript[0];

	// map decorations shown once the level is won, and the filth hidden then
	public GameObject[] flowerPlanted = new GameObject[0];
	public GameObject[] filthCleaned = new GameObject[0];

	// characters shown on the map, and removed from it, once the level is won
	public CharactersOnMap activateCharacterOnMap;
	public CharactersOnMap deactivateCharacterOnMap;

	// state, set by MapScript from the saved progress
	[HideInInspector]
	public bool isEnabled;
	[HideInInspector]
	public bool isUnlocked;
	[HideInInspector]
	public bool isBonus;
	[HideInInspector]
	public byte starsNumber;
	[HideInInspector]
	public int hiScore;
	[HideInInspector]
	public int levelIndex;

	// graphic taken from MapScript's pool while the level is visible, null otherwise
	[HideInInspector]
	public LevelGraphicScript objectFromPool;
}
