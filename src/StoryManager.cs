using UnityEngine;
using System.Collections;

/// <summary>
/// Knows which levels have a story (the scene lists them) and brings the player back to the map
/// once the "Story" scene has been told.
/// </summary>
public class StoryManager : MonoBehaviour
{
	public static StoryManager instance;

	public int[] levelsWithStory = new int[0];
	public float storyDuration = 5f;

	void Awake()
	{
		if( instance == null )
			instance = this;
	}

	public bool IsThereStoryToTell(LevelClass level)
	{
		if( level == null )
			return false;

		foreach( int levelNumber in levelsWithStory )
		{
			if( levelNumber == level.levelNumber )
				return true;
		}
		return false;
	}

	void OnLevelWasLoaded(int level)
	{
		if( instance == this && Application.loadedLevelName == "Story" )
			StartCoroutine(BackToMapAfterStory());
	}

	IEnumerator BackToMapAfterStory()
	{
		yield return new WaitForSeconds(storyDuration);
		if( Application.loadedLevelName == "Story" )
		{
			CameraFade.StartAlphaFade( Color.white, false, 2f, 0f, () => { Application.LoadLevel("Main"); } );
			GameManager.instance.EnableTemporaryClickBlock(2f);
		}
	}
}
