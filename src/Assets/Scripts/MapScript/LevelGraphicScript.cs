using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// graphic of a visible unlocked level; MapScript keeps copies of it in a pool and lends them to the levels in view
public class LevelGraphicScript : MonoBehaviour, IPointerClickHandler
{
	public Text levelNumber;
	public Image styleImage;
	public GameObject[] stars;			// 1, 2 and 3 stars
	public GameObject bonusLook;

	public Animation anim;
	public string appearClip;
	public string addStarClip;

	private MapScript map;
	private Sprite[] levelStyles;
	private Transform poolParent;
	private int levelIndex;

	// once per pool copy, while the map wakes
	public void TransferParameters(MapScript _map, Sprite[] _levelStyles)
	{
		map = _map;
		levelStyles = _levelStyles;
		poolParent = transform.parent;
		gameObject.SetActive(false);
	}

	// shows the graphic on the level
	public void Initialise(RectTransform _at, bool _isBonus, byte _stars, string _levelID, int _levelIndex, bool _withAnimation, LevelStyle _style)
	{
		levelIndex = _levelIndex;

		transform.SetParent(_at, false);
		transform.localPosition = Vector3.zero;
		gameObject.SetActive(true);

		levelNumber.text = _levelID;
		styleImage.sprite = levelStyles[(int)_style];
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i].SetActive(i < _stars);
		}
		bonusLook.SetActive(_isBonus);

		if (anim != null)
		{
			anim.Stop();
			if (_withAnimation)
			{
				PlayClip(appearClip);
			}
		}
	}

	// stops, hides and goes back beside the other pool copies
	public void ResetAnimations()
	{
		if (anim != null)
		{
			anim.Stop();
		}
		transform.SetParent(poolParent, false);
		gameObject.SetActive(false);
	}

	// shows star number _currentStars + 1
	public void AddStar(byte _currentStars)
	{
		if (_currentStars < stars.Length)
		{
			stars[_currentStars].SetActive(true);
			PlayClip(addStarClip);
		}
	}

	public void ActivateBonus()
	{
		bonusLook.SetActive(true);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// a tap that ended a drag of the map is not a tap on the level
		if (eventData.dragging)
		{
			return;
		}
		map.StartLevel(levelIndex);
	}

	private void PlayClip(string _clip)
	{
		if (anim != null && !string.IsNullOrEmpty(_clip))
		{
			anim.Play(_clip);
		}
	}
}
