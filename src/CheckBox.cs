/*
 * A two-state checkbox whose flag and checkedObj visibility are set together; SwapState flips
 * between them. The flag starts false without touching checkedObj.
 */
using UnityEngine;

public class CheckBox : MonoBehaviour 
{
	public GameObject checkedObj;
	
	private bool isEnabled;
	
	public bool IsEnabled {
		get {
			return isEnabled;
		}
	}
	
	public void EnableCheckBox() 
	{
		isEnabled = true;
		checkedObj.SetActive(true);
	}
	
	
	public void DisableCheckBox() 
	{
		isEnabled = false;
		checkedObj.SetActive(false);
	}
	
	
	public void SwapState() 
	{
		if (isEnabled) {
			DisableCheckBox();
		}
		else {
			EnableCheckBox();
		}
		
	}
	
	
}
