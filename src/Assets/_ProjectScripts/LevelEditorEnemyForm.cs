/*
 * Backs one enemy entry in the level editor. It keeps eight integer parameters in public fields,
 * copies them into the form's child UI elements after every change, and turns them into one
 * comma-separated line for saving. The parameterised Initialise sets the fields and then calls the
 * parameterless one, which finds the children by path the first time and rewrites all texts. The
 * button handlers change a value by a delta, clamp or wrap it, then refresh the texts. While the
 * pointer is over the form, the arrow keys move it among its siblings and Delete removes it; that
 * sibling order is the order enemies are saved in.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems; 

public class LevelEditorEnemyForm :  MonoBehaviour , IPointerEnterHandler , IPointerExitHandler
{
	public int enemyID;							// pubic promenljive služe za "pamćenje" sadržaja
	public int enemyEnergy;
	public int enemyTurns;
	public int enemyStrength;
	public int enemyNumber;
	public int enemyImune;
    public int enemyXtra1;
    public int enemyXtra2;
    
	private Text txtName;						// privatni objekti služe za menjanje sadržaja u UI
	private Text txtID;
	private InputField txtEnergy;
	private Text txtTurns;
	private Text txtStrength;
	private Text txtNumber;
	private Text txtImmune;
    private Text txtXtra1;
    private Text txtXtra2;
    private Button btnTurnsUp;
	private Button btnTurnsDn;
	private Button btnStrUp;
	private Button btnStrDn;
	private Button btnNoUp;
	private Button btnNoDn;
	private Button btnImuneUp;
	private Button btnImuneDn;
	private bool pointerInside;					// da li je pointer iznad UI elementa - da bi znao od kog gameObjekta hvata input	
	private Color imgColor;						// za promenu boje pozadine

	public void Initialise()							// inicijalizacija imena na osnovu nađenih objekata
	{
		// Only txtName is checked, so all the lookups below run once, on the first call.
		if(txtName == null)
		{	
			// The path is built from this object's name, so the name must be unique and set before
			// this call; LevelEditorEnemies renames each form to enemyForm_N before it calls
			// Initialise.
			txtName = GameObject.Find(this.gameObject.name + "/EnemyName").GetComponent<Text>();
			txtID = GameObject.Find(this.gameObject.name + "/EnemyID").GetComponent<Text>();
			txtEnergy = GameObject.Find(this.gameObject.name + "/EnergyInputField").GetComponent<InputField>();
			txtTurns = GameObject.Find(this.gameObject.name + "/EnemyTurn").GetComponent<Text>();
			txtStrength = GameObject.Find(this.gameObject.name + "/AttackStrength").GetComponent<Text>();
			txtNumber = GameObject.Find(this.gameObject.name + "/AttackNumber").GetComponent<Text>();
			txtImmune = GameObject.Find(this.gameObject.name + "/ColorID").GetComponent<Text>();
            txtXtra1 = GameObject.Find(this.gameObject.name + "/xtra1").GetComponent<Text>();
            txtXtra2 = GameObject.Find(this.gameObject.name + "/xtra2").GetComponent<Text>();
            btnTurnsUp = GameObject.Find(this.gameObject.name + "/TurnUp").GetComponent<Button>();
			btnTurnsDn = GameObject.Find(this.gameObject.name + "/TurnDown").GetComponent<Button>();
			btnStrUp = GameObject.Find(this.gameObject.name + "/AttackStrengthUp").GetComponent<Button>();
			btnStrDn = GameObject.Find(this.gameObject.name + "/AttackStrengthDown").GetComponent<Button>();
			btnNoUp = GameObject.Find(this.gameObject.name + "/AttackNumberUp").GetComponent<Button>();
			btnNoDn = GameObject.Find(this.gameObject.name + "/AttackNumberDown").GetComponent<Button>();
		}
		txtName.text = EnemyNameGenerator(enemyID);
		txtID.text = enemyID.ToString();
		txtEnergy.text = enemyEnergy.ToString();
		txtTurns.text = enemyTurns.ToString();
		txtStrength.text = enemyStrength.ToString();
		txtNumber.text = enemyNumber.ToString();
		txtImmune.text = enemyImune.ToString();
        txtXtra1.text = enemyXtra1.ToString();
        txtXtra2.text = enemyXtra2.ToString();
	}

	public void Initialise(int id, int energy, int turns, int str, int num, int imun, int xt1, int xt2) // public inicijalizacija sa parametrima
	{
		enemyID = id;
		enemyEnergy = energy;
		enemyTurns = turns;
		enemyStrength = str;
		enemyNumber = num;
		enemyImune = imun;
        enemyXtra1 = xt1;
        enemyXtra2 = xt2;
        Initialise();
	}
	
	public void ChangeEnemyID(int dif)		// zove se iz buttona
	{
		enemyID += dif;
		// Wraps to 1 in both directions: 6 + 1 = 7 becomes 1, and 1 - 1 = 0 also becomes 1, not 6.
		if (enemyID > 6 || enemyID < 1)     // ovde se mozda pojavi greška ukoliko se pojavi novi tip neprijatelja
			enemyID = 1;
        // Types 1 and 2 also force turns, strength and number back to 1. The other branches only
        // lock or unlock buttons and leave the values as they are.
        if (enemyID == 1 || enemyID == 2)       // vezano za prirodu neprijatelja, zavisi od tipa da li ima pravo da napada, stvara nove neprijatelje ili tip Immune
        {
            enemyTurns = 1;
            enemyStrength = 1;
            enemyNumber = 1;
            btnTurnsUp.interactable = false;
            btnTurnsDn.interactable = false;
            btnStrUp.interactable = false;
            btnStrDn.interactable = false;
            btnNoUp.interactable = false;
            btnNoDn.interactable = false;
        }
        else if (enemyID == 3 || enemyID ==  5)
        {
            btnTurnsUp.interactable = true;
            btnTurnsDn.interactable = true;
            btnStrUp.interactable = false;
            btnStrDn.interactable = false;
            btnNoUp.interactable = true;
            btnNoDn.interactable = true;
        }
        else if(enemyID == 4)
        {
            btnTurnsUp.interactable = true;
            btnTurnsDn.interactable = true;
            btnStrUp.interactable = true;
            btnStrDn.interactable = true;
            btnNoUp.interactable = true;
            btnNoDn.interactable = true;
        }
        else if(enemyID == 6)
        {
            btnTurnsUp.interactable = true;
            btnTurnsDn.interactable = true;
            btnStrUp.interactable = false;
            btnStrDn.interactable = false;
            btnNoUp.interactable = false;
            btnNoDn.interactable = false;
        }
		
        Initialise();
	}
	
	/// <summary>
	/// Text that isn't an integer leaves enemyEnergy unchanged. There is no Initialise call here,
	/// so the input field keeps what was typed.
	/// </summary>
	public void ChangeEnergy(string text)
	{
		int energy;
		if(int.TryParse(text, out energy))
			enemyEnergy = energy;
	}
	
	public void ChangeTurns(int dif)
	{
		enemyTurns += dif;
		if(enemyTurns < 1)
			enemyTurns = 1;
		Initialise();
	}
	
	public void ChangeStrength(int dif)
	{
		enemyStrength += dif;
		// Stays in 1..3 by resetting to 1: 3 + 1 = 4 becomes 1, and 1 - 1 = 0 becomes 1.
		if(enemyStrength < 1 || enemyStrength > 3)
			enemyStrength = 1;
		Initialise();
	}
	
	public void ChangeNumber(int dif)
	{
		enemyNumber += dif;
		if(enemyNumber < 1)
				enemyNumber = 1;
		Initialise();
	}

	public void ChangeImune(int dif)
	{
		enemyImune += dif;
		// Allowed range is 0..5, and anything outside resets to 0: 5 + 1 becomes 0, and 0 - 1
		// becomes 0.
		if(enemyImune < 0 || enemyImune > 5)
			enemyImune = 0;
		Initialise();
	}    

    public void ChangeXtra1(int dif)
    {
        enemyXtra1 += dif;
        if(enemyXtra1 < 0)
            enemyXtra1 = 0;
        Initialise();
    }

    public void ChangeXtra2(int dif)
    {
        enemyXtra2 += dif;
        if(enemyXtra2 < 0)
            enemyXtra2 = 0;
        Initialise();
    }

    /// <summary>
    /// Any id outside 1..6, including 0, gives "Greska".
    /// </summary>
    private string EnemyNameGenerator(int id)       // generisanje imena
	{
		switch(id)		// ovde se mozda pojavi greška ukoliko se pojavi novi tip neprijatelja
		{
            case 0: return "Greska";
            case 1:	return "Normal"; 
			case 2: return "Immune";
			case 3:	return "Zub thrower";
			case 4:	return "Slime thrower";
            case 5: return "Mob thrower";
            case 6: return "Stumper";			
            default: return "Greska";
		}
	}
	
	public void OnPointerEnter(PointerEventData pointerData)		// event handling za detekciju da li je miš/prst iznad odeređenog gameObject-a
	{
		// Ignored during a drag, so dragging over other forms neither highlights them nor moves
		// keyboard focus to them.
		if(!pointerData.dragging)
		{	
			pointerInside = true;
			imgColor = this.GetComponent<Image>().color;
			imgColor.a = 0.7f;
			this.GetComponent<Image>().color = imgColor;		
		}
	}
	
	/// <summary>
	/// Reuses the colour saved on enter and changes only its alpha, so the RGB comes from the enter
	/// event.
	/// </summary>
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
			// GetKeyUp fires once per key release. The else-if chain handles at most one of the
			// three keys per frame.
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
				// Clamps to the last child, so pressing Down on the bottom form leaves it where it
				// is.
				if(idx > transform.parent.childCount - 1)	idx = transform.parent.childCount - 1;
				transform.SetSiblingIndex(idx);	
			}
			else if(Input.GetKeyUp(KeyCode.Delete))	// za brisanje formulara neprijatelja
				Destroy(this.gameObject);			// delete 127

		}
	}	
	
	public string ReturnInfo()
	{
		// The field order here must match the order LevelEditorLoadSave parses: ID, energy, turns,
		// strength, number, colour/immune, xtra1, xtra2.
		return string.Format("{0},{1},{2},{3},{4},{5},{6},{7}", enemyID, enemyEnergy, enemyTurns, enemyStrength, enemyNumber, enemyImune, enemyXtra1, enemyXtra2);
	}
}
