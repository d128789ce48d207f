// Stand-in for Zenvirix.Input, the ad plugin's (Zenvirix CMS) component that turns the player's input off while an ad shows.
using System;

namespace Zenvirix
{
	public class Input : UnityEngine.MonoBehaviour
	{
		public static void TurnOffUserInteraction()
		{
			Console.WriteLine("Zenvirix.Input: user interaction off");
		}

		public static void TurnOnUserInteraction()
		{
			Console.WriteLine("Zenvirix.Input: user interaction on");
		}
	}
}
