/*
 * Sets the Facebook button label to match the login state each time the settings menu is enabled,
 * and toggles login or logout, refreshing the label in the callback.
 */
using UnityEngine;

public class MenuSettings : MonoBehaviour {
	
	
	public tk2dTextMesh facebookButtonString;
	
	
	void OnEnable(){
		SetFacebookButton();
	}
	
	void SetFacebookButton(){
		if (FB.IsLoggedIn){
			facebookButtonString.text = "Log out";
		} else {
			facebookButtonString.text = "Connect";
		}
	}
	
	void FacebookAction(){
        if (!FB.IsLoggedIn) {
            FacebookManager.instance.LogIn(SetFacebookButton, true);
        } else {
			FacebookManager.instance.LogOut(SetFacebookButton);
		}
	}
	
	void CloseMenu(){
		if (gameObject.activeSelf == true){
			GUIManager.instance.CloseActiveMenu();
		}
	} 
}
