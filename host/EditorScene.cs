using UnityEngine;

namespace Host
{
	public static class EditorScene
	{
		public static void Build()
		{
		}
	}
}
