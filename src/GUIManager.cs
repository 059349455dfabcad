/*
 * Keeps one scene-wide controller that creates every popup menu from its prefab, tracks the menus
 * on screen as a stack of up to seven layers, and turns the HUD (lives, currency, titles, inbox
 * button) on and off around them. Callers open a menu through a Show or Open method. Some of these
 * hide the current top layer first, some clear every layer, and some simply stack on top.
 * CloseActiveMenu pops the top layer and re-shows the one below. Menus are driven by SendMessage
 * calls to ShowOnScreen and HideFromScreen, and the closing methods call ShowHUD once layerShowing
 * reaches zero.
 */
using Facebook;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Later instances destroy themselves in Awake, so the static instance names the one copy that
/// holds the menus and the layer stack.
/// </summary>
public class GUIManager : MonoBehaviour {


	/// <summary>
	/// InstantiateMenus instantiates each of these prefabs whenever the matching menu field is
	/// null, so each one must be assigned.
	/// </summary>
	public GameObject mapHighscoreMenuPrefab;
	public GameObject mapPlayMenuPrefab;
	public GameObject endLevelScoreMenuPrefab;
	public GameObject levelFailedMenuPrefab;
	public GameObject inboxViewPrefab;
	public GameObject inviteFriendsMenuPrefab;
	public GameObject livesMenuPrefab;
	public GameObject buyItemMenuPrefab;
	public GameObject unlockChapterMenuPrefab;
	public GameObject buyCurrencyMenuPrefab;
	public GameObject titlesMenuPrefab;
	public GameObject gameEndedBarPrefab;
	public GameObject settleConflictMenuPrefab;
	public GameObject menuUserInfoPrefab;
	public GameObject menuSettingsPrefab;
	public GameObject menuAmbassadorPrefab;
	/// <summary>
	/// These are scene objects, not prefabs. InstantiateMenus overwrites lifeHUD, currencyHUD and
	/// titlesHUD with any Lives, CurrencyHUD or TitlesHUD object it finds, and it looks up
	/// inboxOpenButton only while that field is null.
	/// </summary>
	public GameObject inboxOpenButton;
	public GameObject lifeHUD;
	public GameObject currencyHUD;
	public GameObject titlesHUD;

	/// <summary>
	/// Live copies of the prefabs. Unity's == null is true once such an object has been destroyed,
	/// which lets InstantiateMenus create it again.
	/// </summary>
	private LevelOnMapHighScore mapHighscoreMenu;
	private LevelPlayMenu mapPlayMenu;
	private EndLevelScoreMenu endLevelScoreMenu;
	private LevelFailedMenu levelFailedMenu;
	private InboxMessagesController inboxView;
	private InviteFriendsMenu inviteFriendsMenu;
	private LivesMenu livesMenu;
	private BuyItemMenu buyItemMenu;
	private UnlockChapterMenu unlockChapterMenu;
	private GameEndedBar gameEndedBarMenu;
	private SettleConflictMenu settleConflictMenu;
	private MenuUserInfo menuUserInfo;
	private MenuSettings menuSettings;
	private MenuAmbassador menuAmbassador;
	/// <summary>
	/// These three hold the GameObject itself; gameEndedBarMenu is the GameEndedBar component
	/// cached from gameEndedBar.
	/// </summary>
	private GameObject buyCurrencyMenu;
	private GameObject titlesMenu;
	private GameObject gameEndedBar;

	/// <summary>
	/// The menu stack. Layer n (1-based) lives in menuLayersList[n-1]. Awake creates seven lists,
	/// so layers 1 to 7 are valid, and layer 8 would throw an ArgumentOutOfRangeException.
	/// </summary>
	private List<List<GameObject>> menuLayersList = new List<List<GameObject>>();
	/// <summary>
	/// Number of layers currently stacked. At 0 no menu layer is open and the HUD may be shown.
	/// </summary>
	private int layerShowing;	
	public static GUIManager instance;
	private bool isHidingHUD;
	/// <summary>
	/// Set to true only by ShowBoughtThankYouScreen, for a Lives purchase in the Main scene.
	/// </summary>
	private bool isThankYouScreen;
	/// <summary>
	/// Last item type passed to a buy, thank-you or tutorial screen.
	/// </summary>
	private BuyItemMenu.ItemType itemMenuType;
	/// <summary>
	/// Level that ShowMenusOnLayer passes to the map play and highscore menus when their layer is
	/// re-shown.
	/// </summary>
	private LevelClass currentLevel_Menu;


	private enum MyGUIState {
		none,
		lifeMenu,
		askingFriendsForLife,
		showingBuyItemMenu,
		PlayOnLevelMenu
	}
	
	/// <summary>
	/// The first instance builds the menus and the seven layer lists. A duplicate destroys its
	/// whole GameObject and never touches either.
	/// </summary>
	void Awake()
	{
		if(instance == null)
		{
			instance = this;
			InstantiateMenus();

			//adding lists on layers
			for(int i = 0; i < 7; i++){
				var list = new List<GameObject>();
				menuLayersList.Add(list);
			}
		}
		// If this is not the first instance of this script, delete it.
		else 
		{
			Destroy(gameObject);
		}
	}
	
	// Use this for initialization
	void Start () 
	{
	}

	/// <summary>
	/// Resets the stack after a scene load. The lists are cleared without sending HideFromScreen.
	/// The HUD is then hidden, and shown again only if the new scene is Gameplay; the int overload
	/// handles the Main scene.
	/// </summary>
	void OnLevelWasLoaded()
	{
		if(instance == this)
		{
			///reset layer here in the event that the player switches scenes
			layerShowing = 0;
			// InstantiateMenus also finds the new scene's HUD objects, so it must run before
			// HideHUD switches them off.
			InstantiateMenus();   // every time scene is loaded, we need new instantiation

			//reset lists on layers
			foreach(List<GameObject> l in menuLayersList){
				l.Clear();
			}
			HideHUD();
		}

		//always show hud when loading game scene
		if(Application.loadedLevelName == "Gameplay"){
			ShowHUD();
		}
	}
	
	/// <summary>
	/// Only menuLayersList[0] is checked, since every stack starts at layer 1.
	/// </summary>
	public bool IsShowingMenu(){
		if(menuLayersList[0].Count == 0){
			return false;
		}else{
			return true;
		}
	}

	/// <summary>
	/// Creates each missing menu and parks it inactive, except buyCurrencyMenu and titlesMenu,
	/// which are left as instantiated. It then looks up the HUD objects in the loaded scene. If an
	/// inbox button exists, it is positioned and EnableInboxOpenButton decides whether it is
	/// visible.
	/// </summary>
	private void InstantiateMenus(){

		if(mapHighscoreMenu == null){
			mapHighscoreMenu = ((GameObject)Instantiate(mapHighscoreMenuPrefab)).GetComponent<LevelOnMapHighScore>();
			// The new copies are registered in their classes' static instance fields; LivesMenu
			// gets the same below.
			LevelOnMapHighScore.instance = mapHighscoreMenu;
			mapHighscoreMenu.gameObject.SetActive(false);
		}
		
		if(mapPlayMenu == null){
			mapPlayMenu = ((GameObject)Instantiate(mapPlayMenuPrefab)).GetComponent<LevelPlayMenu>();
			mapPlayMenu.gameObject.SetActive(false);
		}
		
		if(endLevelScoreMenu == null){
			endLevelScoreMenu = ((GameObject)Instantiate(endLevelScoreMenuPrefab)).GetComponent<EndLevelScoreMenu>();
			endLevelScoreMenu.gameObject.SetActive(false);
		}

		if(levelFailedMenu == null){
			levelFailedMenu = ((GameObject)Instantiate(levelFailedMenuPrefab)).GetComponent<LevelFailedMenu>();
			levelFailedMenu.gameObject.SetActive(false);
		}

		if(inboxView == null){
			inboxView = ((GameObject)Instantiate(inboxViewPrefab)).GetComponent<InboxMessagesController>();
			inboxView.gameObject.SetActive(false);
		}

		if(inviteFriendsMenu == null){
			inviteFriendsMenu = ((GameObject)Instantiate(inviteFriendsMenuPrefab)).GetComponent<InviteFriendsMenu>();
			inviteFriendsMenu.gameObject.SetActive(false);
		}

		if(livesMenu == null){
			livesMenu = ((GameObject)Instantiate(livesMenuPrefab)).GetComponent<LivesMenu>();
			livesMenu.gameObject.SetActive(false);
			LivesMenu.instance = livesMenu;
		}

		if(buyItemMenu == null){
			buyItemMenu = ((GameObject)Instantiate(buyItemMenuPrefab)).GetComponent<BuyItemMenu>();
			buyItemMenu.gameObject.SetActive(false);
		}

		if(unlockChapterMenu == null){
			unlockChapterMenu = ((GameObject)Instantiate(unlockChapterMenuPrefab)).GetComponent<UnlockChapterMenu>();
			unlockChapterMenu.gameObject.SetActive(false);
		}


		if(buyCurrencyMenu == null){
			buyCurrencyMenu = (GameObject)Instantiate(buyCurrencyMenuPrefab);
		}
		if(titlesMenu == null){
			titlesMenu = (GameObject)Instantiate(titlesMenuPrefab);
		}

		if(menuAmbassador == null){
			menuAmbassador = ((GameObject)Instantiate(menuAmbassadorPrefab)).GetComponent<MenuAmbassador>();
			menuAmbassador.gameObject.SetActive(false);
		}

		if(gameEndedBar == null){
			gameEndedBar = (GameObject)Instantiate(gameEndedBarPrefab);
			gameEndedBarMenu = gameEndedBar.GetComponent<GameEndedBar>();
			gameEndedBar.gameObject.SetActive(false);
		}
		
		if(settleConflictMenu == null){
			settleConflictMenu = ((GameObject)Instantiate(settleConflictMenuPrefab)).GetComponent<SettleConflictMenu>();
			settleConflictMenu.gameObject.SetActive(false);
		}
		
		if(menuUserInfo == null){
			menuUserInfo = ((GameObject)Instantiate(menuUserInfoPrefab)).GetComponent<MenuUserInfo>();
			menuUserInfo.gameObject.SetActive(false);
		}

		if(menuSettings == null){
			menuSettings = ((GameObject)Instantiate(menuSettingsPrefab)).GetComponent<MenuSettings>();
			menuSettings.gameObject.SetActive(false);
		}

		// FindObjectOfType returns only active objects. When nothing is found, the previous
		// reference is kept.
		Lives lives = (Lives)FindObjectOfType(typeof(Lives));
		if(lives != null){
			lifeHUD = lives.gameObject;
		}

		if(inboxOpenButton == null){
			InboxOpenButtonComponent openButton = (InboxOpenButtonComponent)FindObjectOfType(typeof(InboxOpenButtonComponent));
			if(openButton != null){
				inboxOpenButton = openButton.gameObject;
			}
		}

		if(inboxOpenButton != null){	
			CameraController.PlaceItemWithOffsetOfLeftLimitOfScreen(inboxOpenButton, 1.0f); 

			EnableInboxOpenButton();
		}

		CurrencyHUD currencyHUD_ = (CurrencyHUD)FindObjectOfType(typeof(CurrencyHUD));
		if(currencyHUD_ != null){
			currencyHUD = currencyHUD_.gameObject;
		}

		TitlesHUD titlesHUD_ = (TitlesHUD)FindObjectOfType(typeof(TitlesHUD));
		if(titlesHUD_ != null){
			titlesHUD = titlesHUD_.gameObject;
		}

	}

	/// <summary>
	/// In the Main scene this shows the HUD and has the inbox view build its messages when
	/// inboxMessages is not empty.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		if(Application.loadedLevelName == "Main"){
			ShowHUD();
			if(PlayerStatsManager.instance.inboxMessages.Count > 0){
				inboxView.CreateMessages();
			}
		}
	}
	
	//////////////////////////////////////////////////
	//
    //                Menu
	//
    //////////////////////////////////////////////////


	public void ShowAmbassadorMenu(){
		// This push pattern is shared by several methods below. The top layer is hidden but its
		// list is kept, so CloseActiveMenu can bring it back. Example: with layerShowing 1, the
		// layer-1 menus hide and this menu goes into layer 2, which is menuLayersList[1].
		CloseMenusLayerBeingShowed(false);	
		layerShowing++; 		
		AddAndShowMenuOnLayer(menuAmbassador.gameObject, layerShowing);
	}
	public void ShowMenuSettings(){
		CloseMenusLayerBeingShowed(false);	
		layerShowing++; 		
		AddAndShowMenuOnLayer(menuSettings.gameObject, layerShowing);
	}

	public void ShowSettleConflictsMenu(UserGameData onlineSavedData){
		CloseMenusLayerBeingShowed(false);	
		layerShowing++; 		
		AddAndShowMenuOnLayer(settleConflictMenu.gameObject, layerShowing);
		// SetMenu is called only after the menu has been activated and sent ShowOnScreen.
		settleConflictMenu.SetMenu(onlineSavedData);
	}
	
	public void ShowBuyCurrencyMenu(){	// Menu showed on screen
		CloseMenusLayerBeingShowed(false);	
		layerShowing++; 
		AddAndShowMenuOnLayer(buyCurrencyMenu, layerShowing);

	}

	public void ShowInviteFriendsMenu(InviteFriendsMenu.InviteFriendsMenuType inviteType){
		CloseMenusLayerBeingShowed(false);
		layerShowing++;
		// inviteType reaches the menu as the ShowOnScreen argument inside AddAndShowMenuOnLayer.
		AddAndShowMenuOnLayer(inviteFriendsMenu.gameObject, layerShowing, inviteType);

	}

	public void ShowMenuUserInfo(UserGameData user){
		CloseMenusLayerBeingShowed(false);	
		layerShowing++; 
		AddAndShowMenuOnLayer(menuUserInfo.gameObject, layerShowing);
		menuUserInfo.SetMenu(user);
	}
	
	/// <summary>
	/// Clearing all layers makes layerShowing 1 here. The highscore menu is added straight to
	/// menuLayersList[0], and the score menu joins the same layer, so one CloseActiveMenu closes
	/// both.
	/// </summary>
	public void ShowEndLevelScoreMenu(){ 
		CloseAllLayersAndClearList();
		layerShowing++; 
		mapHighscoreMenu.gameObject.SetActive(true);
		// Kept so ShowMenusOnLayer shows this level again when this layer is reopened.
		currentLevel_Menu = LevelManager.instance.currentLevel;
		mapHighscoreMenu.gameObject.SendMessage("ShowOnScreen", LevelManager.instance.currentLevel, SendMessageOptions.DontRequireReceiver);
		menuLayersList[0].Add(mapHighscoreMenu.gameObject);
		endLevelScoreMenu.gameObject.SetActive(true);
		AddAndShowMenuOnLayer(endLevelScoreMenu.gameObject, layerShowing);
	}

	/// <summary>
	/// The current layer is not hidden here, so the titles menu appears on top of it. OpenInboxMenu
	/// and both unlock chapter methods work the same way.
	/// </summary>
	public void OpenTitlesMenu(){
		layerShowing++;
		AddAndShowMenuOnLayer(titlesMenu.gameObject, layerShowing);
	}

	/// <summary>
	/// Finds the button if needed and positions it. The button is shown only when logged in to
	/// Facebook, a CameraController exists, the camera is on the map and at least one of the four
	/// inbox categories has messages; in every other case it is hidden.
	/// </summary>
	public void EnableInboxOpenButton(){
		if(inboxOpenButton == null){
			InboxOpenButtonComponent openButton = (InboxOpenButtonComponent)FindObjectOfType(typeof(InboxOpenButtonComponent));
			if(openButton != null){
				inboxOpenButton = openButton.gameObject;
			}
		}

		if(inboxOpenButton != null){	
			CameraController.PlaceItemWithOffsetOfLeftLimitOfScreen(inboxOpenButton, 1.0f); 
		}
		if(inboxOpenButton != null && FB.IsLoggedIn && CameraController.instance != null && CameraController.isOnMap &&
			(  PlayerStatsManager.instance.inboxMessages["life"].Count > 0 ||
		        PlayerStatsManager.instance.inboxMessages["lifeRequest"].Count > 0 ||
		        PlayerStatsManager.instance.inboxMessages["unlockChapterRequest"].Count > 0 ||
		        PlayerStatsManager.instance.inboxMessages["extraShots"].Count > 0)){
		        inboxOpenButton.SetActive(true);
		}
		else{
			DisableInboxOpenButton();
		}
	}

	public void DisableInboxOpenButton(){
		if(inboxOpenButton != null){
			inboxOpenButton.SetActive(false);
		}
	}

	/// <summary>
	/// The three bar methods clear all layers and put the one shared gameEndedBar on layer 1.
	/// InitiateBar picks the variant after ShowOnScreen, and only PlayOn also sends failedReason.
	/// </summary>
	public void ShowPlayOnMenu(CurrentLevelManager.FailedReason failedReason){ 
		CloseAllLayersAndClearList();
		layerShowing++;
		gameEndedBar.SetActive(true);
		gameEndedBar.SendMessage("ShowOnScreen", SendMessageOptions.DontRequireReceiver);
		gameEndedBarMenu.InitiateBar(GameEndedBar.GameEndedBarType.PlayOn);
		gameEndedBar.SendMessage("SetFailedReasonAndDeal",failedReason, SendMessageOptions.DontRequireReceiver);
		menuLayersList[0].Add(gameEndedBar);
	}

	public void ShowLevelCompletedBar(){ 
		CloseAllLayersAndClearList();
		layerShowing++;
		gameEndedBar.SetActive(true);
		gameEndedBar.SendMessage("ShowOnScreen", SendMessageOptions.DontRequireReceiver);
		gameEndedBarMenu.InitiateBar(GameEndedBar.GameEndedBarType.LevelCompleted);
		menuLayersList[0].Add(gameEndedBar);
	}
	
	public void ShowGiveUpBar(){ 
		CloseAllLayersAndClearList();
		layerShowing++;
		gameEndedBar.SetActive(true);
		gameEndedBar.SendMessage("ShowOnScreen", SendMessageOptions.DontRequireReceiver);
		gameEndedBarMenu.InitiateBar(GameEndedBar.GameEndedBarType.GiveUp);
		menuLayersList[0].Add(gameEndedBar);
	}

	public void ShowFailedLevelScoreMenu(){ 
		CloseAllLayersAndClearList();
		layerShowing++; 
		AddAndShowMenuOnLayer(levelFailedMenu.gameObject, layerShowing);
	}

	/// <summary>
	/// Only HideFromScreen is sent: both menus stay in their layer list and layerShowing is
	/// unchanged. Without DontRequireReceiver, Unity logs an error if nothing handles the message.
	/// </summary>
	public void CloseEndLevelMenu(){
		endLevelScoreMenu.gameObject.SendMessage("HideFromScreen");
		mapHighscoreMenu.gameObject.SendMessage("HideFromScreen");
	}
	
	/// <summary>
	/// Runs only when layer 1 is empty. Both menus go straight into menuLayersList[0], and level is
	/// stored so ShowMenusOnLayer can show them again.
	/// </summary>
	public void ShowLevelMenu(LevelClass level){
		if(menuLayersList[0].Count == 0){ // it has to be empty of dailys reward and other menus
			layerShowing++;
			currentLevel_Menu = level;
			
			mapPlayMenu.gameObject.SetActive(true);
			mapPlayMenu.gameObject.SendMessage("ShowOnScreen", level, SendMessageOptions.DontRequireReceiver);
			
			mapHighscoreMenu.gameObject.SetActive(true);
			mapHighscoreMenu.gameObject.SendMessage("ShowOnScreen", level, SendMessageOptions.DontRequireReceiver);
			
			menuLayersList[0].Add(mapPlayMenu.gameObject);
			menuLayersList[0].Add(mapHighscoreMenu.gameObject);
		}
	}
	
	/// <summary>
	/// Pops the layer holding the level menus, exactly as CloseActiveMenu does.
	/// </summary>
	public void CloseLevelMenu(){
		CloseActiveMenu();
	}

	public void OpenInboxMenu(){
		layerShowing++;
		AddAndShowMenuOnLayer(inboxView.gameObject, layerShowing);
	}

	public void OpenLifeMenu(){ 
		CloseMenusLayerBeingShowed(false);	
		layerShowing++;
		AddAndShowMenuOnLayer(livesMenu.gameObject, layerShowing);
	}

	public void OpenUnlockChapterMenu(){

		layerShowing++;
		AddAndShowMenuOnLayer(unlockChapterMenu.gameObject, layerShowing);
	}


	public void OpenNewChapterUnlockMenu(){
		layerShowing++;
		AddAndShowMenuOnLayer(unlockChapterMenu.gameObject, layerShowing);
	}

	/// <summary>
	/// itype is stored before the push. ShowBuyItemOnScreen runs after ShowOnScreen has been sent.
	/// </summary>
	public void OpenBuyItemMenu(BuyItemMenu.ItemType itype){
		itemMenuType = itype;

		CloseMenusLayerBeingShowed(false);	
		layerShowing++;
		AddAndShowMenuOnLayer(buyItemMenu.gameObject, layerShowing);
		buyItemMenu.ShowBuyItemOnScreen(itype);
	}

	/// <summary>
	/// A count of 0 or less opens the life menu instead of loading the level.
	/// </summary>
	public void PlayLevel(LevelClass level){
		if(PlayerStatsManager.instance.userGameData.numberOfLives > 0){
			LevelManager.instance.LoadLevel(level);
		}
		else{
			OpenLifeMenu();
		}
	}

	/// <summary>
	/// How much of the stack closes depends on itype. GoldBars hides the top layer and clears it
	/// only if closeMenusBeingShowed; Lives always pops it; any other type empties every layer.
	/// Example: with the currency menu on layer 1 and GoldBars, the thank-you goes on layer 2, and
	/// closing it re-shows the currency menu.
	/// </summary>
	public void ShowBoughtThankYouScreen(BuyItemMenu.ItemType itype, int currencyAmount=0, bool closeMenusBeingShowed=false){
		itemMenuType = itype;

		if(itype == BuyItemMenu.ItemType.GoldBars){
			// so that we can keep the currencyMenu opened while showing thank you message (when bought from currency menu only)
			CloseMenusLayerBeingShowed(closeMenusBeingShowed);	
		}
		else if(itype == BuyItemMenu.ItemType.Lives){
			// close the buy screen thank you screen show
			CloseMenusLayerBeingShowed(true);
		}
		else{
			CloseAllLayersAndClearList();	
		}

		layerShowing++;
		AddAndShowMenuOnLayer(buyItemMenu.gameObject, layerShowing);

		if(itype == BuyItemMenu.ItemType.Lives &&  Application.loadedLevelName == "Main" ){
			isThankYouScreen = true;
		}

		
		// Every item type gets ShowThankYouOnScreen. GoldBars also passes currencyAmount, which
		// defaults to 0.
		if(itype != BuyItemMenu.ItemType.GoldBars ){
			if(buyItemMenu.isShowing){
				buyItemMenu.ShowThankYouOnScreen(itype);
			}else if(!buyItemMenu.isShowing){
				buyItemMenu.ShowThankYouOnScreen(itype);
			}
		}
		
		if (itype == BuyItemMenu.ItemType.GoldBars){
			buyItemMenu.ShowThankYouOnScreen(itype);
			buyItemMenu.SetThankYouScreenForBoughtGoldBars(currencyAmount);
		}

	}


	/// <summary>
	/// After all layers are cleared, buyItemMenu is reused on layer 1 for the how-to-play content.
	/// </summary>
	public void ShowHowToPlayMenu(){

		CloseAllLayersAndClearList();
		layerShowing++;
		AddAndShowMenuOnLayer(buyItemMenu.gameObject, layerShowing);
		buyItemMenu.ShowHowToPlayMenu();
	}

	public void ShowTutorialScreen(BuyItemMenu.ItemType itype){
		itemMenuType = itype;
		CloseAllLayersAndClearList();
		layerShowing++;
		AddAndShowMenuOnLayer(buyItemMenu.gameObject, layerShowing);
		buyItemMenu.ShowTutorialOnScreen(itype);
	}
	
	/// <summary>
	/// Clears the top layer and lowers layerShowing, then re-shows the new top. At layer 0 nothing
	/// is re-shown, and ShowHUD has already been called.
	/// </summary>
	public void CloseActiveMenu(){
		CloseMenusLayerBeingShowed(true);
		ShowMenusOnLayer(layerShowing);
	}

	/// <summary>
	/// After this, the next push lands on layer 1.
	/// </summary>
	public void CloseAllLayersAndClearList(){
		//close all layers
		foreach(List<GameObject> l in menuLayersList){
			foreach(GameObject m in l){
				m.SendMessage("HideFromScreen", SendMessageOptions.DontRequireReceiver);
			}
			l.Clear();
		}

		layerShowing = 0;
		ShowHUD();

	}

	/// <summary>
	/// layer is 1-based, and 0 does nothing. Inactive menus are reactivated, and ShowOnScreen gets
	/// the argument each menu needs. The invite menu gets InviteFriendsMenu.instance's type, the
	/// map menus get currentLevel_Menu, and buyItemMenu restores its last state.
	/// </summary>
	public void ShowMenusOnLayer(int layer){
		if(layer > 0){
			foreach(GameObject m in menuLayersList[layer-1]){
				if(!m.activeSelf){
					m.SetActive(true);
				}

				if(m == buyItemMenu.gameObject){
					m.SendMessage("ShowOnScreen", SendMessageOptions.DontRequireReceiver);
					buyItemMenu.RestoreLastMenuState();
				}
				else if(m == inviteFriendsMenu.gameObject){
					m.SendMessage("ShowOnScreen", InviteFriendsMenu.instance.GetInviteMenuType(), SendMessageOptions.DontRequireReceiver);
				}
				else if(m == mapHighscoreMenu.gameObject || m == mapPlayMenu.gameObject){
					m.SendMessage("ShowOnScreen", currentLevel_Menu, SendMessageOptions.DontRequireReceiver);
				}else{
					m.SendMessage("ShowOnScreen", SendMessageOptions.DontRequireReceiver);

				}
				
			}
		}
	}

	/// <summary>
	/// layer must be 1 to 7. Only the invite menu receives inviteType, which defaults to
	/// AskForLifes. The object is appended, so adding it twice lists it twice.
	/// </summary>
	public void AddAndShowMenuOnLayer(GameObject obj, int layer, InviteFriendsMenu.InviteFriendsMenuType inviteType=InviteFriendsMenu.InviteFriendsMenuType.AskForLifes){
		obj.SetActive(true);
        if(obj == inviteFriendsMenu.gameObject){
            obj.SendMessage("ShowOnScreen", inviteType, SendMessageOptions.DontRequireReceiver);
		}else{
            obj.SendMessage("ShowOnScreen", SendMessageOptions.DontRequireReceiver);

        }
		menuLayersList[layer-1].Add(obj);
	}

	/// <summary>
	/// With clearList false, the top layer is only hidden and stays on the stack. With true, it is
	/// emptied, buyItemMenu's saved state is dropped and layerShowing falls by one. Example:
	/// layerShowing 1 with true becomes 0 and ShowHUD runs. At 0 nothing is hidden.
	/// </summary>
	public void CloseMenusLayerBeingShowed(bool clearList){
		if(layerShowing > 0){
			foreach(GameObject m in menuLayersList[layerShowing-1]){
				m.SendMessage("HideFromScreen", SendMessageOptions.DontRequireReceiver);
				if(clearList && m == buyItemMenu.gameObject){
					buyItemMenu.ClearLastMenuState();
				}
			}
			if(clearList){
				menuLayersList[layerShowing-1].Clear();
			}
			if(clearList && layerShowing > 0){
				layerShowing--;
			}
		}
		if(layerShowing == 0){
			ShowHUD();
		}
	}
	
	/// <summary>
	/// Does nothing in the Main scene unless the camera is on the map. The inbox button is only
	/// turned on here, when logged in and any of the four categories has messages; it is never
	/// turned off here.
	/// </summary>
	public void ShowHUD(){
		if(Application.loadedLevelName != "Main" || CameraController.isOnMap){
			isHidingHUD = false;
			
			if(lifeHUD != null){
				lifeHUD.SetActive(true);
			}
			if(currencyHUD != null){
				currencyHUD.SetActive(true);
			}
			if(titlesHUD != null){
				titlesHUD.SetActive(true);
			}

			if(FB.IsLoggedIn && inboxOpenButton != null){
				if(PlayerStatsManager.instance.inboxMessages["life"].Count > 0 ||
		        PlayerStatsManager.instance.inboxMessages["lifeRequest"].Count > 0 ||
		        PlayerStatsManager.instance.inboxMessages["unlockChapterRequest"].Count > 0 ||
		        PlayerStatsManager.instance.inboxMessages["extraShots"].Count > 0){
		           inboxOpenButton.SetActive(true);
				}
			}
		}
	}
	
	/// <summary>
	/// Unlike ShowHUD, this has no scene check and hides every assigned HUD object, including the
	/// inbox button.
	/// </summary>
	public void HideHUD(){
		isHidingHUD = true;
		
		if(lifeHUD != null){
			lifeHUD.SetActive(false);
		}
		if(inboxOpenButton != null){
			inboxOpenButton.SetActive(false);
		}
		if(titlesHUD != null){
			titlesHUD.SetActive(false);
		}

		if(currencyHUD != null){
			currencyHUD.SetActive(false);
		}

	}

}
