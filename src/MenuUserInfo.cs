/*
 * Fills the profile panel for one player, either the local user or a friend, and offers sending a
 * life, connecting to Facebook or closing. SetMenu stores the user that the login and send-life
 * callbacks reuse. It then starts a coroutine that polls once a second until that user's photo
 * texture exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenuUserInfo : MonoBehaviour {
	
	public static MenuUserInfo instance;
	
	public tk2dSprite badgeSprite;
	public tk2dTextMesh userNameString;
	public tk2dTextMesh startQuantityString;
	public tk2dTextMesh onLevelString;
	public tk2dTextMesh rankString;
	public GameObject userSprite;
	
	public GameObject sendLifeButton;
	public GameObject connectToFacebookButton;
	public GameObject doneButton;
	private UserGameData user;
	
	void Awake(){
		// Only the first instance becomes the shared instance and gets the placeholder photo and
		// empty texts.
		if (instance == null){
			instance = this;
			userSprite.renderer.material.mainTexture = GameManager.instance.missingPictureTexture;
			userNameString.text = string.Empty;
			startQuantityString.text = string.Empty;
			onLevelString.text = string.Empty;
		}
	}
	
	void CloseMenu(){
		GUIManager.instance.CloseActiveMenu();
	}
	
	void ConnectToFacebook(){
		FacebookManager.instance.LogIn(OnLoggedIn, false);
	}
	
	
	
	void OnLoggedIn(){
		SetMenu(user);
	}
	
	void SendLifeToThisFriend(){
		
		List<string> luckyFriend = new List<string>();
		luckyFriend.Add(user.facebookID);
		InviteFriendsMenu.instance.SendRequest(InviteFriendsMenu.InviteFriendsMenuType.SendLife,luckyFriend,SendLifeCallBack);
		
	}
	
	void SendLifeCallBack(){
		sendLifeButton.SetActive(false);
		doneButton.SetActive(true);
	}
	
	public void SetMenu(UserGameData userData){	
		// Halts the photo polling started for a previously shown user, so its texture cannot
		// overwrite this one.
		StopAllCoroutines();
		
		userSprite.renderer.material.mainTexture = GameManager.instance.missingPictureTexture;
		
		user = userData;
		userNameString.text = userData.userName;
		startQuantityString.text = userData.totalStars.ToString();
		
		if (!user.isAmbassador){
			rankString.text = "Rank " + user.playerLevel.ToString() + ": " + GameManager.GetUserRankName(user);
		} else {
			rankString.text = "Ambassador";
		}
		onLevelString.text = "On level: " + userData.lastLevelUnlocked.ToString();
	
		badgeSprite.SetSprite(GameManager.GetUserBadgeSpriteName(userData));
		// Compared by reference: only the local player's own data object hides the send-life
		// button.
		if (user == PlayerStatsManager.instance.userGameData){
			sendLifeButton.SetActive(false);
			if (FB.IsLoggedIn){				
				connectToFacebookButton.SetActive(false);
				doneButton.SetActive(true);
			} else {
				connectToFacebookButton.SetActive(true);
				doneButton.SetActive(false);
			}
		} else {
			doneButton.SetActive(false);
			if (FB.IsLoggedIn){				
				connectToFacebookButton.SetActive(false);
				sendLifeButton.SetActive(true);
			} else {
				connectToFacebookButton.SetActive(true);
				sendLifeButton.SetActive(false);
			}
		}
		// Coroutines cannot start on an inactive object, so while the panel is hidden no photo
		// polling begins here.
		if (gameObject.activeSelf)
			StartCoroutine(KeepTryingToChangePhoto());
	}
	
	IEnumerator KeepTryingToChangePhoto(){
	
		if (user.userTexture == null && userSprite.renderer.material.mainTexture == null){
			userSprite.renderer.material.mainTexture = GameManager.instance.missingPictureTexture;
		}
		if (user.userTexture != null){
			userNameString.text = user.userName;
			userSprite.renderer.material.mainTexture = user.userTexture;
		} else {
			// Each retry starts a fresh coroutine after one second, so polling goes on until
			// userTexture is set or StopAllCoroutines runs.
			yield return new WaitForSeconds(1f);
			StartCoroutine(KeepTryingToChangePhoto());
		} 
		
	}
}
