using UnityEngine;
using UnityEngine.UI;

public class LevelEditorEnemies : MonoBehaviour 
{
	public GameObject premadeEnemyForm;			// formular natipski neprijatelj
	public Transform enemyHolder;				// transformacija koja drži neprijatelje
	public Text numberOfEnemies;				// kao što ti ime kaze
	
	private int noOfEnemies;					// privatno se koristi da proveri da li se broj neprijatelja promenio
	private int enemyFormUniqueNumber;			// jedinstven tag za neprijatelja
	private int oldNoOfEnemies = -1;			// stari broj neprijatelja za poređenje
	
	public void AddEnemy()// dodavanje novog neprejatelja
	{
		// Defaults are ID 1, energy 1000, one turn, strength 1, one attack, immune colour 0,
		// extras 1 and 2.
		AddEnemy(1, 1000, 1, 1, 1, 0, 1, 2);
	}

	public void AddEnemy(int ID, int energy, int turns, int str, int num, int imun, int xtr1, int xtr2)	// dodavanje novog neprejatelja i njegovo popunjavanje parametrima
	{
		enemyFormUniqueNumber++;
		GameObject tgo = Instantiate(premadeEnemyForm);
        // A unique name is required because the form finds its children by path from this name.
        // The counter only grows, even across ResetAll.
        tgo.gameObject.name = "enemyForm_" + enemyFormUniqueNumber.ToString();
		tgo.transform.SetParent(enemyHolder);
			tgo.GetComponent<LevelEditorEnemyForm>().Initialise(ID, energy, turns, str, num, imun, xtr1,xtr2);
	}
	
	void Update()
	{
		// Counted every frame because Destroy is deferred, so removed forms drop out of the count
		// a frame later.
		noOfEnemies = enemyHolder.childCount;
		if(oldNoOfEnemies != noOfEnemies)
		{
			numberOfEnemies.text = noOfEnemies.ToString();
			oldNoOfEnemies = noOfEnemies;
		}
	}
	
	public void ResetAll()
	{
		foreach(Transform cg in enemyHolder)
			Destroy(cg.gameObject);
	}

	public string ReturnEnemyForSave(int index)		// vraća string formata: ID,Health,EnemyTurn,AttackStrength,AttackNumber,ColorID,xtra1,xtra2
	{
	    // The index is the sibling position, so saved order follows the on-screen order after
	    // arrow-key moves.
	    foreach (Transform en in enemyHolder)
	    {
	        if (en.GetSiblingIndex() == index)
	            return en.GetComponent<LevelEditorEnemyForm>().ReturnInfo();
	    }
	    return string.Empty;	  //  something went wrong
	}
}
