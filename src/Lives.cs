/*
 * Shows the player's life count and, below 5 lives, the time left until the next one, else "Full";
 * it refreshes on Start and each time the object is re-enabled.
 */
using UnityEngine;
using System.Collections;

public class Lives : MonoBehaviour {
	
	public tk2dTextMesh livesString;
	
	public tk2dTextMesh lifeTimer;
	
	public static Lives instance;
	
	private void Awake () {
		if (instance == null) {
			instance = this;
			
			CameraController.PlaceItemWithOffsetOfLeftLimitOfScreen(this.gameObject, 1);
		} else {
			Destroy(gameObject);
		}
	}
	
	
	
	private void Start () {
		ReloadLifeString();
	}
	
	public void ReloadLifeString () {
		lifeTimer.gameObject.SetActive(true);
		livesString.text = PlayerStatsManager.instance.userGameData.numberOfLives.ToString();
		
		if (PlayerStatsManager.instance.userGameData.numberOfLives < 5) {
			lifeTimer.text = PlayerStatsManager.instance.TimeRemainingForNextLife();
		} else {
			lifeTimer.text = "Full";	
		}
	}
	
	/// <summary>
	/// Reuses Start so a re-enabled HUD redraws with current lives and timer.
	/// </summary>
	private void OnEnable() {
		Start();
	}
	
	public void OpenLifeMenu () {
		GUIManager.instance.OpenLifeMenu();
	}
	
	
	private IEnumerator CheckStartWithDelay (float delay) {
		yield return new WaitForSeconds(1f);
		Start();
	}
	
	
	private void LifeTimer () {
		
	}

}
