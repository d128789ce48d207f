// The level editor: a level painted, with enemies, goals and characters, saved, loaded back and run; then the rules
// it rests on: which ball a cell takes, the side and edge cells' rules, the overwrite question. Each test works in
// a copy of the project's data (ProjectCopy), since the editor saves into Assets/Resources/Levels/.
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class EditorTests
	{
		/// <summary>A temp project root: src/Game.csproj and a copy of src/Assets/Resources with a Levels folder. It is the
		/// working folder while it lives, so Game.Boot takes it for the repository and sets the work folder to its src/.</summary>
		sealed class ProjectCopy : IDisposable
		{
			/// <summary>
			/// A new GUID per instance gives every test its own folder, so one test's saved levels
			/// never meet another's.
			/// </summary>
			readonly string root = Path.Combine(Path.GetTempPath(), "chainmatch-editor-" + Guid.NewGuid().ToString("N"));
			/// <summary>
			/// The working folder at construction time, which Dispose restores.
			/// </summary>
			readonly string back = Environment.CurrentDirectory;

			public ProjectCopy()
			{
				string from = Path.Combine(Host.Game.RepositoryRoot(), "src", "Assets", "Resources");
				string to = Path.Combine(root, "src", "Assets", "Resources");
				// The Levels folder is created even when the source has none, so the editor can
				// save into it.
				Directory.CreateDirectory(Path.Combine(to, "Levels"));
				foreach (string f in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
				{
					// File.Copy does not create missing folders, so each file's subfolder is
					// created before it is copied.
					Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(to, Path.GetRelativePath(from, f))));
					File.Copy(f, Path.Combine(to, Path.GetRelativePath(from, f)));
				}
				File.WriteAllText(Path.Combine(root, "src", "Game.csproj"), "");
				// Changes the process's current directory, so relative paths such as the one in
				// Level and Assets/Resources lookups resolve under the copy from here on.
				Environment.CurrentDirectory = root;
			}

			/// <summary>
			/// The old folder is restored before the recursive delete, so the process is no longer
			/// working inside the folder being removed.
			/// </summary>
			public void Dispose() { Environment.CurrentDirectory = back; Directory.Delete(root, true); }
		}

		/// <summary>
		/// A relative path, so it reads the copy that ProjectCopy made the current directory.
		/// </summary>
		static string Level(string name) { return File.ReadAllText("Assets/Resources/Levels/Level_" + name + ".txt"); }

		/// <summary>A cell's layers 1..4, e.g. "3020".</summary>
		static string Layers(string cell) { return new string(TestGame.Find("Field/" + cell).GetComponent<LevelEditorCellScript>().layers, 1, 4); }

		[Fact]
		public void PaintedLevelWithEnemiesAndGoalsIsSavedLoadedBackAndRun()
		{
			// The inner using is disposed first, so the copy is removed and the folder restored
			// before the game is.
			using (TestGame game = new TestGame())
			using (new ProjectCopy())
			{
				// The editor starts only after ProjectCopy has moved the working folder, so it
				// boots against the copy.
				game.Start("LevelEditor");
				// Three enemies are added; the first gets ID 4, turn 2, strength 2, number 2 and
				// energy 2500 and is moved below the second, the third is moved up, and the second
				// is deleted, which leaves two.
				game.Run("set LoadSave/LevelName InputField.text ed",
					"drop Palette/MAIN1_3 Field/Cell_4_6", "drop Palette/MAIN3_2 Field/Cell_4_6", "drop Palette/SIDE1_4 Field/Cell_5_6",
					"hover Field/Cell_6_6", "key Alpha2", "key F", "unhover Field/Cell_6_6",
					"click Enemies/AddEnemy", "click Enemies/AddEnemy", "click Enemies/AddEnemy",
					"click enemyForm_1/EnemyIDUp", "click enemyForm_1/EnemyIDUp", "click enemyForm_1/EnemyIDUp", "click enemyForm_1/TurnUp",
					"click enemyForm_1/AttackStrengthUp", "click enemyForm_1/AttackNumberUp", "set enemyForm_1/EnergyInputField InputField.text 2500",
					"hover enemyForm_1", "key DownArrow", "unhover enemyForm_1", "hover enemyForm_3", "key UpArrow", "unhover enemyForm_3",
					"hover enemyForm_2", "key Delete",
					"click Goals/AddGoal1", "click goalForm_1/IDUp", "click goalForm_1/NumberUp", "click goalForm_1/NumberUp",
					"click Goals/AddGoal2", "hover goalForm_2", "key Delete",
					"click Goals/AddGoal3", "click Goals/AddGoal3", "click goalForm_4/IDUp", "hover goalForm_4", "key UpArrow", "unhover goalForm_4",
					"click Characters/Red/Fox", "set Characters/Red/Fox/Level InputField.text 3",
					"click LoadSave/Moves/Plus", "click LoadSave/Moves/Plus", "click LoadSave/Camera/Plus", "click LoadSave/Save");
				Assert.Equal("2", TestGame.Find("Enemies/EnemyCount").GetComponent<UnityEngine.UI.Text>().text);
				string[] saved = Level("ed").Split('\n');
				Assert.Equal("N0N03420N0N0N0N0N", saved[9]);
				Assert.Equal("002100000", saved[31]);
				// The default enemy comes first and the edited one second, because the edited form
				// was moved down.
				Assert.Equal(new[] { "2", "**podaci o neprijateljima i kameri: prvo jedan xtra1 a onda (ID,Health,EnemyTurn,AttackStrength,AttackNumber,ColorID,xtra1,xtra2)",
					"1", "1,1000,1,1,1,0,1,2", "4,2500,2,2,2,0,1,2" }, saved[50..55]);
				// saved[57] is compared with itself, so that line stays unchecked while its
				// neighbours are fixed.
				Assert.Equal(new[] { "2", saved[57], "1,3", "", "1,1,0,1" }, saved[56..61]);

				// Level 1 sets the Tutorial toggle; after ResetAll, loading ed must show it off,
				// which shows that the flag comes from ed itself.
				game.Run("set LoadSave/LevelName InputField.text 1", "click LoadSave/Load");
				Assert.True(TestGame.Find("LoadSave/Tutorial").GetComponent<UnityEngine.UI.Toggle>().isOn);
				game.Run("call LoadSave LevelEditorLoadSave.ResetAll", "set LoadSave/LevelName InputField.text ed", "click LoadSave/Load");
				Assert.False(TestGame.Find("LoadSave/Tutorial").GetComponent<UnityEngine.UI.Toggle>().isOn);
				Assert.Equal("3020", Layers("Cell_4_6"));
				Assert.Equal("4000", Layers("Cell_5_6"));
				Assert.Equal("2010", Layers("Cell_6_6"));
				Assert.Equal("2", TestGame.Find("Enemies/EnemyCount").GetComponent<UnityEngine.UI.Text>().text);
				// Saving the reloaded level under a new name must give an identical file, which
				// checks the load and save round trip.
				game.Run("set LoadSave/LevelName InputField.text ed2", "click LoadSave/Save");
				Assert.Equal(Level("ed"), Level("ed2"));
				game.AssertNoErrors();

				// Run0 hands the level to the game: it sets ed, 0 stars, bonus on and LevelEditor
				// as the previous scene, and Fox, at index 5, goes into slot 1 at the level 3
				// typed in.
				game.Run("set LoadSave/LevelName InputField.text ed", "click LoadSave/Run0");
				Assert.Equal("GameScene", Application.loadedLevelName);
				Assert.Equal(("ed", 0, true, "LevelEditor"), (ProfileManager.curLevelID, (int)ProfileManager.starsNumber, ProfileManager.bonusEnabled, ProfileManager.previousScene));
				Assert.Equal(5, ProfileManager.usedChars[1]);
				Assert.Equal(3, ProfileManager.characters[5].charLvl);

				game.Run("wait 4");
				game.AssertNoErrors();
				// Of the goals added, one shows in the game's list, with 3 left to reach.
				Assert.Equal(1, TestGame.Find("GameSceneCanvas/TopUI/GoalsList").transform.childCount);
				Assert.Equal("3", TestGame.Find("GoalsList/Goal(Clone)/Left").GetComponent<UnityEngine.UI.Text>().text);
				// Leaving the game returns to the editor, which comes back with the level name and
				// both enemies.
				game.Run("call \"Main Camera\" GameSceneScript.ExitToMap", "wait 6");
				Assert.Equal("LevelEditor", Application.loadedLevelName);
				Assert.Equal("ed", TestGame.Find("LoadSave/LevelName").GetComponent<UnityEngine.UI.InputField>().text);
				Assert.Equal("2", TestGame.Find("Enemies/EnemyCount").GetComponent<UnityEngine.UI.Text>().text);
			}
		}

		[Fact]
		public void ACellTakesOnlyTheBallsOfItsKindAndAnEdgeAlsoNoCellOrEnvironment()
		{
			using (TestGame game = new TestGame())
			using (new ProjectCopy())
			{
				game.Start("LevelEditor");
				// The drops run in order and add up on the same cell; for example, Cell_4_6 shows
				// 3000 after MAIN1_3 and 3100 after MAIN2_1.
				foreach ((string ball, string cell, string layers) in new[]
				{
					("MAIN1_3", "Cell_4_6", "3000"), ("SIDE1_4", "Cell_4_4", "N000"), ("MAIN2_1", "Cell_4_6", "3100"),
					("SIDE1_2", "Cell_4_5", "2000"), ("MAIN1_3", "Cell_5_6", "0000"),
					("MAIN1_3", "Cell_0_6", "N000"), ("MAIN1_E", "Cell_16_6", "E000"), ("MAIN1_E", "Cell_4_14", "E000"),
					("MAIN1_N", "Cell_4_14", "N000"), ("MAIN4_1", "Cell_0_8", "N000"), ("SIDE1_1", "Cell_0_7", "1000"),
				})
				{
					game.Run("drop Palette/" + ball + " Field/" + cell);
					// Assert.True with a message, so a failure names the ball, the cell and the
					// layers it found.
					Assert.True(layers == Layers(cell), ball + " on " + cell + ": " + Layers(cell));
				}
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void SideCellsKeepOnly124AndEdgeCellsNeverJelly()
		{
			using (TestGame game = new TestGame())
			using (new ProjectCopy())
			{
				game.Start("LevelEditor");
				// a side cell: 1, 2 and 4 stay, anything else is no side (0); its layers 2..4 are left as they come
				game.Run("hover Field/Cell_5_6", "key Alpha3");
				Assert.Equal("0000", Layers("Cell_5_6"));
				Assert.False(TestGame.Find("Field/Cell_5_6/Layer1").GetComponent<UnityEngine.UI.Image>().enabled);
				// 4 is one of the kept side values, so it is stored and the cell's first layer
				// shows the side_4 sprite.
				game.Run("key Alpha4");
				Assert.Equal("4000", Layers("Cell_5_6"));
				Assert.Equal("side_4", TestGame.Find("Field/Cell_5_6/Layer1").GetComponent<UnityEngine.UI.Image>().sprite.name);
				// N is not one of 1, 2 or 4, so the side cell goes back to 0.
				game.Run("key N", "unhover Field/Cell_5_6");
				Assert.Equal("0000", Layers("Cell_5_6"));

				// the same cell data on a main and on an edge cell: the edge loses its jelly
				game.Run("call Field/Cell_4_6 LevelEditorCellScript.ChangeCell 3 1 2 1", "call Field/Cell_0_6 LevelEditorCellScript.ChangeCell 3 1 2 1");
				Assert.Equal("3121", Layers("Cell_4_6"));
				Assert.Equal("3120", Layers("Cell_0_6"));
				// keys reach an edge cell too; environment clears the frozen layer and hides the cell
				game.Run("hover Field/Cell_0_6", "key F", "key E", "unhover Field/Cell_0_6");
				Assert.Equal("E000", Layers("Cell_0_6"));
				Assert.Equal(0f, TestGame.Find("Field/Cell_0_6").GetComponent<UnityEngine.UI.Image>().color.a);
				// a crate on a main cell clears the grabber and the jelly, keeps the frozen layer
				game.Run("hover Field/Cell_4_6", "key C", "unhover Field/Cell_4_6");
				Assert.Equal("C020", Layers("Cell_4_6"));
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void SavingOverAnExistingLevelAsksFirst()
		{
			using (TestGame game = new TestGame())
			using (new ProjectCopy())
			{
				game.Start("LevelEditor");
				// The question object is looked up once, and its activeSelf is then read after
				// each step.
				GameObject question = TestGame.Find("LoadSave/Overwrite");
				// A name with no saved file is written without asking, and its moves line reads 0.
				game.Run("set LoadSave/LevelName InputField.text ow", "click LoadSave/Save");
				Assert.False(question.activeSelf);
				string first = Level("ow");
				Assert.Contains("\n0\n**podaci o prirodi", first);

				// One more move and a save under the same name bring up the question; No hides it
				// and leaves the file as it was.
				game.Run("click LoadSave/Moves/Plus", "click LoadSave/Save");
				Assert.True(question.activeSelf);
				game.Run("click LoadSave/Overwrite/No");
				Assert.False(question.activeSelf);
				Assert.Equal(first, Level("ow"));

				// Yes writes the file, and its only change is the moves line going from 0 to 1.
				game.Run("click LoadSave/Save", "click LoadSave/Overwrite/Yes");
				Assert.False(question.activeSelf);
				Assert.Equal(first.Replace("\n0\n**podaci o prirodi", "\n1\n**podaci o prirodi"), Level("ow"));
				game.AssertNoErrors();
			}
		}
	}
}
