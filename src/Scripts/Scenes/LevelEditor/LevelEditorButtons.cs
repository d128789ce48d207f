/*
 * On Awake, instantiates each listed manager prefab from Resources when no object of that name
 * exists. Its handlers step a number label up or down and set a button's interactability from this
 * object's toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelEditorButtons : MonoBehaviour 
{
	void Awake()
	{
		// Each manager is created only when no active object with exactly that name is in the
		// scene.
		if (GameObject.Find ("GlobalVariables") == null)
		{
			GameObject.Instantiate(Resources.Load("GlobalVariables") as GameObject);
		}
		if (GameObject.Find ("CoinsManager") == null)
		{
			GameObject.Instantiate(Resources.Load("CoinsManager") as GameObject);
		}
		if (GameObject.Find ("ProfileManager") == null)
		{
			GameObject.Instantiate(Resources.Load("ProfileManager") as GameObject);
		}
		if (GameObject.Find ("QuitManager") == null)
		{
			GameObject.Instantiate(Resources.Load("QuitManager") as GameObject);
		}
		if (GameObject.Find ("SoundManager") == null)
		{
			GameObject.Instantiate(Resources.Load("SoundManager") as GameObject);
		}
		if (GameObject.Find ("LanguageManager") == null)
		{
			GameObject.Instantiate(Resources.Load("LanguageManager") as GameObject);
		}
	}


	//-----------------------------------NUMBERS
	public void PlusButton(Text tekst)
	{
		// int.Parse throws if the label text is not numeric.
		int number = int.Parse (tekst.text);
		number++;
		tekst.text = number.ToString ();
	}

	public void MinusButton(Text tekst)
	{
		int number = int.Parse (tekst.text);
		number--;
		// Clamped at zero, so pressing minus at 0 leaves 0.
		if (number < 0)
		{
			number = 0;
		}
		tekst.text = number.ToString ();
	}

	public void ToggleChange(Button dugme)
	{
		dugme.interactable = this.GetComponent<Toggle>().isOn;
	}
}
