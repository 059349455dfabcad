/*
 * Keeps one currency label for the HUD, pinned near the left screen edge in the Main scene, and
 * redraws it on each enable.
 */
using UnityEngine;

public class CurrencyHUD : MonoBehaviour {
	
	public tk2dTextMesh amountString;
	
	public static CurrencyHUD instance;
	
	
	
	private void Awake () {
		if (instance == null) {
			instance = this;
			
			if (Application.loadedLevelName == "Main") {
				CameraController.PlaceItemWithOffsetOfLeftLimitOfScreen(this.gameObject, 1);
			}
		} else {
			Destroy(gameObject);
		}
	}
	
	
	private void OnLevelWasLoaded (int level) {
		if (instance == this) {
		}
	}
	
	
	
	private void OnDestroy() {
		if (instance == this) {
			instance = null;
		}
	}

	
	private void OpenBuyCurrencyMenu () {
		GUIManager.instance.ShowBuyCurrencyMenu();
	}
	
	private void OnEnable() {
		ReloadString();
	}
	
	public void ReloadString () {
		// N0 formats with group separators and no decimals, so 12345 shows as "12,345" under an
		// English culture.
		amountString.text = PlayerStatsManager.instance.userGameData.currency.ToString("N0");
	}
}
