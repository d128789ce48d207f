/*
 * Refreshes the energy count on every enable; the more-moves cost is set once at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class MoreMovesMenu : MonoBehaviour
{
	public Text moreMovesCost;
	public Text numOfEnergies;
	
	void OnEnable ()
	{
		numOfEnergies.text = ProfileManager.curAP.ToString();
	}

	void Start()
	{
		moreMovesCost.text = GlobalVariables.moreMovesCost.ToString();
	}
}
