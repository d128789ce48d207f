using UnityEngine;

public class LevelEditorPrepareGameField : MonoBehaviour {
	public GameObject premadeCell;			// premade cell for instantiation
	public float padding;					// padding between cells - constant for whole game!!
	
	private int matrixRow;
	private int matrixCol;

	public LevelEditorCellScript[,] cellScripts;		// array sa scriptama za celije

	void Awake()		// instatiation in scene -> need to be at the definite position
	{
		PopulateField();
	}
	
	/// <summary>
	/// Builds a 17x15 grid indexed [col, row]. Odd/odd slots stay null, even/even slots are square
	/// main or edge cells, and the rest are thin sides. For example, (0,0) is edge, (1,0) is a side
	/// and (1,1) is null.
	/// </summary>
	void PopulateField()	// no need for input parameters (for now)
	{	
		matrixRow = 15;		//	15	-	change number of rows here
		matrixCol = 17;		//	17	-	change number of columns here
		cellScripts = new LevelEditorCellScript[matrixCol, matrixRow];
		float sideLength = premadeCell.GetComponent<RectTransform>().rect.width;
		for(int row = 0; row < matrixRow; row++)
		{
			for(int col =  0; col < matrixCol; col++)
			{
				if(row % 2 != 1 || col % 2 != 1)	// zbog preklapanja strana ćelija
				{
					GameObject tgo = Instantiate(premadeCell);	// nova premadeCell na definisanoj poziciji
					tgo.transform.SetParent(this.transform);
					tgo.transform.localScale = Vector3.one;
					// x centres the grid: col 0 sits at -4 sides, each column adds half a side,
					// and col 16 reaches +4. y goes down half a side per row.
					Vector2 position = new Vector2((-0.25f*(matrixCol-1)+col/2f)*sideLength, (float)(-1)*(row/2f)*sideLength);
					RectTransform curTransform = tgo.GetComponent<RectTransform>();		// simplification of coding
					curTransform.sizeDelta = Vector2.zero;								// because it is parented (unit measurement)
					curTransform.anchoredPosition = Vector2.zero;
					curTransform.localPosition = new Vector3(position.x + curTransform.pivot.x*curTransform.rect.width, position.y - (1-curTransform.pivot.y)*curTransform.rect.height, curTransform.localPosition.z);
					cellScripts[col, row] = tgo.GetComponent<LevelEditorCellScript>();	// instatiated and placed -> set the coords and type
					if(row%2 == 0 && col%2 == 0)
					{
						curTransform.sizeDelta = new Vector2(sideLength, sideLength);		// corrected
						// Row 0 is not an edge, so the top row stays MAIN apart from its two
						// corners.
						if(col == 0 || row == matrixRow-1 || col == matrixCol-1)	// left, bottom or right edge
							cellScripts[col, row].typeOfCell = LevelEditorCellScript.Cell.EDGE;
						else
							cellScripts[col, row].typeOfCell = LevelEditorCellScript.Cell.MAIN;
											
						tgo.transform.SetSiblingIndex(0);	//	da podloga bude na dnu hierarhije (iliti prva slika)					
					}
					else	// field between cells - whole number divided by two
					{
						curTransform.sizeDelta = new Vector2(sideLength, sideLength/4);		// corrected
						cellScripts[col, row].typeOfCell = LevelEditorCellScript.Cell.SIDE;
						if(row%2 == 0 && col%2 == 1)	//	stranica između dve ćelije u istom redu
							curTransform.Rotate(0,0,-90);
						cellScripts[col, row].ValidateDrop();
					}				
				}
			}
		}
	}	
	
	public void ResetAll()
	{
		// Destroy is deferred, so old cells linger for a frame while new ones are added.
		// cellScripts is replaced at once.
		foreach(Transform child in transform)		// remove earlier children
		{
			Destroy(child.gameObject);
		}
		PopulateField();
	}
	
	public string ReturnAllCellsForSave(int row)
	{
		string line = string.Empty;
		for(int i = 0; i < matrixCol; i++)
		{
			// Null slots write '.', so every layer-1 line has 17 characters and keeps column
			// positions.
			if(cellScripts[i, row] != null)
				line += cellScripts[i, row].layers[1].ToString();
			else	line += ".";
		}
		
		return line;
	}
	
	public string ReturnMainCellsForSave(int row, int layer)
	{
		string line = string.Empty;
		// Every other column gives 9 characters per line, one per even column.
		for(int i = 0; i < matrixCol; i+=2)								// no 2 =>> col += 2
		{
			if(cellScripts[i, row] != null)
				line += cellScripts[i, row].layers[layer].ToString();
			else	line += "0";
		}
		return line;
	}
}
