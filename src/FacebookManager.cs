using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook;
using Facebook.MiniJSON;

/// <summary>
/// Persistent singleton that logs the player in and out of Facebook. Login fills the player's
/// profile and the friends lists the social menus read, then asks for the online save, the inbox
/// and each playing friend's save.
/// </summary>
public class FacebookManager : MonoBehaviour {

	public static FacebookManager instance;

	public delegate void LogInCallback();

	/// <summary>
	/// The login wish restored from the local save: when true the game logs in at start.
	/// </summary>
	public bool LogInOnInitGame;

	void Awake () {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		} else {
			Destroy(gameObject);
		}
	}

	void Start () {
		if (instance == this) {
			StartCoroutine(LogInAtStart());
		}
	}

	/// <summary>
	/// Waits one frame, so SaveGameManager.Start has restored LogInOnInitGame.
	/// </summary>
	IEnumerator LogInAtStart () {
		yield return null;
		if (LogInOnInitGame && !FB.IsLoggedIn) {
			LogIn(null, false);
		}
	}

	/// <summary>
	/// A return to the map asks for the inbox again, so gifts sent meanwhile arrive.
	/// </summary>
	void OnLevelWasLoaded (int level) {
		if (instance == this && FB.IsLoggedIn && Application.loadedLevelName == "Main") {
			SaveGameManager.instance.LoadOnlineMessages();
		}
	}

	public void ActivateApp () {
		FB.ActivateApp();
	}

	/// <summary>
	/// The callback runs once the profile and friends are in (at once when already logged in; never
	/// when the login is cancelled).
	/// </summary>
	public void LogIn (LogInCallback callback) {
		if (FB.IsLoggedIn) {
			if (callback != null) {
				callback();
			}
			return;
		}
		FB.Login("public_profile,user_friends", result => OnLoggedIn(result, callback));
	}

	/// <summary>
	/// The menus that call this ask whether the map is reloaded; no login reloads it (the online
	/// save's merge refreshes what the map shows), so the answer is not read.
	/// </summary>
	public void LogIn (LogInCallback callback, bool reloadMap) {
		LogIn(callback);
	}

	void OnLoggedIn (FBResult result, LogInCallback callback) {
		if (!FB.IsLoggedIn) {
			FbDebug.Warn("Facebook login cancelled " + result.Error);
			return;
		}
		FB.API("/me?fields=id,name,email", HttpMethod.GET, me => OnProfileLoaded(me, callback));
	}

	void OnProfileLoaded (FBResult result, LogInCallback callback) {
		Dictionary<string, object> me = Json.Deserialize(result.Text) as Dictionary<string, object>;
		if (result.Error != null || me == null || !me.ContainsKey("id")) {
			FbDebug.Warn("Facebook profile not loaded " + result.Error);
			FB.Logout();
			return;
		}
		UserGameData user = PlayerStatsManager.instance.userGameData;
		user.facebookID = me["id"].ToString();
		user.isAppInstalledOnFB = true;
		user.userName = me.ContainsKey("name") ? me["name"].ToString() : user.userName;
		user.userEmail = me.ContainsKey("email") ? me["email"].ToString() : user.userEmail;
		LoadPicture(user);
		FB.API("/me/friends?fields=id,name,installed", HttpMethod.GET, friends => OnFriendsLoaded(friends, callback));
	}

	/// <summary>
	/// Friends with the game installed go to friendsThatPlay (gifts, leaderboards, their saves),
	/// the others to friendsThatDontPlay (invites). friendsIndex maps an id to its place in friends.
	/// </summary>
	void OnFriendsLoaded (FBResult result, LogInCallback callback) {
		PlayerStatsManager stats = PlayerStatsManager.instance;
		ClearFriends();
		Dictionary<string, object> answer = Json.Deserialize(result.Text) as Dictionary<string, object>;
		object data;
		if (answer != null && answer.TryGetValue("data", out data)) {
			foreach (object entry in (List<object>)data) {
				Dictionary<string, object> info = (Dictionary<string, object>)entry;
				UserGameData friend = new UserGameData();
				friend.facebookID = info["id"].ToString();
				friend.userName = info.ContainsKey("name") ? info["name"].ToString() : friend.userName;
				friend.isAppInstalledOnFB = info.ContainsKey("installed") && true.Equals(info["installed"]);
				friend.indexOnFriendsList = stats.friends.Count;
				stats.friendsIndex[friend.facebookID] = stats.friends.Count;
				stats.friends.Add(friend);
				if (friend.isAppInstalledOnFB) {
					stats.friendsThatPlay.Add(friend);
				} else {
					stats.friendsThatDontPlay.Add(friend);
				}
				LoadPicture(friend);
			}
		}
		stats.hasReceivedFriendsList = true;

		// Keeps the login wish for the next start.
		SaveGameManager.instance.SaveGameEC2Local();
		if (ButtonFacebook.instance != null) {
			ButtonFacebook.instance.SetActive(false);
		}
		LoadOnlineData();
		if (callback != null) {
			callback();
		}
	}

	void LoadOnlineData () {
		SaveGameManager.instance.LoadGameOnline();
		SaveGameManager.instance.LoadOnlineMessages();
		foreach (UserGameData friend in PlayerStatsManager.instance.friendsThatPlay) {
			OnlineGameSaver.instance.DownloadSavedGame(friend);
		}
	}

	void LoadPicture (UserGameData user) {
		FB.API("/" + user.facebookID + "/picture?type=square&width=128&height=128", HttpMethod.GET, result => {
			if (result.Error == null && result.Texture != null) {
				user.userTexture = result.Texture;
			}
		});
	}

	void ClearFriends () {
		PlayerStatsManager stats = PlayerStatsManager.instance;
		stats.friends.Clear();
		stats.friendsIndex.Clear();
		stats.friendsThatPlay.Clear();
		stats.friendsThatDontPlay.Clear();
		stats.hasReceivedFriendsList = false;
	}

	/// <summary>
	/// Clears what login filled (profile, friends, inbox), keeps the game progress, and rebuilds
	/// the map without the friends.
	/// </summary>
	public void LogOut (LogInCallback callback) {
		FB.Logout();
		LogInOnInitGame = false;
		PlayerStatsManager.instance.userGameData.CopyOnlyFacebookInfo(new UserGameData());
		PlayerStatsManager.instance.userGameData.isAppInstalledOnFB = false;
		ClearFriends();
		foreach (List<string> messages in PlayerStatsManager.instance.inboxMessages.Values) {
			messages.Clear();
		}
		if (InboxMessagesController.instance != null) {
			InboxMessagesController.instance.CreateMessages();
		}
		if (GUIManager.instance != null) {
			GUIManager.instance.DisableInboxOpenButton();
		}
		SaveGameManager.instance.SaveGameEC2Local();
		LevelManager.ReloadMapLevel();
		if (callback != null) {
			callback();
		}
	}
}
