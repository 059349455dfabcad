/*
 * Runs the corner menu button. It pins itself to the bottom-left of the main camera, slides a
 * sub-menu open and shut with iTween, and shows only the sub-menu buttons that fit the current
 * scene and map state. A bounce animation on the button runs while the sub-menu is closed and
 * stops while it is open. The sound and music buttons go through SoundManager, save the setting,
 * and show an off bar that mirrors the muted state read back afterwards.
 */
using UnityEngine;

public class MenuButton : MonoBehaviour {
	
	private bool isOpen = false;
	
	public GameObject subMenu;
	
	
	private BoxCollider subMenuExtension;
	
	public GameObject backButton;
	public GameObject interrogationButton;
	public GameObject menuButton;
	public GameObject retryButton;
	public GameObject settingsButton;
	
	public GameObject musicOffBar;
	public GameObject soundOffBar;
	
	private Vector3 submenuClosedPosition;
	private Vector3 submenuOpenPosition;
	
	public float openTime = 0.3f;
	
	public Button menuScaleAnimation;
	
	private GameObject menuSettings;
	
	
	void Awake(){
		PositionOnLeftCornerOfCamera();
		
		subMenuExtension = (BoxCollider) subMenu.collider;
		
		submenuClosedPosition = subMenu.transform.localPosition;
		// The open position is the closed one shifted right by the sub-menu collider's width; a
		// sub-menu closed at x = -2 with a 3-unit-wide collider opens at x = 1.
		submenuOpenPosition = new Vector3(subMenu.transform.localPosition.x + subMenuExtension.size.x, subMenu.transform.localPosition.y, subMenu.transform.localPosition.z);
	}
	
	void Start () {
		ChangeSubMenuButtons();
	}
	
	public void ResetMenu(){
		iTween.Stop(subMenu);
		
		subMenu.transform.localPosition = submenuClosedPosition;
		isOpen = false;
		ChangeSubMenuButtons();
		StartBouncing();
		
		if (menuScaleAnimation != null){
			menuScaleAnimation.Start();
		}
	}
	
	public void ChangeSubMenuButtons(){
	
		// In the Main scene, backButton and interrogationButton show while on the map, and
		// interrogationButton and settingsButton show otherwise; any other scene shows
		// settingsButton and retryButton.
		if (Application.loadedLevelName == "Main"){
			if (CameraController.isOnMap){
				backButton.SetActive(true);
				interrogationButton.SetActive(true);
				settingsButton.SetActive(false);
				retryButton.SetActive(false);
				menuButton.SetActive(false);
			} else {
				backButton.SetActive(false);
				interrogationButton.SetActive(true);
				settingsButton.SetActive(true);
				retryButton.SetActive(false);
				menuButton.SetActive(false);
			}
		} else {
			backButton.SetActive(false);
			interrogationButton.SetActive(false);
			menuButton.SetActive(false);
			settingsButton.SetActive(true);
			retryButton.SetActive(true);
		}
	
		soundOffBar.SetActive(false);
		musicOffBar.SetActive(false);
	
		if (SoundManager.IsSFXMuted())
			soundOffBar.SetActive(true);
		
		if (SoundManager.IsMusicMuted())
			musicOffBar.SetActive(true);
	}
	
	void PositionOnLeftCornerOfCamera(){
		Vector3 bottomLeftCorner = Camera.main.ViewportToWorldPoint(Vector3.zero);
		
		transform.position = new Vector3(bottomLeftCorner.x, bottomLeftCorner.y, transform.position.z);
	}
		
	void OpenOrCloseMenu(){
		// Stopping the running tween first lets a second tap reverse a slide midway; isOpen flips
		// at once, not when the slide ends.
		iTween.Stop(subMenu);
		
		if (!isOpen){
			if (menuScaleAnimation != null){
				menuScaleAnimation.StopBoucing();
			}
			
			iTween.MoveTo(subMenu, iTween.Hash("position", submenuOpenPosition, "islocal", true, "time", openTime, "easetype", iTween.EaseType.linear));
			isOpen = true;
		} else {
			// Bouncing resumes only when the closing slide completes, through iTween's onComplete
			// message sent back to this object.
			iTween.MoveTo(subMenu, iTween.Hash("position", submenuClosedPosition, "islocal", true, "time", openTime, "onComplete", "StartBouncing", "onCompleteTarget", gameObject, "easetype", iTween.EaseType.linear));
			isOpen = false;
		}
	}
	
	void StartBouncing(){
		if (menuScaleAnimation != null){
			menuScaleAnimation.Startbouncing();
		}
	}
	
	
	void GoToMainScreen(){
		CameraController.instance.SetCameraToMainScreen();
	}
	
	void OpenMenuToRetryLevel(){
		GUIManager.instance.ShowGiveUpBar();
	}
	
	void OpenSettingsMenu(){
		GUIManager.instance.ShowMenuSettings();
	}
	
	void SoundOnOff(){
		SoundManager.MuteSFX();
		SaveGameManager.instance.SaveSoundState();
		
		if (SoundManager.IsSFXMuted()){
			soundOffBar.SetActive(true);
		} else {
			soundOffBar.SetActive(false);
		}
	}
	
	void MusicOnOff(){
		SoundManager.MuteMusic();
		SaveGameManager.instance.SaveSoundState();
		
		if (SoundManager.IsMusicMuted()){
			musicOffBar.SetActive(true);
		} else {
			musicOffBar.SetActive(false);
		}
	}
	
	void OpenHowToPlayMenu(){
		GUIManager.instance.ShowHowToPlayMenu();
	}
}
