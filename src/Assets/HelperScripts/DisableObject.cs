/*
 * Deactivates the GameObject this component sits on whenever Disable is called.
 */
using UnityEngine;

public class DisableObject : MonoBehaviour 
{
	public void Disable()
	{
		gameObject.SetActive (false);
	}
}
