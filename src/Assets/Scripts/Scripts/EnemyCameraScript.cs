/*
 * Slides this object's x toward a target with SmoothDamp. y and z stay as they were in Awake.
 */
using UnityEngine.UI;
using UnityEngine;

public class EnemyCameraScript : MonoBehaviour {

	//which way to move
	private Vector3 oldPos;
	private Vector3 newPos;
	private float distance;
	private float counter;
	private bool move = false;
	//new logic
	private float velocity;
	private Transform thisTransform;
	private Vector3 position;
	private float targetPosition;
	private float smoothTime = 1f;
	private float treshold = 0.01f;
	/// <summary>
	/// Awake is called when the script instance is being loaded.
	/// </summary>
	void Awake()
	{
		thisTransform = transform;
		position = thisTransform.position;
	}

	void Update(){
		if(move){
			position.x = Mathf.SmoothDamp(position.x, targetPosition, ref velocity, smoothTime);
			thisTransform.position = position;

			// Stops once the damped speed drops below 0.01.
			if(Mathf.Abs(velocity) < treshold)
				move = false;
		}
	}

	public void MoveToPosition(float pos){
		// The target is negated before the 0.4 offset, unlike SpawnAtPosition: pos 2 moves to -1.6
		// but spawns at 2.4.
		targetPosition = -pos + 0.4f;
		move = true;
	} 

	public void SpawnAtPosition(float pos){
		position.x = pos + 0.4f;
		thisTransform.position = position;

		move=false;
	}


}//CLASS
