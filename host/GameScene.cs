using UnityEngine;

namespace Host
{
	public static class GameScene
	{
		public static void Build()
		{
		}
	}
}
