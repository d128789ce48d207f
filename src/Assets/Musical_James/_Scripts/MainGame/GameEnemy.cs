/*
 * Forwards each call to the EnemyScript on the parent object, which Start looks up once; that
 * script plays the particles and sounds.
 */
using UnityEngine;

public class GameEnemy : MonoBehaviour
{
	private EnemyScript parentHolder;

	void Start()
	{
		parentHolder = transform.parent.gameObject.GetComponent<EnemyScript>();
	}

	public void Explode()
	{
		parentHolder.PlayKilledParticles();
	}

	public void Die()
	{
		parentHolder.PlayDieSound();
	}

	public void Laugh()
	{
		parentHolder.PlayLaughSound();
	}

	public void Ugh()
	{
		parentHolder.PlayHitSound();
	}

}
