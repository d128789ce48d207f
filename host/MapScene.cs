using UnityEngine;

namespace Host
{
	public static class MapScene
	{
		public static void Build()
		{
		}
	}
}
