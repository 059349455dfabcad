/*
 * Holds one level's scene name, number, three star score thresholds, shot and bouncer counts and
 * its map marker; instances order by levelNumber.
 */
using UnityEngine;

public class LevelClass : System.IComparable<LevelClass>
{
	public string sceneName;
	public int levelNumber;
	
	public int firstStarScore;
	public int secondStarScore;
	public int thirdStarScore;
	
	public int numberOfShots;
	public int numberOfBouncersAtStart;

	public bool needToUnlock;
	
	public LevelOnMap levelOnMap;
	
	public LevelClass(string scene, int number, int firstScore, int secondScore, int thirdScore)
	{
		sceneName = scene;
		levelNumber = number;
		
		firstStarScore = firstScore;
		secondStarScore = secondScore;
		thirdStarScore = thirdScore;
	}
	
	public int CompareTo(LevelClass other)
	{
		// Ordering by levelNumber alone lets List.Sort put levels in play order, so index i holds
		// level i+1 when the numbers run from 1 without gaps.
		return this.levelNumber.CompareTo(other.levelNumber);
	}
	
	public void AssignLevelOnMap(LevelOnMap onMap)
	{
		this.levelOnMap = onMap;
	}
}
