/*
 * Draggable palette ball for the level editor. It follows the pointer while dragged, springs back
 * afterwards and carries the cell type, layer, type string and sprite that drop targets read.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelEditorBallScript : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private Vector3 startPosition;


    [HideInInspector]
    public LevelEditorCellScript.Cell ballType;
    [HideInInspector]
    public int layer;
    [HideInInspector]
    public string type;
    [HideInInspector]
    public Sprite ballSprite;


	public void OnBeginDrag(PointerEventData eventData)
	{
		startPosition = transform.position;
		// Turning off raycast blocking lets the cell under the pointer receive the drop instead of
		// this ball.
		GetComponent<CanvasGroup>().blocksRaycasts = false;
	}

	public void OnDrag(PointerEventData eventData)
	{
		transform.position = eventData.position;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		transform.position = startPosition;
		GetComponent<CanvasGroup>().blocksRaycasts = true;
	}


    public void InitialiseBall(LevelEditorBallInfo info)
    {
        layer = info.layer;
        type = info.type;
        ballType = info.cellType;
        ballSprite = info.ballPic;

        GetComponent<Image>().sprite = ballSprite;
    }
}
