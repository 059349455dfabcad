/*
 * Keeps one persistent game controller across scene loads. It owns the input-blocking and
 * screen-darkening overlays, runs queued callbacks on the next physics step or after a delay, and
 * maps player level to badge and rank names. Every level load resets the overlays and the
 * isOnGameplay flag. At launch pending local notifications are cancelled, and on quit one is
 * scheduled for when lives are full again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class GameManager : MonoBehaviour {
	
	public static GameManager instance;
	
	public static int minutesToRefillLife = 30;
	
	public static string facebookAppLink = "https://apps.facebook.com/bubblenights/";
	public Texture missingPictureTexture;
	public Texture lockMissingPictureTexture;
	
	public bool isOnGameplay;
	
	public GameObject fireworks;
	public GameObject clickBlock;
	public GameObject screenDarkenGO;
	
	/// <summary>
	/// Set only when a friends menu is shown for a non-empty playing-friends list, and cleared on
	/// each level load, so that menu shows at most once per scene.
	/// </summary>
	private bool alreadyShowInteractionMenu;
	
	public static bool gameIsInitiating = true;
	
	public DateTime firstTimeRunningGameDate;
	
	/// <summary>
	/// Static call counter; OpenFriendsInteractionsMenuOnMap only acts while it is even, before
	/// incrementing it.
	/// </summary>
	private static int menuCount;
	
	public static Vector3 lastCameraOnMapPosition = Vector3.zero;
	
	
	private void Awake () {
		if (instance == null) {
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			clickBlock.SetActive(false);
			screenDarkenGO.SetActive(false);
			instance = this;
			
			Holoville.HOTween.HOTween.Init(true, true, true);
			
			// Both overlays are also marked persistent on their own; OnLevelWasLoaded and
			// DisableClickBlock reparent them back under this object.
			DontDestroyOnLoad(gameObject);
			DontDestroyOnLoad(screenDarkenGO);
			DontDestroyOnLoad(clickBlock);
			
			// Replays the per-scene reset by hand so the starting scene is set up like every later
			// one.
			OnLevelWasLoaded(Application.loadedLevel);
		} else {
			Destroy(gameObject);
		}
	}
	
	private void Start () {
		if (instance == this) {
			SoundManager.SetVolumeMusic(0.5f);
			SoundManager.SetVolumeSFX(1f);

			if(SA_Singleton<UM_NotificationController>.instance != null) {
				// Clears notifications left from the last session; OnApplicationQuit schedules a
				// new one.
				SA_Singleton<UM_NotificationController>.instance.CancelAllLocalNotifications();
			}
		}
	}
	
	
	private void OnLevelWasLoaded (int level) {
		if (instance == this) {
			clickBlock.transform.parent = transform;
			screenDarkenGO.transform.parent = transform;
			clickBlock.SetActive(false);
			screenDarkenGO.SetActive(false);
			CameraFade.StartAlphaFade(Color.white, true, 2, 0);
			alreadyShowInteractionMenu = false;
			
			if (Application.loadedLevelName == "Gameplay") {
				isOnGameplay = true;
			} else {
				isOnGameplay = false;
			}
		}
	}


	/// <summary>
	/// Queued callbacks run once, in the order added, on the next FixedUpdate, then are dropped.
	/// </summary>
	public void RunFunctionOnFixedUpdate (FuncToRunOnFixedUpdate func) {
		delegatesToRunOnFixedUpdate.Add(func);
	}
	
	
	public void RunFunctionWithDelay (FuncToRunWithDelay func, float delay) {
		StartCoroutine(RunFunctionWithDelayCoroutine(func, delay));
	}


	private void FixedUpdate () {
		if (delegatesToRunOnFixedUpdate.Count > 0) {
			// i-- followed by i++ leaves i at 0, so each pass runs and removes the front entry
			// until the list is empty; callbacks queued during the drain also run in this pass.
			for(int i = 0; i < delegatesToRunOnFixedUpdate.Count; i--, i++) {
				delegatesToRunOnFixedUpdate[i]();
				delegatesToRunOnFixedUpdate.Remove(delegatesToRunOnFixedUpdate[i]);
			}
		}
	}
	
	private IEnumerator RunFunctionWithDelayCoroutine (FuncToRunWithDelay func, float delay) {
		yield return new WaitForSeconds(delay);
		func();
	}
	
	
	public delegate void FuncToRunWithDelay();
	public delegate void FuncToRunOnFixedUpdate();
	
	
	private List<FuncToRunOnFixedUpdate> delegatesToRunOnFixedUpdate = new List<FuncToRunOnFixedUpdate>();
	
	
	public void SetLocalNotificationForLife () {
		if(SA_Singleton<UM_NotificationController>.instance != null) {
			SA_Singleton<UM_NotificationController>.instance.CancelAllLocalNotifications();
		}
		
		
		if (PlayerStatsManager.instance.userGameData.numberOfLives < 5) {
			
			TimeSpan timeSinceFirstLifeLostDate = DateTime.UtcNow - PlayerStatsManager.instance.userGameData.firstLifeLostDate.ToUniversalTime();
			// Minutes left on the current life timer plus a full cycle per further missing life:
			// with 3 lives and 40 minutes elapsed, 30 - 1 - 10 + (5 - 4) * 30 = 49 minutes, passed
			// on as 2940 seconds.
			double timeDif = minutesToRefillLife - 1 - timeSinceFirstLifeLostDate.TotalMinutes % minutesToRefillLife + 
							(5 - (PlayerStatsManager.instance.userGameData.numberOfLives + 1)) * minutesToRefillLife;

			if(SA_Singleton<UM_NotificationController>.instance != null) {
				SA_Singleton<UM_NotificationController>.instance.ScheduleLocalNotification("Bubble Nights", "Your lives were restored!", (int)(timeDif*60));
			}
		}
	}
	
	
	public void OpenFriendsInteractionsMenuOnMap () {	
		// Acts only on even counts, e.g. calls 0, 2 and 4, and only when no other menu is open and
		// the friends menu hasn't been shown this scene.
		if (((menuCount) % 2) == 0 && !alreadyShowInteractionMenu && !GUIManager.instance.IsShowingMenu()) {
			if (FB.IsLoggedIn) {
					//if the user is an ambassador, remind him to claim the prize
					if (AmbassadorSystem.instance.CheckIfToShowAmbassadorMenu()) {
						GUIManager.instance.ShowAmbassadorMenu();
					} else if (!PlayerStatsManager.instance.userGameData.isAmbassador && PlayerStatsManager.instance.hasReceivedFriendsList) {
						if (PlayerStatsManager.instance.userGameData.lastLevelUnlocked >= 10 && PlayerStatsManager.instance.friendsThatPlay.Count > 0) {
							// Integer Random.Range excludes its max, so this yields 1 or 2,
							// picking SendLife or InviteToPlay with even odds.
							int randomNumber = UnityEngine.Random.Range(1, 3);
							InviteFriendsMenu.InviteFriendsMenuType menuToOpen = InviteFriendsMenu.InviteFriendsMenuType.InviteToPlay;
							if (randomNumber == 1) {
								menuToOpen = InviteFriendsMenu.InviteFriendsMenuType.SendLife;
							} else if (randomNumber == 2) {
								menuToOpen = InviteFriendsMenu.InviteFriendsMenuType.InviteToPlay;
							}
							
							GUIManager.instance.ShowInviteFriendsMenu(menuToOpen);
							alreadyShowInteractionMenu = true;
						} else {
							// Below level 10 or with no playing friends, the invite menu opens
							// without setting alreadyShowInteractionMenu, so it can return on
							// later even calls.
							GUIManager.instance.ShowInviteFriendsMenu(InviteFriendsMenu.InviteFriendsMenuType.InviteToPlay);
						}
					}
			} else if (!FB.IsLoggedIn) {
				if (AmbassadorSystem.instance.CheckIfToShowAmbassadorMenu()) {
					GUIManager.instance.ShowAmbassadorMenu();
				}
			}
		}
		menuCount++;
	}
	
	
	
	public void InstantiateFirworks () {
		GameObject fw = (GameObject)Instantiate(fireworks);
		// Centres the effect on the camera's x and y, keeps the prefab's own z, and parents it to
		// the camera so it follows view moves.
		fw.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, fw.transform.position.z);
		fw.transform.parent = Camera.main.transform;
	}
	
	
	
	public static string GetUserBadgeSpriteName (UserGameData user) {
		
		// Ambassador status overrides the level badge; levels outside 1 to 8 fall through to
		// string.Empty.
		if (user.isAmbassador) {
			return "AmbassadorBadge";
		} else {
			if (user.playerLevel == 8) {
				return "lvl8";
			} else if (user.playerLevel == 7) {
				return "lvl7";
			} else if (user.playerLevel == 6) {
				return "lvl6";
			} else if (user.playerLevel == 5) {
				return "lvl5";
			} else if (user.playerLevel == 4) {
				return "lvl4";
			} else if (user.playerLevel == 3) {
				return "lvl3";
			} else if (user.playerLevel == 2) {
				return "lvl2";
			} else if (user.playerLevel == 1) {
				return "lvl1";
			}
		}
		
		return string.Empty;
	}
	
	
	public static string GetUserRankName (UserGameData user) {		
		if (user.playerLevel == 8) {
			return "Sheik";
		} else if (user.playerLevel == 7) {
			return "Specialist";
		} else if (user.playerLevel == 6) {
			return "Professional";
		} else if (user.playerLevel == 5) {
			return "Semi-Pro";
		} else if (user.playerLevel == 4) {
			return "Amateur";
		} else if (user.playerLevel == 3) {
			return "Apprentice";
		} else if (user.playerLevel == 2) {
			return "Challenger";
		} else if (user.playerLevel == 1) {
			return "Beginner";
		}
		
		return string.Empty;
	}
	
	public void EnableClickBlock (bool darkenScreen = true) {
		clickBlock.SetActive(true);
		Vector3 camPosition = Camera.main.transform.position;
		// Moves the blocker to the camera's current x and y, keeping its z, so it covers whatever
		// is in view.
		clickBlock.transform.position = new Vector3(camPosition.x, camPosition.y, clickBlock.transform.position.z);
		
		if (darkenScreen) {
			screenDarkenGO.SetActive(true);
			screenDarkenGO.transform.position = new Vector3(camPosition.x, camPosition.y, screenDarkenGO.transform.position.z);
		}
	}
	
	public void DisableClickBlock () {
		clickBlock.SetActive(false);
		clickBlock.transform.parent = transform;
		screenDarkenGO.SetActive(false);
		screenDarkenGO.transform.parent = transform;
	}
	
	public void EnableTemporaryClickBlock (float delay, bool darkenScreen = false) {
		StartCoroutine(EnableTemporaryClickBlockCoroutine(delay, darkenScreen));
	}
	
	/// <summary>
	/// Blocks input for delay seconds; DisableClickBlock hides the darkening overlay too, whether
	/// or not it was enabled here.
	/// </summary>
	private IEnumerator EnableTemporaryClickBlockCoroutine (float delay, bool darkenScreen = false) {
		EnableClickBlock(darkenScreen);
		yield return new WaitForSeconds(delay);
		DisableClickBlock();
	}
	
	
	#region OnApplicationQuit
	
	private void OnApplicationQuit() {
		SetLocalNotificationForLife();
	}
	
	#endregion
}
