using UnityEngine;

public class LevelEditorPrepareGoals : MonoBehaviour 
{
	public GameObject premadeGoalForm;			// goal form template, kept inactive, outside the holders
	public Transform[] goalHolders;				// one for each of 1, 2 and 3 stars; they hold only goal forms

	private int goalFormUniqueNumber;			// unique tag for a form

	public void AddGoal(int stars)				// a new goal (the "add" button of a row)
	{
		AddGoal(stars, 0, 1);
	}

	public void AddGoal(int stars, int ID, int num)	// stars: 0, 1, 2 for 1, 2, 3 stars
	{
		// LevelEditorGoals.Awake finds its children by its name: name the form before it wakes
		premadeGoalForm.SetActive(false);
		goalFormUniqueNumber++;
		GameObject tgo = Instantiate(premadeGoalForm);
		tgo.name = "goalForm_" + goalFormUniqueNumber.ToString();
		tgo.transform.SetParent(goalHolders[stars], false);
		tgo.SetActive(true);
		tgo.GetComponent<LevelEditorGoals>().Initialise(ID, num);
	}

	public void ResetAll()
	{
		for (int i = 0; i < goalHolders.Length; i++)
		{
			// Destroy comes at the end of the frame: detach the form now, so that the holder is empty at once
			for (int j = goalHolders[i].childCount - 1; j > -1; j--)
			{
				Transform cg = goalHolders[i].GetChild(j);
				cg.SetParent(null);
				Destroy(cg.gameObject);
			}
		}
	}

	public string ReturnGoalsForSave(int stars)	// "ID,number,ID,number..." in sibling order, "" with no goals
	{
		string goals = string.Empty;
		Transform holder = goalHolders[stars];
		for (int i = 0; i < holder.childCount; i++)
		{
			LevelEditorGoals goal = holder.GetChild(i).GetComponent<LevelEditorGoals>();
			if (goal == null)
				continue;
			if (goals != string.Empty)
				goals += ",";
			goals += goal.achivmentID.ToString() + "," + goal.goalNumber.ToString();
		}
		return goals;
	}
}
