/*
 * Drives one level marker on the map. On Start it binds to the LevelClass for its levelNumber,
 * registers in a static list and shows either its number, stars and story button or a grey locked
 * look. Markers numbered past the catalogue destroy themselves. SetLevelAccessibility runs again
 * from here or from LevelManager when progress changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelOnMap : MonoBehaviour
{
	/// <summary>
	/// Static and shared by all markers; OnDestroy removes each entry, so the list holds only
	/// markers that are alive.
	/// </summary>
	public static List<LevelOnMap> levelOnMapList = new List<LevelOnMap>();

	public int levelNumber;
	public LevelClass levelClass;
	public tk2dTextMesh levelNumberText;
	public tk2dSprite backgroundSprite;
	public GameObject[] stars;
	public GameObject[] starsEmpty;

	public GameObject UserPosition;
	public GameObject FriendPosition;
	public GameObject bookButton;

	public int numberOfFriendsHolding;
	
	bool isLevelUnlocked;
	
	void Start()
	{
		if(levelNumber > LevelManager.instance.levelList.Count )
		{
			Destroy(gameObject);
			return;
		}

		levelClass = LevelManager.instance.GetLevelClass(levelNumber);
		levelNumberText.text = levelClass.levelNumber.ToString();
		levelClass.AssignLevelOnMap(this);
		SetLevelAccessibility();	

		levelOnMapList.Add(this);
	}

	void OnDestroy()
	{
		levelOnMapList.Remove(this);
	}

	public static void SetAllLevelsAccessibility()
	{
		foreach( LevelOnMap levelOnMap in levelOnMapList )
		{
			if( levelOnMap != null)
			{
				levelOnMap.SetLevelAccessibility();
			}
		}
	}
	
	public void SetLevelAccessibility()
	{
		if( levelClass == null )
			return;

		if( levelClass.levelNumber <= PlayerStatsManager.instance.userGameData.lastLevelUnlocked )
		{
			// Once set, the flag is never cleared, so a marker stays unlocked for its lifetime.
			isLevelUnlocked = true;
		}


		if( isLevelUnlocked )
		{
			levelNumberText.text = levelClass.levelNumber.ToString();
			levelNumberText.color = Color.white;
			backgroundSprite.color = Color.white; 
			for( int i = 0; i < 3; i++ )
			{
				starsEmpty[i].SetActive(true);
				// numberOfStars is indexed by level number minus one; with 2 stars, stars 0 and 1
				// show and star 2 hides, while all three empty outlines show.
				if( i < PlayerStatsManager.instance.userGameData.numberOfStars[levelClass.levelNumber-1] )
				{
					stars[i].SetActive(true);
				}
				else
				{
					stars[i].SetActive(false);
				}
			}

			if( bookButton != null )
			{
				// The story button shows only for levels below lastLevelUnlocked that have a
				// story.
				if( PlayerStatsManager.instance.userGameData.lastLevelUnlocked > levelClass.levelNumber && StoryManager.instance.IsThereStoryToTell( levelClass ) )
				{
					bookButton.SetActive(true);
				}
				else
				{
					bookButton.SetActive(false);
				}
			}
		}
		else
		{
			levelNumberText.text = string.Empty;
			backgroundSprite.color = Color.gray; 
			for( int i = 0; i < 3; i++ )
			{
				starsEmpty[i].SetActive(false);
				stars[i].SetActive(false);
			}
			
			if( bookButton != null )
			{
				bookButton.SetActive(false);
			}
		}
	}
	
	void OpenLevelMenu()
	{
		// Clicks on locked markers are ignored.
		if( isLevelUnlocked )
		{
			GUIManager.instance.ShowLevelMenu(levelClass);
		}
	}
}
