/*
 * On Awake, hides the three message objects and this object's Image and stretches the
 * RectTransform to fill its parent; Shuffle, Winner and NoMoreMoves each reveal one message.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameSceneMessages: MonoBehaviour 
{
	public GameObject winnerMessage;
	public GameObject noMoreMovesMessage;
	public GameObject shuffleMessage;


	private Image thisImage;


	void Awake()
	{
		var rt = GetComponent<RectTransform>();
		// Zeroing both offsets makes the rect match its anchors.
		rt.offsetMax = rt.offsetMin = Vector2.zero;
		winnerMessage.SetActive(false);
		noMoreMovesMessage.SetActive(false);
		shuffleMessage.SetActive(false);
		thisImage = GetComponent<Image>();
		thisImage.enabled = false;
	}

	public void Shuffle()
	{
		shuffleMessage.SetActive(true);
	}

	public void Winner()
	{
		winnerMessage.SetActive(true);
	}

	public void NoMoreMoves()
	{
		noMoreMovesMessage.SetActive(true);
	}
}
