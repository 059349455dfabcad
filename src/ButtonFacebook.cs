/*
 * The first instance becomes the shared instance and hides itself when already logged in to
 * Facebook.
 */
using UnityEngine;

public class ButtonFacebook : MonoBehaviour 
{
	public static GameObject instance;
	
	void Awake()
	{
		if (instance == null) {
			instance = gameObject;
			if (FB.IsLoggedIn) {
				gameObject.SetActive(false);
			}
		}
	}

	void Start () {
	
	}
	
	void LogInToFacebook() 
	{
		FacebookManager.instance.LogIn(null);		
	}
}
