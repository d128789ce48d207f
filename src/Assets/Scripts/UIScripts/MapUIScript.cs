/*
 * Copies profile values into the map HUD. It polls every frame and rewrites a text only when the
 * cached value changes. The caches start at -1, so the first check writes any non-negative value.
 * When energy rises, a particle effect spawns. A refill countdown shows the time left until the
 * next point and is hidden when energy is full or the counter is off.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class MapUIScript : MonoBehaviour
{
	public Text textAP;
	public Text textCoin;

	public Text textTime;
	public CanvasGroup timeHolder;
	
	private int oldCoins = -1;
	private int oldAP = -1;
	private int oldMaxAP = -1;

	public Text tokensText;
	private int oldTokens = -1;
	public Transform energyGainHolder;
	public GameObject energyGainParticles;

	TimeSpan oldTime;
	TimeSpan tmpTime;
	
	void OnEnable ()
	{
		// Syncing the cache on enable means energy gained while the map was hidden spawns no
		// particles.
		UpdateAPtexts();
	}

	// Update is called once per frame
	void Update ()
	{
		if (textCoin != null)
		{
			if (oldCoins != ProfileManager.evo1)
			{
				oldCoins = ProfileManager.evo1;
				textCoin.text = oldCoins.ToString();
			}
		}

		if (textAP != null)
		{
			if (oldAP != ProfileManager.curAP || oldMaxAP != ProfileManager.maxAP)
			{
				// Only an increase spawns particles; a drop or a change in max AP just rewrites
				// the text.
				if (oldAP < ProfileManager.curAP)
				{
					//energy gain
					GameObject tmpParticles = Instantiate(energyGainParticles);
					tmpParticles.AddComponent<ParticleSystemAutoDestroy>();
					tmpParticles.transform.position = energyGainHolder.position;
				}

				UpdateAPtexts();
			}
		}

		if (textTime != null)
		{
			// Reads the caches updated just above, so reaching full energy hides the timer in the
			// same frame.
			if (oldAP == oldMaxAP || !ProfileManager.showCounter)
			{
				timeHolder.alpha = 0.0f;
			}
			else
			{
				if (oldTime != ProfileManager.counterAP)
				{
					oldTime = ProfileManager.counterAP;
					// Example: an interval of 5:00 and an elapsed count of 1:20 shows 03:40. Only
					// minutes and seconds are shown, so any hours are dropped.
					tmpTime = ProfileManager.intervalForAP - oldTime;
					textTime.text = string.Format("{0:D2}:{1:D2}", tmpTime.Minutes, tmpTime.Seconds);
					timeHolder.alpha = 1.0f;
				}
			}
		}
		
		if (tokensText != null)
		{
			if (oldTokens != ProfileManager.achivments[9])
			{
				oldTokens = ProfileManager.achivments[9];
				tokensText.text = oldTokens.ToString();
			}
		}
	}

	private void UpdateAPtexts()
	{
		oldAP = ProfileManager.curAP;
		oldMaxAP = ProfileManager.maxAP;
		textAP.text = oldAP.ToString()+"/"+oldMaxAP.ToString();
	}
}
