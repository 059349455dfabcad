/*
 * Places the badge HUD near the left screen edge and shows the player's badge sprite once, on
 * Start.
 */
using UnityEngine;

public class TitlesHUD : MonoBehaviour {
	
	public tk2dSprite badgeSprite;
	
	void Start () {
		CameraController.PlaceItemWithOffsetOfLeftLimitOfScreen(this.gameObject, 1);
		
		badgeSprite.SetSprite(GameManager.GetUserBadgeSpriteName(PlayerStatsManager.instance.userGameData));
	}
	
	void OpenTitlesMenu () {
		GUIManager.instance.OpenTitlesMenu();
	}
	
	
}
