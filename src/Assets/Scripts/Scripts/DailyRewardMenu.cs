/*
 * Daily reward popup. It reads the day number from PreviewLabs PlayerPrefs, defaulting to 1.
 * Claiming adds coins, with the larger last-reward amount on day 5, and reports them to analytics.
 * It then disables the button, plays the gift animation and, after half a second, fills the bar
 * from that day's mark to the next.
 */
using UnityEngine;
using System.Collections;
using PreviewLabs;
using UnityEngine.UI;

public class DailyRewardMenu : MonoBehaviour {

    public Image fillBar;
    public Text textNumberOfCoins;
    public Button claimButton;

    public Animation giftAnimation;

    /// <summary>
    /// Six marks: entry dayNumber - 1 is the start and entry dayNumber is the end, so the day must
    /// be between 1 and 5.
    /// </summary>
    private float[] fillBarPositions = { 0, 0.18f, 0.387f, 0.587f, 0.787f, 1f };
    public float fillSpeed;

    private int dayNumber;

    void OnEnable() {
        dayNumber = PreviewLabs.PlayerPrefs.GetInt("totalDailyRewards", 1);
        claimButton.enabled = true;
        giftAnimation.Rewind();
        fillBar.fillAmount = fillBarPositions[dayNumber-1];
    }

    public void GetRewards() {
        int coins = dayNumber == 5 ? GlobalVariables.dailyCoinsLastReward : GlobalVariables.dailyCoinsReward;
        textNumberOfCoins.text = coins.ToString();
        ProfileManager.addCoins(coins);
		AnalyticsManager.Instance.ResourceEvent(coins,"Coins","Reward","Daily");
        claimButton.enabled = false;
		giftAnimation.Play ();
		StartCoroutine (FillBarAnimation (0.5f));
    }

    IEnumerator FillBarAnimation(float delay) {
        yield return new WaitForSeconds(delay);
        float percentage = 0;
        // The bar advances by deltaTime times fillSpeed each frame; a fillSpeed of 2 finishes in
        // about half a second. Lerp clamps any overshoot to the end mark.
        while (percentage < 1) {
            percentage += Time.deltaTime * fillSpeed;
            fillBar.fillAmount = Mathf.Lerp(fillBarPositions[dayNumber-1], fillBarPositions[dayNumber], percentage);
            yield return null;
        }
    }

}
