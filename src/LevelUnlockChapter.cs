/*
 * Runs the chapter doors on the map. Each door finds its LevelClass, sets needToUnlock so
 * automatic unlocking stops at that level, and shows a locked, highlighted or opened door from the
 * player's progress. Doors register in a static list, and numOfInitializedUC counts completed
 * Starts so LevelManager's start-up unlock check waits until every door has set its flag.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelUnlockChapter : MonoBehaviour {
    public int levelNumber;
    LevelClass level;

    public tk2dSprite doorLocked;
    public tk2dSprite doorOpened;

    public static List<LevelUnlockChapter> levelUnlockChapterList = new List<LevelUnlockChapter>();
    public static int numOfInitializedUC = 0;

    void Awake()
    {
        // Null entries are doors destroyed with an earlier scene; removing them before adding
        // keeps Count equal to the doors alive now.
        levelUnlockChapterList.RemoveAll(chapter => chapter == null);
        levelUnlockChapterList.Add(this);
    }

    void OnEnable()
    {
        // Each door resets the shared count when enabled; Start runs after OnEnable, so the count
        // is rebuilt by the Starts that follow.
        numOfInitializedUC = 0;
    }

	// Use this for initialization
	void Start () 
    {   
        if (levelNumber <= LevelManager.instance.levelList.Count)
        {
            level = LevelManager.instance.GetLevelClass(levelNumber);
            // needToUnlock makes CheckIfNeedToUnlockNewLevelAtStartOfGame skip unlocking when this
            // is the newest unlocked level.
            level.needToUnlock = true;
            SetAccessibility();

            numOfInitializedUC++;

        }
        else
        {
            //Se o level não for encontrado então esse objeto não deve ser utilizado
            levelUnlockChapterList.Remove(this);
            Destroy( gameObject );
        }
        // The last door to start, or to leave the list, runs the unlock check.
        if (levelUnlockChapterList.Count == numOfInitializedUC)
        {
            LevelManager.instance.CheckIfNeedToUnlockNewLevelAtStartOfGame();
        }
	}


    public static void SetAllInstancesAccebility()
    {
        foreach (LevelUnlockChapter chapter in levelUnlockChapterList )
        {
            chapter.SetAccessibility();
        }
    }

    public void SetAccessibility()
    {
        if( doorLocked == null || doorOpened == null)
            return;

        // Doors below lastLevelUnlocked open. At the door's own level, a high score above the
        // first star threshold shows a white locked door, and anything else shows grey. Example:
        // door 12 with lastLevelUnlocked 12 and a high score above level 12's firstStarScore is
        // white.
        if (PlayerStatsManager.instance.userGameData.lastLevelUnlocked > this.levelNumber)
        {
            doorLocked.gameObject.SetActive(false);
            doorOpened.gameObject.SetActive(true);
        }
        else if (PlayerStatsManager.instance.userGameData.lastLevelUnlocked == this.levelNumber && PlayerStatsManager.instance.userGameData.highScores[this.levelNumber-1] > level.firstStarScore)
        {
            doorLocked.gameObject.SetActive(true);            
            doorLocked.color = Color.white;
            doorOpened.gameObject.SetActive(false);
        }
        else
        {
            doorLocked.gameObject.SetActive(true);
            doorLocked.color = Color.gray;
            doorOpened.gameObject.SetActive(false);
        }
    }

    void OpenUnlockLevelMenu()
    {
        // Uses the same test as the white door state, so only a highlighted door opens the unlock
        // menu.
        if (PlayerStatsManager.instance.userGameData.lastLevelUnlocked == this.levelNumber && PlayerStatsManager.instance.userGameData.highScores[levelNumber - 1] > level.firstStarScore)
        {
            GUIManager.instance.OpenUnlockChapterMenu();
        }
    }
}
