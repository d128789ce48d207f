using UnityEngine;

public class LevelEditorChooseBall : MonoBehaviour 
{
	public GameObject premadeBall;				// tipska kuglica koja se pravi u onoliko primeraka  koliko postoji tipova kuglica
	public LevelEditorBallInfo[] ballTypes;		// definisane kuglice
	
	void Awake () 
	{
		for(int i = 0; i < ballTypes.Length; i++)
		{	
			GameObject tgo = Instantiate(premadeBall);	// nova tipska kuglica na definisanoj poziciji
			tgo.transform.SetParent(this.transform, false);
			tgo.GetComponent<LevelEditorBallScript>().InitialiseBall(ballTypes[i]);	// preduslov za funkcionisanje Initialiase ball funkcije je da prvo stigne Awake poziv na odgovarajućoj skripti	
		}
		// The template is removed after cloning so it does not remain as one extra ball next to
		// the clones.
		Destroy(premadeBall);
	}
}
