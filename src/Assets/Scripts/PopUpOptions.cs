/*
 * Drives the options pop-up: on enable it sets up the sound controls, the level energy cost,
 * localized texts and the energy label. Each frame it hides the Facebook login block once logged
 * in. When energy changes it spawns spend or gain particles and refreshes the label.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUpOptions : MonoBehaviour {
	public Text energyText;
	public Text energyCost;
	public Text[] allTexts;
	public Transform energyParticlesHolder;
	public GameObject energyGainParticles;
	public GameObject energySpendParticles;
	public GameObject faceLogInHolder;

	/// <summary>
	/// Starts at -1 so it differs from any real energy value until UpdateEnergyText records curAP.
	/// </summary>
	private int curEnergy = -1;
	// Use this for initialization
	void OnEnable () {
		// Looks up the sound manager by object name; if none exists, sound setup is skipped.
		GameObject _smgr = GameObject.Find ("SoundManager");
		if (_smgr != null) {
			_smgr.GetComponent<SoundManager> ().InitializeOptionSoundSettings ();
		}
		if (energyCost != null) {
			energyCost.text = ProfileManager.curLevelEnergyCost.ToString ();
		}
		if (allTexts.Length > 0) {
			LanguageManager.ChangeTexts (allTexts);
		}
		UpdateEnergyText ();
		// This check is repeated in Update, so the login block also hides when a login finishes
		// while the pop-up is open.
		if (faceLogInHolder != null && (ProfileManager.faceDone || Facebook.Unity.FB.IsLoggedIn)) {
			faceLogInHolder.SetActive (false);
		}
	}

	void Update() {
		if (faceLogInHolder != null && (ProfileManager.faceDone || Facebook.Unity.FB.IsLoggedIn)) {
			faceLogInHolder.SetActive (false);
		}
		// The direction of the change picks the effect: a drop spawns spend particles, a rise
		// spawns gain particles.
		if (energyText != null && curEnergy != ProfileManager.curAP) {
			if(curEnergy > ProfileManager.curAP){
				PlaceParticles(energySpendParticles, energyParticlesHolder);
			}else{
				PlaceParticles(energyGainParticles, energyParticlesHolder);
			}
			UpdateEnergyText();
		}
	}
	void UpdateEnergyText(){
		if (energyText != null) {
			curEnergy = ProfileManager.curAP;
			energyText.text = string.Format ("{0}/{1}", curEnergy, ProfileManager.maxAP);
		}
	}
	void PlaceParticles(GameObject _particle, Transform _place){
		GameObject _temp = Instantiate (_particle);
		_temp.AddComponent<ParticleSystemAutoDestroy>();
		_temp.transform.SetParent (_place);
		_temp.transform.localPosition = Vector3.zero;
	}
	/// <summary>
	/// Starts the ProfileManager login only while FB reports no session.
	/// </summary>
	public void FaceLogIn(){
		if (!Facebook.Unity.FB.IsLoggedIn) {
			ProfileManager.LogInToFace ();
		}
	}
}
