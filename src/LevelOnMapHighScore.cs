using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// Map panel that ranks the player against friends who have unlocked a level, using up to six row
/// objects from usersOnHighscoreMenu.
/// </summary>
public class LevelOnMapHighScore : MonoBehaviour {
	public static LevelOnMapHighScore instance;
	public List<HighScoreUserInformationObject> usersOnHighscoreMenu;
	public GameObject sendLifeToAllButton;
	public GameObject inviteFriendsButton;
	
	public GameObject connectToFacebookObjects;
	
	private int usersOnHighscore = 1;
	private float backgroundWidth;
	
	private LevelClass currentLevel;
		
	/// <summary>
	/// Hides every row first so rows left over from a longer list on a previous level do not stay
	/// visible.
	/// </summary>
	public void ShowOnScreen(LevelClass level){
		currentLevel = level;
		
		
		gameObject.SetActive(true);
		foreach(HighScoreUserInformationObject users in usersOnHighscoreMenu){
			users.gameObject.SetActive(false);
		}
		SetHighScores(level);
		// usersOnHighscore counts the player too, so a value of 1 means there are no friends to
		// send lives to.
		if (usersOnHighscore > 1){
			sendLifeToAllButton.SetActive(true);
		} else {
			sendLifeToAllButton.SetActive(false);
		}
		if (FB.IsLoggedIn){
			inviteFriendsButton.SetActive(true);
			connectToFacebookObjects.SetActive(false);
		} else {
			inviteFriendsButton.SetActive(false);
			connectToFacebookObjects.SetActive(true);
		}
	}
	
	
	
	void ConnectToFacebook() {
        FacebookManager.instance.LogIn(ConnectedToFacebook, true);
    }
	public void ConnectedToFacebook() {
		ShowOnScreen(currentLevel);
	}
	
	/// <summary>
	/// Waits the given seconds, then redraws the panel for the level it last showed.
	/// </summary>
	IEnumerator RefreshHighscoreWithDelay(float delay){
		yield return new WaitForSeconds(delay);
		ShowOnScreen(currentLevel);
	}
	
	/// <summary>
	/// Ranks the player and friends by their score on this level and fills the rows: all of them
	/// when there are six or fewer, otherwise the top three plus a window around the player.
	/// </summary>
	void SetHighScores(LevelClass level){
		List<UserGameData> allUsers = new List<UserGameData>();
		foreach(UserGameData currentFriendsThatplay in PlayerStatsManager.instance.friendsThatPlay){
			allUsers.Add(currentFriendsThatplay);
		}

		allUsers.Add(PlayerStatsManager.instance.userGameData);
		
		// highScores is indexed from zero, so level 1 reads index 0; levelNumber must be at least
		// 1 and within the array.
		int levelIdxHSOnList = level.levelNumber - 1;
		
		// The sort comes before the filter so the removal loop keeps the descending order.
		allUsers = allUsers.OrderByDescending(i => i.highScores[levelIdxHSOnList]).ToList();
		
		for (int k =0; k < allUsers.Count; k++){
			UserGameData user = allUsers[k];
			// The player always stays in the list, even when their unlock level is lower, so
			// IndexOf below finds them.
			if (user == PlayerStatsManager.instance.userGameData) 
			{
				continue;
			}
			if (user.lastLevelUnlocked < level.levelNumber)
			{
				allUsers.Remove(user);
				// Steps back after a removal so the element that moved into slot k is still
				// checked.
				k--;
			}
		}
		
		// If there is only 1 user in the list:
		if (allUsers.Count == 1){
			// Only the player is left, so they take the first row as rank 1.
			EnableUserInformationOnMenu(allUsers[0], level, 0, 0);
		// If there are 6 users or less in the list:
		} else if (allUsers.Count <= 6){
			for (int idxOnHighScoreRanking = 0; idxOnHighScoreRanking < allUsers.Count; idxOnHighScoreRanking++){
				EnableUserInformationOnMenu(allUsers[idxOnHighScoreRanking], level, idxOnHighScoreRanking, idxOnHighScoreRanking);
			}
		// If there is more than 6 user in the highscore:
		} else if (allUsers.Count > 6){
			// Set the 3 first highscores no matter what happens:
			for (int idxOnHighScoreRanking = 0; idxOnHighScoreRanking < 3; idxOnHighScoreRanking++){
				EnableUserInformationOnMenu(allUsers[idxOnHighScoreRanking], level, idxOnHighScoreRanking, idxOnHighScoreRanking);
			}
			
			// Then, we get the position of the player in the highscore list:
			int userIdx = allUsers.IndexOf(PlayerStatsManager.instance.userGameData);
			
			// If the player is in the 3 first position we already have all the data:
			// SET POSITIONS 4, 5 and 6
			if (userIdx <= 3){
				// Get the 3 other players on the list:
				for (int idx = 3; idx < 6; idx++){
					// With userIdx 3 the player is allUsers[3], so rows 4 to 6 already include
					// them.
					EnableUserInformationOnMenu(allUsers[idx], level, idx, idx);
				}
				
			// If the player is the latest in the highscore we set the 2 players in front of the player
			// SET POSITION OF USER - 2, USER - 1 and USER
			} else if (userIdx == allUsers.Count -1){
				// Get the players in front of the player:
				EnableUserInformationOnMenu(allUsers[userIdx - 2], level, 3, userIdx - 2);
				// Rows 4 to 6 show ranks userIdx-1, userIdx and userIdx+1; with 10 users and the
				// player last at 9, they show ranks 8, 9 and 10.
				EnableUserInformationOnMenu(allUsers[userIdx - 1], level, 4, userIdx - 1);
				EnableUserInformationOnMenu(allUsers[userIdx], level, 5, userIdx);
			// Else, the player is somewhere in the middle:
			// SET POSITIONS USER - 1, USER AND USER + 1
			} else {
				// userIdx is at least 4 here, so userIdx - 1 never overlaps the top three rows.
				EnableUserInformationOnMenu(allUsers[userIdx - 1], level, 3, userIdx - 1);
				EnableUserInformationOnMenu(allUsers[userIdx], level, 4, userIdx);
				EnableUserInformationOnMenu(allUsers[userIdx + 1], level, 5, userIdx + 1);
			}
		}
		// This is the count after filtering, and it includes the player.
		usersOnHighscore = allUsers.Count;
	}

	
	void OpenInviteFriendsMenu(){
		GUIManager.instance.ShowInviteFriendsMenu(InviteFriendsMenu.InviteFriendsMenuType.InviteToPlay);
	}
	
	/// <summary>
	/// Sends a life to every visible row except the player's own, matched by facebookID.
	/// </summary>
	void SendLifeToAllFriends(){
		List<string> luckyFriends = new List<string>();
		foreach(HighScoreUserInformationObject user in usersOnHighscoreMenu){
			if (user.gameObject.activeSelf && user.userGameData.facebookID != PlayerStatsManager.instance.userGameData.facebookID){
				luckyFriends.Add(user.userGameData.facebookID);
			}
		}
		if (luckyFriends.Count > 0)
			InviteFriendsMenu.instance.SendRequest(InviteFriendsMenu.InviteFriendsMenuType.SendLife,luckyFriends,null);
	}
	
	// SETS INFORMATION ON ONE OF THE 6 HIGHSCORE USER MENUS
	void EnableUserInformationOnMenu(UserGameData user, LevelClass level, int idxOnMenu, int idxOnRankList){
		// idxOnMenu chooses the row (0 to 5) and idxOnRankList is the rank shown, so they differ
		// once the list is windowed.
		HighScoreUserInformationObject highScoreUserMenu = usersOnHighscoreMenu[idxOnMenu];
		
		highScoreUserMenu.gameObject.SetActive(true);
		highScoreUserMenu.SetFriend(user);
	
		if (user.userTexture != null){
			highScoreUserMenu.playerPhoto.renderer.material.mainTexture = user.userTexture;
		} else {
			highScoreUserMenu.playerPhoto.renderer.material.mainTexture = GameManager.instance.missingPictureTexture;
		}
		highScoreUserMenu.nameString.text = user.userName;
		highScoreUserMenu.highScoreString.text = user.highScores[level.levelNumber -1].ToString("N0");
		// The shown rank starts at 1; index 4 displays as 5.
		highScoreUserMenu.highScorePositionString.text = (idxOnRankList + 1).ToString();
		highScoreUserMenu.badgeSprite.SetSprite(GameManager.GetUserBadgeSpriteName(user));
	}
}
