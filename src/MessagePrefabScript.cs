/*
 * Shows one inbox message from a friend, with the friend's name, photo and a line of text chosen
 * by MessageType. On click it sends that friend a matching Facebook app request. The photo is
 * drawn at once if the friend's texture is loaded; otherwise a coroutine retries every second.
 * When the request callback reports a sent request, InboxMessagesController accepts and returns
 * the gift for this message, while a cancelled or unreadable reply only logs a warning.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;

public class MessagePrefabScript : MonoBehaviour
{
	public enum MessageType
	{
		Life,
		ExtraShots,
		LifeRequest,
		UnlockChapterRequest
	}

	public tk2dTextMesh nameString;
	public tk2dTextMesh messageString;
	public tk2dSpriteFromTexture userPhotoObject;
	public BoxCollider bounds;
	public UserGameData friend;
	public MessageType messageType;

	void OnEnable()
	{
		// Re-enabling starts the photo setup again, since deactivating the object stops coroutines
		// started earlier.
		if( friend != null )
		{
			if( friend.userTexture != null )
			{
				userPhotoObject.Create(tk2dSpriteCollectionSize.Default(), friend.userTexture, tk2dBaseSprite.Anchor.MiddleCenter);
			}
			else
			{
				StartCoroutine(KeepTryingToChangePhoto());
			}
		}
	}

	public void InitializeMessage( UserGameData frd, MessageType mtype )
	{
		friend = frd;
		messageType = mtype;

		if( friend.userTexture != null )
		{
			userPhotoObject.Create(tk2dSpriteCollectionSize.Default(), friend.userTexture, tk2dBaseSprite.Anchor.MiddleCenter);
		}
		else
		{
			StartCoroutine(KeepTryingToChangePhoto());
		}

		nameString.text = friend.userName;
		nameString.Commit();

		// Each type sets its own line, and Commit runs right after so tk2d rebuilds the text mesh.
		if( messageType ==  MessageType.Life )
		{
			messageString.text = "Gave you a life as a gift. Accept and send a life back?";
			messageString.Commit();
		}
		else if( messageType == MessageType.LifeRequest )
		{
			messageString.text = "Needs your help. Send a life?";
			messageString.Commit();
		}
		else if( messageType == MessageType.UnlockChapterRequest )
		{
			messageString.text = "Needs your help to unlock a new chapter. Send help?";
			messageString.Commit();
		}
		else if( messageType == MessageType.ExtraShots )
		{
			messageString.text = "Sent you extra shots. Accept and send a life?";
			messageString.Commit();
		}

	}


	IEnumerator KeepTryingToChangePhoto()
	{
		// Each retry starts a fresh coroutine after one second instead of looping, so polling
		// lasts until the texture appears or the object is disabled or destroyed.
		if( friend.userTexture != null )
		{
			userPhotoObject.Create(tk2dSpriteCollectionSize.Default(), friend.userTexture, tk2dBaseSprite.Anchor.MiddleCenter);
		}
		else
		{
			yield return new WaitForSeconds(1f);
			StartCoroutine(KeepTryingToChangePhoto());
		}
	}

	void OnClick(tk2dUIItem clickedUIItem)
	{
		string message = string.Empty;
		string actionTitle = string.Empty;

		if( messageType == MessageType.Life )
		{
			actionTitle = "Receive and send a Life.";
			message = "Here is a life for you to help you with your journey. \nHave a wonderful day!";
		}
		else if( messageType == MessageType.LifeRequest )
		{
			actionTitle = "Help your friend by sending a life.";
			message = "Here is a life for you. Have a wonderful day!";
		}
		else if( messageType == MessageType.UnlockChapterRequest )
		{
			actionTitle = "Help your friend to unlock a new chapter.";
			message = "I'm glad to help you unlock a new chapter. Have a wonderful day!";
		}
		else if( messageType == MessageType.ExtraShots )
		{
			actionTitle = "Help your friend by sending extra shots.";
			message = "Here are extra shots to help you with your journey. \nHave a wonderful day!";
		}

		// Sent only to this friend's Facebook ID, with the title and text chosen above.
		FB.AppRequest(
			message: message,
			to: new[] { friend.facebookID },
			filters: null,
			excludeIds: null,
			maxRecipients: 60,
			data: "",
			title: actionTitle,
			callback: AcceptGiftCallback
			);
	}

	void AcceptGiftCallback(FBResult result)
	{
		if (result != null)
		{
			var responseObject = Json.Deserialize(result.Text) as Dictionary<string, object>;
			object obj = 0;
			// A null or non-dictionary reply, or one with a cancelled key, is treated as
			// cancelled.
			if (responseObject == null || responseObject.TryGetValue ("cancelled", out obj))
			{
				FbDebug.Warn("Request cancelled");
			}
			else if (responseObject.TryGetValue ("request", out obj) || responseObject.TryGetValue ("to", out obj))
			{
				InboxMessagesController.instance.AcceptAndSendFriendAGift(this);
				FbDebug.Warn("Request sent");
			}
		}
	}
}
