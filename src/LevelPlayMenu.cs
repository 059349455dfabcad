/*
 * Fills in the level-start panel for one level, showing its number, the player's best score, the
 * stars earned and a story button, and starts that level through GUIManager when PlayLevel is
 * triggered.
 */
using UnityEngine;

public class LevelPlayMenu : MonoBehaviour {
	public tk2dTextMesh levelNumberString;
	public tk2dTextMesh scoreNumberString;
	public GameObject[] starsFilled;
	
	public string levelName;
	public LevelClass levelClass;
	
	public GameObject bookButton;
	
	void PlayLevel(){
		GUIManager.instance.PlayLevel(levelClass);
	}
	
	public void ShowOnScreen(LevelClass level){
		levelClass = level;
		levelName = level.sceneName;
		
		levelNumberString.text = "Level " + level.levelNumber;
		// Level numbers start at 1 and the per-level arrays at 0, so level 5 reads index 4; the N0
		// format adds group separators, so 12345 shows as 12,345.
		scoreNumberString.text = PlayerStatsManager.instance.userGameData.highScores[level.levelNumber -1].ToString("N0");
		for (int i=0; i<PlayerStatsManager.instance.userGameData.numberOfStars[level.levelNumber -1]; i++){
			starsFilled[i].SetActive(true);
		}
		if (bookButton != null){
			if (PlayerStatsManager.instance.userGameData.lastLevelUnlocked > levelClass.levelNumber
			    && StoryManager.instance.IsThereStoryToTell(levelClass))
			{
				bookButton.SetActive(true);
			} else {
				bookButton.SetActive(false);
			}
		}
	}
	
	void GoToStory(){
		LevelManager.instance.GoTellStory(levelClass);
	}
	
	/// <summary>
	/// ShowOnScreen only switches stars on, so this has to run before a level with fewer stars is
	/// shown.
	/// </summary>
	public void HideFromScreen(){
		for (int i=0; i<3; i++){
			starsFilled[i].SetActive(false);
		}
	}
}
