/*
 * Tells the GameSceneScript to start the level, then deactivates its own GameObject to close this
 * menu.
 */
using UnityEngine;

public class LevelStartScript : MonoBehaviour 
{
	private GameObject thisMenu;
	public GameSceneScript mainScript;

	private void Awake()
	{
		thisMenu = gameObject;
	}

	public void StartNextMenu()
	{
		mainScript.StartLevel ();
		thisMenu.SetActive (false);
	}
}
