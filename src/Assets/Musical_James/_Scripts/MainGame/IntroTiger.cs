/*
 * Passes TigerDown on to the assigned MapScript.
 */
using UnityEngine;

public class IntroTiger : MonoBehaviour 
{
	public MapScript mapScr;

	public void TigerDown()
	{
		mapScr.TigerDown ();
	}
}
