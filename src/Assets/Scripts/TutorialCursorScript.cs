/*
 * Animates a tutorial pointer around a looping path of local positions. InitialiseMove copies the
 * points at the cursor's own depth and starts the coroutine, which interpolates segment by
 * segment. After the last point it pauses, plays an out animation and restarts from the first
 * point, until StopTutorialCursor ends it.
 */
using UnityEngine;
using System.Collections;

public class TutorialCursorScript : MonoBehaviour {

	public GameObject tutorialCursorSprite;

	public float cursorSpeed;
	public float cursorDelay;
	public float cursorPause;
	
	
	private Vector3[] cursorPos;
	private float movePercent;
	private int pointIndex;

	private bool cursorWait;
	private bool showCursor;

	private float positionZ;


	// Use this for initialization
	private void Start()
	{
		tutorialCursorSprite.SetActive( false );
		positionZ = transform.localPosition.z;
	}



	public void InitialiseMove( Vector3[] positions )
	{
		cursorPos = new Vector3[ positions.Length ];

		for( pointIndex=0; pointIndex<positions.Length; pointIndex++ )
		{
			cursorPos[pointIndex] = new Vector3( positions[pointIndex].x, positions[pointIndex].y, positionZ );
		}
		showCursor = true;
		tutorialCursorSprite.SetActive( true );
		StartCoroutine( ShowTutorialCursor() );
	}


	public void StopTutorialCursor()
	{
		showCursor = false;
		movePercent = 0;
		StopAllCoroutines();
		tutorialCursorSprite.GetComponent<Animation>().Play("TutorialOut");
	}

	IEnumerator ShowTutorialCursor()
	{
		pointIndex = 0;
		while( showCursor )
		{
			// With cursorSpeed 2, movePercent grows by 2 per second, so each segment, spanning 0
			// to 1, takes half a second.
			movePercent += Time.deltaTime * cursorSpeed;	
			if( movePercent > 1 )
			{
				movePercent = 0;
				pointIndex++;
				// The path needs at least two points. With four points the segments start at
				// indexes 0 to 2, so reaching index 3 wraps back to 0.
				if( pointIndex > (cursorPos.Length-2) )
				{
					pointIndex=0;
					yield return new WaitForSeconds( cursorPause );
					tutorialCursorSprite.GetComponent<Animation>().Play("TutorialOut");
					yield return new WaitForSeconds( cursorDelay );
					transform.localPosition = cursorPos[0];
					if( showCursor )
						tutorialCursorSprite.SetActive( true );
				}
			}
			transform.localPosition = Vector3.Lerp( cursorPos[pointIndex], cursorPos[pointIndex+1], movePercent );
			yield return null;
		}
		tutorialCursorSprite.GetComponent<Animation>().Play("TutorialOut");
	}

}
