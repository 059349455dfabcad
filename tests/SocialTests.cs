// Facebook, the online save, friends, the inbox, the chapter door, the ambassador and the level balance through the example's
// scenes. The save downloads go to the server stand-in on 127.0.0.1, as the example sets; the uploads, the inbox download and the
// balance check wait for the game's own check that a public name resolves, so the tests post to the server and hand the inbox answer
// on themselves, and pass whether names resolve or not.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using UnityEngine;
using Xunit;

/// <summary>
/// Signs a test account into the game's Facebook layer through a JSON file named by
/// FB_ACCOUNT_FILE, seeds the game's server with saves and inbox messages over HTTP, then drives
/// the scenes. It checks the profile, friends, save merging, inbox rows, chapter passes, the
/// ambassador reward and the level balance file. Each SignInAccount makes fresh ids from a static
/// counter, so entries the server kept from earlier tests do not leak in. DownloadInbox hands the
/// inbox to the game's parser directly, and the balance check is started by name, so both run when
/// a test chooses.
/// </summary>
public class SocialTests
{
	/// <summary>
	/// Counts sign-ins across the whole run and is never reset, so each test's ids differ; for
	/// example, the third sign-in gives the player 73, the friend 7301 and the other 7302.
	/// </summary>
	static int accounts;
	// The player, a friend who plays and one who does not; new ids for each test, since the server keeps its store.
	static string me, friend, stranger;

	static PlayerStatsManager Stats { get { return PlayerStatsManager.instance; } }

	static void SignInAccount()
	{
		accounts++;
		me = "7" + accounts;
		friend = me + "01";
		stranger = me + "02";
		// The account file lists one friend with installed true and one with false; the first
		// login test checks that they land in friendsThatPlay and friendsThatDontPlay by that
		// flag.
		string path = Path.Combine(Path.GetTempPath(), "bubble-tests", "account" + me + ".json");
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, "{\"id\":\"" + me + "\",\"name\":\"Ana\",\"friends\":[{\"id\":\"" + friend + "\",\"name\":\"Bruno\",\"installed\":true},"
			+ "{\"id\":\"" + stranger + "\",\"name\":\"Carla\",\"installed\":false}]}");
		// The login reads this variable when it runs, so a test can point it at a missing file to
		// make the login cancel.
		Environment.SetEnvironmentVariable("FB_ACCOUNT_FILE", path);
	}

	// Boots, logs in from the title's Facebook button and lets the online data arrive.
	static void BootLoggedIn(string dataPath = null)
	{
		Harness.Boot(dataPath);
		SignInAccount();
		Harness.Do("click Facebook", "wait 3");
	}

	// Onto the map, closing the invite menu that greets a logged-in player there every other time.
	static void ToMap()
	{
		Harness.Do("click Play", "click InviteFriendsMenu/Close");
	}

	// A form posted to the game's server, as another device's game would; returns the answer.
	static string Post(params string[] fields)
	{
		List<KeyValuePair<string, string>> form = new List<KeyValuePair<string, string>>();
		// Fields come as name, value pairs, so an even count is required; the Result calls block
		// until the server answers.
		for (int i = 0; i < fields.Length; i += 2)
			form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
		using (HttpClient client = new HttpClient())
			return client.PostAsync(Scenes.serverUrl + "DynamoDB.php", new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
	}

	static void UploadSave(string id, params string[] fields)
	{
		// Puts the mode, table and owner first, then the given save fields; for example,
		// currencyAndroid 300 sets that value in the player's online save.
		Post(new[] { "mode", "upload", "tableName", "GameData", "UserId", id }.Concat(fields).ToArray());
	}

	// What OnlineGameSaver does with the inbox answer once it may ask for it.
	static void DownloadInbox()
	{
		InboxMessagesController.instance.ParseMessagesXML(Post("mode", "download", "tableName", "UserMessages", "UserId", me));
	}

	static void SendToInbox(string kind, params string[] senders)
	{
		foreach (string sender in senders)
			Post("mode", "updateStringSet", "updateMode", "ADD", "tableName", "UserMessages", "UserId", me, kind + "StringSet", sender);
	}

	// 12
	[Fact]
	public void LoginFillsProfileAndFriendsMergesTheOnlineSaveAndLogoutClearsThem()
	{
		string save = Harness.Boot();
		SignInAccount();
		// The local data has never paid, so the login merges this online save without a conflict
		// menu: 300 coins, level 3 and 900000 on level 2.
		UploadSave(me, "isAmbassador", "True", "currencyAndroid", "300", "lastLevelUnlocked", "3", "Level:Level2Score", "900000");
		// Kept to show the map survives the login; in Unity, a destroyed object compares equal to
		// null.
		GameObject map = GameObject.Find("Map");
		// Logged out, the lives menu's ask-friends logs in, then asks.
		Assert.Contains("\"Ask friends for life.\"", Harness.Do("click Play", "click Lives", "click LivesMenu/AskFriends", "wait 3", "show"));

		Assert.True(FB.IsLoggedIn);
		Assert.Equal(me, Stats.userGameData.facebookID);
		Assert.Equal("Ana", Stats.userGameData.userName);
		Assert.Equal(new[] { "Bruno" }, Stats.friendsThatPlay.Select(f => f.userName));
		Assert.Equal(new[] { "Carla" }, Stats.friendsThatDontPlay.Select(f => f.userName));
		Assert.True(map != null, "the map is not reloaded");
		Assert.Null(Commands.Find("Facebook"));
		// Never paid: the online save merges without asking.
		Assert.Equal(300, Stats.userGameData.currency);
		Assert.Equal(3, Stats.userGameData.lastLevelUnlocked);
		Assert.Equal(900000, Stats.userGameData.highScores[1]);

		// The login is wished again at the next start.
		Harness.Boot(save);
		Assert.True(FB.IsLoggedIn);
		Assert.Single(Stats.friendsThatPlay);
		Assert.Null(Commands.Find("Facebook"));

		// Logging out from settings clears the id and the friend lists but keeps the merged
		// progress.
		Harness.Do("click MenuButton/Menu", "click Settings", "click MenuSettings/Facebook", "wait 3");
		Assert.False(FB.IsLoggedIn);
		Assert.Equal("", Stats.userGameData.facebookID);
		Assert.Empty(Stats.friends);
		Assert.Empty(Stats.friendsThatPlay);
		Assert.Equal(3, Stats.userGameData.lastLevelUnlocked);
		Assert.NotNull(Commands.Find("Facebook"));
	}

	[Fact]
	public void WithoutAnAccountLoginIsCancelledAndNothingIsFilled()
	{
		Harness.Boot();
		// Pointing the account at a file that does not exist makes the login cancel, so no id or
		// friends list is set and the Facebook button stays.
		Environment.SetEnvironmentVariable("FB_ACCOUNT_FILE", Path.Combine(Path.GetTempPath(), "no-such-account.json"));
		Harness.Do("click Facebook", "wait 3");
		Assert.False(FB.IsLoggedIn);
		Assert.Equal("", Stats.userGameData.facebookID);
		Assert.False(Stats.hasReceivedFriendsList);
		Assert.NotNull(Commands.Find("Facebook"));
	}

	// 13
	[Fact]
	public void AfterAPurchaseADifferentOnlineSaveAsksAndTakingItMergesIt()
	{
		Harness.Boot();
		SignInAccount();
		// A purchase on this device plus a differing online save makes the login ask which one to
		// keep instead of merging.
		Stats.userGameData.hasPurchasedSomething = true;
		Stats.userGameData.highScores[0] = 800000;
		UploadSave(me, "currencyAndroid", "500", "lastLevelUnlocked", "4", "Level:Level1Score", "100");
		Harness.Do("click Facebook", "wait 3");
		Assert.Contains("SettleConflictMenu", Harness.Do("show"));

		Harness.Do("click SettleConflictMenu/TakeOnline");
		Assert.Equal(500, Stats.userGameData.currency);
		Assert.Equal(4, Stats.userGameData.lastLevelUnlocked);
		// Taking the online save brings its coins and level, but the better local score on level 1
		// stays: 800000 over the online 100.
		Assert.Equal(800000, Stats.userGameData.highScores[0]);
		Assert.True(FB.IsLoggedIn);
	}

	[Fact]
	public void RefusingTheOnlineSaveLogsOutAndKeepsTheLocalOne()
	{
		Harness.Boot();
		SignInAccount();
		Stats.userGameData.hasPurchasedSomething = true;
		UploadSave(me, "currencyAndroid", "500", "lastLevelUnlocked", "4");
		Harness.Do("click Facebook", "wait 3", "click SettleConflictMenu/Refuse", "wait 3");
		Assert.False(FB.IsLoggedIn);
		// Refusing logs out and leaves the start values: 80 coins and only level 1.
		Assert.Equal(80, Stats.userGameData.currency);
		Assert.Equal(1, Stats.userGameData.lastLevelUnlocked);
	}

	// 14
	[Fact]
	public void FriendsShowOnTheMapAndLeaderboardAndGetLivesAndInvites()
	{
		Harness.Boot();
		SignInAccount();
		// The friend who plays has a save on the server, so after login they show on the map and
		// on level 1's board with 4321.
		UploadSave(friend, "lastLevelUnlocked", "2", "Level:Level1Score", "4321");
		Harness.Do("click Facebook", "wait 3");
		// The first map visit while logged in opens the invite menu, listing only the friend who
		// does not play, with all rows checked.
		Assert.Contains("\"Carla\" \"Uncheck All\" \"Invite friends to play.\"", Harness.Do("click Play", "show"));
		Harness.Do("click FriendRow");
		// A click on the row unchecks it, and a click on SelectAll then leaves its label at Check
		// All.
		Assert.False(Commands.Find("FriendRow").GetComponent<InviteFriendMenuUserInfo>().isEnabledToSend);
		Harness.Do("click InviteFriendsMenu/SelectAll");
		Assert.Equal("Check All", Commands.Find("SelectAll/Label").GetComponent<tk2dTextMesh>().text);
		// A request that fails leaves the menu open; sent, it closes it.
		FB.FailNextCallForTest("network");
		// The empty string means no exception escaped the commands. The failed request keeps the
		// menu open, and the plain retry after it closes the menu.
		Assert.Equal("", Harness.Exceptions("click InviteFriendsMenu/SelectAll", "click InviteFriendsMenu/Send"));
		Assert.NotNull(Commands.Find("InviteFriendsMenu"));
		Harness.Do("click InviteFriendsMenu/Send");
		Assert.Null(Commands.Find("InviteFriendsMenu"));
		Assert.NotNull(Commands.Find("FriendOnMap"));

		string board = Harness.Do("click Level1", "show");
		// The score is formatted with N0 in the current culture, matching what the board prints.
		Assert.Contains("\"Bruno\" \"" + 4321.ToString("N0") + "\"", board);
		Harness.Do("click Rank1/SendLife");
		Assert.Null(Commands.Find("Rank1/SendLife"));

		// Level 1 won (two shots, as in the gameplay tests), its score shared once a first try fails.
		Harness.Do("click LevelPlayMenu/Play", "wait 2", "shoot 170 818", "shoot 470 818", "wait 8");
		FB.FailNextCallForTest("network");
		// A failed share leaves the Share button for another try; the successful one removes it
		// and keeps Continue.
		Assert.Equal("", Harness.Exceptions("click EndLevelScoreMenu/Share"));
		Assert.NotNull(Commands.Find("EndLevelScoreMenu/Share"));
		Harness.Do("click EndLevelScoreMenu/Share");
		Assert.NotNull(Commands.Find("EndLevelScoreMenu/Continue"));
		Assert.Null(Commands.Find("EndLevelScoreMenu/Share"));

		// Asking for lives lists the friend who plays, the opposite list from the invite to play.
		Assert.Contains("\"Bruno\" \"Uncheck All\" \"Ask friends for life.\"", Harness.Do("click EndLevelScoreMenu/Continue", "wait 2", "click Lives", "click LivesMenu/AskFriends", "show"));
		Harness.Do("click InviteFriendsMenu/Send");
		Assert.Null(Commands.Find("InviteFriendsMenu"));
	}

	[Fact]
	public void AnInviteMenuShownAgainBeforeTheFriendsArriveListsEachFriendOnce()
	{
		Harness.Boot();
		SignInAccount();
		Harness.Do("click Play");
		// The login starts with no callback. The invite menu is opened, replaced by the titles
		// menu and closed while the friends list is still on its way; when the list arrives, each
		// friend who does not play gets a single row.
		FacebookManager.instance.LogIn(null);
		GUIManager.instance.ShowInviteFriendsMenu(InviteFriendsMenu.InviteFriendsMenuType.InviteToPlay);
		GUIManager.instance.OpenTitlesMenu();
		GUIManager.instance.CloseActiveMenu();
		Harness.Do("wait 5");
		Assert.Equal("Carla", Assert.Single(UnityEngine.Object.FindObjectsOfType<InviteFriendMenuUserInfo>()).friend.userName);
	}

	// 15
	[Fact]
	public void TheServersInboxFillsTheInboxAndAcceptingAGiftAddsALife()
	{
		BootLoggedIn();
		// Three lives leave room for the gift, which is put on the server before the map is shown
		// and parsed after.
		Stats.userGameData.numberOfLives = 3;
		SendToInbox("life", friend);
		ToMap();
		DownloadInbox();
		Assert.Equal(new[] { friend }, Stats.inboxMessages["life"]);
		Assert.NotNull(Commands.Find("Inbox"));

		Assert.Contains("Gave you a life", Harness.Do("click Inbox", "show"));
		Harness.Do("click MessageRow");
		// Accepting the only message adds one life, 3 → 4, and removes it from the list and its
		// row; with nothing left, the inbox button goes too.
		Assert.Equal(4, Stats.userGameData.numberOfLives);
		Assert.Empty(Stats.inboxMessages["life"]);
		Assert.Null(Commands.Find("MessageRow"));
		Assert.Null(Commands.Find("Inbox"));
	}

	[Fact]
	public void OnlyFriendsMessagesGetRowsAndAnsweringARequestGivesNoLife()
	{
		BootLoggedIn();
		Stats.userGameData.numberOfLives = 3;
		SendToInbox("lifeRequest", friend, "someone-else");
		ToMap();
		DownloadInbox();
		// Both requests are stored, but only the friend's gets a row. Answering it sends a life
		// away and leaves the player's 3 lives alone.
		Assert.Equal(2, Stats.inboxMessages["lifeRequest"].Count);
		Assert.Contains("Needs your help. Send a life?", Harness.Do("click Inbox", "show"));
		Harness.Do("click MessageRow");
		Assert.Equal(3, Stats.userGameData.numberOfLives);
		Assert.Equal(new[] { "someone-else" }, Stats.inboxMessages["lifeRequest"]);

		// A malformed answer is parsed without throwing and leaves the stored messages as they
		// were.
		InboxMessagesController.instance.ParseMessagesXML("<not xml");
		Assert.Equal(new[] { "someone-else" }, Stats.inboxMessages["lifeRequest"]);
	}

	// 16
	static void StandAtTheDoor()
	{
		// Makes the door level the newest unlocked one and gives it a score of 900000; highScores
		// is indexed from 0, so level n sits at n − 1.
		Stats.userGameData.lastLevelUnlocked = MainScene.doorLevel;
		Stats.userGameData.highScores[MainScene.doorLevel - 1] = 900000;
		Stats.userGameData.CalculateNumberOfStars();
	}

	[Fact]
	public void TheDoorAsksFriendsForPasses()
	{
		BootLoggedIn();
		StandAtTheDoor();
		ToMap();
		Harness.Do("click Door", "click UnlockChapterMenu/AskFriends");
		Assert.Contains("Ask friends to help unlocking the new chapter.", Harness.Do("show"));
		Harness.Do("click InviteFriendsMenu/Send");
		Assert.Null(Commands.Find("InviteFriendsMenu"));
	}

	[Fact]
	public void ThreePassesUnlockTheChapterOnlyOnceTheDoorLevelIsBeaten()
	{
		BootLoggedIn();
		StandAtTheDoor();
		// Two passes are not enough, so the level stays at the door.
		SendToInbox("unlockChapterPass", "a", "b");
		ToMap();
		DownloadInbox();
		Assert.Equal(MainScene.doorLevel, Stats.userGameData.lastLevelUnlocked);

		// The third pass arrives while the door level has no score, so three passes still do not
		// open the chapter.
		Stats.userGameData.highScores[MainScene.doorLevel - 1] = 0;
		Stats.userGameData.CalculateNumberOfStars();
		SendToInbox("unlockChapterPass", "c");
		DownloadInbox();
		Assert.Equal(MainScene.doorLevel, Stats.userGameData.lastLevelUnlocked);

		// Once the door level is beaten again, the three passes on the server unlock doorLevel + 1
		// and show the unlock message.
		StandAtTheDoor();
		DownloadInbox();
		Assert.Equal(MainScene.doorLevel + 1, Stats.userGameData.lastLevelUnlocked);
		Assert.Contains("New Levels Unlocked!", Harness.Do("wait 1", "show"));
	}

	// 17
	[Fact]
	public void AnAmbassadorConnectsDoesTheTasksGets20CoinsOnceADayAndStopsAfter7Days()
	{
		Harness.Boot();
		SignInAccount();
		Harness.Do("click Play");
		GUIManager.instance.ShowAmbassadorMenu();
		// Accepting the role asks to connect first; the reward shows only after connecting and
		// doing both tasks.
		Harness.Do("wait 1", "click BeAnAmbassador/Accept");
		Assert.Null(Commands.Find("MenuAmbassador/Reward"));
		Harness.Do("click NeedToConnect/Connect", "wait 3", "click Connected/SendLives", "click Connected/InviteFriends");
		Assert.True(Stats.userGameData.isAmbassador);
		Assert.NotNull(Commands.Find("MenuAmbassador/Reward"));
		int coins = Stats.userGameData.currency;
		Harness.Do("click MenuAmbassador/Reward");
		Assert.Equal(coins + 20, Stats.userGameData.currency);
		// Once the reward is claimed, the menu is not offered again.
		Assert.False(AmbassadorSystem.instance.CheckIfToShowAmbassadorMenu());

		// Eight days after becoming an ambassador is past seven, so the next start, booted from
		// the saved data, clears the flag.
		Stats.userGameData.becameAmbassadorDate = DateTime.UtcNow.AddDays(-8);
		SaveGameManager.instance.SaveGameEC2Local();
		Harness.Boot(Environment.GetEnvironmentVariable("GAME_DATA_PATH"));
		Assert.False(Stats.userGameData.isAmbassador);
	}

	// 19
	[Fact]
	public void ANewerBalanceFileChangesTheLevelsIsStoredEncryptedAndReappliedAtStart()
	{
		string content = Path.Combine(Path.GetTempPath(), "bubble-tests", "content" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(content);
		File.WriteAllText(Path.Combine(content, "LevelBalanceVersion.txt"), "2");
		File.WriteAllText(Path.Combine(content, "LevelBalance.xml"), "<levels><level><SceneName>Level1</SceneName><numberOfShots>7</numberOfShots>"
			+ "<firstStarScore>111</firstStarScore><secondStarScore>222</secondStarScore><thirdStarScore>333</thirdStarScore></level></levels>");
		Environment.SetEnvironmentVariable("GAME_CONTENT_DIR", content);
		try
		{
			string save = Harness.Boot();
			// What LevelManager starts at Awake where the server's name resolves.
			LevelManager.instance.StartCoroutine("CheckForLevelBalanceOnlineNewVersion");
			Harness.Do("wait 1");
			Assert.Equal(new[] { 7, 111, 222, 333 }, Balance());
			// The stored copy does not contain the XML's tag names, so it is not kept as plain
			// XML.
			Assert.DoesNotContain("numberOfShots", File.ReadAllText(Path.Combine(save, "LBData.bub")));

			File.WriteAllText(Path.Combine(content, "LevelBalance.xml"), "<levels><level><SceneName>Level1</SceneName><numberOfShots>9</numberOfShots></level></levels>");
			// With the folder unset and a different XML in it, the restart still gives 7 shots, so
			// the values come from the stored copy.
			Environment.SetEnvironmentVariable("GAME_CONTENT_DIR", null);
			Harness.Boot(save);
			Assert.Equal(new[] { 7, 111, 222, 333 }, Balance());

			// The same version again is not newer: nothing is downloaded.
			Environment.SetEnvironmentVariable("GAME_CONTENT_DIR", content);
			// Version 2 against a stored 2 is not newer, so the 9-shot file is not taken and level
			// 1 keeps 7.
			LevelManager.instance.StartCoroutine("CheckForLevelBalanceOnlineNewVersion");
			Harness.Do("wait 1");
			Assert.Equal(7, Balance()[0]);
		}
		finally
		{
			Environment.SetEnvironmentVariable("GAME_CONTENT_DIR", null);
		}
	}

	/// <summary>
	/// Reads level 1's shots and its three star lines, in the order the asserts compare them.
	/// </summary>
	static int[] Balance()
	{
		LevelClass level = LevelManager.instance.levelList[0];
		return new[] { level.numberOfShots, level.firstStarScore, level.secondStarScore, level.thirdStarScore };
	}
}
