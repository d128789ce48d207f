/*
 * Drives the battle screen's display. It shows one character sprite per color, whose highlight
 * fill shows that power-up's charge. It plays a particle burst over each visible, fully charged
 * power-up. It also shows an enemy health bar and a second bar that previews pending damage, an
 * immunity icon and the turn count. UpdateHealth and TheoreticalDamage change nothing until
 * InitialiseEnemyHealth has been called with nonzero health.
 */
using UnityEngine.UI;
using UnityEngine;

public class CharacterInfoScript : MonoBehaviour {

	//character sprites, two fill amounts for two base colors
	public GameObject[] powerUps;
	public Image[] colorBase;
	public Image[] colorHL;
	//scale characters
	public float spriteScale;
	//fill amount
	private float[] percentage;

	// ENEMY STUFF
	public GameObject uiHealthHolder;
	public Text uiEnemyHealth;
	public Image uiEnemyCurHealth;
	public Image uiEnemyTheoryHealth;
	private int enemyMaxHealth;
	private int enemyCurHealth;
	private int enemyTheoryHealth;
	private bool enemyHealthActive;
	// ENEMY IMMUNITY
	public Sprite[] immunitySprites;
	public Image immunityImage;
	public GameObject immunityHolder;

	// TURN COUNTER
	public Text uiTurns;

	// PARTICLE
	public GameObject bonusFillParticles;

	/// <summary>
	/// Base and highlight images get the same sprite and size, the sprite's bounds times
	/// spriteScale, so they overlap exactly; color indexes both parallel arrays.
	/// </summary>
	public void SetSprite(int color, Sprite sprajt){
		colorBase [color].sprite = sprajt;
		colorHL [color].sprite = sprajt;

		colorBase [color].rectTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, sprajt.bounds.size.x * spriteScale);
		colorBase [color].rectTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, sprajt.bounds.size.y * spriteScale);

		colorHL [color].rectTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, sprajt.bounds.size.x * spriteScale);
		colorHL [color].rectTransform.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, sprajt.bounds.size.y * spriteScale);
	}

	// FILL THE SPRITE
	public void SetPercentage(int color, float perc, bool visible){
		powerUps[color].SetActive(visible);
		colorHL [color].fillAmount = perc;
	}


	public void FinalizeChain(){
		// Starts at 1, so index 0 never gets a burst. The particle is placed one unit lower in z
		// than the power-up.
		for (int i = 1; i < powerUps.Length; i++) {
			if (powerUps [i].activeSelf && colorHL [i].fillAmount >= 1f) {
				Debug.Log("asdasdasdasd");
				GameObject powerUpHit = Instantiate (bonusFillParticles);
				powerUpHit.AddComponent (typeof(ParticleSystemAutoDestroy));
				Vector3 pos = powerUps [i].transform.position; pos.z--;
				powerUpHit.transform.position = pos;
			}
		}

	}
		
	/// <summary>
	/// Health 0 hides the bar and turns off later updates. A positive immunityID picks the icon
	/// from immunitySprites, and 0 hides it.
	/// </summary>
	public void InitialiseEnemyHealth(int health, int immunityID=0){
		if (health != 0) {

			if (immunityID > 0) {
				immunityImage.sprite = immunitySprites [immunityID];
				immunityHolder.SetActive (true);
			} else {
				immunityHolder.SetActive (false);
			}

			uiHealthHolder.SetActive (true);
			enemyMaxHealth = health;
			enemyCurHealth = health;
			uiEnemyCurHealth.fillAmount = 1f;
			uiEnemyTheoryHealth.fillAmount = 1f;
			uiEnemyHealth.text = health.ToString ();
			enemyHealthActive = true;
		} else {
			uiHealthHolder.SetActive (false);
			enemyHealthActive = false;
		}
	}

	public void UpdateHealth(int health){
		if (enemyHealthActive) {
			// ? gotovo ujednacavanje
			enemyCurHealth = health;
			if (enemyCurHealth < 0) {
				enemyCurHealth = 0;
			}
			// Both bars snap to the same fraction, so any damage preview is cleared; 30 of 120
			// gives 0.25.
			float perc = (float)enemyCurHealth / (float)enemyMaxHealth;
			uiEnemyCurHealth.fillAmount = perc;// ussation of the theoretical and current
			uiEnemyTheoryHealth.fillAmount = perc;
			uiEnemyHealth.text = enemyCurHealth.ToString ();
		}
	}

	public void TheoreticalDamage(int health){
		if (enemyHealthActive) {
			if (health > 0) {
				// Here health is the pending damage. With current 100, max 200 and damage 40, the
				// preview bar shows 0.3 and the text reads "40/100". Zero or less restores the
				// plain view through UpdateHealth.
				float perc = (float)(enemyCurHealth - health) / (float)enemyMaxHealth;
				uiEnemyTheoryHealth.fillAmount = perc;
				uiEnemyHealth.text = health.ToString ()+"/"+enemyCurHealth.ToString();
			} else {
				UpdateHealth (enemyCurHealth);
			}
		}
	}

	public void UpdateTurns(int turns){
		uiTurns.text = turns.ToString ();
	}
} //CLASS
