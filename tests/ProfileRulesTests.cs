// The rules that need no scene: energy and the daily-reward streak.
using System;
using System.Globalization;
using Xunit;

namespace Tests
{
	public class ProfileRulesTests
	{
		[Fact]
		public void EnergyIsSpentOnlyWhenThereIsEnoughAndTheMaximumRaiseFillsIt()
		{
			using (new TestGame())
			{
				// A fresh TestGame restores the start-of-program statics on an empty data folder,
				// so energy starts at its maximum of 20.
				Assert.Equal(20, ProfileManager.curAP);
				Assert.True(ProfileManager.subtractAP(5));
				Assert.Equal(15, ProfileManager.curAP);
				Assert.False(ProfileManager.subtractAP(16));
				Assert.Equal(15, ProfileManager.curAP);
				// A negative amount is expected to act like its positive value: -15 from 15 leaves
				// 0.
				Assert.True(ProfileManager.subtractAP(-15));
				Assert.Equal(0, ProfileManager.curAP);

				ProfileManager.showCounter = true;
				// addAP is expected to do the same with a negative amount, so -3 from 0 gives 3;
				// the counter stays shown below the maximum.
				ProfileManager.addAP(-3);
				Assert.Equal(3, ProfileManager.curAP);
				Assert.True(ProfileManager.showCounter);

				// Raising the maximum by 2 fills energy to the new 22, hides the counter and saves
				// curAP.
				ProfileManager.addMaxAP(2);
				Assert.Equal(22, ProfileManager.maxAP);
				Assert.Equal(22, ProfileManager.curAP);
				Assert.False(ProfileManager.showCounter);
				Assert.Equal(22, PreviewLabs.PlayerPrefs.GetInt("curAP"));
			}
		}

		/// <summary>
		/// Writes the last claim in invariant-culture text plus the streak length, the saved state
		/// the daily reward is computed from.
		/// </summary>
		static void LastClaim(DateTime when, int streak)
		{
			PreviewLabs.PlayerPrefs.SetString("lastDailyReward", when.ToString(CultureInfo.InvariantCulture));
			PreviewLabs.PlayerPrefs.SetInt("totalDailyRewards", streak);
		}

		[Fact]
		public void DailyRewardCountsConsecutiveDaysUpToFive()
		{
			using (new TestGame())
			{
				// On empty data the first claim gives 1; a second claim the same day gives -1.
				Assert.Equal(1, ProfileManager.GetDailyReward());
				Assert.Equal(-1, ProfileManager.GetDailyReward());

				// A claim at noon yesterday with streak 1 counts as consecutive, giving 2.
				LastClaim(DateTime.Now.Date.AddDays(-1).AddHours(12), 1);
				Assert.Equal(2, ProfileManager.GetDailyReward());

				// A gap of more than two days resets a streak of 3 to 1.
				LastClaim(DateTime.Now.AddDays(-2).AddMinutes(-1), 3);
				Assert.Equal(1, ProfileManager.GetDailyReward());

				// A streak already at 5 restarts at 1 even on the next day.
				LastClaim(DateTime.Now.Date.AddDays(-1).AddHours(12), 5);
				Assert.Equal(1, ProfileManager.GetDailyReward());
			}
		}
	}
}
