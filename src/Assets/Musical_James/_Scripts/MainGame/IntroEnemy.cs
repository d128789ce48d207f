/*
 * Passes TigerHit on to the assigned MapScript.
 */
using UnityEngine;

public class IntroEnemy : MonoBehaviour 
{
	public MapScript mapScr;

	public void TigerHit()
	{
		mapScr.TigerHit ();
	}
}
