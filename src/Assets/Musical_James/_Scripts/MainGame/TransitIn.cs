/*
 * Calls TransitionIN on the MapScript, and skips the call if none is assigned.
 */
using UnityEngine;

public class TransitIn : MonoBehaviour {

	public MapScript mapScript;

	public void TransitIsIn()
	{
		if (mapScript) {
			mapScript.TransitionIN();
		}
	}
}
