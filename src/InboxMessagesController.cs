using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The inbox view (a GUIManager menu). The server's inbox answer fills
/// PlayerStatsManager.inboxMessages (sender ids by kind); each gift or request from a known friend
/// gets one MessagePrefabScript row under content. Chapter passes get no row: three of them open
/// the chapter door the player stands at.
/// </summary>
public class InboxMessagesController : MonoBehaviour {

	public static InboxMessagesController instance;

	public MessagePrefabScript messagePrefab;
	public Transform content;
	public tk2dUIScrollableArea scrollableArea;

	List<MessagePrefabScript> messages = new List<MessagePrefabScript>();

	void Awake () {
		instance = this;
	}

	/// <summary>
	/// Rows are built while the view is active, since a row starts its photo coroutine.
	/// </summary>
	void OnEnable () {
		CreateMessages();
	}

	/// <summary>
	/// Reads the server's answer: each kind of message in its own "&lt;kind&gt;StringSet" element,
	/// whose "item" children are the sender ids ("null" is none). Every kind is replaced by what
	/// the server holds.
	/// </summary>
	public void ParseMessagesXML (string xml) {
		XmlDocument doc = new XmlDocument();
		try {
			doc.LoadXml(xml);
		} catch (XmlException) {
			FbDebug.Warn(" Error loading inbox messages, parsing xml: " + xml);
			return;
		}
		foreach (KeyValuePair<string, List<string>> kind in PlayerStatsManager.instance.inboxMessages) {
			kind.Value.Clear();
			foreach (XmlNode stringSet in doc.GetElementsByTagName(kind.Key + "StringSet")) {
				foreach (XmlNode id in stringSet.ChildNodes) {
					if (id.InnerText != "null" && id.InnerText != string.Empty && !kind.Value.Contains(id.InnerText)) {
						kind.Value.Add(id.InnerText);
					}
				}
			}
		}
		UnlockChapterWithPasses();
		CreateMessages();
		if (GUIManager.instance != null) {
			GUIManager.instance.EnableInboxOpenButton();
		}
	}

	/// <summary>
	/// Three passes from friends open the chapter door when the player has beaten the level before
	/// it ("New Levels Unlocked!" in UnlockChapterMenu). The next full upload clears them online.
	/// </summary>
	void UnlockChapterWithPasses () {
		UserGameData user = PlayerStatsManager.instance.userGameData;
		if (PlayerStatsManager.instance.inboxMessages["unlockChapterPass"].Count > 2 &&
			user.lastLevelUnlocked <= LevelManager.instance.levelList.Count &&
			LevelManager.instance.GetLevelClass(user.lastLevelUnlocked).needToUnlock &&
			user.numberOfStars[user.lastLevelUnlocked - 1] > 0) {
			PlayerStatsManager.instance.UnlockNewLevel();
			if (CameraController.isOnMap && GUIManager.instance != null) {
				GUIManager.instance.OpenNewChapterUnlockMenu();
			}
		}
	}

	public void CreateMessages () {
		foreach (MessagePrefabScript row in messages) {
			if (row != null) {
				Destroy(row.gameObject);
			}
		}
		messages.Clear();
		if (!gameObject.activeInHierarchy) {
			return;
		}
		AddRows("life", MessagePrefabScript.MessageType.Life);
		AddRows("extraShots", MessagePrefabScript.MessageType.ExtraShots);
		AddRows("lifeRequest", MessagePrefabScript.MessageType.LifeRequest);
		AddRows("unlockChapterRequest", MessagePrefabScript.MessageType.UnlockChapterRequest);
		PlaceRows();
	}

	void AddRows (string kind, MessagePrefabScript.MessageType type) {
		PlayerStatsManager stats = PlayerStatsManager.instance;
		foreach (string id in stats.inboxMessages[kind]) {
			// A sender who is not among the friends (yet) gets no row.
			if (!stats.friendsIndex.ContainsKey(id)) {
				continue;
			}
			MessagePrefabScript row = ((GameObject)Instantiate(messagePrefab.gameObject)).GetComponent<MessagePrefabScript>();
			row.transform.parent = content;
			row.InitializeMessage(stats.friends[stats.friendsIndex[id]], type);
			messages.Add(row);
		}
	}

	void PlaceRows () {
		for (int i = 0; i < messages.Count; i++) {
			float height = messages[i].bounds != null ? messages[i].bounds.size.y : 1f;
			messages[i].transform.position = content.position + Vector3.down * height * i;
		}
		if (scrollableArea != null) {
			scrollableArea.ContentLength = messages.Count > 0 ? scrollableArea.MeasureContentLength() : 0;
		}
	}

	/// <summary>
	/// Called once the reply to the friend has gone out: a life gift adds a life; the answer goes
	/// into the friend's inbox (a life, a chapter pass or extra shots) and the message leaves this
	/// inbox, here and online.
	/// </summary>
	public void AcceptAndSendFriendAGift (MessagePrefabScript message) {
		string kind = "life";
		string answer = "life";
		if (message.messageType == MessagePrefabScript.MessageType.LifeRequest) {
			kind = "lifeRequest";
		} else if (message.messageType == MessagePrefabScript.MessageType.UnlockChapterRequest) {
			kind = "unlockChapterRequest";
			answer = "unlockChapterPass";
		} else if (message.messageType == MessagePrefabScript.MessageType.ExtraShots) {
			kind = "extraShots";
			answer = "extraShots";
		} else {
			PlayerStatsManager.instance.AddLife();
		}

		string myId = PlayerStatsManager.instance.userGameData.facebookID;
		string friendId = message.friend.facebookID;
		OnlineGameSaver.instance.SendInboxDatabaseStringSet(friendId, answer, myId, "ADD");
		OnlineGameSaver.instance.NotifyFriendOfMessage(friendId, answer);

		List<string> left = PlayerStatsManager.instance.inboxMessages[kind];
		left.Remove(friendId);
		OnlineGameSaver.instance.SendInboxDatabaseStringSet(myId, kind, left, "PUT");

		messages.Remove(message);
		Destroy(message.gameObject);
		PlaceRows();
		GUIManager.instance.EnableInboxOpenButton();
		if (messages.Count == 0 && gameObject.activeSelf) {
			GUIManager.instance.CloseActiveMenu();
		}
	}
}
