/*
 * Horizontal language picker. Awake pads the scroll content with half-width spacers, activates the
 * flags whose names LanguageManager accepts and finds the index of the saved language. The first
 * Update computes each flag's normalized scroll position, and the view then eases toward the
 * chosen flag. Dragging stops the easing; releasing snaps to the nearest flag, loads that language
 * and refreshes the map texts.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using PreviewLabs;

public class LanguageScroll : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
	private ScrollRect scroll;
	public PopUpOptions optionsPopUp;
	public MapScript mapScript;

	public GameObject[] flags;
	private GameObject[] activeLangs;
	private int chosenLang;

	private float[] snaps;
	private float w;
	private bool read;

	private bool moveToSnap;
	private float speed;



	void Awake()
	{
		scroll = GetComponent<ScrollRect>();
		w = GetComponent<RectTransform>().rect.width;
		// Half-width spacers at both ends let the first and last flags reach the middle of the
		// viewport.
		var dummy = new GameObject("dummy");
		dummy.AddComponent<LayoutElement>();
		dummy.GetComponent<LayoutElement>().minWidth = w / 2;
		dummy.transform.SetParent(scroll.content.transform);
		dummy.transform.SetSiblingIndex(0);
		dummy = new GameObject("dummy");
		dummy.AddComponent<LayoutElement>();
		dummy.GetComponent<LayoutElement>().minWidth = w / 2;
		dummy.transform.SetParent(scroll.content.transform);

		var actives = new List<GameObject>();
		string checkLang = PreviewLabs.PlayerPrefs.GetString("ChosenLanguage", "en");
		foreach(GameObject go in flags)
		{
			if (LanguageManager.CheckLanguage(go.name))
			{
				go.SetActive(true);
				if (go.name == checkLang)
				{
					// chosenLang stays 0 when the saved language is not among the active flags.
					chosenLang = actives.Count;
				}
				actives.Add(go);
			}
			else
			{
				go.SetActive(false);
			}
		}

		activeLangs = actives.ToArray();
		snaps = new float[activeLangs.Length];

		moveToSnap = true;
	}

	void Update()
	{
		// Snap positions are read once, on the first Update, from the flags' laid-out positions.
		if (!read)
		{
			read = true;
			float checkWidth = scroll.content.rect.width;
			checkWidth -= w;
			for (int q = 0; q < snaps.Length; q++)
			{
				// Converts a flag's x, less half the viewport width, into a 0 to 1 fraction of the
				// scrollable width.
				snaps[q] = (activeLangs[q].GetComponent<RectTransform>().anchoredPosition.x - w / 2) / checkWidth;
			}
		}

		if (moveToSnap)
		{
			scroll.horizontalNormalizedPosition = Mathf.SmoothDamp(scroll.horizontalNormalizedPosition, snaps[chosenLang], ref speed, 0.5f);
			// Easing stops when both values agree in hundredths after truncation; for example,
			// 0.496 and 0.499 both give 49.
			if ((int)(scroll.horizontalNormalizedPosition * 100f) == (int)(snaps[chosenLang] * 100f))
			{
				moveToSnap = false;
			}
		}
	}

	public void OnBeginDrag(PointerEventData data)
	{
		moveToSnap = false;
	}

	public void OnDrag(PointerEventData data)
	{
	}

	public void OnEndDrag(PointerEventData data)
	{
		float checkX = scroll.horizontalNormalizedPosition;
		// On a tie the lower index is kept, because only a strictly smaller distance replaces it.
		float min = Mathf.Abs(snaps[0] - checkX);
		int index = 0;
		for (int q = 1; q < snaps.Length; q++)
		{
			float checkposition = Mathf.Abs(snaps[q] - checkX);
			if (checkposition < min)
			{
				min = checkposition;
				index = q;
			}
		}

		chosenLang = index;
		moveToSnap = true;

		LanguageManager.LoadLanguage(activeLangs[index].name);
		mapScript.ChangeAllTexts();
	}
}
