using UnityEngine;

/// <summary>
/// The lives menu (a GUIManager menu): the lives, the countdown to the next one, a full set for
/// coins, or lives asked from friends.
/// </summary>
public class LivesMenu : MonoBehaviour
{
	public static LivesMenu instance;

	public tk2dTextMesh livesString;
	public tk2dTextMesh lifeTimer;
	public GameObject buyLivesButton;

	public void ShowOnScreen()
	{
		ReloadMenu(true);
	}

	/// <summary>
	/// The texts follow the lives every second; the buy button is set again only when the menu is
	/// shown (refreshButtons), so it does not vanish under the finger.
	/// </summary>
	public void ReloadMenu(bool refreshButtons)
	{
		int lives = PlayerStatsManager.instance.userGameData.numberOfLives;
		livesString.text = lives.ToString();
		lifeTimer.text = lives < 5 ? PlayerStatsManager.instance.TimeRemainingForNextLife() : "Full";

		if( refreshButtons && buyLivesButton != null )
			buyLivesButton.SetActive(lives < 5);
	}

	void BuyFullLives()
	{
		GUIManager.instance.OpenBuyItemMenu(BuyItemMenu.ItemType.Lives);
	}

	void AskFriendsForLives()
	{
		if( FB.IsLoggedIn )
			GUIManager.instance.ShowInviteFriendsMenu(InviteFriendsMenu.InviteFriendsMenuType.AskForLifes);
		else
			FacebookManager.instance.LogIn(AskFriendsIfLoggedIn);
	}

	void AskFriendsIfLoggedIn()
	{
		if( FB.IsLoggedIn )
			GUIManager.instance.ShowInviteFriendsMenu(InviteFriendsMenu.InviteFriendsMenuType.AskForLifes);
	}
}
