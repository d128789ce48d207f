/*
 * Plays the bite sound through AudioCenter unless its index is negative.
 */
using UnityEngine;

public class TransitionTigerSFX : MonoBehaviour 
{

	public int appleBiteSFX;

	public void Bite()
	{
		if (appleBiteSFX > -1)
		{
			AudioCenter.instance.PlaySFX( appleBiteSFX );
		}
	}
}
