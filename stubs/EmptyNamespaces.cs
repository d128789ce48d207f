// Stand-in for ArabicSupport, I2 Localization (I2.Loc) and DOTween (DG.Tweening): the game imports them with `using` but calls nothing in them.
// A `using` needs the namespace to exist, and a namespace exists only if it holds a type: hence one empty class in each.

namespace ArabicSupport
{
	internal static class NamespaceMarker
	{
	}
}

namespace I2.Loc
{
	internal static class NamespaceMarker
	{
	}
}

namespace DG.Tweening
{
	internal static class NamespaceMarker
	{
	}
}
