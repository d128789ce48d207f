using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reads and writes the plain-text level file. Load finds every section by a fixed line index, so
/// the lines DoTheSave writes, including each "**" header, must stay in step with those offsets.
/// </summary>
public class LevelEditorLoadSave : MonoBehaviour 
{
	public InputField levelName;					// ime nivoa
	public LevelEditorEnemies enemiesScript;		// skripta betwixt - neprijatelji
	public Text firstCameraPosition;				// početna pozicija igrača
	public Text levelSkin;							// tema levela
	public Text energyCost;							// cena igranja nivoa
	public Toggle tutorial;							// da li nivo ima tutorial
	public InputField[] ballChance;					// verovatnoće za loptice
	public InputField rndGem;						// verovatnoća za gem, key, bomb i zub
	public InputField maxGem;
	public InputField rndKey;
	public InputField maxKey;
	public InputField rndBomb;
	public InputField maxBomb;
	public InputField rndZub;
	public InputField maxZub;
	public Text goalMoves;							// poslednji potez nivoa
	public LevelEditorPrepareGoals goals;			// skripta betwixt - goals	(achivmenti)
	public LevelEditorPrepareGameField gameField;	// skripta betwixt - ploče nivoa
	public Text numberOfEnemies;					// broj neprijatelja
	public Text startCameraPosition;				// početna pozicija kamere
	public GameObject overwriteScreen;				// ekran potvrde za overwrite
	
	private string[] txtLevelData;					// za čuvanje podataka u formatu levela
	
	/// <summary>
	/// With 7, the file has 15 layer-1 rows (2*7+1) and 8 rows for each of layers 2 to 4 (7+1).
	/// Every offset in Load is built from this value.
	/// </summary>
	private int mainCellRow = 7;					// ispisana su zbog čitanja iz teksta, principijelno ne bi trebalo PROMENITI
	private int mainCellCol = 7;

    public InputField[] characterLevels;            // polja u kojima se unosi lvl za pojedine karaktere
   
	void Start()
	{
		overwriteScreen.SetActive(false);			// isključen ekran potvrde za overwrite

		if(ProfileManager.curLevelID != string.Empty)	// ako je u PM upisano ime nivoa, upisuje u polje Input za ime i učitava dati nivo
		{
			levelName.text = ProfileManager.curLevelID;
			Load();
		}
		
	}
	
	public void Load()
	{
		ResetAll();
		string text = string.Empty;
		// The file on disk is tried first, then the Resources copy. A missing asset leaves
		// textAsset null, the catch swallows it, and text stays empty.
		if(System.IO.File.Exists("Assets/Resources/Levels/Level_" + levelName.text + ".txt"))   // ako postoji fajl u folderu u koji se čuvaju nivoi
		{
			StreamReader fromFile = new StreamReader("Assets/Resources/Levels/Level_" + levelName.text + ".txt");	
			text = fromFile.ReadToEnd();
			fromFile.Close();
		}
		else
		{			
			try // u suprotnom čita iz Resources - ako ne postoji, pada u catch
			{
				TextAsset textAsset = Resources.Load("Levels/Level_" + levelName.text) as TextAsset;
				text = textAsset.text;	// access to raw data from Resources folder and file type '.txt'
			}
			catch{}			// just prevents crashing
		}			
		
		if(text == string.Empty)	// nije pronađen fajl za nivoe sa datim imenom, izbriši polje za ime nivoa
			levelName.text = string.Empty;

		else	// u slučaju da je pronađen fajl za dato ime nivoa, učitava nivo
		{
			// Line map for n enemies: 1 skin/tutorial/cost, 3-17 layer 1, 19-26 layer 2, 28-35
			// layer 3, 37-44 layer 4, 46 ball chances, 48 gem/key/bomb/zub, 50 count, 52 camera,
			// 53 to 52+n enemies, 54+n last move, 56+n to 58+n goals.
			txtLevelData = text.Split('\n');
			byte enem = byte.Parse(txtLevelData[5*mainCellRow + 15]);	// broj neprijatelja
			firstCameraPosition.text = txtLevelData[5*mainCellRow + 17];
			for(int i = 0; i < enem; i++)
			{
				string[] tempStr = txtLevelData[5*mainCellRow + 18 + i].Split(',');
				try
				{
					// A malformed enemy line is skipped, so fewer forms than the stored count can
					// appear.
					enemiesScript.AddEnemy(int.Parse(tempStr[0]), int.Parse(tempStr[1]), int.Parse(tempStr[2]), int.Parse(tempStr[3]), int.Parse(tempStr[4]), int.Parse(tempStr[5]), int.Parse(tempStr[6]), int.Parse(tempStr[7]));
				}
				catch{	Debug.Log("nije lepo ucitao neprijatelje");	}	// format: ID,Health,EnemyTurn,AttackStrength,AttackNumber,ColorID,xtra1,xtra2
			}
			
			string[] tempArr = new string[2];						// za razdvajanje thema,tutoriala i cene
			tempArr = txtLevelData[1].Split(',');
			levelSkin.text = tempArr[0];
			// Only the exact string "1" turns the tutorial on.
			tutorial.isOn = tempArr[1] == "1";
			energyCost.text = tempArr[2];

			tempArr = txtLevelData[5*mainCellRow + 11].Split(',');	// verovatnoće za lopice
			// Values missing from the end of the line become "0".
			for(int i = 0; i < 5; i++)
			{
				try{ ballChance[i].text = tempArr[i]; }
				catch{ ballChance[i].text = "0"; }	// not found, set to default value
			}
			
			tempArr = txtLevelData[5*mainCellRow + 13].Split(',');	// verovatnoće za gem, key bomb, zub
			// Fields are assigned in order, so a short line fills the leading fields and leaves
			// the rest at their previous values.
			try
			{
				rndGem.text = tempArr[0];
				maxGem.text = tempArr[1];
				rndKey.text = tempArr[2];
				maxKey.text = tempArr[3];
				rndBomb.text = tempArr[4];
				maxBomb.text = tempArr[5];
				rndZub.text = tempArr[6];
				maxZub.text = tempArr[7];
			}
			catch{	Debug.Log("Nije ucitao dobro verovatnoce za GEM, KEY...");	}
	
			goalMoves.text = txtLevelData[5*mainCellRow + enem+19];	// zadnji potez nivoa

			//	podaci o goals (achivmentimaa)
		
			for(int y = 0; y < 3; y++)	// po jedan red za svaki broj zvezdica
			{
				tempArr = txtLevelData[5*mainCellRow + enem+21 + y].Split(',');		
				
				// Goals are stored as ID,count pairs, and an odd trailing token is ignored.
				// "2,5,3,1" gives two goals, and an empty line gives none.
				for(int i = 0; i < tempArr.Length/2; i++)	// tempArr.Length/2 => number of goals
					goals.AddGoal(y, int.Parse(tempArr[2*i]), int.Parse(tempArr[2*i + 1]));		
			}				// end of goals
			
			for(int ro = 0; ro < mainCellRow + 1; ro++)				// outer for loop with main cell row index
			{
				int rowMainCellArr = 2*ro;
				for(int ce = 0; ce < mainCellCol + 2; ce++)				// inner loop with columns index
				{
							
					int colMainCellArr = 2*ce;
					char charL1 = txtLevelData[3 + rowMainCellArr][colMainCellArr];
					char charL2 = txtLevelData[5 + 2*mainCellRow + ro][ce];
					char charL3 = txtLevelData[7 + 3*mainCellRow + ro][ce];
					char charL4 = txtLevelData[9 + 4*mainCellRow + ro][ce];
					gameField.cellScripts[colMainCellArr, rowMainCellArr].ChangeCell(charL1, charL2, charL3, charL4);
				}
			}
				
				//	na ploče dodaj i pomoćne ćelije - stranice
			for(int ro = 0; ro < 2*mainCellRow; ro++)
			{
				// Side cells are the mixed-parity positions. Row 0 visits columns 1,3..15 and row
				// 1 visits 2,4..14. They carry only layer 1, so the other layers get '0'.
				for(int ce = 1 + ro%2; ce < 2*mainCellCol + 2; ce += 2)	// conditional increment (if odd go to even - and vice versa)
				{													// inicijalizacija na 1  ili 2 je neophodna sa ovim inkrementom (1+1)
					char charL1 = txtLevelData[ro+3][ce];
					gameField.cellScripts[ce, ro].ChangeCell(charL1, '0', '0', '0');
				}
			}

		}
	}
	
	public void ResetAll()
	{
		gameField.ResetAll();		// prepare game field script
		goals.ResetAll();			// prepare goals script
		enemiesScript.ResetAll();	// prepare enemies
	}
	
	public void Run(int stars)
	{
		if(levelName.text != string.Empty)
		{
            // Slots 1 to 5 match the colour slots of LevelEditorCharacterSelect. A level text that
            // does not parse keeps the stored level.
            for (int i = 1; i < 6; i++)
            {
                int lvl;
                if (ProfileManager.usedChars[i] > -1 && int.TryParse(characterLevels[ProfileManager.usedChars[i]].text, out lvl))            // ako je nešto čekirano, postaviti lvl
                {
                    ProfileManager.characters[ProfileManager.usedChars[i]].charLvl = lvl;                
                }
            }
            ProfileManager.SaveCharacters();

            ProfileManager.curLevelID = levelName.text;						// set the parameters in ProfileManager before starting the level
			ProfileManager.starsNumber = (byte)stars;
			ProfileManager.bonusEnabled = true;
			ProfileManager.previousScene = "LevelEditor";

			Application.LoadLevel("GameScene");
		}
	}
	
	public void Save()
	{
		// An existing file first shows the confirmation screen. Yes or No there finishes or drops
		// the save.
		if(System.IO.File.Exists("Assets/Resources/Levels/Level_" + levelName.text + ".txt"))		// if file with that name exists, show the overwrite screen
		{
			overwriteScreen.SetActive(true);
		}
		else	// in case there is no file named the same, just do the save
			DoTheSave();
	}
	
	public void Yes()		// metoda koju poziva ekran potvrde za overwrite
	{
		overwriteScreen.SetActive(false);	// disable overwrite screen
		
		System.IO.File.Delete("Assets/Resources/Levels/Level_" + levelName.text + ".txt");
		DoTheSave();
	}
	
	public void No()
	{
		overwriteScreen.SetActive(false);	// disable overwrite screen
	}
	
	private void DoTheSave()
	{
		// false opens for overwrite, so the whole file is replaced.
		StreamWriter toFile = new StreamWriter("Assets/Resources/Levels/Level_" + levelName.text + ".txt", false);
		toFile.Write("**skin, tutorial, APcost\n");
		string temp = "0";
		if(tutorial.isOn)	temp = "1";
		toFile.Write(levelSkin.text + "," + temp + "," + energyCost.text + "\n");
		toFile.Write("**layer1 (loptice, environment...)\n");
		for(int a = 0; a < 15; a++)		// 15 = 2 * MainCellRow + 1
			toFile.Write(gameField.ReturnAllCellsForSave(a) + "\n");
		toFile.Write("**layer2 (grabber,powerup)\n");
		// Only even grid rows are written for layers 2 to 4, 8 lines each, matching the
		// mainCellRow+1 rows Load reads.
		for(int a = 0; a < 15; a+=2)		// 15 = 2 * MainCellRow + 1
			toFile.Write(gameField.ReturnMainCellsForSave(a,2) + "\n");
		toFile.Write("**layer3 (frozen)\n");
		for(int a = 0; a < 15; a+=2)		// 15 = 2 * MainCellRow + 1
			toFile.Write(gameField.ReturnMainCellsForSave(a,3) + "\n");
		toFile.Write("**layer4 (jelly hide)\n");
		for(int a = 0; a < 15; a+=2)		// 15 = 2 * MainCellRow + 1
			toFile.Write(gameField.ReturnMainCellsForSave(a,4) + "\n");

		toFile.Write("**podaci o verovatnocama za loptice, 0 ako se ne pojavljuje (RED , GREEN , BLUE , YELLOW , VIOLET)\n");
		toFile.Write(ballChance[0].text + "," + ballChance[1].text + "," + ballChance[2].text + "," + ballChance[3].text + "," + ballChance[4].text + "\n");

		toFile.Write("**podaci o verovatnocama i max. broju za GEM , KEY , BOMB , ZUB (float za verovatnocu, byte za maxBr) (rndGem, maxGem, rndKey, maxKey, rndBomb, maxBomb, rndZub, maxZub)\n");
		toFile.Write(rndGem.text + "," + maxGem.text + "," + rndKey.text + "," + maxKey.text + "," + rndBomb.text + "," + maxBomb.text + "," + rndZub.text + "," + maxZub.text + "\n");
		
		toFile.Write("**broj neprijatelja u nivou\n");
		toFile.Write(numberOfEnemies.text + "\n");
		// Enemies are written by sibling index 0 to count-1, so their line order is the on-screen
		// order.
		int brojNeprijatelja = int.Parse(numberOfEnemies.text);
		
		toFile.Write("**podaci o neprijateljima i kameri: prvo jedan xtra1 a onda (ID,Health,EnemyTurn,AttackStrength,AttackNumber,ColorID,xtra1,xtra2)\n");
		toFile.Write(startCameraPosition.text + "\n");
		for(int i = 0; i < brojNeprijatelja; i++)
		{
			toFile.Write(enemiesScript.ReturnEnemyForSave(i) + "\n");
		}
		
		toFile.Write("**podatak o broju poteza posle kog nivo treba da se zavrsi\n");
		toFile.Write(goalMoves.text + "\n");

		toFile.Write("**podaci o prirodi i broju potrebnih achivmenta za prelazak nivoa (prvi red za 1zvezdicu, drugi za 2, treci za 3 zvezdice) (ne mora da ih bude isto)\n");
		toFile.Write(goals.ReturnGoalsForSave(0) + "\n");
		toFile.Write(goals.ReturnGoalsForSave(1) + "\n");
		toFile.Write(goals.ReturnGoalsForSave(2) + "\n");
														// TUTORIAL COORDS
		toFile.Write("**koordinate tutorial celija x1,y1,x2,y2,...\n");
		toFile.Close();
	}
	
}
