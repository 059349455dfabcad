/*
 * Holds a player's lives, power-up counts and precise-aim state, with one high score and one star
 * count per level, each starting at 0.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class LoadedPlayerStats
{
	public static PlayerStatsManager instance;

	public int numberOfLives = 5;

	public bool isPreciseAimEnabled;
	public DateTime preciseAimEnabledDate;
	public int rainbowBubblesCount;
	public int lightningBubblesCount;
	public int fireBubblesCount;
	public int hammerCount;
	public int antidoteCount;

	public List<int> highScores;
	public List<int> numberOfStars;

	public LoadedPlayerStats()
	{
		InitializedHighScores();
	}

	void InitializedHighScores()
	{
		highScores = new List<int>();
		numberOfStars = new List<int>();

		// Sized from levelList, so LevelManager must have loaded its levels before this
		// constructor runs; index i belongs to level i+1.
		for( int i = 0; i < LevelManager.instance.levelList.Count; i++ )
		{
			highScores.Add(0);
			numberOfStars.Add(0);
		}
	}
}
