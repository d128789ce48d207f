/*
 * Stretches the local x scale by the screen's aspect ratio divided by the reference aspect ratio.
 */
using UnityEngine;

public class ScreenAspectScaler : MonoBehaviour 
{
	public int originalWidth;
	public int originalHeight;


	void Start()
	{
		Vector3 temp = transform.localScale;
		temp.x *= ((float)Screen.width / Screen.height) / ((float)originalWidth / originalHeight);
		transform.localScale = temp;
	}
}
