// The characters: growing one through its pop-up, and the rules behind it (the grow refused when locked,
// unaffordable or at the maximum; locked and unlocked cards).
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.TestGame;

namespace Tests
{
	public class CharacterTests
	{
		/// <summary>
		/// Path prefix of the character cards; a card is then addressed as PageN/CardM under it,
		/// and Card0 on Page0 is Tiger.
		/// </summary>
		const string Cards = "Canvas/CharactersMenu/Pages/Content/";

		/// <summary>A player past the first run whose won levels reach this one, on the map with these coins.</summary>
		static TestGame OnTheMap(int unlockedLevel, int coins)
		{
			// One star count per level, unlockedLevel − 1 threes then a two; for example,
			// unlockedLevel 3 gives {3, 3, 2}.
			TestGame game = PlayerOnTheMap(Enumerable.Repeat(3, unlockedLevel - 1).Append(2).ToArray());
			// Adds the difference, which may be negative, so evo1 ends at exactly the given coins
			// whatever the profile started with; for example, a start of 50 and coins 250 adds
			// 200.
			ProfileManager.addCoins(coins - ProfileManager.evo1);
			return game;
		}

		[Fact]
		public void GrowingACharacterInItsPopUpPaysThePriceAndShowsTheNewLevelOnPopUpAndCard()
		{
			// With level 3 reached and 250 coins, the grow is allowed: it costs 100, leaves 150
			// and raises the next price to 200.
			using (TestGame game = OnTheMap(3, 250))
			{
				game.Run("click Canvas/MapUI/Characters", "click " + Cards + "Page0/Card0");
				Assert.Equal("PopUpCharacter", CurrentMenu());
				Assert.Equal("Tiger", Text("Canvas/PopUpCharacter/Name"));
				Assert.Equal("100", Text("Canvas/PopUpCharacter/GrowCoins"));
				Assert.True(Active(Cards + "Page0/Card0/NameBackground/ButtonUpgrade/Reminder"));

				game.Run("click Canvas/PopUpCharacter/Grow");
				Assert.Equal(150, ProfileManager.evo1);
				Assert.Equal("2", Text("Canvas/PopUpCharacter/CharacterLevel"));
				Assert.Equal("66", Text("Canvas/PopUpCharacter/DamageNow"));
				Assert.Equal("200", Text("Canvas/PopUpCharacter/GrowCoins"));
				Assert.Equal("2", Text(Cards + "Page0/Card0/NameBackground/LevelBox/Level"));
				Assert.False(Active(Cards + "Page0/Card0/NameBackground/ButtonUpgrade/Reminder"));
				Assert.Equal("150", Text("Canvas/CharactersMenu/CoinsAmount"));
				// The grow is saved at once, and the stored characters string begins with the
				// first character's flag and its new level.
				Assert.StartsWith("True,2,", PreviewLabs.PlayerPrefs.GetString("characters"));

				game.Run("key Escape");
				Assert.Equal("CharactersMenu", CurrentMenu());
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void GrowIsRefusedBeforeItsLevelWithoutCoinsOrDiamondsAndAtTheMaximum()
		{
			// Level 3 is not reached, so Grow shows its lock, and even 1000 coins do not make a
			// click change coins or level.
			using (TestGame game = OnTheMap(2, 1000))
			{
				game.Run("click Canvas/MapUI/Characters", "click " + Cards + "Page0/Card0");
				Assert.True(Active("Canvas/PopUpCharacter/Grow/Locked"));
				game.Run("click Canvas/PopUpCharacter/Grow");
				Assert.Equal(1000, ProfileManager.evo1);
				Assert.Equal(1, ProfileManager.characters[0].charLvl);
				game.AssertNoErrors();
			}
			// Level 3 is reached, but 50 coins are below the 100 price, so the click changes
			// nothing.
			using (TestGame game = OnTheMap(3, 50))
			{
				CharacterClass tiger = ProfileManager.characters[0];
				game.Run("click Canvas/MapUI/Characters", "click " + Cards + "Page0/Card0");
				Assert.False(Active("Canvas/PopUpCharacter/Grow/Locked"));
				game.Run("click Canvas/PopUpCharacter/Grow");
				Assert.Equal(1, tiger.charLvl);
				Assert.Equal(50, ProfileManager.evo1);

				// level 5 also costs 5 diamonds
				ProfileManager.addCoins(1000);
				// Sets diamonds to exactly 4, one short of the 5 that level 5 needs, while 1050
				// coins would cover the price.
				ProfileManager.AddDiamonds(4 - ProfileManager.evo2);
				tiger.charLvl = 4;
				// Closing and reopening the pop-up makes it read the level that was set directly
				// on the profile.
				game.Run("click Canvas/PopUpCharacter/Close", "click " + Cards + "Page0/Card0", "click Canvas/PopUpCharacter/Grow");
				Assert.Equal(4, tiger.charLvl);
				Assert.Equal(1050, ProfileManager.evo1);
				Assert.Equal(4, ProfileManager.evo2);

				// At the maximum, the pop-up shows "-" as its price, and UpgradeCharacter called
				// directly is refused too.
				tiger.charLvl = tiger.charMaxLvl;
				game.Run("click Canvas/PopUpCharacter/Close", "click " + Cards + "Page0/Card0", "click Canvas/PopUpCharacter/Grow");
				Assert.Equal("-", Text("Canvas/PopUpCharacter/GrowCoins"));
				Assert.Equal(tiger.charMaxLvl, tiger.charLvl);
				ProfileManager.UpgradeCharacter(0);
				Assert.Equal(tiger.charMaxLvl, tiger.charLvl);
				Assert.Equal(1050, ProfileManager.evo1);
				Assert.False(Active(Cards + "Page0/Card0/NameBackground/ButtonUpgrade/Reminder"));
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void ASwipePastTheLastPageSpringsBackToItAndTheDotsStillTurnThePages()
		{
			using (TestGame game = OnTheMap(2, 0))
			{
				ScrollRect pages = TestGame.Find("Canvas/CharactersMenu/Pages").GetComponent<ScrollRect>();
				// Dot4 turns to the last page, at normalized position 1, and the drag pushes past
				// it; the waits give the page time to spring back and settle.
				game.Run("click Canvas/MapUI/Characters", "click Canvas/CharactersMenu/PageDots/Dot4", "wait 2", "drag Canvas/CharactersMenu/Pages -300 0", "wait 3");
				Assert.Equal(1, pages.horizontalNormalizedPosition, 2);
				game.Run("click Canvas/CharactersMenu/PageDots/Dot2", "wait 3");
				// Dot2 lands at 0.5, which fits dot i mapping to i/4 across the five dots; both
				// positions are checked to two decimals.
				Assert.Equal(0.5, pages.horizontalNormalizedPosition, 2);
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void UnlockedCardsShowLevelNameAndLookAndOpenThePopUpLockedOnesNeither()
		{
			using (TestGame game = OnTheMap(2, 0))
			{
				// Character 5 is unlocked at level 7 on the profile before the menu opens, while
				// card 10 is left locked for contrast.
				ProfileManager.characters[5].charUnlocked = true;
				ProfileManager.characters[5].charLvl = 7;
				game.Run("click Canvas/MapUI/Characters");
				Assert.Equal("7", Text(Cards + "Page0/Card5/NameBackground/LevelBox/Level"));
				Assert.Equal("Fox", Text(Cards + "Page0/Card5/NameBackground/Name"));
				Assert.Equal("FoxCard1", TestGame.Find(Cards + "Page0/Card5/characterImage").GetComponent<Image>().sprite.name);
				Assert.Equal("-", Text(Cards + "Page0/Card10/NameBackground/LevelBox/Level"));
				Assert.Equal("???", Text(Cards + "Page0/Card10/NameBackground/Name"));
				Assert.False(Active(Cards + "Page0/Card10/NameBackground/ButtonUpgrade"));

				// A click on a locked card opens no pop-up, so the menu stays as it was.
				game.Run("click " + Cards + "Page0/Card10");
				Assert.Equal("CharactersMenu", CurrentMenu());
				game.Run("click " + Cards + "Page0/Card5");
				Assert.Equal("PopUpCharacter", CurrentMenu());
				Assert.Equal("Fox", Text("Canvas/PopUpCharacter/Name"));
				Assert.Equal("7", Text("Canvas/PopUpCharacter/CharacterLevel"));
				game.AssertNoErrors();
			}
		}
	}
}
