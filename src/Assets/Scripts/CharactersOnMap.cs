/*
 * Spawns the prefab loaded from Resources by characterName as a child at this transform's origin;
 * ClearCharacter destroys the last spawned instance.
 */
using UnityEngine;

public class CharactersOnMap : MonoBehaviour 
{
	public string characterName;

	private GameObject characterInstance;


	public void ShowCharacter()
	{
		characterInstance = Instantiate(Resources.Load<GameObject>(characterName));
		characterInstance.transform.SetParent(transform, false);
		characterInstance.transform.localPosition = Vector3.zero;
	}

	public void ClearCharacter()
	{
		if (characterInstance)
		{
			Destroy(characterInstance);
		}
	}
}
