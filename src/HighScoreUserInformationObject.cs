/*
 * Shows one leaderboard row for a friend and lets the player send that friend a life through the
 * invite menu. The send button is hidden once the request is reported sent.
 */
using UnityEngine;
using System.Collections.Generic;

public class HighScoreUserInformationObject : MonoBehaviour {
	public tk2dTextMesh nameString;
	public tk2dTextMesh highScoreString;
	public tk2dTextMesh highScorePositionString;

	public GameObject playerPhoto;

	public tk2dSprite badgeSprite;

	public UserGameData userGameData;

	public GameObject SendLifeButton;

	void Awake()
	{
		playerPhoto.renderer.material.mainTexture = GameManager.instance.missingPictureTexture;
	}

	void OnEnable()
	{
		SendLifeButton.SetActive(true);
	}

	public void SetFriend(UserGameData friend)
	{
		userGameData = friend;

		// The send button appears only while logged in to Facebook and only when the row is not
		// the player's own. OnEnable shows it again whenever the row is re-enabled.
		if(FB.IsLoggedIn && PlayerStatsManager.instance.userGameData.facebookID != friend.facebookID)
		{
		SendLifeButton.SetActive(true);
		}
		else
		{
		SendLifeButton.SetActive(false);
		}
	}

	void SendLifeToThisFriend()
	{
		List<string> ids = new List<string>();
		ids.Add(userGameData.facebookID);

		// Sends a SendLife request to this one friend. DisableSendLifeButton runs only after
		// Facebook reports the request as sent.
		InviteFriendsMenu.instance.SendRequest(InviteFriendsMenu.InviteFriendsMenuType.SendLife, ids, DisableSendLifeButton);
	}

	void DisableSendLifeButton()
	{
		SendLifeButton.SetActive(false);
	}
}
