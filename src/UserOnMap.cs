/*
 * Shows a user on the map with a badge sprite and a placeholder photo, then swaps in the user's
 * photo once it has loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UserOnMap : MonoBehaviour 
{
	public tk2dSprite badgeSprite;
	
	
	private UserGameData user;
	
	public void Initialize(UserGameData friend)
	{
		user = friend;
		user.CalculateNumberOfStars();
		badgeSprite.SetSprite(GameManager.GetUserBadgeSpriteName(user));
		gameObject.renderer.material.mainTexture = GameManager.instance.missingPictureTexture;
		StartCoroutine(KeepTryingToChangePhoto());
	}
	
	private void OpenMenuUserInfo()
	{
		GUIManager.instance.ShowMenuUserInfo(user);
	}
	
	IEnumerator KeepTryingToChangePhoto()
	{
		// Users without the app installed keep the placeholder; otherwise it checks once a second,
		// each time in a new coroutine, until userTexture is set.
		if(user.isAppInstalledOnFB)
		{
			if(user.userTexture != null)
			{
				gameObject.renderer.material.mainTexture = user.userTexture;	
			}
			else
			{
				
				yield return new WaitForSeconds(1);
				StartCoroutine(KeepTryingToChangePhoto());
				
			}
					
		}
	}
}
