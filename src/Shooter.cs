using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The launcher. It holds the bubble about to be shot and the next one (two with the three-bubble
/// switch), in colours still on the grid, and fires along the aim. BubbleAim sits on the same
/// object.
/// </summary>
public class Shooter : MonoBehaviour
{
	public static Shooter instance;

	public GameObject nextBubblePosition;
	public GameObject thirdBubblePosition;
	public float shotSpeed = 16f;

	public bool canShoot { get; private set; }
	public bool hasShotFirstTime { get; private set; }

	// Index 0 is the bubble about to be shot.
	List<Bubble> loaded = new List<Bubble>();
	bool isBubbleFlying;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		LoadBubbles();
		canShoot = true;
	}

	public Bubble GetCurrentBubble()
	{
		return loaded.Count > 0 ? loaded[0] : null;
	}

	int BubblesToHold()
	{
		int holding = PlayerStatsManager.instance.IsThreeBubblesSwitchEnabled() ? 3 : 2;
		return Mathf.Min(holding, CurrentLevelManager.Instance.ShotsLeft());
	}

	/// <summary>
	/// Tops the queue up; a loaded colour that has left the grid is swapped for one still there.
	/// </summary>
	void LoadBubbles()
	{
		for(int i = 0; i < loaded.Count; i++)
		{
			Bubble b = loaded[i];
			bool isColor = b.bubble_type <= Bubble.BubbleType.Yellow;
			if(isColor && !BubbleManager.instance.IsColorOnGrid(b.bubble_type) && !BubbleManager.instance.IsGridEmpty())
			{
				Destroy(b.gameObject);
				loaded[i] = NewLoadedBubble(Bubble.BubbleType.RandomBubble);
			}
		}
		int toHold = BubblesToHold();
		while(loaded.Count < toHold)
			loaded.Add(NewLoadedBubble(Bubble.BubbleType.RandomBubble));
		PlaceLoadedBubbles();
	}

	Bubble NewLoadedBubble(Bubble.BubbleType type)
	{
		Bubble b = BubbleManager.instance.NewBubble(type, transform.position).GetComponent<Bubble>();
		b.SetBubbleState(Bubble.BubbleState.PreparingToShoot);
		return b;
	}

	void PlaceLoadedBubbles()
	{
		GameObject[] places = { gameObject, nextBubblePosition, thirdBubblePosition };
		for(int i = 0; i < loaded.Count; i++)
		{
			loaded[i].transform.parent = places[i].transform;
			loaded[i].transform.position = places[i].transform.position;
		}
	}

	public void ShootBubble(Vector3 direction)
	{
		if(!canShoot || loaded.Count == 0 || CurrentLevelManager.Instance.hasGameEnded)
			return;
		Bubble bubble = loaded[0];
		loaded.RemoveAt(0);
		canShoot = false;
		isBubbleFlying = true;
		hasShotFirstTime = true;
		bubble.transform.parent = null;
		bubble.ShootDuringGame(direction.normalized, shotSpeed);
		SoundManager.PlaySFX("Shoot");
		CurrentLevelManager.Instance.CountShot();
		PlaceLoadedBubbles();
	}

	/// <summary>
	/// The shot has landed and the grid is settled: reload and shoot again, unless the level ended.
	/// </summary>
	public void ShotLanded()
	{
		isBubbleFlying = false;
		if(CurrentLevelManager.Instance.hasGameEnded)
			return;
		LoadBubbles();
		canShoot = !HammerPowerUp.isHammerPowerUpOn;
	}

	/// <summary>
	/// A power-up bubble's count drops only when its shot lands, so the launcher never holds more
	/// of one than the player owns.
	/// </summary>
	public void ChangeCurrentBubbleType(Bubble.BubbleType type)
	{
		if(loaded.Count == 0 || !canShoot || loaded[0].bubble_type == type || loaded.FindAll(b => b.bubble_type == type).Count >= Owned(type))
			return;
		Destroy(loaded[0].gameObject);
		loaded[0] = NewLoadedBubble(type);
		PlaceLoadedBubbles();
	}

	static int Owned(Bubble.BubbleType type)
	{
		UserGameData user = PlayerStatsManager.instance.userGameData;
		switch(type)
		{
			case Bubble.BubbleType.Rainbow: return user.rainbowBubblesCount;
			case Bubble.BubbleType.Fire: return user.fireBubblesCount;
			case Bubble.BubbleType.Lightning: return user.lightningBubblesCount;
		}
		return int.MaxValue;
	}

	public void EnableThreeBubblesSwitch()
	{
		if(!CurrentLevelManager.Instance.hasGameEnded)
			LoadBubbles();
	}

	/// <summary>
	/// The switch button: each loaded bubble moves one place forward, the current one to the back.
	/// </summary>
	void SwitchBubbles()
	{
		if(!canShoot || loaded.Count < 2)
			return;
		Bubble first = loaded[0];
		loaded.RemoveAt(0);
		loaded.Add(first);
		PlaceLoadedBubbles();
		SoundManager.PlaySFX("Switch");
	}

	public void DisableShooter()
	{
		StopCoroutine("EnableShooterAfter");
		canShoot = false;
	}

	public void EnableShooterWithDelay(float delay)
	{
		StopCoroutine("EnableShooterAfter");
		StartCoroutine("EnableShooterAfter", delay);
	}

	IEnumerator EnableShooterAfter(float delay)
	{
		yield return new WaitForSeconds(delay);
		canShoot = !isBubbleFlying && !CurrentLevelManager.Instance.hasGameEnded && loaded.Count > 0;
	}

	/// <summary>
	/// The bubbles still loaded leave the launcher, for the end-of-level bonus.
	/// </summary>
	public List<Bubble> UnloadBubbles()
	{
		List<Bubble> result = new List<Bubble>(loaded);
		loaded.Clear();
		canShoot = false;
		return result;
	}
}
