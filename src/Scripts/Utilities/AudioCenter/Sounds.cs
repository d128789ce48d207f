using UnityEngine;

[System.Serializable]
public class Sounds
{
	public AudioSource soundSource;		// the clip and its settings (mute, volume, panStereo, priority, pitch)
	public float delayTween;			// seconds before this sound may play again; 0 for no wait
	public float minPitch;				// lowest pitch allowed; 0 for no limit
	public float maxPitch;				// highest pitch allowed; 0 for no limit
}
