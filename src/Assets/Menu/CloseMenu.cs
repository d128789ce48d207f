/*
 * Closes the assigned menu through its MenuManager and can also play a reward sound.
 */
using UnityEngine;

public class CloseMenu : MonoBehaviour 
{
	public MenuManager menuMgr;
	public Menu menu;

	/// <summary>
	/// Any value below zero, the default -1, makes PlaySound do nothing.
	/// </summary>
	public int rewardSFX = -1;

	public void CloseSetMenu()
	{
		menuMgr.CloseMenu (menu);
	}

	public void PlaySound()
	{
		if (rewardSFX > -1)
		{
			AudioCenter.instance.PlaySFX( rewardSFX );
		}
	}
}
