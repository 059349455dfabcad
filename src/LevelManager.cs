/*
 * Keeps one persistent level catalogue. Awake builds levelList from the LevelData resource, sorts
 * it and reads each level's own resource for shots and star thresholds. It then lays values from a
 * level balance XML over those entries, using the copy saved with ES2 first. When an online
 * version number is higher than the one applied, the XML is downloaded, saved with its version and
 * applied again, and star counts, unlock state and map markers are refreshed. The other methods
 * fade to white and load the Story, Main or Gameplay scenes, blocking clicks during the fade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System;

public class LevelManager : MonoBehaviour
{
	public static LevelManager instance;

	public int levelNumber{ get; private set; } //represents number of the level in the chosen group
	public int currentLevelSceneIndex{ get; private set; } // represents the actual scene number, without adding the bonus levels

	public LevelClass currentLevel{ get; private set; }

	public List<LevelClass> levelList{ get; private set;}
	/// <summary>
	/// Maps power-up names to the level number at which each becomes available; static, so it can
	/// be read without the instance.
	/// </summary>
	public static Dictionary<string, int> powerUpAvailableAtLevel { get; private set; }

    /// <summary>
    /// True from Awake until the first OnLevelWasLoaded, so the load that follows start-up skips
    /// the save.
    /// </summary>
    static bool isInitializingGame;

	/// <summary>
	/// Version of the balance data applied so far; it stays 0 until a saved or downloaded version
	/// is loaded, so any positive online version counts as newer.
	/// </summary>
	float levelBalanceFileVersion;

    public string levelBalanceFileVersionURL = "http://content.example/updates/LevelBalanceVersion.txt";
    public string levelBalanceFileURL = "http://content.example/updates/LevelBalance.xml";
    string encryptionPass = "ENCRYPTION_PASSWORD";

	void InitializeConstantVariables()
	{
		powerUpAvailableAtLevel = new Dictionary<string, int>();
		powerUpAvailableAtLevel.Add("threeBubblesSwitch", 3);
		powerUpAvailableAtLevel.Add("preciseAim", 6);
		powerUpAvailableAtLevel.Add("hammer", 7);
		powerUpAvailableAtLevel.Add("rainbow", 10);
		powerUpAvailableAtLevel.Add("bomb", 13);
		powerUpAvailableAtLevel.Add("lightning", 16);
		powerUpAvailableAtLevel.Add("antidote", 23);
	}


	public string GetGameplayBackgroundSpriteName()
	{
		// Bands by level number: levels below 8 give palace, 8 to 14 village, 15 to 22
		// insidepalace, 23 to 34 roomNight, 35 to 44 desert and 45 or more treasurecave.
		if( currentLevel.levelNumber < 8 )
			return "palace";
		else if( currentLevel.levelNumber < 15 )
			return "village";
		else if( currentLevel.levelNumber < 23 )
			return "insidepalace";
		else if( currentLevel.levelNumber < 35 )
			return "roomNight";
		else if( currentLevel.levelNumber < 45 )
			return "desert";
		else
			return "treasurecave";
	}


	void Awake()
	{
		if( instance == null )
		{
			instance = this;

            isInitializingGame = true;

			InitializeConstantVariables();

			// The list must exist before LoadLevelsXMLFile fills it and before the balance overlay
			// matches entries by scene name.
			levelList = new List<LevelClass>();

			DontDestroyOnLoad(gameObject);

			LoadLevelsXMLFile();
			LoadLevelBalanceFile();
		}
		else
		{
			Destroy(gameObject);
		}
	}

	bool verified;
	/// <summary>
	/// Runs at most once until verified is cleared; the balance overlay clears it so the new
	/// thresholds can trigger the check again.
	/// </summary>
	public void CheckIfNeedToUnlockNewLevelAtStartOfGame()
	{
		if( !verified )
		{
			verified = true;
			// lastLevelUnlocked is a 1-based level number, so index lastLevelUnlocked-1 is the
			// newest unlocked level. A further level is unlocked only if one exists, the newest
			// level is not a chapter door and it has at least one star. Example: with 20 levels
			// and lastLevelUnlocked 5, level 5 at index 4 needs a star and no needToUnlock flag.
			if( PlayerStatsManager.instance.userGameData.lastLevelUnlocked  < levelList.Count &&
			   !levelList[PlayerStatsManager.instance.userGameData.lastLevelUnlocked -1].needToUnlock &&
			   PlayerStatsManager.instance.userGameData.numberOfStars[ PlayerStatsManager.instance.userGameData.lastLevelUnlocked -1 ] > 0 )
			{
				PlayerStatsManager.instance.UnlockNewLevel();
			}
		}
	}


	void OnLevelWasLoaded()
	{
		// The check keeps copies destroyed in Awake from saving.
		if( instance == this )
		{
            if (!isInitializingGame)
            {
                SaveGameManager.instance.SaveGame();
            }

            isInitializingGame = false;
		}
	}

	public void SuccessfullyCompletedLevel()
	{
		// When the finished level is one below lastLevelUnlocked, for example level 4 with
		// lastLevelUnlocked 5, the Story scene loads if that level has a story; any other level
		// returns to Main.
		if( PlayerStatsManager.instance.userGameData.lastLevelUnlocked-1 == currentLevel.levelNumber )
		{
			if( StoryManager.instance.IsThereStoryToTell( currentLevel ) )
			{
				// Each scene change fades to white over 2 seconds and loads in the fade's
				// callback, while clicks stay blocked for the same 2 seconds.
				CameraFade.StartAlphaFade( Color.white, false, 2f, 0f, () => { Application.LoadLevel("Story"); }  );
			    GameManager.instance.EnableTemporaryClickBlock(2f);
			}
			else
			{
				CameraFade.StartAlphaFade( Color.white, false, 2f, 0f, () => { Application.LoadLevel("Main"); }  );
			    GameManager.instance.EnableTemporaryClickBlock(2f);
			}
		}
		else
		{
			CameraFade.StartAlphaFade( Color.white, false, 2f, 0f, () => { Application.LoadLevel("Main"); }  );
		    GameManager.instance.EnableTemporaryClickBlock(2f);
		}

	}

	public void GoTellStory( LevelClass level )
	{
		if( StoryManager.instance.IsThereStoryToTell( level ) )
		{
			// currentLevel changes only when a story exists, so a call for a level without one
			// leaves both state and scene untouched.
			currentLevel = level;

			CameraFade.StartAlphaFade( Color.white, false, 2f, 0f, () => { Application.LoadLevel("Story"); }  );			
		    GameManager.instance.EnableTemporaryClickBlock(2f);
		}
	}

	public void LoadLevel( LevelClass level )
	{
		// Set before the fade, so currentLevel already holds the chosen level when the Gameplay
		// scene loads.
		currentLevel = level;

		CameraFade.StartAlphaFade( Color.white, false, 2f, 0f, () => { Application.LoadLevel("Gameplay"); }  );
	    GameManager.instance.EnableTemporaryClickBlock(2f);
	}

	public static void ReloadMapLevel()
	{
		if( Application.loadedLevelName == "Main" )
		{
			CameraFade.StartAlphaFade( Color.white, false, 2f, 0f, () => { Application.LoadLevel(Application.loadedLevel); }  );
		    GameManager.instance.EnableTemporaryClickBlock(2f);
		}
	}

	public static void ReloadLevel()
	{
		Application.LoadLevel(Application.loadedLevel);
	}


	public void SetAllLevelsAccessibility()
	{
		// Refreshes every LevelOnMap in the scene, found by type instead of through LevelOnMap's
		// static list, and then every chapter door.
		UnityEngine.Object[] levelsOnMap = GameObject.FindObjectsOfType(typeof(LevelOnMap));
		foreach( UnityEngine.Object obj in levelsOnMap )
		{
			((LevelOnMap)obj).SetLevelAccessibility();
		}
        LevelUnlockChapter.SetAllInstancesAccebility();
	}
	

	public LevelClass GetLevelClass( int level )
	{
		// Level numbers are 1-based, and any number above the count falls back to the last level.
		// Example: with 30 levels, 31 returns levelList[29].
		if( levelList.Count >= level )
			return levelList[level-1];
		return levelList[levelList.Count-1];
	}

	public void SetCurrentLevel( LevelClass level )
	{
		currentLevel = level;
	}
	
	public int GetLevelNumberUsingSceneNumber()
	{
		foreach( LevelClass level in levelList )
		{
			// Returns the loaded scene's build index, not a level number, when the scene matches
			// any level; otherwise 0.
			if( level.sceneName == Application.loadedLevelName )
				return Application.loadedLevel;
		}

		return 0;
	}

	void LoadLevelsXMLFile()
	{
		XmlDocument doc = new XmlDocument();

		TextAsset levelDataFile = (TextAsset)Resources.Load("LevelData", typeof(TextAsset));
		doc.LoadXml(levelDataFile.text);
		
		XmlNodeList levels = doc.GetElementsByTagName("level");
		foreach( XmlNode level in levels )
		{
			XmlNodeList levelInfo = level.ChildNodes;
			// Score fields stay 0 here; LoadLevelScores fills them from each level's own resource
			// after the sort.
			string sceneName = string.Empty;
			int levelNumber = 0;
			int firstScore = 0;
			int secondScore = 0;
			int thirdScore = 0;

			foreach( XmlNode itemInfo in levelInfo )
			{
				if( itemInfo.Name == "number" )
					levelNumber = XmlConvert.ToInt32(itemInfo.InnerText);

				if( itemInfo.Name == "SceneName" )
					sceneName = itemInfo.InnerText;
			}

			levelList.Add( new LevelClass( sceneName, levelNumber, firstScore, secondScore, thirdScore ) );
		}

		// Sorted by levelNumber so GetLevelClass can index by level number minus one.
		levelList.Sort();
		LoadLevelScores();
	}

	void LoadLevelScores()
	{
		foreach( LevelClass level in levelList )
		{
			XmlDocument doc = new XmlDocument();

			// Each level's data is a TextAsset under levels/ named after its scene. The child
			// elements of every LevelData node set counts and thresholds, and a missing element
			// keeps the earlier value.
			TextAsset levelFile = (TextAsset)Resources.Load("levels/"+level.sceneName);
			doc.LoadXml(levelFile.text);

			XmlNodeList levelInfos = doc.GetElementsByTagName("LevelData");
			foreach( XmlNode levelNode in levelInfos )
			{
				XmlNodeList levelData = levelNode.ChildNodes;
				foreach( XmlNode dataNode in levelData )
				{
					if( dataNode.Name == "numberOfShots" )
						level.numberOfShots = XmlConvert.ToInt32(dataNode.InnerText);

					if( dataNode.Name == "numberOfBouncersAtStart" )
						level.numberOfBouncersAtStart = XmlConvert.ToInt32(dataNode.InnerText);

					if( dataNode.Name == "firstStarScore" )
						level.firstStarScore = XmlConvert.ToInt32(dataNode.InnerText);
					
					if( dataNode.Name == "secondStarScore" )
						level.secondStarScore = XmlConvert.ToInt32(dataNode.InnerText);
					
					if( dataNode.Name == "thirdStarScore" )
						level.thirdStarScore = XmlConvert.ToInt32(dataNode.InnerText);
				}
			}
		}
	}

	private void LoadLevelBalanceFile()
	{
		// A saved balance version means saved balance data is present, so it is applied first; the
		// online check then runs only when a connection is reported.
		if( ES2.Exists("ContentData.bub?tag=LevelBalanceVersion") )
			UpdateLevelsFromBalanceFile();

		if( OnlineGameSaver.IsInternetConnected() )
		{
			StartCoroutine(CheckForLevelBalanceOnlineNewVersion());
		}
	}
	
	
	private void UpdateLevelsFromBalanceFile(string levelBalanceXml = null)
	{
		// The saved version is read even when fresh XML is passed in, because the download saves
		// it just before calling here.
		levelBalanceFileVersion = ES2.Load <float>("ContentData.bub?tag=LevelBalanceVersion");

		if(levelBalanceXml == null)
			levelBalanceXml = ES2.Load<string>("LBData.bub?encrypt=true&password="+encryptionPass);
		
		XmlDocument doc = new XmlDocument();
		// With no resolver, external entities and DTDs named in the balance XML are not fetched.
		doc.XmlResolver = null;
		doc.LoadXml(levelBalanceXml);
		
		XmlNodeList levels = doc.GetElementsByTagName("level");
		foreach( XmlNode level in levels )
		{
			XmlNodeList levelInfo = level.ChildNodes;
			string sceneName = string.Empty;

			int shots = 0;
			int firstScore = 0;
			int secondScore = 0;
			int thirdScore = 0;
			
			foreach( XmlNode itemInfo in levelInfo )
			{
				if( itemInfo.Name == "SceneName" )
					sceneName = itemInfo.InnerText;
				
				if( itemInfo.Name == "numberOfShots" )
					shots = XmlConvert.ToInt32(itemInfo.InnerText);
				
				if( itemInfo.Name == "firstStarScore" )
					firstScore = XmlConvert.ToInt32(itemInfo.InnerText);
				
				if( itemInfo.Name == "secondStarScore" )
					secondScore = XmlConvert.ToInt32(itemInfo.InnerText);
				
				if( itemInfo.Name == "thirdStarScore" )
					thirdScore = XmlConvert.ToInt32(itemInfo.InnerText);
			}

			// Entries are matched by scene name, so an entry naming no known scene changes
			// nothing.
			foreach( LevelClass levelItem in levelList )
			{
				if( levelItem.sceneName == sceneName )
				{
					// A zero value, including one left by an element missing from the entry, keeps
					// the level's current value instead of overwriting it.
					if( shots != 0 )
						levelItem.numberOfShots = shots;

					if( firstScore != 0 )
						levelItem.firstStarScore = firstScore;
					
					if( secondScore != 0 )
						levelItem.secondStarScore = secondScore;
					
					if( thirdScore != 0 )
						levelItem.thirdStarScore = thirdScore;
				}
			}
		}

		// Star counts are recomputed against the new thresholds, and verified is cleared so the
		// unlock check runs again.
		if( PlayerStatsManager.instance != null )
		{
			PlayerStatsManager.instance.userGameData.CalculateNumberOfStars();
			verified = false;
			CheckIfNeedToUnlockNewLevelAtStartOfGame();
		}

		SetAllLevelsAccessibility();
	}

	IEnumerator CheckForLevelBalanceOnlineNewVersion()
	{
		WWW www = new WWW(levelBalanceFileVersionURL);
		yield return www;
		if( www.error != null )
		{
			// After a failed version request it waits 10 seconds and retries while a connection is
			// reported; otherwise it gives up.
			yield return new WaitForSeconds(10);

			if( OnlineGameSaver.IsInternetConnected() )
			{
				StartCoroutine(CheckForLevelBalanceOnlineNewVersion());
			}

			yield break;
		}

		if( www.error == null )
		{
			if( www.text != null )
			{
				// Parsed with the invariant culture so a decimal point in the version text reads
				// the same under any device locale.
				float onlineLevelBalanceVersion = float.Parse(www.text, System.Globalization.CultureInfo.InvariantCulture);

				if( onlineLevelBalanceVersion > levelBalanceFileVersion)
				{
					levelBalanceFileVersion = onlineLevelBalanceVersion;
					StartCoroutine(DownloadLevelBalanceFiles(onlineLevelBalanceVersion));
				}
			}

		}
	}
	
	IEnumerator DownloadLevelBalanceFiles(float onlineLevelBalanceVersion)
	{
		// A version of 0 or less is never downloaded.
		if( onlineLevelBalanceVersion <= 0 )
			yield break;
		
		WWW www = new WWW(levelBalanceFileURL);
		yield return www;

		if( www.error != null )
		{
			// A failed download retries every second while a connection is reported.
			yield return new WaitForSeconds(1);
			if( OnlineGameSaver.IsInternetConnected() )
			{
				StartCoroutine(DownloadLevelBalanceFiles(onlineLevelBalanceVersion));
			}
			yield break;
		}
		
		if( www.error == null )
		{
			if( www.text != null )
			{
				// Version and XML are saved before they are applied, so the next start-up
				// reapplies the same data through the saved path; the XML is stored encrypted.
				ES2.Save( onlineLevelBalanceVersion, "ContentData.bub?tag=LevelBalanceVersion");
				ES2.Save( www.text, "LBData.bub?encrypt=true&password="+encryptionPass);
				UpdateLevelsFromBalanceFile(www.text);
			}
		}
	}
}
