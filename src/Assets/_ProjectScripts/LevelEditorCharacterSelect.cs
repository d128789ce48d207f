using UnityEngine;
using UnityEngine.UI;

public class LevelEditorCharacterSelect : MonoBehaviour
{
	public Toggle[] characterToggles;				// postavljene toggle komponente
	public InputField[] characterLevels;			// postavljene InputField komponente u kojima se unosi level za karaktere
	public ToggleGroup[] colorGroups;				// postavljene toggle grupe
	
	void Start () 
	{
        // Only colour slots 1 to 5 are read here; slot 0 of usedChars is not touched.
        for (int i = 1; i < 6; i++)
        {
            if (ProfileManager.usedChars[i] > -1)            // ako postoji sacuvan karater za tu boju, stavi toggle
            {
                // The stored value indexes both characterToggles and characterLevels, so the two
                // arrays must share one order.
                int curChar = ProfileManager.usedChars[i];
                characterToggles[curChar].isOn = true;
                characterLevels[curChar].text = ProfileManager.characters[curChar].charLvl.ToString();   
            }
        }
        for (int c = 0; c < ProfileManager.numberOfChars; c++)
        {
            Debug.Log(ProfileManager.characters[c].charLvl);
        }
	}

    public void UpdateRed(int index)        { UpdateChar(1, index); }   // pozivaju se na svaki toggle
    public void UpdateGreen(int index)      { UpdateChar(2, index); }
    public void UpdateBlue(int index)       { UpdateChar(3, index); }
    public void UpdateYellow(int index)     { UpdateChar(4, index); }
    public void UpdatePurple(int index)     { UpdateChar(5, index); }

    /// <summary>
    /// An index of -1 skips the update but still saves. Turning a toggle off clears the slot only
    /// when no toggle in the group is still on, so a switch inside a group leaves the slot to the
    /// toggle that came on.
    /// </summary>
    public void UpdateChar(int colorID, int index)      // funkcija za cuvanje stanja toggle-a
    {
        if (index > -1)         // ako je izabrano nesto
        {
            if (characterToggles[index].isOn)           // i ako je toggle uključen sačuvaj (u suprotnom ostao je primarni id)
            {
                ProfileManager.usedChars[colorID] = index;
            }
            else if (!colorGroups[colorID].AnyTogglesOn()) // ako nijedan toggle u trenutnoj grupi nije uključen, sačuvaj -1
            {
                ProfileManager.usedChars[colorID] = -1;
            }
        }        
        ProfileManager.SaveUsedCharacters();            // sačuvaj karatere u listu
    }
}
