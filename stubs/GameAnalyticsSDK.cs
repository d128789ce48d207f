// Stand-in for the GameAnalytics SDK (GameAnalyticsSDK): analytics service, not rebuilt. Each call prints one line.
using System;
using System.Globalization;

namespace GameAnalyticsSDK
{
	public enum GAResourceFlowType
	{
		Source,
		Sink
	}

	public enum GAProgressionStatus
	{
		Start,
		Complete,
		Fail
	}

	public static class GA_Setup
	{
		public enum GAGender
		{
			Male,
			Female
		}
	}

	public static class GameAnalytics
	{
		public static void SetFacebookId(string facebookId)
		{
			Print("SetFacebookId {0}", facebookId);
		}

		public static void SetBirthYear(int birthYear)
		{
			Print("SetBirthYear {0}", birthYear);
		}

		public static void SetGender(GA_Setup.GAGender gender)
		{
			Print("SetGender {0}", gender);
		}

		public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId)
		{
			Print("NewResourceEvent {0} currency={1} amount={2} itemType={3} itemId={4}", flowType, currency, amount, itemType, itemId);
		}

		public static void NewDesignEvent(string eventName, float value)
		{
			Print("NewDesignEvent {0} value={1}", eventName, value);
		}

		public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType, string receipt, string signature)
		{
			Print("NewBusinessEvent currency={0} amount={1} itemType={2} itemId={3} cartType={4} receipt={5} signature={6}",
				currency, amount, itemType, itemId, cartType, receipt, signature);
		}

		public static void NewProgressionEvent(GAProgressionStatus status, string progression01, string progression02, int score)
		{
			Print("NewProgressionEvent {0} progression01={1} progression02={2} score={3}", status, progression01, progression02, score);
		}

		static void Print(string format, params object[] args)
		{
			// Only writes the event to standard output; the real SDK sends events to the
			// GameAnalytics servers.
			Console.WriteLine("GameAnalytics: " + string.Format(CultureInfo.InvariantCulture, format, args));
		}
	}
}
