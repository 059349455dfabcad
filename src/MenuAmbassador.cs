/*
 * Drives the ambassador panel: SetMenu chooses between the offer to become an ambassador and the
 * daily duties, and, once connected to Facebook, shows which tasks are done. Each task sends a
 * request through InviteFriendsMenu. Its completion callback records the task with
 * AmbassadorSystem and calls SetMenu again, so the panel is rebuilt after every change of state.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuAmbassador : MonoBehaviour {
	
	public GameObject menuBeAnAmbassador;
	public GameObject menuAmbassadorDuties;
	public GameObject subMenuNeedToConnectOnDuties;
	public GameObject subMenuConnectedOnDuties;
	public GameObject buttonLater;
	public GameObject buttonRetrieveReward;
	public GameObject closeButton;
	
	public CheckBox sendLifeCheckBox;
	public CheckBox inviteFriendsCheckBox;
	
	void ShowOnScreen(){
		SetMenu();
	}
	
	void SetMenu(){
		// Switched back on at every call, because the reward branch below hides it until the
		// reward is collected.
		closeButton.SetActive(true);
		if (PlayerStatsManager.instance.userGameData.isAmbassador){
			menuBeAnAmbassador.SetActive(false);
			menuAmbassadorDuties.SetActive(true);
			if (FB.IsLoggedIn){
				subMenuConnectedOnDuties.SetActive(true);
				subMenuNeedToConnectOnDuties.SetActive(false);
				
				// With no friends who play there is nobody to send a life to, and SendLifeTask
				// would send no request, so its callback would never run; the task is therefore
				// counted as done here.
				if (PlayerStatsManager.instance.friendsThatPlay.Count == 0){
					AmbassadorSystem.instance.CompletedSendLifeTask();
				}
				
				if (AmbassadorSystem.instance.hasSentLifeToFriends){
					sendLifeCheckBox.EnableCheckBox();
				} else {
					sendLifeCheckBox.DisableCheckBox();
				}
				
				if (AmbassadorSystem.instance.hasInvitedFriends){
					inviteFriendsCheckBox.EnableCheckBox();
				} else {
					inviteFriendsCheckBox.DisableCheckBox();
				}
				
				// When today's tasks are complete, only the reward button is left, and Later and
				// Close are both hidden.
				if (AmbassadorSystem.instance.hasCompletedTodayTasks){
					buttonRetrieveReward.SetActive(true);
					buttonLater.SetActive(false);
					closeButton.SetActive(false);
				} else {
					buttonRetrieveReward.SetActive(false);
					buttonLater.SetActive(true);
				}
				
			} else {
				subMenuConnectedOnDuties.SetActive(false);
				subMenuNeedToConnectOnDuties.SetActive(true);
			}
			
		} else {
			menuBeAnAmbassador.SetActive(true);
			menuAmbassadorDuties.SetActive(false);
		}
		
	}
	
	void CloseMenu(){
		if (gameObject.activeSelf){
			GUIManager.instance.CloseActiveMenu();
		}
	}
	
	void InviteFriendsTask(){		
		List<string> luckyFriends = new List<string>();
		// Takes friends who do not play in list order, capped at
		// InviteFriendsMenu.maxPersonsToRequest; with a cap of 50 and 80 such friends, the first
		// 50 get the invite and the rest are skipped.
		for (int j=0; j<PlayerStatsManager.instance.friendsThatDontPlay.Count; j++)
		{
			if (j >= InviteFriendsMenu.maxPersonsToRequest){
				break;
			}
			luckyFriends.Add(PlayerStatsManager.instance.friendsThatDontPlay[j].facebookID);
		}
		if (luckyFriends.Count > 0)
			InviteFriendsMenu.instance.SendRequest(InviteFriendsMenu.InviteFriendsMenuType.InviteToPlay,luckyFriends,InviteFriendsTaskCompleted);
	}
	
	void InviteFriendsTaskCompleted(){
		AmbassadorSystem.instance.CompletedInviteTask();
		SetMenu();
	}
	
	void SendLifeTask(){
		List<string> luckyFriends = new List<string>();
		foreach(UserGameData friend in PlayerStatsManager.instance.friendsThatPlay){
			luckyFriends.Add(friend.facebookID);
		}
		if (luckyFriends.Count > 0)
			InviteFriendsMenu.instance.SendRequest(InviteFriendsMenu.InviteFriendsMenuType.SendLife,luckyFriends,LifeTaskCompleted);
	}
	
	void LifeTaskCompleted(){
		AmbassadorSystem.instance.CompletedSendLifeTask();
		SetMenu();
	}
	
	void RetrieveReward(){
		AmbassadorSystem.instance.RetriveReward();
	}
	
	void ConnectToFacebook() {
        FacebookManager.instance.LogIn(SetMenu, false);
    }
	
	void AcceptedToBeAmbassador(){
		AmbassadorSystem.instance.BecomeAmbassador();
		SetMenu();
	}
	void RefusedToBeAmbassador(){

		CloseMenu();
	}
}
