// LevelEditor (build index 3): the managers' maker, the grid and its cell prefab, the ball palette, the enemies and
// goals panels with their form prefabs, the character choice, and the load/save panel with its overwrite question.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Cell = LevelEditorCellScript.Cell;

namespace Host
{
	/// <summary>
	/// Builds the LevelEditor scene in code, and each component's fields point at objects made in
	/// the same call. Build makes the field, palette, enemies and goals before LevelEditorLoadSave,
	/// because the load/save panel keeps references to all of them.
	/// </summary>
	public static class EditorScene
	{
		// the balls a cell takes: cell type, layer and the chars of that layer
		static readonly (Cell type, int layer, string chars)[] Kinds =
		{
			(Cell.MAIN, 1, "012345EOPQCYXWGKBZDVMN"), (Cell.MAIN, 2, "12"), (Cell.MAIN, 3, "123"), (Cell.MAIN, 4, "1"), (Cell.SIDE, 1, "421")
		};

		/// <summary>A ball's placeholder sprite, the same for the palette and for the cell's switch.</summary>
		static Sprite Look(Cell type, int layer, char c)
		{
			// Index 0 of the layer names is never reached, because the layers in Kinds run from 1
			// to 4; a layer above 4 would throw. SIDE ignores the layer, so (SIDE,1,'4') gives
			// "side_4" and (MAIN,2,'1') gives "grabber_1". Make.Sprite caches by role and size, so
			// both callers get the same Sprite object for one name.
			return Make.Sprite((type == Cell.SIDE ? "side" : new[] { "", "ball", "grabber", "frozen", "jelly" }[layer]) + "_" + c);
		}

		public static void Build()
		{
			Make.Obj("Main Camera").AddComponent<Camera>().tag = "MainCamera";
			// The canvas has no parent and is 1280 by 720. Every panel below is made as its child,
			// which is what lets EditorNames find the palette's balls with
			// GetComponentsInChildren.
			GameObject canvas = Make.UI("Canvas", null, 1280, 720);
			canvas.AddComponent<Canvas>();
			LevelEditorButtons buttons = canvas.AddComponent<LevelEditorButtons>();

			LevelEditorPrepareGameField field = Make.UI("Field", canvas.transform, 680, 600).AddComponent<LevelEditorPrepareGameField>();
			field.premadeCell = CellPrefab();

			LevelEditorChooseBall palette = Make.UI("Palette", canvas.transform, 680, 100).AddComponent<LevelEditorChooseBall>();
			GameObject ball = Make.Image("Ball", palette.transform).gameObject;
			ball.AddComponent<CanvasGroup>();
			ball.AddComponent<LevelEditorBallScript>();
			palette.premadeBall = ball;
			// This gives one entry per char of each kind, in Kinds order: 22 + 2 + 3 + 1 + 3 = 31
			// entries. Each entry's type is the single char as a string.
			palette.ballTypes = Kinds.SelectMany(k => k.chars.Select(c => new LevelEditorBallInfo { cellType = k.type, layer = k.layer, type = c.ToString(), ballPic = Look(k.type, k.layer, c) })).ToArray();
			canvas.AddComponent<EditorNames>().field = field;

			LevelEditorEnemies enemies = Make.UI("Enemies", canvas.transform).AddComponent<LevelEditorEnemies>();
			enemies.premadeEnemyForm = EnemyFormPrefab();
			enemies.enemyHolder = Make.UI("EnemyHolder", enemies.transform).transform;
			// This same Text is handed to the load/save panel further down, so both scripts read
			// and write one counter.
			enemies.numberOfEnemies = Make.Text("EnemyCount", enemies.transform, "0");
			Make.Button("AddEnemy", enemies.transform, enemies, "AddEnemy");

			LevelEditorPrepareGoals goals = Make.UI("Goals", canvas.transform).AddComponent<LevelEditorPrepareGoals>();
			goals.premadeGoalForm = GoalFormPrefab();
			// There are three holders, one per star. Button i is named AddGoal(i+1) but passes i,
			// from 0 to 2, to AddGoal.
			goals.goalHolders = new Transform[3];
			for (int i = 0; i < 3; i++)
			{
				goals.goalHolders[i] = Make.UI("Stars" + (i + 1), goals.transform).transform;
				Make.Button("AddGoal" + (i + 1), goals.transform, goals, "AddGoal", i);
			}

			LevelEditorCharacterSelect select = Make.UI("Characters", canvas.transform).AddComponent<LevelEditorCharacterSelect>();
			// Characters fills select.characterLevels, so it must run before save.characterLevels
			// copies that array further down.
			Characters(select);

			LevelEditorLoadSave save = Make.UI("LoadSave", canvas.transform).AddComponent<LevelEditorLoadSave>();
			save.levelName = Entry("LevelName", save.transform, "");
			save.enemiesScript = enemies;
			save.goals = goals;
			save.gameField = field;
			save.numberOfEnemies = enemies.numberOfEnemies;
			save.levelSkin = Number("Skin", save.transform, buttons);
			save.energyCost = Number("EnergyCost", save.transform, buttons);
			save.goalMoves = Number("Moves", save.transform, buttons);
			// Both camera fields get the same Text object, so a change to one shows in the other.
			save.firstCameraPosition = save.startCameraPosition = Number("Camera", save.transform, buttons);
			save.tutorial = Make.UI("Tutorial", save.transform).AddComponent<Toggle>();
			// There are five chance fields in the colour order listed, and each starts at "20".
			save.ballChance = new[] { "Red", "Green", "Blue", "Yellow", "Violet" }.Select(c => Entry("Chance" + c, save.transform, "20")).ToArray();
			// The order of these names fixes the indices read just below: even indices are the Rnd
			// fields and odd ones the Max fields of each item.
			InputField[] extras = new[] { "RndGem", "MaxGem", "RndKey", "MaxKey", "RndBomb", "MaxBomb", "RndZub", "MaxZub" }.Select(n => Entry(n, save.transform, "0")).ToArray();
			save.rndGem = extras[0]; save.maxGem = extras[1]; save.rndKey = extras[2]; save.maxKey = extras[3];
			save.rndBomb = extras[4]; save.maxBomb = extras[5]; save.rndZub = extras[6]; save.maxZub = extras[7];
			save.characterLevels = select.characterLevels;
			// Each button's name is also the method it calls on the panel, with no argument.
			foreach (string m in new[] { "Load", "Save", "ResetAll" }) Make.Button(m, save.transform, save, m);
			// Run0 to Run3 pass 0 to 3 to Run.
			for (int stars = 0; stars < 4; stars++) Make.Button("Run" + stars, save.transform, save, "Run", stars);
			// The overwrite question, with its Yes and No buttons, lives under its own object so
			// that the panel can show or hide it as a unit.
			save.overwriteScreen = Make.UI("Overwrite", save.transform);
			Make.Text("Question", save.overwriteScreen.transform, "A level with this name exists. Overwrite it?");
			Make.Button("Yes", save.overwriteScreen.transform, save, "Yes");
			Make.Button("No", save.overwriteScreen.transform, save, "No");
		}

		static InputField Entry(string name, Transform parent, string text)
		{
			// This is a 160 by 40 InputField that starts with the given text.
			InputField f = Make.UI(name, parent, 160, 40).AddComponent<InputField>();
			f.text = text;
			return f;
		}

		/// <summary>A number the Plus and Minus buttons change.</summary>
		static Text Number(string name, Transform parent, LevelEditorButtons buttons)
		{
			// The Text starts at "0". Plus and Minus are its children and pass the Text itself as
			// their argument, so one LevelEditorButtons serves every number.
			Text t = Make.Text(name, parent, "0");
			Make.Button("Plus", t.transform, buttons, "PlusButton", t);
			Make.Button("Minus", t.transform, buttons, "MinusButton", t);
			return t;
		}

		/// <summary>Up and Down buttons calling a method with +1 and -1.</summary>
		static void UpDown(Transform parent, Object target, string name, string method)
		{
			// The button names are built from the given name, for example TurnUp and TurnDown.
			Make.Button(name + "Up", parent, target, method, 1);
			Make.Button(name + "Down", parent, target, method, -1);
		}

		static GameObject CellPrefab()
		{
			// The prefab is made as an asset outside the scene, and the grid copies it per cell.
			GameObject g = Make.Prefab("Cell");
			g.AddComponent<RectTransform>().sizeDelta = new Vector2(40, 40);
			g.AddComponent<Image>();
			LevelEditorCellScript cell = g.AddComponent<LevelEditorCellScript>();
			List<Sprite> sprites = new List<Sprite>();
			foreach ((Cell type, int layer, string chars) in Kinds)
				sprites.AddRange(chars.Where(c => c != 'N').Select(c => Look(type, layer, c)));
			cell.usedSprites = sprites.ToArray();
			// This writes into an array LevelEditorCellScript already holds, which needs at least
			// five slots.
			for (int i = 0; i < 5; i++) cell.imgLayers[i] = Make.Image("Layer" + i, g.transform);
			// Only layer 0 starts shown; layers 1 to 4 stay hidden until the cell enables them.
			for (int i = 1; i < 5; i++) cell.imgLayers[i].enabled = false;
			cell.highlightColor = Color.yellow;
			cell.visibleColor = Color.white;
			// This is white with zero alpha, so an image given this colour is drawn fully
			// transparent.
			cell.invisibleColor = new Color(1, 1, 1, 0);
			return g;
		}

		static GameObject EnemyFormPrefab()
		{
			GameObject g = Make.Prefab("EnemyForm");
			g.AddComponent<Image>();
			LevelEditorEnemyForm form = g.AddComponent<LevelEditorEnemyForm>();
			foreach (string n in new[] { "EnemyName", "EnemyID", "EnemyTurn", "AttackStrength", "AttackNumber", "ColorID", "xtra1", "xtra2" })
				Make.Text(n, g.transform);
			// Ending an edit in the energy field calls the form's ChangeEnergy.
			Entry("EnergyInputField", g.transform, "").onEndEdit.AddPersistentListener(form, "ChangeEnergy");
			UpDown(g.transform, form, "EnemyID", "ChangeEnemyID");
			UpDown(g.transform, form, "Turn", "ChangeTurns");
			UpDown(g.transform, form, "AttackStrength", "ChangeStrength");
			UpDown(g.transform, form, "AttackNumber", "ChangeNumber");
			UpDown(g.transform, form, "ColorID", "ChangeImune");
			UpDown(g.transform, form, "xtra1", "ChangeXtra1");
			UpDown(g.transform, form, "xtra2", "ChangeXtra2");
			return g;
		}

		static GameObject GoalFormPrefab()
		{
			GameObject g = Make.Prefab("GoalForm");
			g.AddComponent<Image>();
			LevelEditorGoals goal = g.AddComponent<LevelEditorGoals>();
			// The prefab gets 20 sprites, named goal0 to goal19.
			goal.achivmentSprites = Make.Sprites("goal", 20);
			Make.Image("AchivmentImage", g.transform);
			Make.Text("GoalNumber", g.transform);
			UpDown(g.transform, goal, "ID", "ChangeID");
			UpDown(g.transform, goal, "Number", "ChangeGoalNumber");
			return g;
		}

		/// <summary>A toggle and a level field per character (named as its prefab), in a ToggleGroup per colour.</summary>
		static void Characters(LevelEditorCharacterSelect select)
		{
			// Index 0 is empty so that a colour number read from a file indexes this array
			// directly. colorGroups[0] is never made and stays null.
			string[] colours = { "", "Red", "Green", "Blue", "Yellow", "Purple" };
			select.colorGroups = new ToggleGroup[6];
			for (int c = 1; c < 6; c++)
			{
				select.colorGroups[c] = Make.UI(colours[c], select.transform).AddComponent<ToggleGroup>();
				// With switch-off allowed, every toggle in a colour can be off at once.
				select.colorGroups[c].allowSwitchOff = true;
			}
			List<Toggle> toggles = new List<Toggle>();
			List<InputField> levels = new List<InputField>();
			// The loop reads Character_0.txt, Character_1.txt and so on, and stops at the first
			// missing number, so a gap hides every later file. The path is relative to the working
			// directory, which Game.Boot sets to src/.
			for (int i = 0; File.Exists("Assets/Resources/Characters/Character_" + i + ".txt"); i++)
			{
				// Splitting on '\n' can leave a trailing '\r'. Trim removes it from the name, and
				// int.Parse accepts trailing white space. A file needs at least three lines, and a
				// colour outside 1 to 5 fails, since group 0 is null.
				string[] lines = File.ReadAllText("Assets/Resources/Characters/Character_" + i + ".txt").Split('\n');
				int colour = int.Parse(lines[2]);
				Toggle t = Make.UI(lines[1].Trim(), select.colorGroups[colour].transform).AddComponent<Toggle>();
				t.group = select.colorGroups[colour];
				// For example, colour 3 gives the method UpdateBlue, called with the file's index
				// i.
				t.onValueChanged.AddPersistentListener(select, "Update" + colours[colour], i);
				toggles.Add(t);
				// Each toggle gets its own Level field starting at "1", so toggles[i] and
				// levels[i] belong to the same character file.
				levels.Add(Entry("Level", t.transform, "1"));
			}
			select.characterToggles = toggles.ToArray();
			select.characterLevels = levels.ToArray();
		}
	}

	/// <summary>Names the palette's balls and the grid's cells after what they are ("MAIN1_3", "Cell_4_6" for column 4,
	/// row 6), where Instantiate named them all "(Clone)", so that a command can point at one.</summary>
	public class EditorNames : MonoBehaviour
	{
		public LevelEditorPrepareGameField field;

		/// <summary>
		/// The names are rewritten every frame, after Update, so objects made or changed during
		/// that frame already carry their names.
		/// </summary>
		void LateUpdate()
		{
			foreach (LevelEditorBallScript b in GetComponentsInChildren<LevelEditorBallScript>())
				b.name = b.ballType.ToString() + b.layer + "_" + b.type;
			// The fixed 17 by 15 loop needs cellScripts to be at least that large; empty slots are
			// skipped.
			for (int c = 0; c < 17; c++)
				for (int r = 0; r < 15; r++)
					if (field.cellScripts[c, r] != null) field.cellScripts[c, r].name = "Cell_" + c + "_" + r;
		}
	}
}
