// Starting a level from the map: the start pop-up, the energy it costs, the transition with the character
// atlas, the game scene; and the whole loop back to the map after a win.
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.TestGame;

namespace Tests
{
	public class StartLevelTests
	{
		/// <summary>
		/// Name of the sprite on the Image at that path.
		/// </summary>
		static string Sprite(string path) { return TestGame.Find(path).GetComponent<Image>().sprite.name; }

		[Fact]
		public void StartALevelFromTheMap()
		{
			using (TestGame game = PlayerOnTheMap(2))		// level 1 unlocked
			{
				// Unlocking character 5 gives the red slot a second character, so the switch hint
				// shows.
				ProfileManager.characters[5].charUnlocked = true;		// the fox: a second red character
				// 20 - 19 leaves 1 energy, below the level's cost of 2.
				ProfileManager.subtractAP(19);
				game.Run("click Level1/LevelGraphic(Clone)");
				Assert.Equal("PopUpStartLevel", CurrentMenu());
				Assert.Equal("Level 1", Text("PopUpStartLevel/LevelName"));
				Assert.Equal("3", Text("PopUpStartLevel/GoalsList/Goal(Clone)/Count"));
				Assert.Equal("Goal1", Sprite("PopUpStartLevel/GoalsList/Goal(Clone)/Icon"));
				Assert.Equal("10", Text("PopUpStartLevel/MovesAmount"));
				Assert.Equal("2", Text("PopUpStartLevel/EnergyCostAmount"));
				Assert.Equal("1/20", Text("PopUpStartLevel/EnergyAmount"));
				Assert.False(TestGame.Find("PopUpStartLevel/Star1").GetComponent<Image>().enabled);
				Assert.True(TestGame.Find("PopUpStartLevel/TapToSwitch").activeSelf);
				Assert.Equal("Character0Look0", Sprite("PopUpStartLevel/Characters/Color1/First"));

				// too little energy: the energy pop-up, nothing spent
				game.Run("click PopUpStartLevel/Play");
				Assert.Equal("PopUpEnergy", CurrentMenu());
				Assert.Equal(1, ProfileManager.curAP);
				// Energy is refilled while the energy pop-up is open; closing it must refresh the
				// start pop-up's counter.
				ProfileManager.addAP(19);
				game.Run("click PopUpEnergy/Close");
				Assert.Equal("PopUpStartLevel", CurrentMenu());
				Assert.Equal("20/20", Text("PopUpStartLevel/EnergyAmount"));

				// the red slot switches to the fox and its power-up once the slot's clip has turned
				game.Run("click PopUpStartLevel/Characters/Color1");
				Assert.Equal("Character5Look0", Sprite("PopUpStartLevel/Characters/Color1/Second"));
				Assert.Equal("PowerUp6", Sprite("PopUpStartLevel/Characters/Color1/PowerUp"));
				// The slot Color1 now records character 5 as its chosen character.
				Assert.Equal(5, ProfileManager.usedChars[1]);

				// The atlas is taken on the map so the game scene can be checked to use the same
				// texture object.
				Texture2D atlas = Object.FindObjectOfType<MapScript>().atlasTexture;
				game.Run("click PopUpStartLevel/Play");
				// Play spends the cost of 2 from 20.
				Assert.Equal(18, ProfileManager.curAP);
				Assert.True(TestGame.Find("TransitionCanvas2/Transition").activeInHierarchy);

				// Six seconds cover the transition and the scene load, after which the transition
				// canvas is gone.
				game.Run("wait 6");
				Assert.Equal("GameScene", Application.loadedLevelName);
				Assert.Equal("Fox0(Clone)", ProfileManager.preparedCharacterObjects[1].name);
				Assert.Same(atlas, ProfileManager.preparedCharacterObjects[1].GetComponentInChildren<SpriteRenderer>().sprite.texture);
				Assert.Null(TestGame.Find("TransitionCanvas2"));
				Assert.Equal("3", Text("GameSceneCanvas/TopUI/GoalsList/Goal(Clone)/Left"));
				// The scene change must not leave a second billing manager.
				Assert.Single(Object.FindObjectsOfType<OpenIABGoogleInappManager>());
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void LevelOneWonByOneChainAddsItsStarAndUnlocksLevelTwoOnTheMap()
		{
			using (TestGame game = PlayerOnTheMap(2))		// level 1 unlocked
			{
				game.Run("click Level1/LevelGraphic(Clone)", "click PopUpStartLevel/Play", "wait 6");
				Assert.Equal("TopUI", CurrentMenu("GameSceneCanvas"));

				// Touching the three cells makes one chain that meets the goal count of 3 and wins
				// the level.
				game.Run("touch 2_12 4_12 6_12", "wait 6");
				Assert.Equal("WinnerScreen 1", CurrentMenu("GameSceneCanvas"));

				// The path is quoted because the object name contains a space.
				game.Run("click \"GameSceneCanvas/WinnerScreen 1/Continue\"", "click GameSceneCanvas/WheelOfFortune/ExitToMap", "wait 6");
				Assert.Equal("MapScene", Application.loadedLevelName);
				Assert.True(TestGame.Find("Level1/LevelGraphic(Clone)/Star1").activeInHierarchy);
				// After the win, level 1's saved state goes from 2 to 3 and level 2 is saved with
				// state 2.
				Assert.Equal(3, PreviewLabs.PlayerPrefs.GetInt("1"));
				Assert.Equal(2, PreviewLabs.PlayerPrefs.GetInt("2"));
				Assert.Equal("2", Text("Level2/LevelGraphic(Clone)/Number"));
				game.AssertNoErrors();
			}
		}
	}
}
