using UnityEngine;

[System.Serializable]
public class LevelEditorBallInfo
{
	public Sprite ballPic;						// slika kuglice
	public LevelEditorCellScript.Cell cellType;// tip ćelije u koju se kuglice postavljaju	
	public int layer;							// sloj u koji se kuglica dodaje
	public string type;							// tip kuglice
}
