using System.Collections;
using UnityEngine;

public class Menu : MonoBehaviour {

	// Reference to animator component
	private Animator _animtor;
	
	// isOpen property to set if the window is open / closed
	// to display it on the default state of the Animation controller
	public bool IsOpen
	{

		get
		{
			return _animtor.GetBool("IsOpen");
		}

		set
		{
			// Before Awake has cached the Animator, the write waits one frame so the Animator is
			// fetched first.
			if (_animtor != null)
			{
				_animtor.SetBool ("IsOpen", value);
			}
			else
			{
				StartCoroutine(SetBoolDelayed("IsOpen", value));
			}
		}
	}

	// Check if the window has a animator component
	// and set it to the property
	public void Awake()
	{
		_animtor = GetComponent<Animator>();
		
		RectTransform myRectTransform = GetComponent<RectTransform>();
		// Zero offsets stretch the panel exactly to its anchors, whatever size it was given in the
		// editor.
		myRectTransform.offsetMin = myRectTransform.offsetMax = new Vector2(0, 0);
	}

	public void ResetObject()
	{
		gameObject.SetActive(false);
	}

	public void DisableObject(string gameObjectName)
	{
		GameObject disabledObject = GameObject.Find(gameObjectName);

		if (disabledObject != null) 
		{
			// GameObject.Find only returns active objects, so a found object is normally already
			// active.
			if (disabledObject.activeSelf)
			{
				disabledObject.SetActive(false);
			}
		}
	}

	#region IEnumerator to set bool delayed :(
	
	/// <summary>
	/// Starting a coroutine needs this object to be active.
	/// </summary>
	private IEnumerator SetBoolDelayed(string _name, bool _value)
	{
		yield return null;
		
		_animtor = GetComponent<Animator>();
		_animtor.SetBool(_name, _value);
	}
	#endregion

	public void DisableBackBtn()
	{
		GlobalVariables.disableBackBtn = true;
	}

	public void EnableBackBtn()
	{
		GlobalVariables.disableBackBtn = false;
	}
}
