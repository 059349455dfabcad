/*
 * Fills the failed-level menu with the level number and failure reason, and reports the failure to
 * analytics. From this menu the player either replays the level or fades back to the main scene.
 */
using UnityEngine;

public class LevelFailedMenu : MonoBehaviour {
	public tk2dTextMesh levelNumberText;
	public tk2dTextMesh failedReason;
	
	void RetryLevel()
	{
		GUIManager.instance.PlayLevel(LevelManager.instance.currentLevel);
	}

	void GoBackToMainScene()
	{
		// Fades to white over two seconds and loads the Main scene when the fade ends. Clicks are
		// blocked for the same two seconds.
		CameraFade.StartAlphaFade(Color.white, false, 2f, 0f, () => { Application.LoadLevel("Main"); });
		GameManager.instance.EnableTemporaryClickBlock(2f, false);
	}

	public void ShowOnScreen()
	{
		levelNumberText.text = "Level " + LevelManager.instance.currentLevel.levelNumber.ToString();
		failedReason.text = CurrentLevelManager.FailedReasonText();

		Debug.Log("Level:" + LevelManager.instance.currentLevel.levelNumber.ToString()
		                       + "." + LevelManager.instance.currentLevel.sceneName
		                       + ":Failed:" + CurrentLevelManager.failedReason.ToString());

		// The label shows the plain level number, while events pad it to three digits. Level 12
		// shows "Level 12" but reports "Level:012." followed by the scene name.
		GA.API.Design.NewEvent("Level:" + LevelManager.instance.currentLevel.levelNumber.ToString("D3")
		                       + "." + LevelManager.instance.currentLevel.sceneName
		                       + ":Failed:" + CurrentLevelManager.failedReason.ToString());

		GA.API.Design.NewEvent("Level:" + LevelManager.instance.currentLevel.levelNumber.ToString("D3") 
		                       + "." + LevelManager.instance.currentLevel.sceneName
		                       + ":Failed:" + CurrentLevelManager.failedReason.ToString()
		                       + ":DealsBought:" + CurrentLevelManager.playOnCounter);

	}
}
