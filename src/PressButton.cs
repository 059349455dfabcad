/*
 * Turns a click into one action chosen by pressButtonType. The action is a message sent by name to
 * a chosen object, to the parent, or to a named object and its children, or else a level reload or
 * playing the next level.
 */
using UnityEngine;

public class PressButton : MonoBehaviour {

	public PressButtonType pressButtonType;
	public GameObject objectToCall;
	public string functionToCall = "OnClick";
	public string objectNameToCall = "GameManager";
	
	void OnClick(){
		
		if (pressButtonType == PressButtonType.CustomizedGameObject){
			// With DontRequireReceiver, a target that has no method named functionToCall is
			// skipped without an error.
			objectToCall.SendMessage(functionToCall, SendMessageOptions.DontRequireReceiver);
			
		} else if (pressButtonType == PressButtonType.ReloadLevel){
			LevelManager.ReloadLevel();
			
		} else if (pressButtonType == PressButtonType.LoadNextLevel){
			// Only an unlocked level is played, so a locked chapter stays locked.
			LevelClass nextLevel = LevelManager.instance.GetLevelClass(LevelManager.instance.currentLevel.levelNumber + 1);
			if (nextLevel.levelNumber <= PlayerStatsManager.instance.userGameData.lastLevelUnlocked)
				GUIManager.instance.PlayLevel(nextLevel);
			
		} else if (pressButtonType == PressButtonType.ToParent){
			transform.parent.gameObject.SendMessage(functionToCall, SendMessageOptions.DontRequireReceiver);
			
		} else if (pressButtonType == PressButtonType.CustomizedByObjectName){
			GameObject objeto = GameObject.Find(objectNameToCall);
			// BroadcastMessage reaches the found object and all of its children.
			objeto.BroadcastMessage(functionToCall, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public enum PressButtonType{
		CustomizedGameObject, // 0
		ReloadLevel,
		LoadNextLevel,
		ToParent,
		CustomizedByObjectName
	};
}
