/*
 * Keeps a single scene-wide spawner that places bouncers on free slots, balancing them between the
 * listed positions on one side and their mirror images on the other, and later withdraws them.
 * Slots are tracked in isPositionNotAvailable, whose first half covers the listed positions and
 * second half their x-mirrored copies. activeBouncerList and indexBouncerOnPositions are kept in
 * step, so the same index gives a bouncer and its slot. Each spawn call also runs
 * CheckAndChangeBouncerType, which uses the current pop combo to upgrade a bouncer's type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BouncerSpawner : MonoBehaviour {

	public GameObject bouncer;
	public BoxCollider bouncerSpawnLimits;
	
	public int maxNumberOfBouncers = 10;
	bool[] isPositionNotAvailable;
	public List<GameObject> possiblePositions = new List<GameObject>();
	
	/// <summary>
	/// True only while Awake places the starting bouncers, so they appear in place instead of
	/// tweening in.
	/// </summary>
	private bool isGameSetUp = true;
	
	private int numberOfBouncers;
	
	public static BouncerSpawner instance;

    List<Bouncer> activeBouncerList = new List<Bouncer>();
	List<int> indexBouncerOnPositions = new List<int>();
	List<GameObject> deactiveBouncerList = new List<GameObject>();
	
	
	
	void Awake()
	{
		if(instance == null)
		{
			instance = this;
			// Twice the position count: index i is the unmirrored slot and i plus Count is its
			// mirrored slot.
			isPositionNotAvailable = new bool[possiblePositions.Count *2];
			for(int i=0; i< CurrentLevelManager.Instance.numberOfBouncersAtStart; i++)
			{
				spawnBouncer();
			}
			isGameSetUp = false;
		}
		else
		{
			Destroy(gameObject);	
		}
	}
	
	public void spawnBouncer()
	{
		if(numberOfBouncers < maxNumberOfBouncers)
		{
			// The side is chosen before the new bouncer joins activeBouncerList, so it does not
			// count itself.
			bool isSpawnPosLeft = SpawnOnLeftSide();
			GameObject go = (GameObject)GameObject.Instantiate(bouncer);			
			go.transform.position = this.transform.position;
			
			
			activeBouncerList.Add(go.GetComponent<Bouncer>());
			
			int randomPos = 0;
			
			int slotIndex = randomPos;
			// Retries random positions on the chosen side until it lands on a free slot.
			while(true)
			{
				randomPos = Random.Range(0,possiblePositions.Count);
				
				slotIndex = randomPos;
				if(!isSpawnPosLeft)
				{
					slotIndex += possiblePositions.Count;
				}
				
				if(!isPositionNotAvailable[slotIndex])
				{
					break;	
				}
			}
			Vector3 spawnPos = possiblePositions[randomPos].transform.position;
				if(!isSpawnPosLeft)
				{
					// Mirrors the position across x = 0 and flattens z to 0.
					spawnPos = new Vector3(-1f * spawnPos.x, spawnPos.y,0f);	
				}
			
			if(isGameSetUp)
			{
				go.transform.position = spawnPos;	
			}
			else
			{
				iTween.MoveTo(go, spawnPos, 1);
			}
			
			// Recorded so SpawnOnLeftSide can count sides by the sign of x.
			go.GetComponent<Bouncer>().spawnPosition = spawnPos;
			indexBouncerOnPositions.Add(slotIndex);
			isPositionNotAvailable[slotIndex] = true;
			
			
			numberOfBouncers++;
		}

        CheckAndChangeBouncerType();
	}

	bool SpawnOnLeftSide()
	{
		int rightSpawnCounter = 0;
		int leftSpawnCounter = 0;
		foreach(Bouncer b in activeBouncerList)
		{
			if(b.spawnPosition.x > 0)
				rightSpawnCounter++;
			else
				leftSpawnCounter++;
		}
		
		
		bool isSpawnLeft = false;
		// Ties go left, so the first bouncer spawns on the left.
		if(leftSpawnCounter <= rightSpawnCounter)
			isSpawnLeft = true;
		else
			isSpawnLeft = false;
		
		// A side that already holds five bouncers forces the other side.
		if(leftSpawnCounter == 5)
		{
			isSpawnLeft = false;	
		}
		else if(rightSpawnCounter == 5)
		{
			isSpawnLeft = true;	
		}
		
		return isSpawnLeft;
	}

    void CheckAndChangeBouncerType()
	{
		if(numberOfBouncers < maxNumberOfBouncers)
		{
            // Divisibility by 3 is tested first: a combo of 15 gives bonusScore2x, 10 gives
            // DoubleBubble and 7 changes nothing.
            if (BubbleManager.instance.PopCombo != 0)
            {
                if (BubbleManager.instance.PopCombo % 3 == 0)
                {
                    // Below the cap, the newest bouncer in the list takes the type.
                    activeBouncerList[activeBouncerList.Count - 1].ChangeBouncerType(Bouncer.BouncerType.bonusScore2x);
                }
                else if (BubbleManager.instance.PopCombo % 5 == 0)
                {
                    activeBouncerList[activeBouncerList.Count - 1].ChangeBouncerType(Bouncer.BouncerType.DoubleBubble);
                }
            }
		}
		else
		{
            Bouncer.BouncerType bType = Bouncer.BouncerType.Normal;
            if (BubbleManager.instance.PopCombo != 0)
            {
                if (BubbleManager.instance.PopCombo % 3 == 0)
                {
                    bType = Bouncer.BouncerType.bonusScore2x;
                }
                else if (BubbleManager.instance.PopCombo % 5 == 0)
                {
                    bType = Bouncer.BouncerType.DoubleBubble;
                }
            }
			
            if (bType != Bouncer.BouncerType.Normal)
			{
				// At the cap, the first Normal bouncer in list order is upgraded instead; nothing
				// changes if none is Normal.
				foreach(Bouncer b in activeBouncerList)
				{
                    if (b.bouncerType == Bouncer.BouncerType.Normal)
					{
                        b.ChangeBouncerType(bType);
						break;
					}
				}
			}
		}
	}
	
	public void withdrawBouncer()
	{
		// Removes up to two bouncers per call, stopping early once none remain.
		for(int i=0; i< 2; i++)
		{
			if(numberOfBouncers > 0)
			{
				int randomPos = 0;
				// Aims at an odd index and clamps it into range; with 6 bouncers, Range(1,3) gives
				// 1 or 2, so index 1 or 3.
				randomPos = Random.Range(1,numberOfBouncers/2)*2 - 1;
				randomPos = Mathf.Clamp(randomPos, 0, numberOfBouncers - 1);
				iTween.MoveTo(activeBouncerList[randomPos].gameObject, this.transform.position, 1);
				// The slot is freed before the list entries are removed, because its index is read
				// from indexBouncerOnPositions.
				isPositionNotAvailable[indexBouncerOnPositions[randomPos]] = false;
				// The collider is turned off so the bouncer stops colliding during its one-second
				// move back before it is destroyed.
				activeBouncerList[randomPos].collider.enabled = false;
				StartCoroutine(DestroyBouncer(activeBouncerList[randomPos].gameObject));
				activeBouncerList.RemoveAt(randomPos);
				indexBouncerOnPositions.RemoveAt(randomPos);
				
				numberOfBouncers--;
			}
		}
		
	}
	
	IEnumerator DestroyBouncer(GameObject bc)
	{
		yield return new WaitForSeconds(1);
		Destroy(bc);
	}
}
