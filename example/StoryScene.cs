// The "Story" scene: a camera and the story's page; StoryManager (persistent) takes the player back to the map when it is told.
using UnityEngine;

public static class StoryScene
{
	public static void Build()
	{
		MainScene.MakeCamera();
		LevelClass level = LevelManager.instance == null ? null : LevelManager.instance.currentLevel;
		MainScene.Text(null, "StoryText", level == null ? "Story" : "Story of level " + level.levelNumber);
	}
}
