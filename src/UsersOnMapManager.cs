using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The avatars on the Main scene's map: the player's on the last unlocked level, each playing
/// friend's beside the level the friend has reached.
/// </summary>
public class UsersOnMapManager : MonoBehaviour
{
	public static UsersOnMapManager instance;

	public GameObject playerOnMap;
	public GameObject friendOnMapPrefab;
	// Friends holding the same level stand side by side, this far apart.
	public float friendsSpacing = 0.6f;

	Dictionary<string, UserOnMap> friendsOnMap = new Dictionary<string, UserOnMap>();
	Dictionary<string, LevelOnMap> friendsLevel = new Dictionary<string, LevelOnMap>();

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Friends whose saves came in before this scene loaded are placed again.
	/// </summary>
	void Start()
	{
		if( playerOnMap != null && playerOnMap.GetComponent<UserOnMap>() != null )
			playerOnMap.GetComponent<UserOnMap>().Initialize(PlayerStatsManager.instance.userGameData);

		RepositionUserOnMap();

		foreach( UserGameData friend in PlayerStatsManager.instance.friendsThatPlay )
		{
			if( friend.isOnlineDataLoaded )
				ReceivedFriendGameData(friend);
		}
	}

	public void RepositionUserOnMap()
	{
		LevelOnMap level = FindLevelOnMap(PlayerStatsManager.instance.userGameData.lastLevelUnlocked);
		if( playerOnMap != null && level != null && level.UserPosition != null )
			playerOnMap.transform.position = level.UserPosition.transform.position;
	}

	/// <summary>
	/// A friend's downloaded save: the friend's avatar moves to the friend's last unlocked level.
	/// </summary>
	public void ReceivedFriendGameData(UserGameData friend)
	{
		LevelOnMap level = FindLevelOnMap(friend.lastLevelUnlocked);
		if( level == null || level.FriendPosition == null || friendOnMapPrefab == null )
			return;

		UserOnMap avatar;
		if( friendsOnMap.TryGetValue(friend.facebookID, out avatar) && avatar != null )
		{
			if( friendsLevel[friend.facebookID] != null )
				friendsLevel[friend.facebookID].numberOfFriendsHolding--;
		}
		else
		{
			avatar = ((GameObject)Instantiate(friendOnMapPrefab)).GetComponent<UserOnMap>();
			friendsOnMap[friend.facebookID] = avatar;
		}

		avatar.transform.position = level.FriendPosition.transform.position + new Vector3(friendsSpacing * level.numberOfFriendsHolding, 0, 0);
		level.numberOfFriendsHolding++;
		friendsLevel[friend.facebookID] = level;
		avatar.Initialize(friend);
	}

	// Levels past the last one stand on the last one.
	static LevelOnMap FindLevelOnMap(int levelNumber)
	{
		levelNumber = Mathf.Clamp(levelNumber, 1, LevelManager.instance.levelList.Count);
		foreach( Object obj in FindObjectsOfType(typeof(LevelOnMap)) )
		{
			if( ((LevelOnMap)obj).levelNumber == levelNumber )
				return (LevelOnMap)obj;
		}
		return null;
	}
}
