using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems; 

/// <summary>
/// One goal entry. It has the same hover highlight and arrow/Delete handling as the enemy forms.
/// </summary>
public class LevelEditorGoals :  MonoBehaviour , IPointerEnterHandler , IPointerExitHandler
{
	public int achivmentID;						// promenljive za čuvanje achivmenta, pubic ih je zgodno čuvati
	public int goalNumber;
	public Sprite[] achivmentSprites;			// slike za dato polje
	private Image achivmentPicture;				// polje sa slikom na UI
	private Text txtNumber;						// text na UI
	private bool pointerInside;					// da li je pointer iznad UI elementa - da bi znao od kog gameObjekta svara input
	private Color imgColor;						// za promenu boje pozadine

	void Awake () 
	{	
		// Children are found by path from this object's name, so that name must resolve uniquely
		// when Awake runs.
		achivmentPicture = GameObject.Find(this.gameObject.name + "/AchivmentImage").GetComponent<Image>();
		txtNumber = GameObject.Find(this.gameObject.name + "/GoalNumber").GetComponent<Text>();
	}
	
	public void ChangeID(int dif)
	{
		achivmentID += dif;
		// Out of range either way wraps to 0. For example, the last index + 1 and 0 - 1 both give
		// 0. At least one sprite is required.
		if(achivmentID < 0 || achivmentID >= achivmentSprites.Length)
			achivmentID = 0;
		achivmentPicture.sprite = achivmentSprites[achivmentID];
	}
	
	public void ChangeGoalNumber(int dif)
	{
		goalNumber += dif;
		// The goal count has a floor of 1 and no upper bound.
		if(goalNumber < 1)
			goalNumber = 1;
		txtNumber.text = goalNumber.ToString();
	}
	
	public void Initialise(int ID, int num)
	{
		achivmentID = ID;
		goalNumber = num;
		// Stepping by 0 applies the same range rules and UI refresh to loaded values.
		this.ChangeID(0);
		this.ChangeGoalNumber(0);
	}
	
	public void OnPointerEnter(PointerEventData pointerData)		// event handling za detekciju da li je miš/prst iznad odeređenog gameObject-a
	{
		if(!pointerData.dragging)
		{	
			pointerInside = true;
			imgColor = this.GetComponent<Image>().color;
			imgColor.a = 0.7f;
			this.GetComponent<Image>().color = imgColor;		
		}
	}
	
	public void OnPointerExit(PointerEventData pointerData)
	{
		if(!pointerData.dragging)
		{	
			pointerInside = false;
			imgColor.a = 0.3f;
			this.GetComponent<Image>().color = imgColor;
		}
	}
	
	void Update()			// za pozicioniranje formulara
	{
		if(pointerInside)	// kada je pointer iznad odeređenog formulara
		{
			if(Input.GetKeyUp(KeyCode.UpArrow))
			{
				int idx = transform.GetSiblingIndex();	// uzima index na hijerarhiji ovog gameObject-a
				idx--;
				if(idx < 0)	idx = 0;	// ne može da označi manjim indexom od 0
				transform.SetSiblingIndex(idx);
			}
			else if(Input.GetKeyUp(KeyCode.DownArrow))
			{
				int idx = transform.GetSiblingIndex();
				idx++;
				if(idx > transform.parent.childCount - 1)	idx = transform.parent.childCount - 1;
				transform.SetSiblingIndex(idx);	
			}
			else if(Input.GetKeyUp(KeyCode.Delete))	// za brisanje formulara cilja
				Destroy(this.gameObject);			// delete 127

		}
	}	
}
