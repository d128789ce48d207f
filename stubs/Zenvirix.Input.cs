// Stand-in for Zenvirix.Input, the ad plugin's (Zenvirix CMS) component that turns the player's input off while an ad shows.
using System;

namespace Zenvirix
{
	public class Input : UnityEngine.MonoBehaviour
	{
		// False between TurnOffUserInteraction and TurnOnUserInteraction.
		public static bool userInteraction = true;

		public static void TurnOffUserInteraction()
		{
			userInteraction = false;
			Console.WriteLine("Zenvirix.Input: user interaction off");
		}

		public static void TurnOnUserInteraction()
		{
			userInteraction = true;
			Console.WriteLine("Zenvirix.Input: user interaction on");
		}
	}
}
