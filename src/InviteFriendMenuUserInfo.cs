/*
 * One selectable friend row in the invite menu. It shows the friend's name, sets their photo once
 * the texture exists, and keeps the selected flag that InviteFriendsMenu reads when it collects
 * ids to send.
 */
using UnityEngine;
using System.Collections;

public class InviteFriendMenuUserInfo : MonoBehaviour {
	public tk2dTextMesh nameString;
	public tk2dSpriteFromTexture userPhotoObject;

	public BoxCollider bounds;

	public GameObject enabledToSendObject;
	public bool isEnabledToSend;

	public UserGameData friend;

	public void Initialize(UserGameData friend)
	{
		this.friend = friend;

		StartCoroutine(KeepTryingToChangePhoto());
		
		nameString.text = friend.userName;

		// New rows start selected.
		isEnabledToSend = true;

		enabledToSendObject.SetActive(true);
	}

	/// <summary>
	/// Polls once per second until the friend's texture has arrived, starting a fresh coroutine for
	/// each retry.
	/// </summary>
	IEnumerator KeepTryingToChangePhoto()
	{
		if(friend.userTexture != null)
		{
			userPhotoObject.Create(tk2dSpriteCollectionSize.Default(), friend.userTexture, tk2dBaseSprite.Anchor.MiddleCenter);
		}
		else
		{
				yield return new WaitForSeconds(1f);
				StartCoroutine(KeepTryingToChangePhoto());
		}
	}

	public void Select(bool state)
	{
		enabledToSendObject.SetActive(state);
		isEnabledToSend = state;
	}

	void OnClickFriendInfo(tk2dUIItem clickedUIItem)
	{
		if(isEnabledToSend)
		{
			enabledToSendObject.SetActive(false);
			isEnabledToSend = false;
		}
		else
		{
			enabledToSendObject.SetActive(true);
			isEnabledToSend = true;
		}
	}
}
