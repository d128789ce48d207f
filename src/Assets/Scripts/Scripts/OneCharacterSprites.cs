/*
 * Serializable sprite list that can be indexed directly on the object.
 */
using UnityEngine;

[System.Serializable]
public class OneCharacterSprites{
	public Sprite[] sprites;

	public Sprite this[int index]{
		get { return sprites [index];}
		set { sprites [index] = value;}
	}
}
