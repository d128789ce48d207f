/*
 * Runs the energy pop-up: it shows the refill and upgrade prices and current/maximum energy, and
 * polls energy each frame to refresh the label and spawn particles. Refills go through the
 * ZenvirixCMS "Reward" action, while AddEnergy grants capped energy. UpgradeEnergy spends diamonds
 * to raise the cap by two.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpEnergyScript : MonoBehaviour {
	public Text curentAP;
	public Text energyFullCost;
	public Text energyUpgradeCost;

	private int fullEnergyCost;
	private int upgradeEnergyCost;
	private int oldAP;

	public MenuManager menuMgr;
	public Menu popUpCoinsMenu;

	public Transform coinsSpentHolder;
	public GameObject coinsSpentParticles;

	public Transform energyGainHolder;
	public GameObject energyGainParticles;

	public int energyGainSFX;
	public int energyUpgradeSFX;

	public GameObject watchVideo;
	// Use this for initialization
	void OnEnable () {
		watchVideo.SetActive(false);
		fullEnergyCost = GlobalVariables.fullEnergyCost;
		energyFullCost.text = "+" + fullEnergyCost.ToString ();
		upgradeEnergyCost = GlobalVariables.upgradeEnergyCost;
		energyUpgradeCost.text = upgradeEnergyCost.ToString ();
		oldAP = ProfileManager.curAP;
		// The D2 format pads to two digits, so 5 of 20 shows as "05/20".
		curentAP.text = string.Format ("{0:D2}/{1:D2}",oldAP,ProfileManager.maxAP);
		ZenvirixCMS.Instance.IsActionLoaded("Reward");
	}
		
	// Update is called once per frame
	void Update () {
		// Any change in curAP, including a drop, spawns the gain particles here; oldAP is updated
		// so each change fires once.
		if (oldAP != ProfileManager.curAP) {
			PlaceParticles (energyGainParticles, energyGainHolder);
			oldAP = ProfileManager.curAP;
			curentAP.text = string.Format ("{0:D2}/{1:D2}", oldAP, ProfileManager.maxAP);
		}
	}
	public void FullEnergy(){
		ZenvirixCMS.Instance.StartCMSAction("Reward");
	}
	/// <summary>
	/// Grants at most the room left under the cap: with max 20, current 15 and amount 10, only 5 is
	/// added. At full energy nothing is added, but the IsActionLoaded call still runs.
	/// </summary>
	public void AddEnergy(int amount){
		if (ProfileManager.curAP < ProfileManager.maxAP) {
			int _fullAmount = ProfileManager.maxAP - ProfileManager.curAP;
			if(_fullAmount < amount){
				amount = _fullAmount;
			}
			ProfileManager.addAP (amount);
			AnalyticsManager.Instance.ResourceEvent (amount, "Energy", "Purchase", "Full_Energy");
			AudioCenter.instance.PlaySFX (energyGainSFX);
		}
		ZenvirixCMS.Instance.IsActionLoaded("Reward");
	}
	public void UpgradeEnergy(){
		if (ProfileManager.AddDiamonds (-upgradeEnergyCost)) {
			// Computed before addMaxAP using the future cap, e.g. max 20 and current 15 gives 22 -
			// 15 = 7, the amount reported to analytics.
			int _fullAmount = ProfileManager.maxAP + 2- ProfileManager.curAP;
			ProfileManager.addMaxAP (2);
			AnalyticsManager.Instance.ResourceEvent (upgradeEnergyCost, "Gems", "Purchase", "Energy_Upgrade");
			AnalyticsManager.Instance.ResourceEvent (_fullAmount, "Energy", "Purchase", "Energy_Upgrade");
			// Shows oldAP, the value last seen by Update, beside the raised maximum.
			curentAP.text = string.Format ("{0:D2}/{1:D2}", oldAP, ProfileManager.maxAP);
			AudioCenter.instance.PlaySFX (energyUpgradeSFX);
		} else {
			menuMgr.TempShowMenu(popUpCoinsMenu);
		}
	}
	/// <summary>
	/// Parents the effect to the holder at its local origin; either argument being null makes this
	/// a no-op.
	/// </summary>
	void PlaceParticles(GameObject _particle, Transform _place){
		if (_particle != null && _place != null) {
			GameObject _obj = Instantiate (_particle);
			_obj.AddComponent<ParticleSystemAutoDestroy>();
			_obj.transform.SetParent (_place);
			_obj.transform.localPosition = Vector3.zero;
		}
	}
}
