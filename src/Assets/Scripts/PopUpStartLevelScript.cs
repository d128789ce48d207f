/*
 * Builds the level-start pop-up: it groups unlocked characters by their six color slots, restores
 * or picks the character for each slot, and reads moves, goals and energy cost from the level's
 * text resource. ChangeChar cycles a slot through its unlocked characters. StartLevel spends the
 * energy and launches the level through the map. Update watches energy to animate and refresh the
 * label.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PopUpStartLevelScript : MonoBehaviour {
	
	public MapScript mainMapScript;
	public MenuManager menuMgr;
	public Menu popUpEnergyMenu;

	public OneCharacterSprites[] characterSprites;
	public Sprite[] powerUps;
	public ColorSlotScript[] colorSlots;

	public GameObject premadeGoalHolder;
	public Transform goalsLayoutGroup;
	public Sprite[] achivementSprites;
	private int energyCost;
	public Text textMoves;
	private byte numberOfGoals;
	public Text textEnergyCost;
	public Image firstStar;
	public Image secondStar;
	public Image thirdStar;
	private byte numberOfStars;
	private GameObject[] tmpUI;
	private int oldEnergy;
	public Text textAvailableEnergy;

	public Text levelNameText;
	public Color inactiveChar;
	public Transform energyParticlesHolder;
	public GameObject energyGainParticles;
	public GameObject energySpendParticles;

	public GameObject tapToSwitchHolder;
	/// <summary>
	/// Holds the character indices unlocked for one color, in the order they appear in
	/// ProfileManager.characters.
	/// </summary>
	private class UnlockedChars{
		public List<int> chars;
		public UnlockedChars(){
			chars = new List<int> ();
		} 
	}

	private List<UnlockedChars> unlockedChars = new List<UnlockedChars>();
	/// <summary>
	/// Per color, this stores the position inside that color's unlocked list, not a character
	/// index; ProfileManager.usedChars holds the character index itself.
	/// </summary>
	private int[] usedChars = new int[6];
	// Use this for initialization
	void OnEnable () {

		// Rebuilds the six color groups on every enable, so unlocks gained since the last opening
		// are picked up.
		if (unlockedChars.Count != 0) {
			unlockedChars.Clear();
		}
			
		for (int i = 0; i < 6; i++) {
			unlockedChars.Add(new UnlockedChars());
			usedChars[i] = -1;
		}



		bool _canSwitchChar = false;
		for (int i =0; i < ProfileManager.characters.Length; i++) {
			int _color = ProfileManager.characters[i].colorID;
			if(ProfileManager.characters[i].charUnlocked){
				unlockedChars[_color].chars.Add(i);
				if(ProfileManager.usedChars[_color] == i){
					usedChars[_color] = unlockedChars[_color].chars.Count - 1;
					// Sprite index is powerUpID * 5 + color, e.g. power-up 2 on color 3 gives 13.
					int _sprite = ProfileManager.characters[i].powerUpID*5 +_color;
					// Level tiers are charLvl / 5 capped at 4, e.g. level 12 gives 2 and level 27
					// gives 4.
					int _charLevel = ProfileManager.characters[i].charLvl / 5;
					if(_charLevel > 4){
						_charLevel = 4;
					}
					colorSlots[_color].SetSprite(characterSprites[i][_charLevel],powerUps[_sprite]);
				}
				// Switching is offered if any color has more than one unlocked character.
				if(unlockedChars[_color].chars.Count > 1){
					_canSwitchChar = true;
				}
			}else{
				// A selected character that is now locked is cleared from the saved selection and
				// its slot is reset.
				if(ProfileManager.usedChars[_color] == i){
					ProfileManager.usedChars[_color] = -1;
					colorSlots[_color].ResetSlot();
				}
			}
		}

		// Colors 1 to 5 with no valid selection get the first unlocked character of that color;
		// color 0 is never auto-filled here.
		for (int i = 1; i < 6; i++) {
			if( usedChars[i] == -1 && unlockedChars[i].chars.Count > 0 ){
				usedChars[i] = 0;
				int charIndex = unlockedChars[i].chars[0];
				ProfileManager.usedChars[i] = charIndex;
				int _sprite = ProfileManager.characters[charIndex].powerUpID*5 +i;
				int _charLevel = ProfileManager.characters[charIndex].charLvl / 5;
				if(_charLevel > 4){
					_charLevel = 4;
				}
				colorSlots[i].SetSprite(characterSprites[charIndex][_charLevel],powerUps[_sprite]);
			}
		}
		TextAsset levelText = Resources.Load("Levels/Level_" + ProfileManager.curLevelID) as TextAsset;
		string[] lineOfText = levelText.text.Split ('\n');
		byte _numberOfMoves = byte.Parse (lineOfText [50]);
		byte _tmpStars = ProfileManager.starsNumber;
		if (_tmpStars == 3) {
			_tmpStars = 2;
		}
		if (!ProfileManager.bonusEnabled) {
			_tmpStars = 0;
		}
		textMoves.text =  lineOfText [35 + _numberOfMoves + 19];
		string[] goalText = lineOfText [35 + _numberOfMoves + 21 + _tmpStars].Split (',');
		// Goal objects from the previous opening are destroyed before new ones are built.
		if (tmpUI != null) {
			for(int i = 0; i < tmpUI.Length;i++){
				Destroy(tmpUI[i]);
			}
		}
		// Goals come in pairs of sprite index and text; an unpaired last field is ignored.
		numberOfGoals = (byte)(goalText.Length / 2);
		tmpUI = new GameObject[numberOfGoals];
		for (byte i = 0; i < numberOfGoals; i++) {
			tmpUI[i] = GameObject.Instantiate(premadeGoalHolder);
			tmpUI[i].transform.SetParent(goalsLayoutGroup, false);
			tmpUI[i].GetComponent<LevelIntroGoalHolderScript>().Initialise(achivementSprites[(byte.Parse(goalText[2*i]))], goalText[2*i +1]);
		}
		string[] costLine = lineOfText [1].Split (',');
		energyCost = byte.Parse (costLine [2]);
		GlobalVariables.energyCostToAddWhenWin = energyCost;
		textEnergyCost.text = costLine [2];
		numberOfStars = ProfileManager.starsNumber;
		firstStar.enabled = false;
		secondStar.enabled = false;
		thirdStar.enabled = false;
		if (numberOfStars > 0) {
			firstStar.enabled = true;
			if (numberOfStars > 1) {
				secondStar.enabled = true;
				if (numberOfStars > 2) {
					thirdStar.enabled = true;
				}
			}
		}
		updateAvailableEnergyText ();
		tapToSwitchHolder.SetActive (_canSwitchChar);
		levelNameText.text = LanguageManager.level + " " + ProfileManager.curLevelID;
	}
	/// <summary>
	/// Steps to the next unlocked character of the color and wraps around, e.g. with three unlocked
	/// at position 2 it goes to 0. The choice is kept only if ChangeSprites returns true.
	/// </summary>
	public void ChangeChar(int colorIndex){
		
		int _unlocked = unlockedChars [colorIndex].chars.Count;
		if (_unlocked > 1) {
			int _switchChar = usedChars[colorIndex] + 1;
			if(_switchChar >= _unlocked){
				_switchChar = 0;
			}
			int _charIndex = unlockedChars[colorIndex].chars[_switchChar];
			int _spriteIndex = ProfileManager.characters[_charIndex].powerUpID * 5 + colorIndex;
			
			int _charLevel = ProfileManager.characters[_charIndex].charLvl / 5;
			if(_charLevel > 4){
				_charLevel = 4;
			}
			if(colorSlots[colorIndex].ChangeSprites(characterSprites[_charIndex][_charLevel],powerUps[_spriteIndex])){
				usedChars[colorIndex] = _switchChar;
				ProfileManager.usedChars[colorIndex] = _charIndex;
			}
		}
	}
	/// <summary>
	/// The analytics label follows the stars already earned: none, one to two, or three. Energy is
	/// then subtracted and the selection saved before PustiNivo is called.
	/// </summary>
	public void StartLevel(){
		if (ProfileManager.curAP >= energyCost) {
			string _action = string.Empty;
			if(numberOfStars == 0){
				_action = "New_Level";
			}else if(numberOfStars< 3){
				_action = "New_Star";
			}else{
				_action = "Farm";
			}
			AnalyticsManager.Instance.ResourceEvent(energyCost, "Energy","Gameplay",_action);
			ProfileManager.subtractAP (energyCost);
			ProfileManager.SaveUsedCharacters();
			mainMapScript.PustiNivo();
		}else{
			menuMgr.TempShowMenu(popUpEnergyMenu);
		}
	}
	void Update(){
		// oldEnergy is set during OnEnable, so the opening itself spawns no particles.
		if (oldEnergy != ProfileManager.curAP) {
			if(oldEnergy > ProfileManager.curAP){
				MakeParticles(energySpendParticles, energyParticlesHolder);
			}else{
				MakeParticles(energyGainParticles, energyParticlesHolder);
			}
			updateAvailableEnergyText();
		}
	}
	private void  updateAvailableEnergyText(){
		oldEnergy = ProfileManager.curAP;
		textAvailableEnergy.text = string.Format("{0}/{1}",oldEnergy,ProfileManager.maxAP);
	}
	private void MakeParticles(GameObject _particles, Transform _placeholder){
		GameObject _particle = Instantiate (_particles);
		_particle.AddComponent<ParticleSystemAutoDestroy> ();
		_particle.transform.SetParent (_placeholder);
		_particle.transform.localPosition = Vector3.zero;
	}
}
