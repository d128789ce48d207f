// The shop on the map: coins for diamonds, diamond packs through the billing stand-in, the energy pop-up
// (upgrade, the ad reward), energy refilling over time, and the counters that follow.
using System;
using System.Globalization;
using UnityEngine;
using Xunit;
using static Tests.TestGame;

namespace Tests
{
	public class ShopTests
	{
		/// <summary>
		/// Name of the open menu of the main Canvas's MenuManager.
		/// </summary>
		static string Menu { get { return CurrentMenu(); } }

		[Fact]
		public void BuyCoinsWithDiamondsThroughThePopUp()
		{
			using (TestGame game = PlayerOnTheMap(2))
			{
				// The debug panel raises diamonds from the starting 8 to 108, as the 108 - 22
				// check below shows.
				game.Run("click Canvas/MapUI/Debug", "click Canvas/MapUI/DebugPanel/AddMoreDiamods", "click Canvas/MapUI/OpenPopUpCoins");
				Assert.Equal("PopUpCoins", Menu);
				Assert.Equal("2500", Text("PopUpCoins/Coins1/Amount"));
				Assert.Equal("22", Text("PopUpCoins/Coins1/Price"));

				game.Run("click PopUpCoins/Coins1", "wait 0.5");
				// evo2 holds the diamonds and evo1 the coins, matching the map texts checked
				// after.
				Assert.Equal(108 - 22, ProfileManager.evo2);
				Assert.Equal(2500, ProfileManager.evo1);
				Assert.Equal("2500", Text("PopUpCoins/CoinsNow"));
				Assert.Equal("2500", Text("MapUI/CoinsAmount"));
				Assert.Equal("86", Text("MapUI/Diamonds/DiamondsAmount"));
				Assert.Equal("0", Text("MapUI/TokensAmount"));

				game.Run("click PopUpCoins/Close");
				Assert.Equal("MapUI", Menu);
				// A new run on the same data folder shows the purchase was saved, not only held in
				// statics.
				game.Restart();
				game.Start("MapScene", 1);
				Assert.Equal("2500", Text("MapUI/CoinsAmount"));
				Assert.Equal("86", Text("MapUI/Diamonds/DiamondsAmount"));
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void TooFewDiamondsForCoinsChangeNothingAndOpenTheDiamondsPopUp()
		{
			using (TestGame game = PlayerOnTheMap(2))
			{
				// With 8 diamonds the 22-diamond pack can't be paid, so the diamonds pop-up opens
				// instead.
				game.Run("click Canvas/MapUI/OpenPopUpCoins", "click PopUpCoins/Coins0");
				Assert.Equal("PopUpGems", Menu);
				Assert.Equal(8, ProfileManager.evo2);
				Assert.Equal(0, ProfileManager.evo1);

				// Closing the diamonds pop-up returns to the coins pop-up it was opened from.
				game.Run("click PopUpGems/Close");
				Assert.Equal("PopUpCoins", Menu);
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void EnergyRefillsOnePerTenMinutesUpToTheMaximumAndTheCounterShowsTheNext()
		{
			using (TestGame game = PlayerOnTheMap(2))
			{
				// 10 stays below the maximum after refilling; 19 would pass it.
				foreach (int energy in new[] { 10, 19 })
				{
					PreviewLabs.PlayerPrefs.SetInt("curAP", energy);
					// A last refill time 31 minutes ago gives three full ten-minute steps and one
					// minute into the fourth.
					PreviewLabs.PlayerPrefs.SetString("curTime", DateTime.Now.AddMinutes(-31).ToString(CultureInfo.InvariantCulture));
					// Flush writes the data to disk before the restart so the new run reads it.
					PreviewLabs.PlayerPrefs.Flush();
					game.Restart();
					game.Start("MapScene", 1);
					System.Threading.Thread.Sleep(1100);	// the profile counts in real seconds
					game.Run("wait 0.1");
					// 10 + 3 = 13; 19 + 3 = 22 is capped at 20.
					Assert.Equal(Math.Min(energy + 3, 20), ProfileManager.curAP);
					Assert.Equal(ProfileManager.curAP + "/20", Text("MapUI/EnergyAmount"));
					float alpha = TestGame.Find("MapUI/EnergyTimer").GetComponent<CanvasGroup>().alpha;
					// At 13 the next point is about 8:58 away after the 1.1-second sleep, so the
					// text starts "08:5"; at the maximum the timer is hidden by alpha 0.
					if (energy == 10) Assert.True(alpha == 1 && Text("MapUI/EnergyTimer/EnergyTime").StartsWith("08:5"), Text("MapUI/EnergyTimer/EnergyTime"));
					else Assert.Equal(0, alpha);
				}
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void EnergyUpgradeAddsTwoAndFillsOrOpensTheCoinsPopUpAndTheAdRewardStopsAtTheMaximum()
		{
			using (TestGame game = PlayerOnTheMap(2))
			{
				// 20 - 6 leaves 14, so the upgrade is later seen to fill energy and not just add
				// 2.
				ProfileManager.subtractAP(6);
				// The upgrade costs 20 diamonds, more than the starting 8, so the coins pop-up
				// opens and the maximum stays 20.
				game.Run("click Canvas/MapUI/OpenPopUpEnergy", "click PopUpEnergy/UpgradeEnergy");
				Assert.Equal("PopUpCoins", Menu);
				Assert.Equal(20, ProfileManager.maxAP);

				// With 108 diamonds the upgrade costs 20, leaving 88, and both maximum and energy
				// become 22.
				game.Run("click PopUpCoins/Close", "click Canvas/MapUI/Debug", "click Canvas/MapUI/DebugPanel/AddMoreDiamods", "click PopUpEnergy/UpgradeEnergy");
				Assert.Equal(22, ProfileManager.maxAP);
				Assert.Equal(22, ProfileManager.curAP);
				Assert.Equal(108 - 20, ProfileManager.evo2);
				Assert.Equal("22/22", Text("PopUpEnergy/EnergyNow"));
				Assert.Equal("22/22", Text("MapUI/EnergyAmount"));

				// the video button waits for the ad plugin; its reward never passes the maximum
				ProfileManager.subtractAP(3);
				// The button stays hidden until the ad plugin reports a reward ad ready through
				// the call command.
				Assert.False(TestGame.Find("PopUpEnergy/WatchVideo").activeSelf);
				game.Run("call ZenvirixCMS ZenvirixCMS.isActionLoadedResult Ready#Reward");
				Assert.True(TestGame.Find("PopUpEnergy/WatchVideo").activeSelf);
				Assert.Equal("+5", Text("PopUpEnergy/WatchVideo/Amount"));
				// 19 + 5 would be 24; the reward stops at the maximum of 22.
				game.Run("click PopUpEnergy/WatchVideo", "call ZenvirixCMS ZenvirixCMS.RewardFinished 5");
				Assert.Equal(22, ProfileManager.curAP);
				Assert.Equal("22/22", Text("PopUpEnergy/EnergyNow"));
				game.AssertNoErrors();
			}
		}

		[Fact]
		public void DiamondPurchasesAreRefusedUnlessPaidThenGrantThePackAndLargerPacksRemoveAds()
		{
			using (TestGame game = PlayerOnTheMap(2))
			{
				// The plugin's price for the large pack replaces the text shown on Gems2.
				game.Run("call ZenvirixCMS ZenvirixCMS.PriceInApp \"large#1,99 €\"", "click Canvas/MapUI/OpenPopUpGems");
				Assert.Equal("1,99 €", Text("PopUpGems/Gems2/Price"));
				Assert.Equal("65", Text("PopUpGems/Gems2/Amount"));

				Assert.Contains("Purchase failed: Purchase of small refused", game.Run("click PopUpGems/Gems0"));
				Assert.Equal(8, ProfileManager.evo2);

				// Lets the next purchase succeed; the small pack adds 10 and leaves the RemoveAds
				// key unset.
				OnePF.OpenIAB.PayNextPurchaseForTest();
				game.Run("click PopUpGems/Gems0");
				Assert.Equal(8 + 10, ProfileManager.evo2);
				Assert.False(PreviewLabs.PlayerPrefs.HasKey("RemoveAds"));

				OnePF.OpenIAB.PayNextPurchaseForTest();
				// The large pack adds 65, so 8 + 10 + 65 = 83, and also sets RemoveAds.
				game.Run("click PopUpGems/Gems2", "wait 0.5");
				Assert.Equal(8 + 10 + 65, ProfileManager.evo2);
				Assert.True(PreviewLabs.PlayerPrefs.GetBool("RemoveAds", false));
				Assert.Equal("83", Text("MapUI/Diamonds/DiamondsAmount"));
				game.AssertNoErrors();
			}
		}
	}
}
