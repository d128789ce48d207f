// The game scene played as the map leaves it: chains, characters, enemies, bombs, goals, winning and losing,
// more moves, pause and restart. Boards that a rule needs are test levels in tests/Levels.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static Tests.TestGame;

namespace Tests
{
	public class GameSceneTests
	{
		/// <summary>Starts GameScene on a level as the map leaves it: the managers exist (a first start made them),
		/// the level's statics are set, then the scene loads and its intro runs to the top UI.</summary>
		static void StartLevel(TestGame game, string id, Action asTheMapLeavesIt = null)
		{
			// The warm-up start that creates the managers runs with curLevelID "-1"; the level
			// under test is set only after it.
			ProfileManager.curLevelID = "-1";
			game.Start("GameScene");
			string file = Path.Combine(Host.Game.RepositoryRoot(), "tests", "Levels", "Level_" + id + ".txt");
			// A level file under tests/Levels is registered as the resource Levels/Level_<id>;
			// with no such file Resources is left as it is.
			if (File.Exists(file)) Resources.Register("Levels/Level_" + id, new TextAsset(File.ReadAllText(file)));
			ProfileManager.curLevelID = id;
			ProfileManager.curLevel = 0;
			ProfileManager.starsNumber = 0;
			ProfileManager.previousScene = "MapScene";
			ProfileManager.characterToUnlock = -1;
			// The callback runs after the defaults above, so it can override them, as curLevel = 3
			// or starsNumber = 2 do in the tests below.
			if (asTheMapLeavesIt != null) asTheMapLeavesIt();
			// The scene is loaded only once every static is in place.
			Application.LoadLevel("GameScene");
			Engine.Run(3);
		}

		/// <summary>
		/// Looks GameSceneScript up on each call, so after a restart or a second StartLevel it
		/// reads the current board and not an earlier one.
		/// </summary>
		static CellScript Cell(int col, int row) { return UnityEngine.Object.FindObjectOfType<GameSceneScript>().gameMatrix[col, row]; }
		static string Moves { get { return Text("GameSceneCanvas/TopUI/CharacterInfo/MovesLeft"); } }
		static string GoalLeft { get { return Text("GameSceneCanvas/TopUI/GoalsList/Goal(Clone)/Left"); } }
		static string Menu { get { return CurrentMenu("GameSceneCanvas"); } }
		/// <summary>
		/// Enemies are found by object name under EnemyMap, Enemy0 first; Enemy(1) is the one that
		/// takes the carried-over damage in the enemy test.
		/// </summary>
		static EnemyScript Enemy(int i) { return TestGame.Find("EnemyMap/Enemy" + i).GetComponent<EnemyScript>(); }

		[Fact]
		public void LevelWonByOneChainCreditsItsRewardAndUnlocksTheCharacter()
		{
			using (TestGame game = new TestGame())
			{
				StartLevel(game, "901", () => { ProfileManager.curLevel = 3; ProfileManager.characterToUnlock = 5; ProfileManager.curLevelLotteryModifier = 2; });
				Assert.Equal("TopUI", Menu);
				Assert.False(ProfileManager.characters[5].charUnlocked);
				// Taken before the win so the reward is checked as a difference: evo1 must end
				// exactly 10 higher, the same 10 that EnemyPrize/Amount shows.
				int coins = ProfileManager.evo1;

				game.Run("touch 2_12 4_12 6_12", "wait 1.5");
				// One chain along row 12 is expected to clear the frozen cell at (2, 10) and the
				// crate at (4, 10), kill Enemy0 and leave 4 moves.
				Assert.Equal(0, Cell(2, 10).frozen);
				Assert.Equal(0, Cell(4, 10).crate);
				Assert.True(Enemy(0).health <= 0);
				Assert.Equal("4", Moves);
				Assert.Equal("10", Text("EnemyPrize/Amount"));

				game.Run("wait 5");
				Assert.Equal("WinnerScreen 1", Menu);
				Assert.Equal(coins + 10, ProfileManager.evo1);
				Assert.Equal(new[] { 1, 3, 0, 0, 0, 0, 1, 0, 0, 2 }, ProfileManager.achivments.Take(10).ToArray());
				Assert.True(ProfileManager.levelWon);
				// The stored LevelWon equals curLevel (3) and CharUnlock equals characterToUnlock
				// (5), both set by the callback in StartLevel.
				Assert.Equal(3, PreviewLabs.PlayerPrefs.GetInt("LevelWon"));
				Assert.Equal(5, PreviewLabs.PlayerPrefs.GetInt("CharUnlock"));
				Assert.True(ProfileManager.characters[5].charUnlocked);
				Assert.Equal("Fox", Text("GameSceneCanvas/WinnerScreen 1/UnlockedCharacter/CharacterName"));

				// Leaving goes through the wheel screen; back on the map, previousScene names
				// GameScene and characterToUnlock is back at -1.
				game.Run("click \"GameSceneCanvas/WinnerScreen 1/Continue\"", "click GameSceneCanvas/WheelOfFortune/ExitToMap", "wait 5");
				Assert.Equal("MapScene", Application.loadedLevelName);
				Assert.Equal("GameScene", ProfileManager.previousScene);
				Assert.Equal(-1, ProfileManager.characterToUnlock);
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void RedCharacterChargesOnTenBallsHitsHarderAndSendsItsPowerUpToTheBoard()
		{
			using (TestGame game = new TestGame())
			{
				StartLevel(game, "906", () => ProfileManager.usedChars[1] = 0);
				// Ten touches make one chain of ten balls, the count the test's name ties to the
				// charge.
				game.Run("touch 2_12 4_12 6_12 8_12 10_12 12_12 14_12 14_10 12_10 10_10", "wait 4");
				// Each of the ten balls takes 90: 1000 - 900 leaves Enemy0 at exactly 100.
				Assert.Equal(1000 - 10 * 90, Enemy(0).health);
				// Scans the 49 ball cells, even columns 2 to 14 and even rows 0 to 12; Single
				// fails unless exactly one of them is a power-up.
				CellScript powerUp = Enumerable.Range(0, 7).SelectMany(r => Enumerable.Range(1, 7).Select(c => Cell(2 * c, 2 * r))).Single(x => x.isPowerUp);
				Assert.Equal(1, powerUp.colorID);
				Assert.Equal(4, powerUp.powerUpID);
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void OutOfMovesDeclinedShowsTheLoserScreenThenRestartSpendsEnergyAndExitGoesToTheMap()
		{
			using (TestGame game = new TestGame())
			{
				StartLevel(game, "905", () => { ProfileManager.starsNumber = 2; ProfileManager.bonusEnabled = true; });
				// On level 905 with starsNumber 2 and bonusEnabled, one chain of three uses the
				// last move, so the more-moves offer comes up.
				game.Run("touch 2_12 4_12 6_12", "wait 3");
				Assert.Equal("MoreMovesMenu", Menu);
				Assert.Equal("No more moves!", Text("Messages/NoMoreMoves"));

				game.Run("click GameSceneCanvas/MoreMovesMenu/No");
				Assert.Equal("LooserScreen", Menu);
				// Declining the offer records 3 in achivments[1].
				Assert.Equal(3, ProfileManager.achivments[1]);

				game.Run("click GameSceneCanvas/LooserScreen/Restart", "wait 1");
				// Restarting after a move leaves curAP at 16, that is 20 less 4; the board starts
				// over with 1 move and 99 left on the goal.
				Assert.Equal(20 - 4, ProfileManager.curAP);
				Assert.Equal("TopUI", Menu);
				Assert.Equal("1", Moves);
				Assert.Equal("99", GoalLeft);

				// Ends the restarted level the same way and leaves through the loser screen's
				// exit.
				game.Run("touch 2_12 4_12 6_12", "wait 3", "click GameSceneCanvas/MoreMovesMenu/No", "click GameSceneCanvas/LooserScreen/ExitToMap", "wait 5");
				Assert.Equal("MapScene", Application.loadedLevelName);
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void PauseHoldsTheBoardAndRestartSpendsEnergyOnlyAfterAMove()
		{
			using (TestGame game = new TestGame())
			{
				StartLevel(game, "902");
				// The touches made while paused must not count: moves stay at 5.
				game.Run("click GameSceneCanvas/TopUI/Pause", "touch 10_12 12_12 14_10");
				Assert.Equal("PauseMenu", Menu);
				Assert.Equal("5", Moves);

				// After Resume the same chain counts, taking moves from 5 to 4.
				game.Run("click GameSceneCanvas/PauseMenu/Resume", "touch 10_12 12_12 14_10", "wait 2");
				Assert.Equal("TopUI", Menu);
				Assert.Equal("4", Moves);

				// Escape opens the pause menu and, pressed again, closes it, so the Pause button
				// can open it once more.
				game.Run("key Escape");
				Assert.Equal("PauseMenu", Menu);
				game.Run("key Escape", "click GameSceneCanvas/TopUI/Pause", "click GameSceneCanvas/PauseMenu/Restart", "wait 1");
				Assert.Equal("TopUI", Menu);
				Assert.Equal("5", Moves);
				// A restart after a move costs energy: curAP is 17, that is 20 less 3.
				Assert.Equal(20 - 3, ProfileManager.curAP);

				// A second restart, with no move made since the first, leaves curAP at 17.
				game.Run("click GameSceneCanvas/TopUI/Pause", "click GameSceneCanvas/PauseMenu/Restart", "wait 1");
				Assert.Equal(20 - 3, ProfileManager.curAP);
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void ALevelLoadsWithItsGoalsAndEveryEnvironmentCellDrawn()
		{
			using (TestGame game = new TestGame())
			{
				// level 9: shrubs along the board's sides and bottom, drawn in groups
				StartLevel(game, "9", () => { for (int i = 1; i < 6; i++) ProfileManager.usedChars[i] = i - 1; });
				Assert.Equal(1, TestGame.Find("GameSceneCanvas/TopUI/GoalsList").transform.childCount);
				// Either menu is accepted, since the help menu may be up over the top UI on this
				// level.
				Assert.Contains(Menu, new[] { "TopUI", "HelpMenu" });
				CellScript[,] board = UnityEngine.Object.FindObjectOfType<GameSceneScript>().gameMatrix;
				// Every non-null environment cell must have envUsed set once the level is drawn;
				// null entries of the matrix are skipped.
				Assert.DoesNotContain(board.Cast<CellScript>(), c => c != null && c.isEnvironment && !c.envUsed);
				game.Run("wait 4");
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void BoardWithNoChainLeftIsShuffled()
		{
			using (TestGame game = new TestGame())
			{
				StartLevel(game, "907");
				// Level 907 has no chain at load, so the shuffle message must already be up.
				Assert.True(TestGame.Find("Messages/Shuffle").activeSelf);
				// Colours of the 49 ball cells, read row by row.
				int[] colours = Enumerable.Range(0, 7).SelectMany(r => Enumerable.Range(1, 7).Select(c => (int)Cell(2 * c, 2 * r).colorID)).ToArray();
				// Counts of colours 1 to 4 must come out as 16, 12, 12 and 9, which together make
				// all 49 cells.
				Assert.Equal(new[] { 16, 12, 12, 9 }, Enumerable.Range(1, 4).Select(k => colours.Count(x => x == k)).ToArray());
				Assert.Equal("TopUI", Menu);
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void APrizeShowsTheChainsCoinsThenHidesSoARestartedLevelsFirstGemShowsItsOwn()
		{
			using (TestGame game = new TestGame())
			{
				StartLevel(game, "908");
				game.Run("touch 10_12 12_12 14_10");
				Assert.True(TestGame.Find("CoinPrize").activeSelf);
				// One chain of three shows 5 in CoinPrize.
				Assert.Equal("5", Text("CoinPrize/Amount"));
				game.Run("wait 2", "click GameSceneCanvas/TopUI/Pause", "click GameSceneCanvas/PauseMenu/Restart", "wait 1", "touch 10_12 12_12 14_10");
				// After the restart the same chain shows 5 again, not 5 added to the earlier 5.
				Assert.Equal("5", Text("CoinPrize/Amount"));
				game.Run("wait 2");
				// Two seconds after the chain the prize is hidden.
				Assert.False(TestGame.Find("CoinPrize").activeSelf);
				game.AssertNoErrors();
			}
		}

		// ------------------------------------------------------------ the rules
		[Fact]
		public void ChainNeedsThreeLinkedBallsOfOneColourAndOnATutorialTheShownPath()
		{
			using (TestGame game = new TestGame())
			{
				StartLevel(game, "902");
				// Kept to show that the rejected chains below leave this ball object in place.
				CellScript first = Cell(2, 12);
				// None of these four touches may count: the first has only two balls, and the last
				// goes back onto 12_12, already in its chain.
				game.Run("touch 2_12 4_12");
				game.Run("touch 2_12 4_12 6_12 8_12");
				game.Run("touch 8_12 10_12 12_12");
				game.Run("touch 10_12 12_12 14_10 12_12");
				Assert.Equal("5", Moves);
				Assert.Equal("99", GoalLeft);
				Assert.Same(first, Cell(2, 12));

				// A valid chain of three costs one move and takes 3 from the goal: 99 becomes 96.
				game.Run("touch 10_12 12_12 14_10", "wait 2");
				Assert.Equal("4", Moves);
				Assert.Equal("96", GoalLeft);

				// Level 1 is a tutorial: a chain off the shown path and a chain of two leave moves
				// at 10, and the shown path takes one move, leaving 9.
				StartLevel(game, "1");
				game.Run("touch 2_0 4_2 2_4");
				game.Run("touch 2_12 4_12");
				Assert.Equal("10", Moves);
				game.Run("touch 2_12 4_12 6_12", "wait 1");
				Assert.Equal("9", Moves);
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void BombIsLeftByAdjacentChainsAndSetOffByAPowerUpsReachThenClearsTheBoard()
		{
			using (TestGame game = new TestGame())
			{
				StartLevel(game, "903", () => ProfileManager.usedChars[3] = 2);
				// The power-up at (6, 12) is on the board from the load.
				Assert.True(Cell(6, 12).isPowerUp);
				game.Run("touch 8_10 10_10 12_10", "wait 2");
				// The chain on row 10 leaves a bomb at (10, 12), beside it.
				Assert.True(Cell(10, 12).isBomb);

				// This chain runs through the power-up at (6, 12), whose reach sets off the bomb.
				game.Run("touch 2_12 4_12 6_12", "wait 3");
				Assert.False(Cell(10, 12).isBomb);
				// After the blast the obstacles at (10, 0) and (14, 0) are gone, (3, 0) has no
				// cell and (5, 0) has sideCell 4.
				Assert.Equal(0, Cell(10, 0).obstacle);
				Assert.Equal(0, Cell(14, 0).obstacle);
				Assert.Null(Cell(3, 0));
				Assert.Equal(4, Cell(5, 0).sideCell);
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void EnemyLosesHealthPerBallCarriesOverToTheNextAndIgnoresItsImmuneColour()
		{
			using (TestGame game = new TestGame())
			{
				StartLevel(game, "904");
				int coins = ProfileManager.evo1;
				// Three balls kill Enemy0, and the damage left over goes on to Enemy1: 200 - 10 -
				// 55 = 135.
				game.Run("touch 2_12 4_12 6_12", "wait 2");
				Assert.True(Enemy(0).health <= 0);
				Assert.Equal(200 - 10 - 55, Enemy(1).health);

				// The row 0 chain is in Enemy1's immune colour, so its health stays at 135.
				game.Run("touch 10_0 12_0 14_0", "wait 2");
				Assert.Equal(135, Enemy(1).health);

				// A third chain kills Enemy1, which ends the level and adds 10 to evo1.
				game.Run("touch 10_12 12_12 14_12", "wait 7");
				Assert.True(Enemy(1).health <= 0);
				Assert.Equal("WinnerScreen 1", Menu);
				Assert.Equal(coins + 10, ProfileManager.evo1);
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void GoalsComeFromTheStarsLineAndAreCheckedBeforeTheMovesRunOut()
		{
			using (TestGame game = new TestGame())
			{
				StartLevel(game, "905", () => ProfileManager.starsNumber = 2);
				// With starsNumber 2 the goal shows 3 left.
				Assert.Equal("3", GoalLeft);

				// StartLevel resets starsNumber to 0 first; the goal still reads 3, and one chain
				// of three meets it before the moves end, so the level is won.
				StartLevel(game, "905", () => ProfileManager.bonusEnabled = false);
				Assert.Equal("3", GoalLeft);
				game.Run("touch 2_12 4_12 6_12", "wait 7");
				Assert.Equal("WinnerScreen 1", Menu);
				Assert.True(ProfileManager.levelWon);
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void MoreMovesCostNineDiamondsAndTooFewOpenTheCoinsPopUp()
		{
			using (TestGame game = new TestGame())
			{
				StartLevel(game, "905", () => { ProfileManager.starsNumber = 2; ProfileManager.bonusEnabled = true; });
				game.Run("touch 2_12 4_12 6_12", "wait 3");
				// Set after the offer is up, one short of the 9 the purchase needs.
				ProfileManager.evo2 = 8;
				game.Run("click GameSceneCanvas/MoreMovesMenu/Buy");
				Assert.Equal("PopUpCoins", Menu);
				// Too few: evo2 stays 8, moves stay 0 and the coins pop-up opens.
				Assert.Equal(8, ProfileManager.evo2);
				Assert.Equal("0", Moves);

				game.Run("click GameSceneCanvas/PopUpCoins/Close");
				Assert.Equal("MoreMovesMenu", Menu);
				ProfileManager.evo2 = 9;
				// Exactly enough: 9 - 9 leaves evo2 at 0 and the purchase adds 5 moves.
				game.Run("click GameSceneCanvas/MoreMovesMenu/Buy");
				Assert.Equal(0, ProfileManager.evo2);
				Assert.Equal("5", Moves);
				Assert.Equal("TopUI", Menu);

				// The bought moves can be played: one chain takes 5 to 4.
				game.Run("touch 2_0 4_0 6_0", "wait 2");
				Assert.Equal("4", Moves);
				game.AssertNoErrors();
			}
		}
	}
}
