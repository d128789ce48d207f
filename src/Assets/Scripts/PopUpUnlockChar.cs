/*
 * Shows the character named by ProfileManager.characterToUnlock. It sets the character's localized
 * name and puts its prefab, loaded from Resources, in the holder at a scaled size.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpUnlockChar : MonoBehaviour {
	public GameObject characterHolder;
	public Text characterName;
	public float resizeCharacterPrefab;
	private CharacterClass tempChar;
	private GameObject characterObject;
	// Use this for initialization
	void OnEnable () {
		// A value of -1 means there is nothing to show, and the previous content stays.
		if (ProfileManager.characterToUnlock != -1) {
			int _charIndex = ProfileManager.characterToUnlock;
			tempChar = ProfileManager.characters [_charIndex];
			characterName.text = LanguageManager.characterName [_charIndex];
			if(characterObject != null){
				Destroy (characterObject);
			}
			// Loads the prefab at the character's fileName with "0" appended.
			characterObject = Instantiate (Resources.Load (tempChar.fileName+ "0", typeof(GameObject)) ) as GameObject;
			characterObject.transform.SetParent(characterHolder.transform);
			characterObject.transform.localPosition = Vector3.zero;
			// Multiplies the prefab's own scale, so a factor of 0.5 halves it.
			characterObject.transform.localScale = characterObject.transform.localScale * resizeCharacterPrefab;
		}
	}
}
