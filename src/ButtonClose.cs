/*
 * Closes or leaves menus when clicked. The buttonCloseType field picks one of three actions: close
 * the level menu, close the active menu, or close the end-level menu and return to the Main scene.
 */
using UnityEngine;

/// <summary>
/// Class reponsible for the close menu button that appears at the top
/// left side of all menus.
/// </summary>
public class ButtonClose : MonoBehaviour 
{
	
	public enum ButtonCloseType
	{
		CloseMenu,
		GoBackToMainScene,
		CloseActiveMenu,
	}
	
	public ButtonCloseType buttonCloseType;
	
	
	private void CloseActiveMenu() 
	{
		GUIManager.instance.CloseActiveMenu();
	}
	
	private void GoBackToMainScene() 
	{
		GUIManager.instance.CloseEndLevelMenu();
		
		CameraFade.StartAlphaFade(Color.white, false, 2f, 0f, () => { Application.LoadLevel("Main"); }); 
		GameManager.instance.EnableTemporaryClickBlock(2f);
	}
		
	void OnClick () 
	{
		if (buttonCloseType == ButtonCloseType.CloseMenu) {
			
			GUIManager.instance.CloseLevelMenu();
		}
		else if (buttonCloseType == ButtonCloseType.GoBackToMainScene) {
			GUIManager.instance.CloseEndLevelMenu();
			
			// The 2-second click block matches the 2-second fade, so no clicks go through before
			// the Main scene loads.
			CameraFade.StartAlphaFade(Color.white, false, 2f, 0f, () => { Application.LoadLevel("Main"); }); 
			GameManager.instance.EnableTemporaryClickBlock(2f);
		
		}
		else if (buttonCloseType == ButtonCloseType.CloseActiveMenu) {
			
			GUIManager.instance.CloseActiveMenu();
		}
		
	}
}
