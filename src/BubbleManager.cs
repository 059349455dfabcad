using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/// <summary>
/// The hexagonal grid of the level. Row 0 hangs from the ceiling; odd rows are shifted half a
/// bubble right and hold one slot less. The layout comes from the level's file: each row element
/// is a row of the grid.
/// </summary>
public class BubbleManager : MonoBehaviour
{
	public static BubbleManager instance;

	public float sphere_radius = 0.5f;
	public int columns = 9;
	public int rows = 13;
	public GameObject bubbleSpacePrefab;
	// One prefab per Bubble.BubbleType, in the enum's order (RandomBubble has none).
	public List<GameObject> bubblePrefabs = new List<GameObject>();
	public int popScore = 10;

	public bool IsItInfectedBubbleLevel { get; private set; }
	public int PopCombo { get; private set; }

	BubbleSpace[,] grid;
	static int[] bubbleTypeCount = new int[System.Enum.GetValues(typeof(Bubble.BubbleType)).Length];

	static readonly Bubble.BubbleType[] colors = {
		Bubble.BubbleType.Blue, Bubble.BubbleType.Green, Bubble.BubbleType.Red, Bubble.BubbleType.Purple, Bubble.BubbleType.Yellow
	};

	void Awake()
	{
		instance = this;
		bubbleTypeCount = new int[bubbleTypeCount.Length];
		BuildGrid();
		FillGridFromLevelFile();
	}

	public static void IncrementBubbleTypeCount(Bubble.BubbleType type)
	{
		bubbleTypeCount[(int)type]++;
	}

	public static void DecrementBubbleTypeCount(Bubble.BubbleType type)
	{
		bubbleTypeCount[(int)type]--;
	}

	void BuildGrid()
	{
		grid = new BubbleSpace[rows, columns];
		for(int r = 0; r < rows; r++)
		{
			for(int c = 0; c < RowLength(r); c++)
			{
				GameObject go = (GameObject)Instantiate(bubbleSpacePrefab);
				go.name = "BubbleSpace" + r + "_" + c;
				go.transform.parent = transform;
				go.transform.position = transform.position + new Vector3(sphere_radius * (2 * c + r % 2), -r * sphere_radius * Mathf.Sqrt(3f), 0);
				BubbleSpace space = go.GetComponent<BubbleSpace>();
				space.Initialize(sphere_radius, r * columns + c);
				grid[r, c] = space;
			}
		}
	}

	int RowLength(int r)
	{
		return r % 2 == 0 ? columns : columns - 1;
	}

	void FillGridFromLevelFile()
	{
		TextAsset file = (TextAsset)Resources.Load("levels/" + LevelManager.instance.currentLevel.sceneName, typeof(TextAsset));
		XmlDocument doc = new XmlDocument();
		doc.LoadXml(file.text);
		XmlNodeList rowNodes = doc.GetElementsByTagName("row");
		for(int r = 0; r < rowNodes.Count && r < rows; r++)
		{
			string line = rowNodes[r].InnerText.Trim();
			for(int c = 0; c < line.Length && c < RowLength(r); c++)
			{
				if(line[c] == '.')
					continue;
				Bubble.BubbleType type = TypeFromLetter(line[c]);
				if(type == Bubble.BubbleType.Infected)
					IsItInfectedBubbleLevel = true;
				grid[r, c].SetCurrentBubble(NewBubble(type, grid[r, c].transform.position));
			}
		}
	}

	static Bubble.BubbleType TypeFromLetter(char letter)
	{
		switch(letter)
		{
			case 'B': return Bubble.BubbleType.Blue;
			case 'G': return Bubble.BubbleType.Green;
			case 'R': return Bubble.BubbleType.Red;
			case 'P': return Bubble.BubbleType.Purple;
			case 'Y': return Bubble.BubbleType.Yellow;
			case 'S': return Bubble.BubbleType.Stone;
			case 'I': return Bubble.BubbleType.Infected;
			case 'X': return colors[Random.Range(0, colors.Length)];
		}
		throw new System.FormatException("Unknown bubble letter '" + letter + "' in level " + LevelManager.instance.currentLevel.sceneName);
	}

	/// <summary>
	/// A new bubble of the type; RandomBubble picks one of the colors still on the grid.
	/// </summary>
	public GameObject NewBubble(Bubble.BubbleType type, Vector3 position)
	{
		if(type == Bubble.BubbleType.RandomBubble)
			type = RandomColorOnGrid();
		GameObject go = (GameObject)Instantiate(bubblePrefabs[(int)type], position, Quaternion.identity);
		go.GetComponent<Bubble>().SetSize(sphere_radius);
		return go;
	}

	public Bubble.BubbleType RandomColorOnGrid()
	{
		List<Bubble.BubbleType> onGrid = new List<Bubble.BubbleType>();
		foreach(Bubble.BubbleType t in colors)
		{
			if(bubbleTypeCount[(int)t] > 0)
				onGrid.Add(t);
		}
		if(onGrid.Count == 0)
			return colors[Random.Range(0, colors.Length)];
		return onGrid[Random.Range(0, onGrid.Count)];
	}

	public bool IsColorOnGrid(Bubble.BubbleType type)
	{
		return bubbleTypeCount[(int)type] > 0;
	}

	public bool IsGridEmpty()
	{
		foreach(BubbleSpace s in grid)
		{
			if(s != null && !s.isEmpty)
				return false;
		}
		return true;
	}

	/// <summary>
	/// A shot bubble touched a static bubble or the ceiling: it takes the nearest free slot next
	/// to what it hit, then matches, loosens and infects, and the level checks its end.
	/// </summary>
	public void CollideBubble(GameObject hit, GameObject shot)
	{
		Bubble shotScript = shot.GetComponent<Bubble>();
		if(shotScript.bubbleState != Bubble.BubbleState.Shooting)
			return;

		List<BubbleSpace> candidates = new List<BubbleSpace>();
		Bubble hitBubble = hit.GetComponent<Bubble>();
		if(hitBubble != null && hitBubble.bubbleSpaceAssigned != null)
		{
			foreach(BubbleSpace n in Neighbors(hitBubble.bubbleSpaceAssigned))
			{
				if(n.isEmpty)
					candidates.Add(n);
			}
		}
		else
		{
			for(int c = 0; c < RowLength(0); c++)
			{
				if(grid[0, c].isEmpty)
					candidates.Add(grid[0, c]);
			}
		}
		if(candidates.Count == 0)
		{
			foreach(BubbleSpace s in grid)
			{
				if(s != null && s.isEmpty)
					candidates.Add(s);
			}
		}
		BubbleSpace slot = Nearest(candidates, shot.transform.position);
		slot.SetCurrentBubble(shot);

		Bubble.BubbleType type = shotScript.bubble_type;
		List<BubbleSpace> toPop = new List<BubbleSpace>();
		if(type == Bubble.BubbleType.Fire)
		{
			toPop.Add(slot);
			toPop.AddRange(Neighbors(slot));
		}
		else if(type == Bubble.BubbleType.Lightning)
		{
			toPop = LightningRow(slot);
		}
		else
		{
			toPop = MatchingGroup(slot);
		}
		toPop.RemoveAll(s => s.isEmpty);

		if(toPop.Count > 0)
		{
			PopCombo++;
			foreach(BubbleSpace s in toPop)
			{
				if(type == Bubble.BubbleType.Lightning && s != slot)
					s.currentBubbleScript.wasBubblePoppedFromLightning = true;
				s.PopBubble(popScore * PopCombo);
			}
			BouncerSpawner.instance.spawnBouncer();
		}
		else
		{
			PopCombo = 0;
			BouncerSpawner.instance.withdrawBouncer();
		}
		LoosenFloatingBubbles();

		if(type == Bubble.BubbleType.Rainbow)
			PlayerStatsManager.instance.SubtractRainbowBubble();
		else if(type == Bubble.BubbleType.Fire)
			PlayerStatsManager.instance.SubtractFireBubble();
		else if(type == Bubble.BubbleType.Lightning)
			PlayerStatsManager.instance.SubtractLightningBubble();

		if(IsItInfectedBubbleLevel)
			SpreadInfection();

		CurrentLevelManager.Instance.ShotLanded();
	}

	static BubbleSpace Nearest(List<BubbleSpace> spaces, Vector3 position)
	{
		BubbleSpace best = null;
		float bestDistance = float.MaxValue;
		foreach(BubbleSpace s in spaces)
		{
			float d = (s.transform.position - position).sqrMagnitude;
			if(d < bestDistance)
			{
				bestDistance = d;
				best = s;
			}
		}
		return best;
	}

	List<BubbleSpace> Neighbors(BubbleSpace space)
	{
		int r = space.indexOnGrid / columns;
		int c = space.indexOnGrid % columns;
		// Odd rows sit half a slot right, so their diagonal neighbours are c and c+1; even rows' are c-1 and c.
		int shift = r % 2;
		int[,] offsets = { {0, -1}, {0, 1}, {-1, shift - 1}, {-1, shift}, {1, shift - 1}, {1, shift} };
		List<BubbleSpace> result = new List<BubbleSpace>();
		for(int i = 0; i < 6; i++)
		{
			int nr = r + offsets[i, 0];
			int nc = c + offsets[i, 1];
			if(nr >= 0 && nr < rows && nc >= 0 && nc < RowLength(nr))
				result.Add(grid[nr, nc]);
		}
		return result;
	}

	static bool IsColor(Bubble.BubbleType type)
	{
		return System.Array.IndexOf(colors, type) >= 0;
	}

	/// <summary>
	/// The bubbles of the shot's colour touching it through one another, rainbows matching any
	/// colour; three or more pop. A rainbow shot tries every colour next to it. Stone and infected
	/// bubbles never match.
	/// </summary>
	List<BubbleSpace> MatchingGroup(BubbleSpace start)
	{
		List<Bubble.BubbleType> tryColors = new List<Bubble.BubbleType>();
		Bubble.BubbleType type = start.currentBubbleScript.bubble_type;
		if(IsColor(type))
		{
			tryColors.Add(type);
		}
		else if(type == Bubble.BubbleType.Rainbow)
		{
			foreach(BubbleSpace n in Neighbors(start))
			{
				if(!n.isEmpty && IsColor(n.currentBubbleScript.bubble_type) && !tryColors.Contains(n.currentBubbleScript.bubble_type))
					tryColors.Add(n.currentBubbleScript.bubble_type);
			}
		}

		List<BubbleSpace> result = new List<BubbleSpace>();
		foreach(Bubble.BubbleType color in tryColors)
		{
			List<BubbleSpace> group = new List<BubbleSpace>{ start };
			for(int i = 0; i < group.Count; i++)
			{
				foreach(BubbleSpace n in Neighbors(group[i]))
				{
					if(!n.isEmpty && !group.Contains(n) &&
					   (n.currentBubbleScript.bubble_type == color || n.currentBubbleScript.bubble_type == Bubble.BubbleType.Rainbow))
						group.Add(n);
				}
			}
			if(group.Count >= 3)
			{
				foreach(BubbleSpace s in group)
				{
					if(!result.Contains(s))
						result.Add(s);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// The lightning bubble and the bubbles of its row nearest to it, up to eight in all.
	/// </summary>
	List<BubbleSpace> LightningRow(BubbleSpace start)
	{
		int r = start.indexOnGrid / columns;
		int c = start.indexOnGrid % columns;
		List<BubbleSpace> row = new List<BubbleSpace>();
		for(int i = 0; i < RowLength(r); i++)
		{
			if(!grid[r, i].isEmpty)
				row.Add(grid[r, i]);
		}
		row.Sort((a, b) => Mathf.Abs(a.indexOnGrid % columns - c).CompareTo(Mathf.Abs(b.indexOnGrid % columns - c)));
		if(row.Count > 8)
			row.RemoveRange(8, row.Count - 8);
		return row;
	}

	/// <summary>
	/// Bubbles no longer hanging from the top row through one another fall.
	/// </summary>
	void LoosenFloatingBubbles()
	{
		List<BubbleSpace> attached = new List<BubbleSpace>();
		for(int c = 0; c < RowLength(0); c++)
		{
			if(!grid[0, c].isEmpty)
				attached.Add(grid[0, c]);
		}
		for(int i = 0; i < attached.Count; i++)
		{
			foreach(BubbleSpace n in Neighbors(attached[i]))
			{
				if(!n.isEmpty && !attached.Contains(n))
					attached.Add(n);
			}
		}
		foreach(BubbleSpace s in grid)
		{
			if(s != null && !s.isEmpty && !attached.Contains(s))
				s.LoosenBubble();
		}
	}

	/// <summary>
	/// One infected bubble infects one colour bubble next to it.
	/// </summary>
	void SpreadInfection()
	{
		List<Bubble> targets = new List<Bubble>();
		foreach(BubbleSpace s in grid)
		{
			if(s == null || s.isEmpty || s.currentBubbleScript.bubble_type != Bubble.BubbleType.Infected)
				continue;
			foreach(BubbleSpace n in Neighbors(s))
			{
				if(!n.isEmpty && IsColor(n.currentBubbleScript.bubble_type) && !targets.Contains(n.currentBubbleScript))
					targets.Add(n.currentBubbleScript);
			}
		}
		if(targets.Count == 0)
			return;
		Bubble target = targets[Random.Range(0, targets.Count)];
		DecrementBubbleTypeCount(target.bubble_type);
		target.InfectBubble();
		IncrementBubbleTypeCount(target.bubble_type);
	}

	/// <summary>
	/// Heals every bubble the infection reached; the level's own infected bubbles stay. Uses one
	/// antidote when something was healed.
	/// </summary>
	public void ApplyAntidote()
	{
		if(!IsItInfectedBubbleLevel || CurrentLevelManager.Instance.hasGameEnded)
			return;
		bool healed = false;
		foreach(BubbleSpace s in grid)
		{
			if(s == null || s.isEmpty)
				continue;
			Bubble b = s.currentBubbleScript;
			if(b.bubble_type == Bubble.BubbleType.Infected && b.originalBubbleType != Bubble.BubbleType.Infected)
			{
				DecrementBubbleTypeCount(b.bubble_type);
				b.DisinfectBubble();
				IncrementBubbleTypeCount(b.bubble_type);
				healed = true;
			}
		}
		if(healed)
		{
			SoundManager.PlaySFX("Success");
			PlayerStatsManager.instance.SubtractAntidote();
		}
	}

	/// <summary>
	/// The hammer pops the bubble of one slot; whatever hung from it falls.
	/// </summary>
	public void HammerPopBubble(BubbleSpace space)
	{
		if(space == null || space.isEmpty)
			return;
		space.PopBubble(popScore);
		LoosenFloatingBubbles();
		CurrentLevelManager.Instance.GridChangedWithoutShot();
	}
}
