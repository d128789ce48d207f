/*
 * One enemy on the battle screen. Initialize spawns its look prefab as a child, stores its
 * settings and finds four named limit children for placing hit effects. NextTurn runs its attack
 * countdown. Hit, Die and Laugh fire animator triggers. Restart restores the start values.
 */
using UnityEngine;

public class EnemyScript : MonoBehaviour {

	//prefab
	public GameObject[] enemyLooks;
	public GameObject enemyObject;

	//configuration
	public byte ID;
	public byte turn;
	public byte attackStr;
	public byte attackNum;
	public byte colorID;
	public float pos;//starting pos
	public float posOut;

	public int health;
	private int startHealth;

	public byte counter;

	//components
	private Animator enemyAnimator;

	//particles
	public GameObject enemyHitParticles;
	public GameObject enemyKilledParticles;

	//for allocating the hit point
	private Transform topLimit;
	private Transform bottomLimit;
	private Transform leftLimit;
	private Transform rightLimit;

	/// <summary>
	/// Must run before Hit, Die or Laugh, which use the animator and limits set here; enemyID
	/// indexes enemyLooks.
	/// </summary>
	public void Initialize(byte enemyID, int enemyHealth, byte enemyTurn, byte strength, byte number, byte color, float positionIN, float positionOUT){
		transform.localPosition = new Vector3 (positionIN, 0, 0);

		ID = enemyID;
		enemyObject = Instantiate (enemyLooks [ID]);
		enemyObject.SetActive (true);
		enemyObject.transform.SetParent (this.transform);
		enemyObject.transform.localPosition = new Vector3 (0, 0, 0);
		enemyAnimator = enemyObject.GetComponent<Animator> ();

		turn = enemyTurn;
		counter = enemyTurn;
		attackStr = strength;
		attackNum = number;
		colorID = color;
		pos = positionIN;
		posOut = positionOUT;
		health = enemyHealth;
		startHealth = health;

		// for position of hit effect
		for (int i = 0; i < enemyObject.transform.childCount; i++) {
			Transform child = enemyObject.transform.GetChild (i);

			switch (child.gameObject.name) {
			case "TopLimit":
				topLimit = child;
				break;
			case "BottomLimit":
				bottomLimit = child;
				break;
			case "LeftLimit":
				leftLimit = child;
				break;
			case "RightLimit":
				rightLimit = child;
				break;
			
			} // ?SWITCH
		}
	}//METHOD

	/// <summary>
	/// Restores counter and health from the values saved in Initialize.
	/// </summary>
	public void Restart(){
		enemyObject.SetActive (true);
		counter = turn;
		health = startHealth;
	}

	public void Die(){
		enemyAnimator.SetTrigger ("Killed");
		AudioCenter.instance.PlaySFX (24);
	}

	public void PlayKilledParticles(){
		GameObject particle = Instantiate (enemyKilledParticles);
		particle.AddComponent (typeof(ParticleSystemAutoDestroy));
		particle.transform.position = this.transform.position;
	}

	public void PlayDieSound(){
		AudioCenter.instance.PlaySFX (9);
	}

	/// <summary>
	/// IDs 1 and 2 never count down. Otherwise a counter at 0 first resets to turn. With turn 3,
	/// calls give 2, 1, 0, then 2 again.
	/// </summary>
	public void NextTurn(){//depending on the enemy , Bull has infinity turn counter
		if (ID != 1 && ID != 2) {//not BULL and SKELETON
			if (counter <= 0) {
				counter = turn;
			}
			counter--;
		}
	}

	public void Hit(){
		enemyAnimator.SetTrigger ("Hit");
		// enemy hit particle
		GameObject particle = Instantiate (enemyHitParticles);
		particle.AddComponent (typeof(ParticleSystemAutoDestroy));
		// Random point inside the rectangle spanned by the limits, at the bottom limit's z.
		Vector3 randomHitPoint = new Vector3 (UnityEngine.Random.Range (leftLimit.position.x, rightLimit.position.x), UnityEngine.Random.Range (bottomLimit.position.y, topLimit.position.y),bottomLimit.position.z);
		particle.transform.position = randomHitPoint;
	}

	public void PlayHitSound(){
		AudioCenter.instance.PlaySFX (8, 0.8f, 1.2f);
	}

	public void Laugh(){
		enemyAnimator.SetTrigger ("Attack");
	}

	//sfx

	public void PlayLaughSound(){
		// The value falls as ID rises: ID 0 gives 1.03, ID 3 gives 1.0.
		AudioCenter.instance.PlaySFX (10, (103 - ID)/100f);
	}
}
