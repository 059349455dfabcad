// The "Main" scene as the Unity editor would hold it: title screen, level map, HUD, the persistent managers and GUIManager's menu prefabs.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;
using UnityEngine;
using DranoNex.ScreenshotCreator;

/// <summary>
/// Builds the Main scene and also holds the construction helpers that GameplayScene calls; the
/// static fields below are read while Build runs, so set them before calling it.
/// </summary>
public static class MainScene
{
	// Scene settings the editor holds: the level behind the chapter door and the levels that have a story.
	public static int doorLevel = 4;
	public static int[] levelsWithStory = { 3 };
	/// <summary>
	/// Level n stands at y = 14 + (n - 1) * 2.5, so level 1 is at 14 and level 3 at 19.
	/// </summary>
	public const float levelSpacing = 2.5f, firstLevelY = 14f;

	/// <summary>
	/// Built once and reused by later Build calls; rebuilt when its first entry compares equal to
	/// null, as a destroyed Unity object does.
	/// </summary>
	static GameObject[] prefabs;

	/// <summary>
	/// The managers need the menu prefabs, and the camera limits need the level count that MakeMap
	/// returns, so the map comes before the limits are set.
	/// </summary>
	public static void Build()
	{
		Camera camera = MakeCamera();
		// The lower limit is y 20, six units above the first level.
		Vector2 mapMin = new Vector2(0, firstLevelY + 6);
		camera.gameObject.AddComponent<CameraController>();
		MakeManagers();

		Text(null, "Title", "Bubble Shooter", 0, 2);
		Make<ButtonPlay>(null, "Play", 0, -1);
		// The login button rides on the camera, so the title and the map both show it.
		Button(camera.transform, "Facebook", null, "LogInToFacebook", 0, -3).AddComponent<ButtonFacebook>();

		int levels = MakeMap();
		CameraController cc = camera.GetComponent<CameraController>();
		cc.mapMinPosition = mapMin;
		// The top limit is the highest level's y minus 3, never below the lower limit: 10 levels
		// give 14 + 22.5 - 3 = 33.5, while 3 levels give 16 and clamp to 20.
		cc.mapMaxPosition = new Vector2(0, Mathf.Max(mapMin.y, firstLevelY + (levels - 1) * levelSpacing - 3));
		MakeHud(camera.transform);
	}

	/// <summary>
	/// The MainCamera tag lets Camera.main find this camera, which Commands.InView relies on; ortho
	/// size 8 makes the view 16 units tall.
	/// </summary>
	public static Camera MakeCamera()
	{
		GameObject go = new GameObject("MainCamera");
		go.tag = "MainCamera";
		go.transform.position = new Vector3(0, 0, -10);
		Camera camera = go.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = 8;
		go.AddComponent<ScreenshotManager>();
		return camera;
	}

	static void MakeManagers()
	{
		GameObject go = new GameObject("GameManager");
		GameManager gm = go.AddComponent<GameManager>();
		// A 100 by 100 collider child of GameManager; while it is active in the hierarchy,
		// Commands.Click refuses taps.
		gm.clickBlock = Make<BoxCollider>(go.transform, "ClickBlock").gameObject;
		gm.clickBlock.GetComponent<BoxCollider>().size = new Vector3(100, 100, 1);
		gm.screenDarkenGO = new GameObject("ScreenDarken");
		gm.screenDarkenGO.transform.parent = go.transform;
		gm.missingPictureTexture = new Texture2D(1, 1, TextureFormat.RGB24, false);
		gm.lockMissingPictureTexture = new Texture2D(1, 1, TextureFormat.RGB24, false);
		LevelManager lm = go.AddComponent<LevelManager>();
		go.AddComponent<SaveGameManager>();
		go.AddComponent<PlayerStatsManager>();
		go.AddComponent<InAppPurchase>();
		go.AddComponent<OnlineGameSaver>();
		go.AddComponent<AmbassadorSystem>();
		go.AddComponent<InputManager>();
		go.AddComponent<FacebookManager>();
		go.AddComponent<StoryManager>().levelsWithStory = levelsWithStory;
		// GUIManager goes on the same object as the other managers; its menu prefab fields are
		// filled below.
		GUIManager gui = go.AddComponent<GUIManager>();

		string url = Scenes.serverUrl;
		// Without a server URL these fields keep whatever they already held.
		if (url != null)
		{
			OnlineGameSaver.serverDatabaseUrl = url + "DynamoDB.php";
			OnlineGameSaver.pushNotificationPhpFolderUrl = url + "BN_push";
			lm.levelBalanceFileVersionURL = url + "updates/LevelBalanceVersion.txt";
			lm.levelBalanceFileURL = url + "updates/LevelBalance.xml";
		}

		// The indices below follow the order in which MakePrefabs adds each menu to its list, so
		// both must change together.
		if (prefabs == null || prefabs[0] == null)
			prefabs = MakePrefabs();
		gm.fireworks = prefabs[0];
		gui.mapHighscoreMenuPrefab = prefabs[1];
		gui.mapPlayMenuPrefab = prefabs[2];
		gui.endLevelScoreMenuPrefab = prefabs[3];
		gui.levelFailedMenuPrefab = prefabs[4];
		gui.inboxViewPrefab = prefabs[5];
		gui.inviteFriendsMenuPrefab = prefabs[6];
		gui.livesMenuPrefab = prefabs[7];
		gui.buyItemMenuPrefab = prefabs[8];
		gui.unlockChapterMenuPrefab = prefabs[9];
		gui.buyCurrencyMenuPrefab = prefabs[10];
		gui.titlesMenuPrefab = prefabs[11];
		gui.gameEndedBarPrefab = prefabs[12];
		gui.settleConflictMenuPrefab = prefabs[13];
		gui.menuUserInfoPrefab = prefabs[14];
		gui.menuSettingsPrefab = prefabs[15];
		gui.menuAmbassadorPrefab = prefabs[16];
	}

	// A LevelOnMap for each level of Resources/LevelData, zigzagging up the map, and the chapter door after doorLevel.
	static int MakeMap()
	{
		GameObject map = new GameObject("Map");
		XmlDocument doc = new XmlDocument();
		// A missing LevelData asset makes Resources.Load return null, and reading .text then stops
		// Build with an exception.
		doc.LoadXml(((TextAsset)Resources.Load("LevelData", typeof(TextAsset))).text);
		int count = 0;
		foreach (XmlNode node in doc.GetElementsByTagName("level"))
		{
			int n = XmlConvert.ToInt32(node["number"].InnerText);
			// Position depends on the <number> value, not on document order: level 4 goes to (1.5,
			// 21.5), level 3 to (-1.5, 19).
			float y = firstLevelY + (n - 1) * levelSpacing;
			GameObject go = Button(map.transform, "Level" + n, null, "OpenLevelMenu", n % 2 == 0 ? 1.5f : -1.5f, y);
			LevelOnMap level = go.AddComponent<LevelOnMap>();
			level.levelNumber = n;
			level.stars = Children(go.transform, "Star", 3);
			level.starsEmpty = Children(go.transform, "StarEmpty", 3);
			level.bookButton = Button(go.transform, "Book", go, "OpenLevelMenu", 0.8f, 0.5f);
			Fill(go);
			// count is the highest number seen, not the number of <level> elements, so gaps leave
			// it unchanged, and a duplicate number puts two buttons on the same spot.
			count = Math.Max(count, n);
		}
		// For doorLevel 4 the door stands at y 14 + 3.5 * 2.5 = 22.75, halfway between level 4 at
		// 21.5 and level 5 at 24.
		GameObject door = Button(map.transform, "Door", null, "OpenUnlockLevelMenu", 0, firstLevelY + (doorLevel - 0.5f) * levelSpacing);
		door.AddComponent<LevelUnlockChapter>().levelNumber = doorLevel;
		Fill(door);

		UsersOnMapManager users = Make<UsersOnMapManager>(null, "UsersOnMap");
		users.playerOnMap = Avatar("PlayerOnMap");
		// The friend avatar is first built in the scene, then copied into a prefab for
		// UsersOnMapManager.
		users.friendOnMapPrefab = Host.MakePrefab(Avatar("FriendOnMap"));
		return count;
	}

	static GameObject Avatar(string name)
	{
		GameObject go = Button(null, name, null, "OpenMenuUserInfo", 0, firstLevelY);
		go.AddComponent<MeshRenderer>();
		go.AddComponent<UserOnMap>();
		Fill(go);
		return go;
	}

	// The HUD and the menu button ride on the camera, so they follow it over the map.
	static void MakeHud(Transform camera)
	{
		// Lives, coins and titles sit along y 7.3 at x -2, 0 and 2, with the inbox under lives;
		// each sends its message to itself.
		GameObject lives = Button(camera, "Lives", null, "OpenLifeMenu", -2, 7.3f);
		lives.AddComponent<Lives>();
		Fill(lives);
		GameObject coins = Button(camera, "Coins", null, "OpenBuyCurrencyMenu", 0, 7.3f);
		coins.AddComponent<CurrencyHUD>();
		Fill(coins);
		GameObject titles = Button(camera, "Titles", null, "OpenTitlesMenu", 2, 7.3f);
		titles.AddComponent<TitlesHUD>();
		Fill(titles);
		Button(camera, "Inbox", null, "OpenInboxMenu", -2, 6.3f).AddComponent<InboxOpenButtonComponent>();
		MakeMenuButton(camera);
	}

	// The corner menu: its sub-menu slides out with back, how to play, settings, retry, sound and music.
	public static MenuButton MakeMenuButton(Transform camera)
	{
		// The menu button sits at the camera's local origin, and its sub-menu is offset 4.5 to the
		// left.
		GameObject go = Make<Transform>(camera, "MenuButton", 0, 0).gameObject;
		GameObject sub = Make<BoxCollider>(go.transform, "SubMenu", -4.5f, 0).gameObject;
		sub.GetComponent<BoxCollider>().size = new Vector3(4, 1, 1);
		MenuButton menu = go.AddComponent<MenuButton>();
		menu.subMenu = sub;
		Button(go.transform, "Menu", go, "OpenOrCloseMenu", 0.5f, 0.5f);
		menu.backButton = Button(sub.transform, "Back", go, "GoToMainScreen", 1.5f, 0.5f);
		menu.interrogationButton = Button(sub.transform, "HowToPlay", go, "OpenHowToPlayMenu", 2, 0.5f);
		menu.settingsButton = Button(sub.transform, "Settings", go, "OpenSettingsMenu", 2.5f, 0.5f);
		menu.retryButton = Button(sub.transform, "Retry", go, "OpenMenuToRetryLevel", 2.5f, 0.5f);
		// Home is a plain child with no collider or click handler.
		menu.menuButton = Make<Transform>(sub.transform, "Home").gameObject;
		menu.soundOffBar = Text(Button(sub.transform, "Sound", go, "SoundOnOff", 3, 0.5f).transform, "SoundOff", "sound off").gameObject;
		menu.musicOffBar = Text(Button(sub.transform, "Music", go, "MusicOnOff", 3.5f, 0.5f).transform, "MusicOff", "music off").gameObject;
		return menu;
	}

	// GUIManager's menus, each a template outside the scene, as the editor's prefabs are.
	static GameObject[] MakePrefabs()
	{
		List<GameObject> list = new List<GameObject>();
		list.Add(Host.MakePrefab(new GameObject("Fireworks")));

		GameObject go = Menu<LevelOnMapHighScore>("LevelOnMapHighScore");
		LevelOnMapHighScore high = go.GetComponent<LevelOnMapHighScore>();
		high.usersOnHighscoreMenu = new List<HighScoreUserInformationObject>();
		for (int i = 0; i < 6; i++)
		{
			// Six rows 0.8 apart from y 2 down to y -2.
			HighScoreUserInformationObject row = Make<HighScoreUserInformationObject>(go.transform, "Rank" + (i + 1), 0, 2 - i * 0.8f);
			row.SendLifeButton = Button(row.transform, "SendLife", row.gameObject, "SendLifeToThisFriend");
			row.playerPhoto = Make<MeshRenderer>(row.transform, "Photo").gameObject;
			high.usersOnHighscoreMenu.Add(row);
		}
		high.sendLifeToAllButton = Button(go.transform, "SendLifeToAll", go, "SendLifeToAllFriends");
		high.inviteFriendsButton = Button(go.transform, "InviteFriends", go, "OpenInviteFriendsMenu");
		high.connectToFacebookObjects = Make<Transform>(go.transform, "ConnectObjects").gameObject;
		Button(high.connectToFacebookObjects.transform, "Connect", go, "ConnectToFacebook");
		list.Add(Prefab(go));

		go = Menu<LevelPlayMenu>("LevelPlayMenu");
		LevelPlayMenu play = go.GetComponent<LevelPlayMenu>();
		play.starsFilled = Children(go.transform, "Star", 3);
		// The stars start inactive; Commands.Show reports how many are active.
		foreach (GameObject star in play.starsFilled)
			star.SetActive(false);
		Button(go.transform, "Play", go, "PlayLevel");
		play.bookButton = Button(go.transform, "Book", go, "GoToStory");
		// Close types differ per menu: the play menu closes itself, the end-level menu returns to
		// the main scene, and null adds no close button at all.
		list.Add(Prefab(go, ButtonClose.ButtonCloseType.CloseMenu));

		go = Menu<EndLevelScoreMenu>("EndLevelScoreMenu");
		EndLevelScoreMenu end = go.GetComponent<EndLevelScoreMenu>();
		end.starsFilled = new List<GameObject>(Children(go.transform, "Star", 3));
		foreach (GameObject star in end.starsFilled)
		{
			star.AddComponent<tk2dSprite>();
			Make<ParticleSystem>(star.transform, "Sparkles");
		}
		Button(go.transform, "Continue", go, "SuccessfullyCompletedLevel");
		end.shareButton = Button(go.transform, "Share", go, "FbShareScore");
		list.Add(Prefab(go, ButtonClose.ButtonCloseType.GoBackToMainScene));

		go = Menu<LevelFailedMenu>("LevelFailedMenu");
		Button(go.transform, "Retry", go, "RetryLevel");
		Button(go.transform, "Map", go, "GoBackToMainScene");
		list.Add(Prefab(go, null));

		go = Menu<InboxMessagesController>("InboxView");
		// A null target with OnClick makes Button return before adding a PressButton, so the row
		// only has a collider and a tk2dUIItem.
		GameObject messageRow = Button(null, "MessageRow", null, "OnClick");
		MessagePrefabScript message = messageRow.AddComponent<MessagePrefabScript>();
		message.bounds = messageRow.GetComponent<BoxCollider>();
		Fill(messageRow);
		go.GetComponent<InboxMessagesController>().messagePrefab = Host.MakePrefab(messageRow).GetComponent<MessagePrefabScript>();
		list.Add(Prefab(go));

		go = Menu<InviteFriendsMenu>("InviteFriendsMenu");
		InviteFriendsMenu invite = go.GetComponent<InviteFriendsMenu>();
		GameObject area = Make<Transform>(go.transform, "ScrollableArea_Vertical").gameObject;
		invite.scrollableAreaScript = area.AddComponent<tk2dUIScrollableArea>();
		invite.scrollableAreaScript.contentContainer = Make<Transform>(area.transform, "Content").gameObject;
		GameObject friendRow = Button(null, "FriendRow", null, "OnClick");
		// With this renamed method, Commands.Click sends OnClickFriendInfo to a friend row when no
		// message is given.
		friendRow.GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "OnClickFriendInfo";
		InviteFriendMenuUserInfo rowInfo = friendRow.AddComponent<InviteFriendMenuUserInfo>();
		rowInfo.bounds = friendRow.GetComponent<BoxCollider>();
		Fill(friendRow);
		invite.friendInfoPrefab = Host.MakePrefab(friendRow).GetComponent<InviteFriendMenuUserInfo>();
		invite.selectAllButtonText = Text(Button(go.transform, "SelectAll", go, "SelectAll").transform, "Label", "Uncheck All");
		Button(go.transform, "Send", go, "SendMessageFromMenu");
		list.Add(Prefab(go));

		go = Menu<LivesMenu>("LivesMenu");
		go.GetComponent<LivesMenu>().buyLivesButton = Button(go.transform, "BuyLives", go, "BuyFullLives");
		Button(go.transform, "AskFriends", go, "AskFriendsForLives");
		list.Add(Prefab(go));

		go = Menu<BuyItemMenu>("BuyItemMenu");
		BuyItemMenu buy = go.GetComponent<BuyItemMenu>();
		buy.tutorialObjects = new List<GameObject>(Children(go.transform, "Tutorial", 9));
		buy.buyButton = Button(go.transform, "Buy", go, "buyItemCallback");
		buy.priceString = Text(buy.buyButton.transform, "Price", "");
		buy.buttonDone = Button(go.transform, "Done", go, "CloseMenu");
		buy.buttonNext = Button(go.transform, "Next", go, "NextButtonOnHowToPlayMenu");
		list.Add(Prefab(go));

		go = Menu<UnlockChapterMenu>("UnlockChapterMenu");
		UnlockChapterMenu unlock = go.GetComponent<UnlockChapterMenu>();
		unlock.buyChapterButton = Button(go.transform, "BuyChapter", go, "buyChapterMenu");
		unlock.buyButtonText = Text(unlock.buyChapterButton.transform, "Price", "");
		unlock.askFriendsButton = Button(go.transform, "AskFriends", go, "OpenAskForFriendsMenu");
		unlock.connectToFacebookButton = Button(go.transform, "Connect", go, "OpenAskForFriendsMenu");
		unlock.doneButton = Button(go.transform, "Done", go, "CloseMenu");
		foreach (string side in new[] { "Leftsprite", "Middlesprite", "Rightsprite" })
			typeof(UnlockChapterMenu).GetField(side).SetValue(unlock, Make<MeshRenderer>(go.transform, side).gameObject);
		list.Add(Prefab(go));

		go = Menu<BuyCurrencyMenu>("BuyCurrencyMenu");
		foreach (string amount in new[] { "20", "80", "200", "500", "1000" })
			Button(go.transform, "Buy" + amount, go, "Buy" + amount + "gold");
		list.Add(Prefab(go));

		go = Menu<Transform>("TitlesMenu");
		Text(go.transform, "Heading", "Titles");
		for (int level = 1; level <= 8; level++)
			Text(go.transform, "Rank" + level, "Rank " + level + ": " + GameManager.GetUserRankName(Rank(level)), 0, 3 - level * 0.6f);
		list.Add(Prefab(go));

		go = Menu<GameEndedBar>("GameEndedBar");
		GameEndedBar bar = go.GetComponent<GameEndedBar>();
		bar.failedLevelObj = Make<Transform>(go.transform, "Failed").gameObject;
		bar.failedReason_failedLevelObj = Text(bar.failedLevelObj.transform, "Reason", "");
		bar.tryAgainObj = Make<Transform>(go.transform, "PlayOn").gameObject;
		bar.failedReason_tryAgainObj = Text(bar.tryAgainObj.transform, "Reason", "");
		bar.itemsToContinueIfBought = Text(bar.tryAgainObj.transform, "Deal", "");
		bar.itemsPrice = Text(Button(bar.tryAgainObj.transform, "BuyDeal", go, "ClickedBuyButtonDeal").transform, "Price", "");
		Button(bar.tryAgainObj.transform, "GiveUp", go, "GiveUpAndOpenFailedLevelMenu");
		bar.wonLevelObj = Text(go.transform, "Completed", "Level completed!").gameObject;
		bar.giveupLevelMenuObj = Make<Transform>(go.transform, "GiveUpMenu").gameObject;
		bar.giveUpLoseALifeString = Text(bar.giveupLevelMenuObj.transform, "LoseALife", "");
		Button(bar.giveupLevelMenuObj.transform, "ConfirmGiveUp", go, "GiveUpLevel");
		Button(bar.giveupLevelMenuObj.transform, "KeepPlaying", go, "DontGiveUpLevel");
		list.Add(Prefab(go, null));

		go = Menu<SettleConflictMenu>("SettleConflictMenu");
		Button(go.transform, "TakeOnline", go, "OverwriteCurrentDataFromOnlineData");
		Button(go.transform, "Refuse", go, "CloseMenu");
		list.Add(Prefab(go, null));

		go = Menu<MenuUserInfo>("MenuUserInfo");
		MenuUserInfo card = go.GetComponent<MenuUserInfo>();
		card.userSprite = Make<MeshRenderer>(go.transform, "Photo").gameObject;
		card.sendLifeButton = Button(go.transform, "SendLife", go, "SendLifeToThisFriend");
		card.connectToFacebookButton = Button(go.transform, "Connect", go, "ConnectToFacebook");
		card.doneButton = Button(go.transform, "Done", go, "CloseMenu");
		list.Add(Prefab(go));

		go = Menu<MenuSettings>("MenuSettings");
		go.GetComponent<MenuSettings>().facebookButtonString = Text(Button(go.transform, "Facebook", go, "FacebookAction").transform, "Label", "");
		list.Add(Prefab(go));

		go = Menu<MenuAmbassador>("MenuAmbassador");
		MenuAmbassador amb = go.GetComponent<MenuAmbassador>();
		amb.menuBeAnAmbassador = Make<Transform>(go.transform, "BeAnAmbassador").gameObject;
		Text(amb.menuBeAnAmbassador.transform, "Offer", "Be an ambassador");
		Button(amb.menuBeAnAmbassador.transform, "Accept", go, "AcceptedToBeAmbassador");
		Button(amb.menuBeAnAmbassador.transform, "Refuse", go, "RefusedToBeAmbassador");
		amb.menuAmbassadorDuties = Make<Transform>(go.transform, "Duties").gameObject;
		amb.subMenuNeedToConnectOnDuties = Make<Transform>(amb.menuAmbassadorDuties.transform, "NeedToConnect").gameObject;
		Button(amb.subMenuNeedToConnectOnDuties.transform, "Connect", go, "ConnectToFacebook");
		amb.subMenuConnectedOnDuties = Make<Transform>(amb.menuAmbassadorDuties.transform, "Connected").gameObject;
		amb.sendLifeCheckBox = Make<CheckBox>(Button(amb.subMenuConnectedOnDuties.transform, "SendLives", go, "SendLifeTask").transform, "Check");
		amb.inviteFriendsCheckBox = Make<CheckBox>(Button(amb.subMenuConnectedOnDuties.transform, "InviteFriends", go, "InviteFriendsTask").transform, "Check");
		amb.buttonLater = Button(go.transform, "Later", go, "CloseMenu");
		amb.buttonRetrieveReward = Button(go.transform, "Reward", go, "RetrieveReward");
		// The reward button starts inactive; MenuAmbassador's own code decides when it shows.
		amb.buttonRetrieveReward.SetActive(false);
		amb.closeButton = Button(go.transform, "Close", go, "CloseMenu");
		list.Add(Prefab(go, null));
		return list.ToArray();
	}

	static UserGameData Rank(int level)
	{
		// GetUninitializedObject runs no constructor, so only playerLevel is set and every other
		// field holds its default zero or null.
		UserGameData user = (UserGameData)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(UserGameData));
		user.playerLevel = level;
		return user;
	}

	static GameObject Menu<T>(string name) where T : Component
	{
		GameObject go = new GameObject(name);
		// Every GameObject already has a Transform, so Menu<Transform> yields a menu without a
		// script.
		if (typeof(T) != typeof(Transform))
			go.AddComponent<T>();
		return go;
	}

	// Finishes a menu: its close button, its missing parts, then the slide-in animation (last, as it hides the menu in Awake).
	static GameObject Prefab(GameObject go, ButtonClose.ButtonCloseType? close = ButtonClose.ButtonCloseType.CloseActiveMenu)
	{
		if (close != null)
			Make<ButtonClose>(go.transform, "Close", -2, 3).buttonCloseType = close.Value;
		Fill(go);
		go.AddComponent<MenuVisualAnimation>();
		go.GetComponent<BoxCollider>().size = new Vector3(6, 8, 1);
		// The 6 by 8 box set just above is the menu's background collider, which
		// Commands.Unreachable treats as blocking taps behind the front menu.
		return Host.MakePrefab(go);
	}

	public static T Make<T>(Transform parent, string name, float x = 0, float y = 0) where T : Component
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent;
		// x and y are set after parenting, so they are relative to the parent, or world
		// coordinates when the parent is null.
		go.transform.localPosition = new Vector3(x, y, 0);
		if (typeof(T) == typeof(Transform))
			return go.GetComponent<T>();
		// ButtonClose and ButtonPlay get their collider and tk2dUIItem before AddComponent,
		// because AddComponent runs Awake at once.
		if (typeof(T) == typeof(ButtonClose) || typeof(T) == typeof(ButtonPlay))
			Clickable(go);
		return go.AddComponent<T>();
	}

	public static tk2dTextMesh Text(Transform parent, string name, string text, float x = 0, float y = 0)
	{
		tk2dTextMesh mesh = Make<tk2dTextMesh>(parent, name, x, y);
		mesh.text = text;
		return mesh;
	}

	static void Clickable(GameObject go)
	{
		go.AddComponent<BoxCollider>();
		go.AddComponent<tk2dUIItem>();
	}

	// A tk2d button: a collider, a tk2dUIItem, and the game's PressButton sending its message to the target (itself when null);
	// OnClick to itself needs no PressButton.
	public static GameObject Button(Transform parent, string name, GameObject target, string message, float x = 0, float y = 0)
	{
		GameObject go = Make<Transform>(parent, name, x, y).gameObject;
		Clickable(go);
		if (target == null && message == "OnClick")
			return go;
		PressButton press = go.AddComponent<PressButton>();
		// A null target sends the message to the button itself.
		press.objectToCall = target ?? go;
		press.functionToCall = message;
		return go;
	}

	static GameObject[] Children(Transform parent, string name, int count)
	{
		GameObject[] result = new GameObject[count];
		for (int i = 0; i < count; i++)
			result[i] = Make<Transform>(parent, name + (i + 1), i * 0.4f - 0.4f, -0.5f).gameObject;
		return result;
	}

	// The parts a script reads and nobody set: each null public GameObject/Component field of the object's and its children's
	// scripts gets a child object of its name.
	public static void Fill(GameObject go)
	{
		foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
		{
			// Only scripts from GameManager's assembly are filled; the fields of any other
			// component are left alone.
			if (script.GetType().Assembly != typeof(GameManager).Assembly)
				continue;
			foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				Type t = f.FieldType;
				// The cast makes Unity's != count a destroyed object as null; fields already
				// holding a live object, or whose type is neither a Component nor a GameObject,
				// are skipped.
				if ((UnityEngine.Object)(f.GetValue(script) as UnityEngine.Object) != null || !typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject))
					continue;
				// Abstract types cannot be added, so these fields, Button fields and collider
				// fields stay null.
				if (t.IsAbstract || t == typeof(Button) || typeof(Collider).IsAssignableFrom(t))
					continue;
				GameObject child = Make<Transform>(go.transform, f.Name).gameObject;
				if (t == typeof(GameObject))
				{
					if (f.Name.ToLower().Contains("sprite") || f.Name.ToLower().Contains("photo"))
						child.AddComponent<MeshRenderer>();
					f.SetValue(script, child);
				}
				else
				{
					// A Transform field takes the new child's own transform, because a second
					// Transform cannot be added.
					f.SetValue(script, t == typeof(Transform) ? child.transform : child.AddComponent(t));
				}
			}
		}
		// Children are filled after the object's own fields, so any child made above with a game
		// script gets its own fields filled too.
		for (int i = 0; i < go.transform.childCount; i++)
			Fill(go.transform.GetChild(i).gameObject);
	}
}
