// The start and the map: the first run's intro and help, a won level coming back to the map, and the map's
// rules behind them (saved progress, the crash record of a win, dragging within bounds, save and load).
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.TestGame;

namespace Tests
{
	public class MapSceneTests
	{
		/// <summary>
		/// Reads the number on a level's spawned graphic; a level that is not drawn has no
		/// LevelGraphic(Clone), and Find returns null for it.
		/// </summary>
		static string LevelNumber(int id) { return Text("Level" + id + "/LevelGraphic(Clone)/Number"); }

		/// <summary>As the game scene leaves a won level: its index and ID, the win recorded, then back to the map.</summary>
		static void ReturnFromWin(TestGame game, int index)
		{
			// curLevel is zero-based and curLevelID one-based: index 0 is level "1", index 99 is
			// "100".
			ProfileManager.curLevel = index;
			ProfileManager.curLevelID = (index + 1).ToString();
			ProfileManager.previousScene = "GameScene";
			// The win is recorded before the map loads, so the map meets it as a return from
			// GameScene.
			ProfileManager.LevelWon();
			game.Run("call Canvas MenuManager.LoadScene MapScene");
		}

		[Fact]
		public void FirstStartGoesFromTheIntroToTheMapWithTheTigerIntroAndHelp()
		{
			using (TestGame game = new TestGame())
			{
				// The intro runs on into MapScene within the 6 given to Start.
				game.Start("IntroScene", 6);
				Assert.Equal("MapScene", Application.loadedLevelName);
				Assert.Null(TestGame.Find("IntroCanvas"));
				// The managers made during the intro exist once each after the map has loaded.
				Assert.Single(Object.FindObjectsOfType<ProfileManager>());
				Assert.Single(Object.FindObjectsOfType<GlobalVariables>());
				Assert.True(Active("IntroTiger"));
				Assert.False(Active("Canvas/MapUI"));

				// After the tiger intro the help screen opens on the first help text.
				game.Run("wait 4");
				Assert.Null(TestGame.Find("IntroTiger"));
				Assert.Equal("HelpScreen", CurrentMenu());
				Assert.Equal(LanguageManager.help[0], TestGame.Find("HelpScreen/HelpText").GetComponent<Text>().text);

				game.Run("click Canvas/HelpScreen/OK");
				Assert.Equal("MapUI", CurrentMenu());
				// On the first run level 1 is drawn and level 2 is not.
				Assert.Equal("1", LevelNumber(1));
				Assert.Null(TestGame.Find("Level2/LevelGraphic(Clone)"));
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void AWonLevelBackOnTheMapGetsItsStarUnlocksTheNextAndTheDayPaysItsReward()
		{
			using (TestGame game = Player(2))
			{
				// Player(2) is a player with level 1 unlocked and none won, by the per-level
				// values the saved-progress test below uses.
				game.Start("MapScene", 1);
				ReturnFromWin(game, 0);
				Assert.Null(TestGame.Find("Level2/LevelActivate"));		// the unlock waits for the star

				// The star lands after the wait: the level's filth goes, its flowers show and the
				// stored LevelWon key is removed.
				game.Run("wait 2");
				Assert.False(Active("Level1/Filth"));
				Assert.True(Active("Level1/Flowers"));
				Assert.False(PreviewLabs.PlayerPrefs.HasKey("LevelWon"));
				Assert.Equal("PopUpDailyReward", CurrentMenu());

				game.Run("click Canvas/PopUpDailyReward/Claim", "wait 2");
				// Claiming sets evo1 to dailyCoinsReward exactly and returns to the map UI.
				Assert.Equal(GlobalVariables.dailyCoinsReward, ProfileManager.evo1);
				Assert.Equal("MapUI", CurrentMenu());
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void TheHundredthLevelsWinUnlocksTheLastLevelAndEnablesTheBonusLevelsBesideIt()
		{
			// Levels 1 to 99 won (3) and level 100 unlocked (2).
			using (TestGame game = Player(Enumerable.Repeat(3, 99).Append(2).ToArray()))
			{
				game.Start("MapScene", 1);
				ReturnFromWin(game, 99);
				game.Run("wait 3");
				// Winning level 100 stores 2 under "200" and 4 under "198" and "199"; 4 is the
				// value the saved-progress test gives an enabled bonus level.
				Assert.Equal(2, PreviewLabs.PlayerPrefs.GetInt("200"));
				Assert.Equal(4, PreviewLabs.PlayerPrefs.GetInt("198"));
				Assert.Equal(4, PreviewLabs.PlayerPrefs.GetInt("199"));
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void SavedProgressComesBackWithItsFlowersCharactersAndBonusLevelAndNoIntro()
		{
			// levels 1..3 won (3 enabled the bonus level 101), 4 unlocked; the frog came after 2, the fox after 3
			using (TestGame game = Player(3, 3, 3, 2))
			{
				// Set directly, before the start, as the enabled mark of bonus level 101.
				PreviewLabs.PlayerPrefs.SetInt("101", 4);
				game.Start("MapScene", 1);
				Assert.Null(TestGame.Find("IntroTiger"));
				Assert.Equal("MapUI", CurrentMenu());
				// Each won level shows Star1 and Flowers and no Filth, while the unlocked level 4
				// still has Filth.
				Assert.True(new[] { 1, 2, 3 }.All(i => Active("Level" + i + "/LevelGraphic(Clone)/Star1") && Active("Level" + i + "/Flowers") && !Active("Level" + i + "/Filth")));
				Assert.True(Active("Level4/Filth"));
				Assert.Equal("4", LevelNumber(4));
				Assert.True(Active("Level101/LevelGraphic(Clone)/Bonus"));
				// Characters are placed for frog and fox, which are unlocked, and not for dragon.
				Assert.NotNull(TestGame.Find("CharacterOnMapFrog0/Frog0(Clone)"));
				Assert.NotNull(TestGame.Find("CharacterOnMapFox0/Fox0(Clone)"));
				Assert.Null(TestGame.Find("CharacterOnMapDragon0/Dragon0(Clone)"));
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void AWinRecordedBeforeACrashIsCountedOnceAtTheNextStart()
		{
			using (TestGame game = Player(2))
			{
				game.Start("MapScene", 1);
				// The win is recorded and, 0.1 later, the game restarts before the map can act on
				// it.
				ProfileManager.curLevel = 0;
				ProfileManager.LevelWon();
				game.Run("wait 0.1");
				game.Restart();
				game.Start("MapScene", 3);
				// The next start applies the recorded win: level 1 holds 3, level 2 is drawn and
				// the LevelWon key is gone.
				Assert.Equal(3, PreviewLabs.PlayerPrefs.GetInt("1"));
				Assert.Equal("2", LevelNumber(2));
				Assert.False(PreviewLabs.PlayerPrefs.HasKey("LevelWon"));

				// A second restart finds nothing left to apply: level 1 stays at 3 and the map
				// opens on MapUI.
				game.Restart();
				game.Start("MapScene", 3);
				Assert.Equal(3, PreviewLabs.PlayerPrefs.GetInt("1"));
				Assert.Equal("MapUI", CurrentMenu());
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void TheMapDragsWithinItsEndsAndTheLevelsInViewFollow()
		{
			using (TestGame game = Player(2))
			{
				game.Start("MapScene", 1);
				Transform holder = TestGame.Find("MapCanvas/MapHolder").transform;
				float bottom = holder.position.y;
				game.Run("drag MapCanvas/MapHolder 0 -600", "wait 1");
				// Compared to one decimal place.
				Assert.Equal(bottom, holder.position.y, 1);		// one level: nothing to scroll

				// Unlocks every level through the debug panel so the map has length to scroll.
				game.Run("click Canvas/MapUI/Debug", "click Canvas/MapUI/DebugPanel/UnlockAllLevels", "drag MapCanvas/MapHolder 0 -600", "wait 2");
				// The drag moved the holder more than 4 below its start; level 13 is drawn and
				// level 1's graphic removed.
				Assert.True(holder.position.y < bottom - 4);
				Assert.Equal("13", LevelNumber(13));
				Assert.Null(TestGame.Find("Level1/LevelGraphic(Clone)"));

				// A drag of 3000 the other way is held at the start position: level 1 is drawn
				// again and level 13's graphic removed.
				game.Run("drag MapCanvas/MapHolder 0 3000", "wait 3");
				Assert.Equal(bottom, holder.position.y, 1);
				Assert.Equal("1", LevelNumber(1));
				Assert.Null(TestGame.Find("Level13/LevelGraphic(Clone)"));
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void SaveGameWritesTheProgressToFilesAndLoadGameBringsItBack()
		{
			using (TestGame game = Player(3, 2))
			{
				game.Start("MapScene", 1);
				game.Run("click Canvas/MapUI/Debug", "click Canvas/MapUI/DebugPanel/AddMoreCoins", "click Canvas/MapUI/DebugPanel/SaveGame");
				// SaveGame writes Levels.txt and Save.txt under game.DataPath.
				Assert.True(System.IO.File.Exists(System.IO.Path.Combine(game.DataPath, "Levels.txt")));
				Assert.True(System.IO.File.Exists(System.IO.Path.Combine(game.DataPath, "Save.txt")));

				// Erasing the levels and subtracting 50000 change the prefs and evo1, so the load
				// has something to restore.
				game.Run("click Canvas/MapUI/DebugPanel/EraseAllLevelsData");
				ProfileManager.addCoins(-50000);
				Assert.Equal(0, PreviewLabs.PlayerPrefs.GetInt("2"));
				game.Run("click Canvas/MapUI/DebugPanel/LoadGame");
				// LoadGame brings back the level values 3 and 2 and evo1 at 100000.
				Assert.Equal(3, PreviewLabs.PlayerPrefs.GetInt("1"));
				Assert.Equal(2, PreviewLabs.PlayerPrefs.GetInt("2"));
				Assert.Equal(100000, ProfileManager.evo1);
				game.AssertNoErrors();
			}
		}
	}
}
