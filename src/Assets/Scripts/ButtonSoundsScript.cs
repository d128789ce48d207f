/*
 * Plays the sound effect at buttonDownSoundIndex on pointer press, or on a full click when onClick
 * is set. A negative index plays nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonSoundsScript : MonoBehaviour, IPointerClickHandler, IPointerDownHandler
{
	public bool onClick;
	public int buttonDownSoundIndex = -1;


	public void OnPointerDown(PointerEventData data) 
	{
		if (!onClick && buttonDownSoundIndex > -1)
		{
			AudioCenter.instance.PlaySFX(buttonDownSoundIndex);
		}
	}
	
	public void OnPointerClick(PointerEventData data)
	{
		if (onClick && buttonDownSoundIndex > -1)
		{
			AudioCenter.instance.PlaySFX(buttonDownSoundIndex);
		}
	}
}
