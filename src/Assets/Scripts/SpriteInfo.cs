/*
 * Records a sprite's name, its pixel size rounded up and a normalized pivot derived from its
 * bounds. Instances sort by height ascending, and a null instance sorts first.
 */
using System;
using ArabicSupport;

public class SpriteInfo : IComparable < SpriteInfo >
{
	public string name;
	public int height;
	public int width;
	
	public UnityEngine.Sprite oldSprite;
	public UnityEngine.Sprite newSprite;
	
	public UnityEngine.Vector2 pivotPoint;
	
	
	public SpriteInfo(UnityEngine.Sprite sprajt)
	{
		oldSprite = sprajt;
		
		name = oldSprite.name;
		height = UnityEngine.Mathf.CeilToInt(oldSprite.rect.height);
		width = UnityEngine.Mathf.CeilToInt(oldSprite.rect.width);
		
		newSprite = null;
		
		float pixelsPerUnit = width / oldSprite.bounds.size.x;
		// The pivot is 0.5 minus the bounds center divided by the bounds size on each axis, so a
		// sprite with a centered bounds gets (0.5, 0.5).
		pivotPoint = new UnityEngine.Vector2(0.5f - (pixelsPerUnit / width) * oldSprite.bounds.center.x, 0.5f - (pixelsPerUnit / height) * oldSprite.bounds.center.y);
	}
	
	
	
	public int CompareTo(SpriteInfo other)
	{
		if (other == null) 
		{
			return 1;
		}
		return height - other.height;
	}
}
