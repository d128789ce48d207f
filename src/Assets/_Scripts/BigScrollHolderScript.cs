/*
 * Snaps a horizontal ScrollRect to one of five pages, at normalized positions 0, 0.25, 0.5, 0.75
 * and 1. The drag handlers measure velocity during a drag and pick a target page on release, and
 * SetNewPosition sets a target directly. Update eases toward the target, highlights the nearest
 * page's indicator, and starts a background colour fade when the page changes. posButtons,
 * posImages and backgroundColors are indexed by page number 0 to 4.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;

public class BigScrollHolderScript : MonoBehaviour, IBeginDragHandler, IEndDragHandler 
{
	private bool beingDraged = false;
	private bool shouldMove = false;

	private float endPosition;
	private float curentPosition;

	private ScrollRect bigScroll;

	private float speed;
	private float oldPos;
	private float newPos;

	public Image[] posButtons;
	public Image[] posImages;
	public Color inactiveColor;
	public Color activeColor;

	private int oldArea;

	public Color[] backgroundColors;
	public Image backgroundImage;
	private Color curentColor;
	private Color startColor;
	private Color endColor;
	private float transitionPercentage;
	public float colorTransitionDuration;

	void Awake()
	{
		bigScroll = GetComponent<ScrollRect>();
		curentPosition = bigScroll.horizontalNormalizedPosition;

		for (int i = 0; i < posButtons.Length; i++) 
		{
			posButtons[i].color = inactiveColor;
			posImages[i].color = inactiveColor;
		}

		// Page index is position times four, rounded, so 0.6 becomes 2.4 and then page 2.
		oldArea = Mathf.RoundToInt(curentPosition*4);

		backgroundImage.color = backgroundColors [oldArea];
		curentColor = backgroundColors [oldArea];
		transitionPercentage = 1;

		posButtons[oldArea].color = activeColor;
		posImages[oldArea].color = activeColor;
	}

	public void OnBeginDrag(PointerEventData data)
	{
		beingDraged = true;
		oldPos = bigScroll.horizontalNormalizedPosition;
	}

	public void OnEndDrag(PointerEventData data)
	{
		beingDraged = false;

		shouldMove = true;

		curentPosition = bigScroll.horizontalNormalizedPosition;

		// The release speed is carried forward by the deceleration factor, then the result is
		// rounded to a quarter. For example, at position 0.3 with speed 0.5 and decelerationRate
		// 0.135, this gives 0.3 + 0.1/0.865 ≈ 0.416. Times four that is 1.66, which rounds to 2,
		// so the target is 0.5.
		endPosition = Mathf.Round ((curentPosition + 0.2f * speed / (1-bigScroll.decelerationRate))*4)/4;

		if (endPosition < 0)
		{
			endPosition = 0;
		}

		if (endPosition > 1)
		{
			endPosition = 1;
		}
	}

	void Update()
	{
		curentPosition = bigScroll.horizontalNormalizedPosition;

		if (beingDraged)
		{
			// Velocity is in normalized units per second. After release, SmoothDamp keeps using it
			// by ref, so the ease starts from the drag speed.
			speed = (bigScroll.horizontalNormalizedPosition - oldPos) / Time.deltaTime;
			oldPos = bigScroll.horizontalNormalizedPosition;
		}

		if (!beingDraged && shouldMove)
		{
			curentPosition = Mathf.SmoothDamp(curentPosition, endPosition, ref speed, 0.5f);
			bigScroll.horizontalNormalizedPosition = curentPosition;

			// Once the target is reached, snapping stops and the ScrollRect moves freely again.
			if (Mathf.Approximately(curentPosition, endPosition))
			{
				shouldMove = false;
			}
		}

		if (oldArea != Mathf.RoundToInt(curentPosition*4))
		{
			posButtons[oldArea].color = inactiveColor;
			posImages[oldArea].color = inactiveColor;

			oldArea = Mathf.RoundToInt(curentPosition*4);

			posButtons[oldArea].color = activeColor;
			posImages[oldArea].color = activeColor;

			//start the color transition here
			startColor = curentColor;
			endColor = backgroundColors [oldArea];

			// A fade starts only if none is running. Otherwise, resetting the percentage restarts
			// the running coroutine from the current colour toward the new one.
			if (transitionPercentage == 1) 
			{
				StartCoroutine (ChangeBackgroundColor());
			}
			else
			{
				transitionPercentage = 0;
			}
		}
	}

	public void SetNewPosition(float pos)
	{
		endPosition = pos;
		shouldMove = true;
	}

	/// <summary>
	/// Moves the background colour from startColor to endColor over colorTransitionDuration
	/// seconds, one step per frame. When the percentage reaches 1, the fade is idle.
	/// </summary>
	IEnumerator ChangeBackgroundColor()
	{
		transitionPercentage = 0;

		do
		{
			transitionPercentage += Time.deltaTime / colorTransitionDuration;
			if (transitionPercentage > 1)
			{
				transitionPercentage = 1;
			}

			curentColor = Color.Lerp (startColor, endColor, transitionPercentage);
			backgroundImage.color = curentColor;

			yield return new WaitForEndOfFrame();
		}
		while (transitionPercentage < 1);
	}

}
