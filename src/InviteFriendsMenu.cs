/*
 * Builds the scrollable friend list for Facebook requests and sends the chosen request.
 * ShowOnScreen picks the request type and title, destroys the old rows and starts the fill
 * coroutine. That coroutine waits for the friends list, lays out InviteFriendMenuUserInfo rows in
 * two columns and selects them all. SendRequest collects and caps the selected ids, sends an app
 * request and blocks clicks. A per-request FacebookRequestCallback then records results in each
 * recipient's inbox, runs the caller's callback and closes the menu if it is showing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook;
using Facebook.MiniJSON;

public class InviteFriendsMenu : MonoBehaviour {
	public InviteFriendMenuUserInfo friendInfoPrefab;
	public Transform startPositionToSpawn;
	public tk2dUIScrollableArea scrollableAreaScript;
	public Vector2 startFriendInfoPositionOffset;
	public tk2dTextMesh titleText;
	public tk2dTextMesh selectAllButtonText;
	public GameObject clickBlock;

	BoxCollider bounds;
	Transform contentTransform;
	List<InviteFriendMenuUserInfo> friendsInfo = new List<InviteFriendMenuUserInfo>();

	public static InviteFriendsMenu instance;

	public enum InviteFriendsMenuType
	{
		AskForLifes,
		InviteToPlay,
		AskToUnlockChapter,
		SendLife,
		SendUnlockChapterPass,
		None
	}

	/// <summary>
	/// Defaults to AskForLifes, the first enum member, so the fill started in Awake lists friends
	/// who play.
	/// </summary>
	InviteFriendsMenuType inviteFriendMenuType;
	/// <summary>
	/// Type of the request being sent. rType takes priority over the menu type unless rType is
	/// None.
	/// </summary>
	InviteFriendsMenuType resquestType;

	bool isSelectAllButtonEnabled;
	/// <summary>
	/// Upper bound on recipients per request. SendRequest applies it to both collected ids and
	/// caller-given ids.
	/// </summary>
	public static int maxPersonsToRequest = 15;
	
	List<string> idsToSend;
	bool isShowingMenu;

	/// <summary>
	/// Runs after a request is reported sent, not on a cancel or an unreadable reply.
	/// </summary>
	public delegate void RequestSentCallback();
	RequestSentCallback requestSentCallback;

	public InviteFriendsMenuType GetInviteMenuType()
	{
		return inviteFriendMenuType;
	}

	/// <summary>
	/// Keeps the first instance and destroys any later copy, so instance always refers to one menu.
	/// </summary>
	void Awake () {
		if(instance == null)
		{
			instance = this;

			contentTransform = base.transform.Find("ScrollableArea_Vertical/Content");
			bounds = (BoxCollider)base.gameObject.collider;

			PutFriendsOnMenu();

			clickBlock.SetActive(false);
		}
		else
		{
			Destroy(base.gameObject);
		}
	}

	void Start () {
	
	}

	/// <summary>
	/// Destroys the rows on each scene load. They are rebuilt on the next ShowOnScreen.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		ReinitiateMenu();
	}

	void PutFriendsOnMenu()
	{
		// Started by name so that StopCoroutine with the same name can stop a pending run.
		StopCoroutine("PutFriendsOnMenuCoroutine");
		StartCoroutine("PutFriendsOnMenuCoroutine");
	}

	/// <summary>
	/// Waits in 2-second steps until the friends list has arrived. Each retry starts a new
	/// coroutine and ends this one; a new fill stops any that still waits, so one fills the rows.
	/// </summary>
	IEnumerator PutFriendsOnMenuCoroutine()
	{
		scrollableAreaScript.ContentLength = 0;

		if(!PlayerStatsManager.instance.hasReceivedFriendsList)
		{
			yield return new WaitForSeconds(2);
			PutFriendsOnMenu();
			
			yield break;
		}
		
		float counter = 0;
		BoxCollider friendInfoPrefabBounds = null;

		List<UserGameData> tempFriends = PlayerStatsManager.instance.friendsThatDontPlay;

		// Friend-based request types list friends who already play. InviteToPlay and None list
		// friends who don't.
		if(inviteFriendMenuType == InviteFriendsMenuType.AskForLifes || inviteFriendMenuType == InviteFriendsMenuType.AskToUnlockChapter
		   || inviteFriendMenuType == InviteFriendsMenuType.SendLife || inviteFriendMenuType == InviteFriendsMenuType.SendUnlockChapterPass)
		{
			tempFriends = PlayerStatsManager.instance.friendsThatPlay;
		}

		foreach(UserGameData friend in tempFriends)
		{
			// Stops after 22 rows, with counter running from 0 to 21.
			if(counter > 21)
				break;

			GameObject newFriendInfo = (GameObject)Instantiate(friendInfoPrefab.gameObject);
			
			InviteFriendMenuUserInfo script = newFriendInfo.GetComponent<InviteFriendMenuUserInfo>();
			
			friendsInfo.Add(script);
			
			if(friendInfoPrefabBounds == null)
			{
				friendInfoPrefabBounds = script.gameObject.GetComponent<BoxCollider>();
			}
			
			// Even counters go in the left column and odd ones in the right. Each is offset from
			// the spawn point by half a row width plus the configured gap. Counter 5, for example,
			// lands in the right column two rows below the first.
			Vector3 pos = new Vector3(startPositionToSpawn.position.x - friendInfoPrefabBounds.size.x / 2f - startFriendInfoPositionOffset.x,
			                          startPositionToSpawn.position.y,
			                          contentTransform.position.z);
			
			if(counter % 2 == 1)
			{
				pos = new Vector3(startPositionToSpawn.position.x + friendInfoPrefabBounds.size.x / 2f + startFriendInfoPositionOffset.x,
				                  startPositionToSpawn.position.y,
				                  contentTransform.position.z);
			}
			
			newFriendInfo.transform.position = pos;
			// Rows step down by the row collider's height once per pair, that is floor(counter /
			// 2) times.
			newFriendInfo.transform.position += script.bounds.size.y * Vector3.down * (Mathf.Floor(counter / 2));
			
			newFriendInfo.transform.parent = contentTransform;
			
			script.Initialize(friend);
			
			counter++;
		}
		
		// Selecting all rows also sets the button label to Uncheck All.
		SelectAll(true);

		// With no rows, the content length is set to zero instead of being measured.
		if(counter != 0)
		{
			scrollableAreaScript.ContentLength = scrollableAreaScript.MeasureContentLength();
		}
		else
		{
			scrollableAreaScript.ContentLength = 0;
		}
	}

	/// <summary>
	/// Destroys every row and forgets it. It does not stop a fill that is still waiting for the
	/// friends list.
	/// </summary>
	public void ReinitiateMenu()
	{
		foreach(InviteFriendMenuUserInfo info in friendsInfo)
		{
			Destroy(info.gameObject);
		}
		
		friendsInfo.Clear();
	}

	/// <summary>
	/// Toggles between checking and unchecking every row. The flag and label change inside the
	/// loop, so with no rows nothing changes.
	/// </summary>
	public void SelectAll()
	{
		if(isSelectAllButtonEnabled)
		{
			foreach(InviteFriendMenuUserInfo friendInfo in friendsInfo)
			{
				friendInfo.Select(true);
				isSelectAllButtonEnabled = false;
				selectAllButtonText.text = "Uncheck All";
			}
		}
		else
		{
			foreach(InviteFriendMenuUserInfo friendInfo in friendsInfo)
			{
				friendInfo.Select(false);
				isSelectAllButtonEnabled = true;
				selectAllButtonText.text = "Check All";
			}
		}
	}

	public void SelectAll(bool selectAll)
	{
		if(selectAll)
		{
			foreach(InviteFriendMenuUserInfo friendInfo in friendsInfo)
			{
				friendInfo.Select(true);
			}

			isSelectAllButtonEnabled = false;
			selectAllButtonText.text = "Uncheck All";
		}
		else
		{
			foreach(InviteFriendMenuUserInfo friendInfo in friendsInfo)
			{
				friendInfo.Select(false);
			}

			isSelectAllButtonEnabled = true;
			selectAllButtonText.text = "Check All";
		}
	}

	/// <summary>
	/// rType None means the menu's current type is used, and ids null means the selected rows are
	/// gathered. callback is handed to this request's FacebookRequestCallback.
	/// </summary>
	public void SendRequest(InviteFriendsMenuType rType = InviteFriendsMenuType.None, List<string> ids = null, RequestSentCallback callback = null)
	{
		bool sendRequest = false;

		idsToSend = ids;
		requestSentCallback = callback;

		if(rType == InviteFriendsMenuType.None)
		{
			resquestType = inviteFriendMenuType;
		}
		else
		{
			resquestType = rType;
		}


		if(idsToSend == null)
		{
			idsToSend = new List<string>();
		
			foreach(InviteFriendMenuUserInfo friendInfo in friendsInfo)
			{
				if(friendInfo.isEnabledToSend)
				{
					idsToSend.Add(friendInfo.friend.facebookID);
				}
			}

			if(idsToSend.Count > maxPersonsToRequest)
			{
				// Keeps the first maxPersonsToRequest ids. With 20 selected and a cap of 15, ids
				// 16 to 20 are dropped.
				idsToSend.RemoveRange(maxPersonsToRequest, idsToSend.Count - maxPersonsToRequest);
			}
		}

		// A caller's list is trimmed the same way, in place, because idsToSend refers to that same
		// list.
		if(idsToSend.Count > maxPersonsToRequest)
		{
			idsToSend.RemoveRange(maxPersonsToRequest, idsToSend.Count - maxPersonsToRequest);
		}

		// With no ids, nothing is sent and the click block is left as it was.
		sendRequest = idsToSend.Count > 0;

		if(sendRequest)
		{
			string message = string.Empty;
			string title = string.Empty;
			OGActionType actionType = OGActionType.Send;
			string actionObjID = string.Empty;

			if(resquestType == InviteFriendsMenuType.InviteToPlay)
			{
				title = "Invite Friends to play the game.";
				message = "Come play the game with me, it's great!";
			}
			else if(resquestType == InviteFriendsMenuType.AskForLifes)
			{
				actionType = OGActionType.AskFor;
				actionObjID = "LIFE_OBJECT_ID";

				title = "Ask Friends for a life.";
				message = "Could you please help me by sending a life? \nThanks and have a wonderful day!";
			}
			else if(resquestType == InviteFriendsMenuType.AskToUnlockChapter)
			{
				actionType = OGActionType.AskFor;
				actionObjID = "CHAPTER_PASS_OBJECT_ID";
				
				title = "Ask friends for help to unlock a new chapter.";
				message = "Could you help me unlock a new chapter? \n Thanks and have a wonderful day!";
			}
			else if(resquestType == InviteFriendsMenuType.SendLife)
			{
				actionType = OGActionType.Send;
				actionObjID = "LIFE_OBJECT_ID";
				
				title = "Send Friend a life.";
				message = "Here is a life for you.\nHave a wonderful day!";
			}
			else if(resquestType == InviteFriendsMenuType.SendUnlockChapterPass)
			{
				actionType = OGActionType.Send;
				actionObjID = "CHAPTER_PASS_OBJECT_ID";
				
				title = "Help a friend unlock a new chapter";
				message = "Here is a pass to unlock a new chapter.\nHave a wonderful day!";
			}

			// The callback object copies the ids and keeps its own type and callback. A later
			// SendRequest therefore does not change how this reply is handled.
			FB.AppRequest(message, idsToSend.ToArray(), default(List<object>), default(string[]), default(int?), string.Empty, title, new FacebookDelegate(new FacebookRequestCallback(resquestType, idsToSend, callback).InviteSentCallback));
			// Blocks clicks until InviteSentCallback clears the block.
			clickBlock.SetActive(true);
		}
	}

	public void ClickBlockSetActive(bool state)
	{
		clickBlock.SetActive(state);
	}

	/// <summary>
	/// Holds per-request state for the Facebook reply. Instances are created only in SendRequest.
	/// </summary>
	private class FacebookRequestCallback
	{
		InviteFriendsMenuType requestType;
		RequestSentCallback callback;
		List<string> idsSent = new List<string>();

		public FacebookRequestCallback(InviteFriendsMenuType rt, List<string> ids, RequestSentCallback cb)
		{
			requestType = rt;

			foreach(string id in ids)
			{
				idsSent.Add(id);
			}

			callback = cb;
		}

		public void InviteSentCallback(FBResult result)
		{
			// The click block is lifted first, whatever the reply contains.
			InviteFriendsMenu.instance.ClickBlockSetActive(false);

			if(result != null)
			{
				Debug.Log(result.Text);
				// Json.Deserialize turns a reply into a dictionary. A "cancelled" key, or a reply
				// that is no JSON object (an error), means nothing is recorded; a "request" or "to"
				// key means the request was sent.
				Dictionary<string, object> responseObject = Json.Deserialize(result.Text) as Dictionary<string, object>;
				object obj = 0;

				if(responseObject == null || responseObject.TryGetValue("cancelled", out obj))
				{
					FbDebug.Warn("Request cancelled");
				}
				else if(responseObject.TryGetValue("request", out obj) || responseObject.TryGetValue("to", out obj))
				{
					FbDebug.Warn("Request sent");

					List<object> networkIds = new List<object>();

					// Only a "to" list names recipients. A reply with just "request" leaves
					// networkIds empty, so no inbox entries are written, but the callback still
					// runs and the menu still closes.
					if(responseObject.TryGetValue("to", out obj))
					{
						networkIds = (List<object>) obj;
					}
					
					// Each entry is cast to string. Afterwards idsSent holds only the ids that
					// were asked for but not returned in "to".
					foreach(string to in networkIds)
					{
						idsSent.Remove(to);
						Debug.Log(to);
					}

					// For each recipient, an inbox entry of the request's kind is added, carrying
					// the player's Facebook ID. InviteToPlay writes none.
					if(requestType == InviteFriendsMenuType.AskForLifes)
					{
						foreach(string id in networkIds)
						{
							OnlineGameSaver.instance.SendInboxDatabaseStringSet(id, "lifeRequest", PlayerStatsManager.instance.userGameData.facebookID, "ADD");
						}
					}
					else if(requestType == InviteFriendsMenuType.AskToUnlockChapter)
					{
						foreach(string id in networkIds)
						{
							OnlineGameSaver.instance.SendInboxDatabaseStringSet(id, "unlockChapterRequest", PlayerStatsManager.instance.userGameData.facebookID, "ADD");
						}
					}
					else if(requestType == InviteFriendsMenuType.SendLife)
					{
						foreach(string id in networkIds)
						{
							OnlineGameSaver.instance.SendInboxDatabaseStringSet(id, "life", PlayerStatsManager.instance.userGameData.facebookID, "ADD");
						}
					}
					else if(requestType == InviteFriendsMenuType.SendUnlockChapterPass)
					{
						foreach(string id in networkIds)
						{
							OnlineGameSaver.instance.SendInboxDatabaseStringSet(id, "unlockChapterPass", PlayerStatsManager.instance.userGameData.facebookID, "ADD");
						}
					}

					if(callback != null)
					{
						callback.Invoke();
						Debug.Log("-----Vai chamar o Call back------");
					}

					// Closes the active menu only while ShowOnScreen has marked this menu as
					// showing.
					if(InviteFriendsMenu.instance.isShowingMenu)
					{
						GUIManager.instance.CloseActiveMenu();
					}
				}
			}
		}
	}

	void SendMessageFromMenu()
	{
		SendRequest();
	}

	/// <summary>
	/// When no friends play, friend-based types fall back to InviteToPlay, so the list and title
	/// switch to inviting non-players. Existing rows are selected, then destroyed and rebuilt.
	/// </summary>
	public void ShowOnScreen(InviteFriendsMenuType type)
	{
		isShowingMenu = true;

		inviteFriendMenuType = type;

		SelectAll(true);

		if(PlayerStatsManager.instance.friendsThatPlay.Count == 0)
		{
			if(inviteFriendMenuType == InviteFriendsMenuType.AskForLifes || inviteFriendMenuType == InviteFriendsMenuType.AskToUnlockChapter
			   || inviteFriendMenuType == InviteFriendsMenuType.SendLife || inviteFriendMenuType == InviteFriendsMenuType.SendUnlockChapterPass)
			{
				inviteFriendMenuType = InviteFriendsMenuType.InviteToPlay;
			}
		}

		Debug.Log(inviteFriendMenuType.ToString());
						
		if(inviteFriendMenuType == InviteFriendsMenuType.AskForLifes)
		{
			titleText.text = "Ask friends for life.";
		}

		if(inviteFriendMenuType == InviteFriendsMenuType.InviteToPlay)
		{
			titleText.text = "Invite friends to play.";
		}

		if(inviteFriendMenuType == InviteFriendsMenuType.AskToUnlockChapter)
		{
			titleText.text = "Ask friends to help unlocking the new chapter.";
		}

		if(inviteFriendMenuType == InviteFriendsMenuType.SendLife)
		{
			titleText.text = "Send life to friends.";
		}

		if(inviteFriendMenuType == InviteFriendsMenuType.SendUnlockChapterPass)
		{
			titleText.text = "Help friends unlock a new chapter.";
		}

		ReinitiateMenu();
		PutFriendsOnMenu();
	}

	/// <summary>
	/// Clears the flag, which stops InviteSentCallback from closing the active menu.
	/// </summary>
	void HideFromScreen()
	{
		isShowingMenu = false;
	}
}
