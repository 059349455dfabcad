/*
 * Keeps the player's progress in a tagged local save file and reconciles it with an online copy. A
 * single persistent manager loads every saved tag into the shared
 * PlayerStatsManager.instance.userGameData at Start. SaveGame writes everything back and also
 * uploads when logged into Facebook, while SaveGameSingleVariable writes one named value.
 * Downloaded data is parsed by ParseXMLToLoadFile into a UserGameData seeded from local values,
 * handed over through SettleConflictsOnGameSave, and merged on the next FixedUpdate or shown to
 * the player to choose. UserGameData holds per-player values and per-level lists indexed like
 * LevelManager.instance.levelList, and derives total stars and player level from them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;

public class SaveGameManager : MonoBehaviour {
	
	/// <summary>
	/// Singleton reference set by the first instance to run Awake; every other method reaches the
	/// manager through it.
	/// </summary>
	public static SaveGameManager instance;
	
	/// <summary>
	/// Holds online data waiting to be settled by FixedUpdate, or the object a download started by
	/// LoadGameOnline is filled into.
	/// </summary>
	private UserGameData onlineSavedGame;
	
	/// <summary>
	/// Request flag raised by SettleConflictsOnGameSave(data, true) and cleared by FixedUpdate
	/// after one pass, so the merge or menu runs inside Unity's update loop.
	/// </summary>
	private bool settleConflicts = false;
	
	/// <summary>
	/// Suffix appended to several tags, such as currency, first-life-lost date, power-up states and
	/// counts, so those values live under platform-specific keys. Awake replaces the initial value
	/// for the surviving instance, and every tag built from it must be read and written with the
	/// same suffix.
	/// </summary>
	private static string platformString = "Webplayer";
	
	void Awake () {
		// The first manager survives scene loads; any later copy destroys itself, so only one
		// object reads and writes the save file.
		if (SaveGameManager.instance == null) {
			SaveGameManager.instance = this;
			DontDestroyOnLoad(gameObject);
			platformString = "Android";
		}
		else
			Destroy(gameObject);
	}
	
	// Use this for initialization
	void Start () {
		// Awake has already run by now, so platformString is set before any suffixed tag is read.
		LoadGameLocal();		
	}
	
	public void LoadGameLocal(){
		// Loading comes first so the lives check works on the saved life count and first-life-lost
		// date, and the ambassador system starts after the ambassador fields are loaded.
		LoadGameEC2Local();
		PlayerStatsManager.instance.CheckForRestoredLives();
	
		AmbassadorSystem.instance.InitializeAmbassadorSystem();
	}
	
	public void LoadGameOnline(){
		if(FB.IsLoggedIn){
			Debug.Log("Baixando jogo online");
			// A fresh object carrying only the Facebook identity copied from local data;
			// DownloadSavedGame fills in the rest. The constructor needs LevelManager.instance to
			// size its per-level lists.
			onlineSavedGame = new UserGameData();
			onlineSavedGame.CopyOnlyFacebookInfo(PlayerStatsManager.instance.userGameData);
			OnlineGameSaver.instance.DownloadSavedGame(onlineSavedGame);
		}
	}
	
	public void LoadOnlineMessages(){
		if(FB.IsLoggedIn){
			OnlineGameSaver.instance.DownloadInboxMessages(PlayerStatsManager.instance.userGameData.facebookID);
		}
	}
	
	
	public void SaveGame(){
		// The local write always happens; the online upload is added only while logged in.
		SaveGameEC2Local();
		if(FB.IsLoggedIn){
			Debug.Log("Salvando jogo online");
			OnlineGameSaver.instance.UploadCompleteSaveGame();
		}
	}
	
	public void LoadGameEC2Local(){
		// A missing first-run tag is treated as the first launch: the app is activated with
		// Facebook, the current UTC time is recorded, and it is written at once so later launches
		// take the branch above. That write also refreshes SaveDate.
		if(ES2.Exists("SaveGameData.txt?tag=firstTimeRunningGameDate")) {
			// Dates are stored as XmlConvert strings in UTC mode and read back with the same mode
			// so they round-trip unchanged.
			GameManager.instance.firstTimeRunningGameDate = XmlConvert.ToDateTime(ES2.Load<string>("SaveGameData.txt?tag=firstTimeRunningGameDate"), XmlDateTimeSerializationMode.Utc);
		}
		else{
			FacebookManager.instance.ActivateApp();
			GameManager.instance.firstTimeRunningGameDate = DateTime.UtcNow;
			SaveGameSingleVariable("firstTimeRunningGameDate");
		
		}
		
		// Each block below loads a value only if its tag exists; otherwise the field keeps
		// whatever value it already holds, such as the UserGameData starting values.
		if(ES2.Exists("SaveGameData.txt?tag=hasPurchasedSomething")) {
			PlayerStatsManager.instance.userGameData.hasPurchasedSomething = ES2.Load<bool>("SaveGameData.txt?tag=hasPurchasedSomething");
		}
		
		if(ES2.Exists("SaveGameData.txt?tag=SaveDate")) {
			PlayerStatsManager.instance.userGameData.gameSaveDate = XmlConvert.ToDateTime(ES2.Load<string>("SaveGameData.txt?tag=SaveDate"), XmlDateTimeSerializationMode.Utc);
		}
		if(ES2.Exists("SaveGameData.txt?tag=currency" + platformString)) {
			PlayerStatsManager.instance.userGameData.currency = ES2.Load<int>("SaveGameData.txt?tag=currency" + platformString);
		}
		if(ES2.Exists("SaveGameData.txt?tag=numberOfLives")) {
			PlayerStatsManager.instance.userGameData.numberOfLives = ES2.Load<int>("SaveGameData.txt?tag=numberOfLives");
		}
		if(ES2.Exists("SaveGameData.txt?tag=firstLifeLostDate" + platformString)) {
			PlayerStatsManager.instance.userGameData.firstLifeLostDate = XmlConvert.ToDateTime(ES2.Load<string>("SaveGameData.txt?tag=firstLifeLostDate" + platformString), XmlDateTimeSerializationMode.Utc);
		}
		
		if(ES2.Exists("SaveGameData.txt?tag=lastLevelUnlocked")) {
			PlayerStatsManager.instance.userGameData.lastLevelUnlocked = ES2.Load<int>("SaveGameData.txt?tag=lastLevelUnlocked");
		}
		
		if(ES2.Exists("SaveGameData.txt?tag=isPreciseAimEnabled" + platformString)) {
			PlayerStatsManager.instance.userGameData.isPreciseAimEnabled = ES2.Load<bool>("SaveGameData.txt?tag=isPreciseAimEnabled" + platformString);
		}
		if(ES2.Exists("SaveGameData.txt?tag=preciseAimEnabledDate" + platformString)) {
			PlayerStatsManager.instance.userGameData.preciseAimEnabledDate = XmlConvert.ToDateTime(ES2.Load<string>("SaveGameData.txt?tag=preciseAimEnabledDate" + platformString), XmlDateTimeSerializationMode.Utc);
		}
		
		if(ES2.Exists("SaveGameData.txt?tag=isThreeBubblesSwitchEnabled" + platformString)) {
			PlayerStatsManager.instance.userGameData.isThreeBubblesSwitchEnabled = ES2.Load<bool>("SaveGameData.txt?tag=isThreeBubblesSwitchEnabled" + platformString);
		}
		if(ES2.Exists("SaveGameData.txt?tag=ThreeBubblesSwitchEnabledDate" + platformString)) {
			PlayerStatsManager.instance.userGameData.ThreeBubblesSwitchEnabledDate = XmlConvert.ToDateTime(ES2.Load<string>("SaveGameData.txt?tag=ThreeBubblesSwitchEnabledDate" + platformString), XmlDateTimeSerializationMode.Utc);
		}
		
		if(ES2.Exists("SaveGameData.txt?tag=rainbowBubblesCount" + platformString)) {
			PlayerStatsManager.instance.userGameData.rainbowBubblesCount = ES2.Load<int>("SaveGameData.txt?tag=rainbowBubblesCount" + platformString);
		}
		if(ES2.Exists("SaveGameData.txt?tag=lightningBubblesCount" + platformString)) {
			PlayerStatsManager.instance.userGameData.lightningBubblesCount = ES2.Load<int>("SaveGameData.txt?tag=lightningBubblesCount" + platformString);
		}
		if(ES2.Exists("SaveGameData.txt?tag=fireBubblesCount" + platformString)) {
			PlayerStatsManager.instance.userGameData.fireBubblesCount = ES2.Load<int>("SaveGameData.txt?tag=fireBubblesCount" + platformString);
		}
		if(ES2.Exists("SaveGameData.txt?tag=hammerCount" + platformString)) {
			PlayerStatsManager.instance.userGameData.hammerCount = ES2.Load<int>("SaveGameData.txt?tag=hammerCount" + platformString);
		}
		if(ES2.Exists("SaveGameData.txt?tag=antidoteCount" + platformString)) {
			PlayerStatsManager.instance.userGameData.antidoteCount = ES2.Load<int>("SaveGameData.txt?tag=antidoteCount" + platformString);
		}
		if(ES2.Exists("SaveGameData.txt?tag=howManyTimesFailedLastLevel")) {
			PlayerStatsManager.instance.userGameData.howManyTimesFailedLastLevel = ES2.Load<int>("SaveGameData.txt?tag=howManyTimesFailedLastLevel");
		}
		
		if(ES2.Exists("SaveGameData.txt?tag=hasReceivedFreePowerUp")) {
			PlayerStatsManager.instance.userGameData.hasReceivedFreePowerUp = ES2.LoadDictionary<string, bool>("SaveGameData.txt?tag=hasReceivedFreePowerUp");
		}
		
		
		
		// Scores are keyed by scene name, while the list slot comes from the level's position, so
		// highScores must have at least one slot per level. Stars need a score strictly above a
		// threshold: with a third-star score of 3000, a score of exactly 3000 earns at most two. A
		// score not above the first threshold leaves the star slot as it was.
		for(int i = 0; i < LevelManager.instance.levelList.Count; i++){
			LevelClass levelObject = LevelManager.instance.levelList[i];
			string sceneName = levelObject.sceneName;
			
			if(ES2.Exists("SaveGameData.txt?tag=Level:" + sceneName + "Score")) {
				PlayerStatsManager.instance.userGameData.highScores[i] = ES2.Load<int>("SaveGameData.txt?tag=Level:" + sceneName + "Score");
				if(PlayerStatsManager.instance.userGameData.highScores[i] > LevelManager.instance.levelList[i].thirdStarScore){
					PlayerStatsManager.instance.userGameData.numberOfStars[i] = 3;
				}
				else if(PlayerStatsManager.instance.userGameData.highScores[i] > LevelManager.instance.levelList[i].secondStarScore){
					PlayerStatsManager.instance.userGameData.numberOfStars[i] = 2;
				}
				else if(PlayerStatsManager.instance.userGameData.highScores[i] > LevelManager.instance.levelList[i].firstStarScore){
					PlayerStatsManager.instance.userGameData.numberOfStars[i] = 1;
				}
			}
		}
		
		if(ES2.Exists("SaveGameData.txt?tag=isAmbassador")) {
			PlayerStatsManager.instance.userGameData.isAmbassador = ES2.Load<bool>("SaveGameData.txt?tag=isAmbassador");
		}
		if(ES2.Exists("SaveGameData.txt?tag=becameAmbassadorDate")) {
			PlayerStatsManager.instance.userGameData.becameAmbassadorDate = XmlConvert.ToDateTime(ES2.Load<string>("SaveGameData.txt?tag=becameAmbassadorDate"), XmlDateTimeSerializationMode.Utc);
		}
		if(ES2.Exists("SaveGameData.txt?tag=lastRewardReceivedDate")) {
			PlayerStatsManager.instance.userGameData.lastRewardReceivedDate = XmlConvert.ToDateTime(ES2.Load<string>("SaveGameData.txt?tag=lastRewardReceivedDate"), XmlDateTimeSerializationMode.Utc);
		}
		
		// Sound settings go straight to SoundManager instead of into the user data.
		if(ES2.Exists("SaveGameData.txt?tag=IsSFXMuted")) {
			SoundManager.MuteSFX(ES2.Load<bool>("SaveGameData.txt?tag=IsSFXMuted"));
		}
		if(ES2.Exists("SaveGameData.txt?tag=IsMusicMuted")) {
			SoundManager.MuteMusic(ES2.Load<bool>("SaveGameData.txt?tag=IsMusicMuted"));
		}
		
		// The login state saved last time decides whether Facebook login is attempted when the
		// game starts.
		if(ES2.Exists("SaveGameData.txt?tag=isLoggedInFacebook")) {
			FacebookManager.instance.LogInOnInitGame = ES2.Load<bool>("SaveGameData.txt?tag=isLoggedInFacebook");
		}
		
		// The currency display exists only in some scenes, so it is refreshed only when present.
		if(CurrencyHUD.instance != null){
			CurrencyHUD.instance.ReloadString();
		}
	}
	
	/// <summary>
	/// Writes every persisted field. Each tag string, including its platform suffix, must match the
	/// one LoadGameEC2Local reads, or the value is saved but never loaded. SaveDate is stamped with
	/// the current UTC time first, and a fixed SaveGameVersion tag is written beside it.
	/// </summary>
	public void SaveGameEC2Local(){
		ES2.Save(PlayerStatsManager.instance.userGameData.hasPurchasedSomething, "SaveGameData.txt?tag=hasPurchasedSomething");
		ES2.Save(XmlConvert.ToString(GameManager.instance.firstTimeRunningGameDate, XmlDateTimeSerializationMode.Utc), "SaveGameData.txt?tag=firstTimeRunningGameDate");
		PlayerStatsManager.instance.userGameData.gameSaveDate = DateTime.UtcNow;
		ES2.Save(XmlConvert.ToString(PlayerStatsManager.instance.userGameData.gameSaveDate, XmlDateTimeSerializationMode.Utc), "SaveGameData.txt?tag=SaveDate");
		ES2.Save("1.0", "SaveGameData.txt?tag=SaveGameVersion");
		
		ES2.Save(PlayerStatsManager.instance.userGameData.currency, "SaveGameData.txt?tag=currency" + platformString);
		ES2.Save(PlayerStatsManager.instance.userGameData.numberOfLives, "SaveGameData.txt?tag=numberOfLives");
		ES2.Save(XmlConvert.ToString(PlayerStatsManager.instance.userGameData.firstLifeLostDate, XmlDateTimeSerializationMode.Utc), 
		         "SaveGameData.txt?tag=firstLifeLostDate" + platformString);
		
		ES2.Save(PlayerStatsManager.instance.userGameData.lastLevelUnlocked, "SaveGameData.txt?tag=lastLevelUnlocked");
		
		ES2.Save(PlayerStatsManager.instance.userGameData.isPreciseAimEnabled, "SaveGameData.txt?tag=isPreciseAimEnabled" + platformString);
		ES2.Save(XmlConvert.ToString(PlayerStatsManager.instance.userGameData.preciseAimEnabledDate, XmlDateTimeSerializationMode.Utc), 
		         "SaveGameData.txt?tag=preciseAimEnabledDate" + platformString);
		
		ES2.Save(PlayerStatsManager.instance.userGameData.isThreeBubblesSwitchEnabled, "SaveGameData.txt?tag=isThreeBubblesSwitchEnabled" + platformString);
		ES2.Save(XmlConvert.ToString(PlayerStatsManager.instance.userGameData.ThreeBubblesSwitchEnabledDate, XmlDateTimeSerializationMode.Utc), 
		         "SaveGameData.txt?tag=ThreeBubblesSwitchEnabledDate" + platformString);
		
		ES2.Save(PlayerStatsManager.instance.userGameData.rainbowBubblesCount, "SaveGameData.txt?tag=rainbowBubblesCount" + platformString);
		ES2.Save(PlayerStatsManager.instance.userGameData.lightningBubblesCount, "SaveGameData.txt?tag=lightningBubblesCount" + platformString);
		ES2.Save(PlayerStatsManager.instance.userGameData.fireBubblesCount, "SaveGameData.txt?tag=fireBubblesCount" + platformString);
		ES2.Save(PlayerStatsManager.instance.userGameData.hammerCount, "SaveGameData.txt?tag=hammerCount" + platformString);
		ES2.Save(PlayerStatsManager.instance.userGameData.antidoteCount, "SaveGameData.txt?tag=antidoteCount" + platformString);
		
		ES2.Save(PlayerStatsManager.instance.userGameData.howManyTimesFailedLastLevel, "SaveGameData.txt?tag=howManyTimesFailedLastLevel");
		
		ES2.Save<string, bool>(PlayerStatsManager.instance.userGameData.hasReceivedFreePowerUp, "SaveGameData.txt?tag=hasReceivedFreePowerUp");
		
		// Stores the live login state, which LoadGameEC2Local later feeds into LogInOnInitGame.
		ES2.Save(FB.IsLoggedIn, "SaveGameData.txt?tag=isLoggedInFacebook");
		
		// One score tag per level, named from the level's scene name as in the loader.
		for(int i = 0; i < LevelManager.instance.levelList.Count; i++){
			LevelClass levelObject = LevelManager.instance.levelList[i];
			string sceneName = levelObject.sceneName;
			ES2.Save(PlayerStatsManager.instance.userGameData.highScores[i], "SaveGameData.txt?tag=Level:" + sceneName + "Score");
		}
		
		ES2.Save(PlayerStatsManager.instance.userGameData.isAmbassador, "SaveGameData.txt?tag=isAmbassador");
		ES2.Save(XmlConvert.ToString(PlayerStatsManager.instance.userGameData.becameAmbassadorDate, XmlDateTimeSerializationMode.Utc), 
		         "SaveGameData.txt?tag=becameAmbassadorDate");
		ES2.Save(XmlConvert.ToString(PlayerStatsManager.instance.userGameData.lastRewardReceivedDate, XmlDateTimeSerializationMode.Utc), 
		         "SaveGameData.txt?tag=lastRewardReceivedDate");
		
		// Sound state is written through the same helper the game can call on its own.
		SaveSoundState();
	}
	
	public void SaveSoundState(){
		ES2.Save(SoundManager.IsSFXMuted(), "SaveGameData.txt?tag=IsSFXMuted");
		ES2.Save(SoundManager.IsMusicMuted(), "SaveGameData.txt?tag=IsMusicMuted");
	}
	
	
	
	/// <summary>
	/// Always refreshes SaveDate and the version tag, then writes only the tags tied to varName.
	/// Lives are saved together with the first-life-lost date, and each power-up flag is saved with
	/// its date. A name that matches nothing writes just the date and version.
	/// </summary>
	public void SaveGameSingleVariable(string varName){
		PlayerStatsManager.instance.userGameData.gameSaveDate = DateTime.UtcNow;
		ES2.Save(XmlConvert.ToString(PlayerStatsManager.instance.userGameData.gameSaveDate, XmlDateTimeSerializationMode.Utc), "SaveGameData.txt?tag=SaveDate");
		ES2.Save("1.0", "SaveGameData.txt?tag=SaveGameVersion");
		
		if(varName == "firstTimeRunningGameDate"){
			ES2.Save(XmlConvert.ToString(GameManager.instance.firstTimeRunningGameDate, XmlDateTimeSerializationMode.Utc), 
		         "SaveGameData.txt?tag=firstTimeRunningGameDate");
		}
		else if(varName == "currency"){
			ES2.Save(PlayerStatsManager.instance.userGameData.currency, "SaveGameData.txt?tag=currency" + platformString);
		}
		else if(varName == "numberOfLives"){
			ES2.Save(PlayerStatsManager.instance.userGameData.numberOfLives, "SaveGameData.txt?tag=numberOfLives");
			ES2.Save(XmlConvert.ToString(PlayerStatsManager.instance.userGameData.firstLifeLostDate, XmlDateTimeSerializationMode.Utc), 
			         "SaveGameData.txt?tag=firstLifeLostDate" + platformString);
		}
		else if(varName == "lastLevelUnlocked"){
			ES2.Save(PlayerStatsManager.instance.userGameData.lastLevelUnlocked, "SaveGameData.txt?tag=lastLevelUnlocked");
		}
		else if(varName == "isPreciseAimEnabled"){
			ES2.Save(PlayerStatsManager.instance.userGameData.isPreciseAimEnabled, "SaveGameData.txt?tag=isPreciseAimEnabled" + platformString);
			ES2.Save(XmlConvert.ToString(PlayerStatsManager.instance.userGameData.preciseAimEnabledDate, XmlDateTimeSerializationMode.Utc), 
		         "SaveGameData.txt?tag=preciseAimEnabledDate" + platformString);
		}
		else if(varName == "isThreeBubblesSwitchEnabled"){
			ES2.Save(PlayerStatsManager.instance.userGameData.isThreeBubblesSwitchEnabled, "SaveGameData.txt?tag=isThreeBubblesSwitchEnabled" + platformString);
			ES2.Save(XmlConvert.ToString(PlayerStatsManager.instance.userGameData.ThreeBubblesSwitchEnabledDate, XmlDateTimeSerializationMode.Utc), 
		         "SaveGameData.txt?tag=ThreeBubblesSwitchEnabledDate" + platformString);
		}
		else if(varName == "rainbowBubblesCount"){
			ES2.Save(PlayerStatsManager.instance.userGameData.rainbowBubblesCount, "SaveGameData.txt?tag=rainbowBubblesCount" + platformString);
		}
		else if(varName == "lightningBubblesCount"){
			ES2.Save(PlayerStatsManager.instance.userGameData.lightningBubblesCount, "SaveGameData.txt?tag=lightningBubblesCount" + platformString);
		}
		else if(varName == "fireBubblesCount"){
			ES2.Save(PlayerStatsManager.instance.userGameData.fireBubblesCount, "SaveGameData.txt?tag=fireBubblesCount" + platformString);
		}
		else if(varName == "hammerCount"){
			ES2.Save(PlayerStatsManager.instance.userGameData.hammerCount, "SaveGameData.txt?tag=hammerCount" + platformString);
		}
		else if(varName == "antidoteCount"){
			ES2.Save(PlayerStatsManager.instance.userGameData.antidoteCount, "SaveGameData.txt?tag=antidoteCount" + platformString);
		}
		else if(varName == "howManyTimesFailedLastLevel"){
			ES2.Save(PlayerStatsManager.instance.userGameData.howManyTimesFailedLastLevel, "SaveGameData.txt?tag=howManyTimesFailedLastLevel");
		}
		
		// varName may also be a scene name: that level's score is written under its score tag and
		// also passed to OnlineGameSaver for upload.
		for(int i = 0; i < LevelManager.instance.levelList.Count; i++){
			LevelClass levelObject = LevelManager.instance.levelList[i];
			string sceneName = levelObject.sceneName;
			if(sceneName == varName){
				ES2.Save(PlayerStatsManager.instance.userGameData.highScores[i], "SaveGameData.txt?tag=Level:" + sceneName + "Score");
				OnlineGameSaver.instance.UploadSaveGameSingleVariable(varName);
			}
		}
		
		
		// Only the unlocked level and currency are uploaded one at a time, and only while logged
		// in.
		if(FB.IsLoggedIn){
			if(varName == "lastLevelUnlocked" 
				|| varName == "currency"){
				OnlineGameSaver.instance.UploadSaveGameSingleVariable(varName);
			}
			
		}
		
	}
	
	/// <summary>
	/// Stores the data and sets the flag without merging anything here. Passing true makes the next
	/// FixedUpdate act on it; passing false clears any pending request, so a stored object is only
	/// used once something else calls the single-argument overload.
	/// </summary>
	public void SettleConflictsOnGameSave(UserGameData onlineGameData, bool duringMainThread){
		
		settleConflicts = duringMainThread;
		onlineSavedGame = onlineGameData;
		
		
	}
	
    void FixedUpdate() {
		// Merges automatically when the online currency equals the local one, or when the player
		// has never purchased anything. Otherwise the menu lets the player decide about the online
		// data. The flag is cleared in either case, so each request is handled once.
		if(settleConflicts){
			if(onlineSavedGame.currency == PlayerStatsManager.instance.userGameData.currency
				|| !PlayerStatsManager.instance.userGameData.hasPurchasedSomething){
				SettleConflictsOnGameSave(onlineSavedGame);
			}
			else{
				GUIManager.instance.ShowSettleConflictsMenu(onlineSavedGame);
			}
			settleConflicts = false;
		}
    }	
	
	/// <summary>
	/// Online currency and failure count replace the local ones. The unlocked level and each
	/// level's high score take the larger of the two: local level 5 against online 7 gives 7. The
	/// online highScores list must have a slot for every level.
	/// </summary>
	public void SettleConflictsOnGameSave(UserGameData onlineGameData){
		PlayerStatsManager.instance.userGameData.howManyTimesFailedLastLevel = onlineGameData.howManyTimesFailedLastLevel;

		PlayerStatsManager.instance.userGameData.currency = onlineGameData.currency;
		PlayerStatsManager.instance.userGameData.howManyTimesFailedLastLevel = onlineGameData.howManyTimesFailedLastLevel;
		PlayerStatsManager.instance.userGameData.lastLevelUnlocked = Mathf.Max(PlayerStatsManager.instance.userGameData.lastLevelUnlocked, 
		                                                          onlineGameData.lastLevelUnlocked);
		for(int i = 0; i < LevelManager.instance.levelList.Count; i++){
			LevelClass levelObject = LevelManager.instance.levelList[i];
			string sceneName = levelObject.sceneName;
			
			PlayerStatsManager.instance.userGameData.highScores[i] = Mathf.Max(onlineGameData.highScores[i], 
			                                                     PlayerStatsManager.instance.userGameData.highScores[i]);
		}
		
		// Stars, lives and player level are rebuilt from the merged values before any display is
		// refreshed.
		PlayerStatsManager.instance.userGameData.CalculateNumberOfStars();
		PlayerStatsManager.instance.CheckForRestoredLives();
		PlayerStatsManager.instance.userGameData.CalculateUserLevel();
										  
		// Level accessibility and the player's map position are updated only when a map manager
		// exists in the loaded scene.
		if (UsersOnMapManager.instance != null){
			LevelManager.instance.SetAllLevelsAccessibility();
			UsersOnMapManager.instance.RepositionUserOnMap();
		}
		
		if(CurrencyHUD.instance != null){
			CurrencyHUD.instance.ReloadString();
		}
		
		LevelManager.instance.CheckIfNeedToUnlockNewLevelAtStartOfGame();
		
		// The merged result is written back to the local save so the next launch starts from it.
		SaveGameEC2Local();
	}
	
	/// <summary>
	/// Fills userGameData from downloaded XML text. Each child of a SaveGameData element is matched
	/// by name against the local tag names, with the same platform suffixes where they apply.
	/// </summary>
	public static void ParseXMLToLoadFile(UserGameData userGameData, string text){
		XmlDocument doc = new XmlDocument();
		// With no resolver, external resources referenced by the downloaded text are not fetched
		// while it is parsed.
		doc.XmlResolver = null;
	    doc.LoadXml(text);
		XmlNodeList nodeList = doc.GetElementsByTagName("SaveGameData");
		
		// You need to initialize the online info with the current info to preserve data that might've been 
		// recently updated
		userGameData.Copy(PlayerStatsManager.instance.userGameData);
		
		foreach (XmlNode node in nodeList)
		{
			XmlNodeList saveDataNodes = node.ChildNodes;// saveDataNodes stores all the child nodes
			
			foreach (XmlNode saveDataNode in saveDataNodes)
			{
				if(saveDataNode.Name == "SaveDate"){
					userGameData.gameSaveDate = XmlConvert.ToDateTime(saveDataNode.InnerText, XmlDateTimeSerializationMode.Utc);
				}
				
				if(saveDataNode.Name == "currency" + platformString){
					// Currency and lives are floored at 0 and the unlocked level at 1, so "-5"
					// becomes 0 and "0" levels become 1. Malformed or out-of-range numbers make
					// XmlConvert throw and end the parse.
					userGameData.currency = Mathf.Max(XmlConvert.ToInt32(saveDataNode.InnerText), 0);
				}
				
				if(saveDataNode.Name == "numberOfLives" + platformString){
					userGameData.numberOfLives = Mathf.Max(XmlConvert.ToInt32(saveDataNode.InnerText), 0);
				}
				if(saveDataNode.Name == "firstLifeLostDate" + platformString){
					userGameData.firstLifeLostDate = XmlConvert.ToDateTime(saveDataNode.InnerText, XmlDateTimeSerializationMode.Utc);
				}
				
				if(saveDataNode.Name == "lastLevelUnlocked"){
					userGameData.lastLevelUnlocked = Mathf.Max(XmlConvert.ToInt32(saveDataNode.InnerText), 1);
				}
				
				if(saveDataNode.Name == "isPreciseAimEnabled" + platformString){
					// XmlConvert.ToBoolean accepts only lowercase "true" and "false" (or 1/0), so
					// "True" is lowered first.
					userGameData.isPreciseAimEnabled = XmlConvert.ToBoolean(saveDataNode.InnerText.ToLower());
				}
				if(saveDataNode.Name == "preciseAimEnabledDate" + platformString){
					userGameData.preciseAimEnabledDate = XmlConvert.ToDateTime(saveDataNode.InnerText, XmlDateTimeSerializationMode.Utc);
				}
				
				if(saveDataNode.Name == "isThreeBubblesSwitchEnabled" + platformString){
					userGameData.isThreeBubblesSwitchEnabled = XmlConvert.ToBoolean(saveDataNode.InnerText.ToLower());
				}
				if(saveDataNode.Name == "ThreeBubblesSwitchEnabledDate" + platformString){
					userGameData.ThreeBubblesSwitchEnabledDate = XmlConvert.ToDateTime(saveDataNode.InnerText, XmlDateTimeSerializationMode.Utc);
				}
				
				if(saveDataNode.Name == "rainbowBubblesCount" + platformString){
					userGameData.rainbowBubblesCount = XmlConvert.ToInt32(saveDataNode.InnerText);
				}
				if(saveDataNode.Name == "lightningBubblesCount" + platformString){
					userGameData.lightningBubblesCount = XmlConvert.ToInt32(saveDataNode.InnerText);
				}
				if(saveDataNode.Name == "fireBubblesCount" + platformString){
					userGameData.fireBubblesCount = XmlConvert.ToInt32(saveDataNode.InnerText);
				}
				if(saveDataNode.Name == "hammerCount" + platformString){
					userGameData.hammerCount = XmlConvert.ToInt32(saveDataNode.InnerText);
				}
				if(saveDataNode.Name == "antidoteCount" + platformString){
					userGameData.antidoteCount = XmlConvert.ToInt32(saveDataNode.InnerText);
				}
				
				// Every child node is checked against every level's scene name, so a score node
				// can appear anywhere among the children.
				for(int i = 0; i < LevelManager.instance.levelList.Count; i++){
					LevelClass levelObject = LevelManager.instance.levelList[i];
					string sceneName = levelObject.sceneName;
			
					if(saveDataNode.Name == sceneName + "Score"){
						userGameData.highScores[i] = XmlConvert.ToInt32(saveDataNode.InnerText);
						
						if(userGameData.highScores[i] > LevelManager.instance.levelList[i].thirdStarScore){
							userGameData.numberOfStars[i] = 3;
						}
						else if(userGameData.highScores[i] > LevelManager.instance.levelList[i].secondStarScore){
							userGameData.numberOfStars[i] = 2;
						}
						else if(userGameData.highScores[i] > LevelManager.instance.levelList[i].firstStarScore){
							userGameData.numberOfStars[i] = 1;
						}
					}
				}
			}
		}
		// Recomputes every level's stars from the final scores, setting zeros as well, and updates
		// total stars and player level. This replaces the star values set per node above.
		userGameData.CalculateNumberOfStars();
	}
}

/// <summary>
/// One player's game state: Facebook identity, resources, power-ups, per-level scores and stars,
/// and ambassador status. Field initializers are a new player's starting values, such as 80
/// currency, 5 lives and level 1 unlocked; dates start at DateTime.MinValue.
/// </summary>
public class UserGameData{
	
	public Texture userTexture = null;
	public string facebookID = string.Empty;
	public string userTextureUrl = string.Empty;
	public string userName = "You";
	public string userEmail = "email";
	
	public int indexOnFriendsList = 0;
	public bool isAppInstalledOnFB = false;
	public bool isOnlineDataLoaded = false;
	
	public DateTime gameSaveDate = new DateTime();
	
	public int currency = 80;
	public int numberOfLives = 5;
	public DateTime firstLifeLostDate = new DateTime();
	public int lastLevelUnlocked = 1;
	public int playerLevel = 1 ;
	
	public bool isPreciseAimEnabled = false;
	public DateTime preciseAimEnabledDate = new DateTime();
	public bool isThreeBubblesSwitchEnabled = false;
	public DateTime ThreeBubblesSwitchEnabledDate = new DateTime();
	public int rainbowBubblesCount = 0;
	public int lightningBubblesCount = 0;
	public int fireBubblesCount = 0;
	public int hammerCount = 0;
	public int antidoteCount = 0;
	
	/// <summary>
	/// Parallel lists indexed like LevelManager.instance.levelList, one entry per level.
	/// </summary>
	public List<int> highScores;
	public List<int> numberOfStars;
	
	public int totalStars = 0;
	public bool isAmbassador = false;
	public DateTime becameAmbassadorDate = new DateTime();
	public DateTime lastRewardReceivedDate = new DateTime();
	
	/// <summary>
	/// Keys are power-up names with "_hasReceivedFreePU" appended, created by the constructor with
	/// every value false.
	/// </summary>
	public Dictionary<string, bool> hasReceivedFreePowerUp = new Dictionary<string, bool>();
	
	public int howManyTimesFailedLastLevel = 0;
	public bool hasPurchasedSomething = false;
	
	/// <summary>
	/// Needs LevelManager.instance and its level list to exist already, and sizes both per-level
	/// lists with one zero per level.
	/// </summary>
	public UserGameData(){
		highScores = new List<int>();
		numberOfStars = new List<int>();
		for(int i = 0; i < LevelManager.instance.levelList.Count; i++){
			highScores.Add(0);
			numberOfStars.Add(0);
		}
		
		foreach(string powerUp in LevelManager.powerUpAvailableAtLevel.Keys){
			hasReceivedFreePowerUp.Add(powerUp + "_hasReceivedFreePU", false);
		}
	}
	
	/// <summary>
	/// Copies identity ID, save date, lives, power-up states and dates, most counts, the unlocked
	/// level and the per-level lists. Currency, antidote count, name, ambassador data, failure
	/// count and purchase flag are left as they are. The lists are copied up to this object's
	/// length, so `from` must be at least as long.
	/// </summary>
	public void Copy(UserGameData from){
		UserGameData to = this;
		to.facebookID = from.facebookID;
		to.gameSaveDate = from.gameSaveDate;
		to.numberOfLives = from.numberOfLives;
		to.isPreciseAimEnabled = from.isPreciseAimEnabled;
		to.preciseAimEnabledDate = from.preciseAimEnabledDate;
		to.isThreeBubblesSwitchEnabled = from.isThreeBubblesSwitchEnabled;
		to.ThreeBubblesSwitchEnabledDate = from.ThreeBubblesSwitchEnabledDate;
		to.rainbowBubblesCount = from.rainbowBubblesCount;
		to.lightningBubblesCount = from.lightningBubblesCount;
		to.fireBubblesCount = from.fireBubblesCount;
		to.hammerCount = from.hammerCount;
		
		to.lastLevelUnlocked = from.lastLevelUnlocked;
		
		
		for(int i = 0; i < highScores.Count; i++){
			to.highScores[i] = from.highScores[i];
			to.numberOfStars[i] = from.numberOfStars[i];
		}
	}
	
	/// <summary>
	/// Copies only the identity fields and picture; game progress is untouched.
	/// </summary>
	public void CopyOnlyFacebookInfo(UserGameData from){
		UserGameData to = this;
		to.facebookID = from.facebookID;
		to.userName = from.userName;
		to.userEmail = from.userEmail;
		to.userTexture = from.userTexture;
	}
	
	/// <summary>
	/// Same fields as Copy except the Facebook ID.
	/// </summary>
	public void CopyGameDataWithoutFacebookData(UserGameData from){
		UserGameData to = this;
		to.gameSaveDate = from.gameSaveDate;
		to.numberOfLives = from.numberOfLives;
		to.isPreciseAimEnabled = from.isPreciseAimEnabled;
		to.preciseAimEnabledDate = from.preciseAimEnabledDate;
		to.isThreeBubblesSwitchEnabled = from.isThreeBubblesSwitchEnabled;
		to.ThreeBubblesSwitchEnabledDate = from.ThreeBubblesSwitchEnabledDate;
		to.rainbowBubblesCount = from.rainbowBubblesCount;
		to.lightningBubblesCount = from.lightningBubblesCount;
		to.fireBubblesCount = from.fireBubblesCount;
		to.hammerCount = from.hammerCount;
		
		to.lastLevelUnlocked = from.lastLevelUnlocked;
		
		
		for(int i = 0; i < highScores.Count; i++){
			to.highScores[i] = from.highScores[i];
			to.numberOfStars[i] = from.numberOfStars[i];
		}
	}
	
	/// <summary>
	/// A level gets 3, 2, 1 or 0 stars by the first threshold its score strictly exceeds. With
	/// thresholds 1000/2000/3000, a score of 2500 gives 2 and a score of exactly 1000 gives 0. The
	/// stars are then summed into totalStars and the player level is updated.
	/// </summary>
	public void CalculateNumberOfStars(){
		for(int i = 0; i < LevelManager.instance.levelList.Count; i++){
			if(highScores[i] > LevelManager.instance.levelList[i].thirdStarScore){
				numberOfStars[i] = 3;
			}
			else if(highScores[i] > LevelManager.instance.levelList[i].secondStarScore){
				numberOfStars[i] = 2;
			}
			else if(highScores[i] > LevelManager.instance.levelList[i].firstStarScore){
				numberOfStars[i] = 1;
			}
			else{
				numberOfStars[i] = 0;
			}
		}
		int totalStarsAux = 0;
		foreach(int numberOfStarsOnLevel in numberOfStars)
			totalStarsAux += numberOfStarsOnLevel;
		
		totalStars = totalStarsAux;
		
		CalculateUserLevel();
	}
	
	/// <summary>
	/// The checks are independent and ascending, so the last one passed wins: 45 stars pass 7, 15
	/// and 40 and give level 4. With 7 or fewer stars no branch runs and playerLevel keeps its
	/// current value.
	/// </summary>
	public void CalculateUserLevel(){
		if(totalStars > 7){
			playerLevel = 2;
		}
		if (totalStars > 15){
			playerLevel = 3;
		}
		if (totalStars > 40){
			playerLevel = 4;
		}
		if (totalStars > 60){
			playerLevel = 5;
		}
		if (totalStars > 80){
			playerLevel = 6;
		}
		if (totalStars > 140){
			playerLevel = 7;
		}
		if (totalStars > 250){
			playerLevel = 8;
		}
	}
	
	
}
