// The player's input, typed: each command does what a touch, a key or a wait would do, then lets frames run.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using DranoNex.ScreenshotCreator;

public static class Commands
{
	public const float settle = 1f;
	public const string help = "click <object> [message] | aim <x> <y> | shoot <x> <y> | wait <seconds> | key escape | load <scene> | show | screenshot <file> [w h] | quit";

	public static string Execute(string line)
	{
		string[] a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0 || a[0].StartsWith("#"))
			return "";
		try
		{
			switch (a[0])
			{
			case "click": return a.Length < 2 ? help : Click(a[1], a.Length > 2 ? a[2] : null);
			case "aim":
			case "shoot":
				// The aim follows a held press from its third frame on; a shot is that press released.
				Host.mouse = Pos(a);
				Host.SetMouseButton(0, true);
				for (int i = 0; i < 3; i++)
					Host.Frame();
				if (a[0] == "shoot")
				{
					Host.SetMouseButton(0, false);
					Host.Run(settle);
				}
				return "";
			case "wait": Host.Run(Num(a, 1, settle)); return "";
			case "key":
				if (a.Length < 2 || a[1] != "escape")
					return "keys: escape";
				Host.PressKey(KeyCode.Escape);
				Host.Run(settle);
				return Host.quitRequested ? "bye" : "";
			case "load":
				if (a.Length < 2)
					return help;
				Application.LoadLevel(a[1]);
				Host.Run(settle);
				return "";
			case "show": return Show();
			case "screenshot": return a.Length < 2 ? help : Screenshot(a[1], (int)Num(a, 2, Screen.width), (int)Num(a, 3, Screen.height));
			case "quit":
				Application.Quit();
				return "bye";
			default: return help;
			}
		}
		catch (FormatException)
		{
			return help;
		}
	}

	static Vector3 Pos(string[] a)
	{
		return new Vector3(Num(a, 1, 0), Num(a, 2, 0), 0);
	}

	static float Num(string[] a, int i, float otherwise)
	{
		return a.Length > i ? float.Parse(a[i], CultureInfo.InvariantCulture) : otherwise;
	}

	static string Bare(string name)
	{
		return name.EndsWith("(Clone)") ? name.Substring(0, name.Length - 7) : name;
	}

	// An active object by name; "A/B" asks for a B whose parent is an A. What a tap can reach wins, a menu's over the rest.
	public static GameObject Find(string path)
	{
		string[] parts = path.Split('/');
		GameObject best = null;
		int bestScore = -1;
		foreach (GameObject go in Host.Objects)
		{
			if (!go.activeInHierarchy)
				continue;
			Transform t = go.transform;
			int i = parts.Length - 1;
			while (i >= 0 && t != null && Bare(t.name) == parts[i])
			{
				t = t.parent;
				i--;
			}
			if (i >= 0)
				continue;
			int score = (Unreachable(go) == null ? 2 : 0) + (InMenu(go.transform) ? 1 : 0);
			if (score > bestScore)
			{
				best = go;
				bestScore = score;
			}
		}
		return best;
	}

	static bool InMenu(Transform t)
	{
		for (; t != null; t = t.parent)
			if (t.GetComponent<MenuVisualAnimation>() != null)
				return true;
		return false;
	}

	// A tap reaches only what is on the screen and, while GUIManager shows menus, what lies on its front layer: a menu's background
	// takes every tap behind it.
	static string Unreachable(GameObject go)
	{
		if (!InView(go.transform))
			return "off the screen";
		GUIManager gui = GUIManager.instance;
		if (gui == null || !gui.IsShowingMenu())
			return null;
		int layer = (int)typeof(GUIManager).GetField("layerShowing", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gui);
		List<List<GameObject>> layers = (List<List<GameObject>>)typeof(GUIManager).GetField("menuLayersList", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gui);
		for (Transform t = go.transform; t != null; t = t.parent)
			if (layers[layer - 1].Contains(t.gameObject))
				return null;
		return "behind the menu in front";
	}

	// What a tk2d button does on a tap: it sends its message (the one given, else its own) to its object, with itself (its
	// tk2dUIItem) as the argument; the click block stops it.
	static string Click(string path, string message)
	{
		GameObject go = Find(path);
		if (go == null)
			return "no active object " + path;
		string unreachable = Unreachable(go);
		if (unreachable != null)
			return path + ": " + unreachable;
		if (GameManager.instance != null && GameManager.instance.clickBlock != null && GameManager.instance.clickBlock.activeInHierarchy)
			return "blocked: wait for the click block to lift";
		tk2dUIItem item = go.GetComponent<tk2dUIItem>();
		if (item != null)
			go.SendMessage(message ?? item.SendMessageOnClickMethodName, item, SendMessageOptions.DontRequireReceiver);
		else
			go.SendMessage(message ?? "OnClick", SendMessageOptions.DontRequireReceiver);
		Host.Run(settle);
		return "";
	}

	static string Screenshot(string file, int width, int height)
	{
		ScreenshotManager manager = UnityEngine.Object.FindObjectOfType<ScreenshotManager>();
		if (manager == null)
			manager = new GameObject("ScreenshotManager").AddComponent<ScreenshotManager>();
		string path = manager.TakeScreenshot(file, width, height);
		return path == "" ? "no camera: no screenshot" : path;
	}

	// The screen in words: the scene, the grid and the launcher, each active menu or object with texts, the levels and doors, the
	// loose buttons.
	public static string Show()
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("[" + Application.loadedLevelName + (Application.loadedLevelName == "Main" ? (CameraController.isOnMap ? " map" : " title") : "") + "]");
		if (BubbleManager.instance != null && Shooter.instance != null)
			sb.Append(Grid());
		List<string> levels = new List<string>();
		List<string> loose = new List<string>();
		foreach (GameObject go in Host.Objects.ToList())
		{
			if (go.transform.parent == null && go.activeInHierarchy)
				Group(go, sb, levels, loose);
		}
		if (levels.Count > 0)
			sb.Append("\nlevels: " + string.Join(" ", levels));
		foreach (LevelUnlockChapter door in UnityEngine.Object.FindObjectsOfType<LevelUnlockChapter>())
		{
			if (InView(door.transform))
				sb.Append("\ndoor after level " + door.levelNumber + ": " + (door.doorOpened.gameObject.activeSelf ? "open" : door.doorLocked.color == Color.white ? "lit" : "locked"));
		}
		if (loose.Count > 0)
			sb.Append("\nbuttons: " + string.Join(" ", loose));
		return sb.ToString();
	}

	static void Group(GameObject root, StringBuilder sb, List<string> levels, List<string> loose)
	{
		List<string> texts = new List<string>();
		List<string> buttons = new List<string>();
		Collect(root.transform, root, sb, levels, loose, texts, buttons);
		if (texts.Count == 0 && root.GetComponent<MenuVisualAnimation>() == null)
		{
			loose.AddRange(buttons);
			return;
		}
		sb.Append("\n" + Bare(root.name) + ":");
		foreach (string t in texts)
			sb.Append(" \"" + t + "\"");
		IEnumerable<GameObject> stars = root.GetComponent<LevelPlayMenu>() != null ? root.GetComponent<LevelPlayMenu>().starsFilled
			: root.GetComponent<EndLevelScoreMenu>() != null ? root.GetComponent<EndLevelScoreMenu>().starsFilled : null;
		if (stars != null)
			sb.Append(" stars: " + stars.Count(s => s.activeSelf));
		if (buttons.Count > 0)
			sb.Append(" [" + string.Join(" ", buttons) + "]");
	}

	static void Collect(Transform t, GameObject root, StringBuilder sb, List<string> levels, List<string> loose, List<string> texts, List<string> buttons)
	{
		GameObject go = t.gameObject;
		if (!go.activeSelf)
			return;
		if (go != root && (go.GetComponent<MenuVisualAnimation>() != null || t.parent.GetComponent<Camera>() != null))
		{
			Group(go, sb, levels, loose);
			return;
		}
		bool seen = InView(t);
		LevelOnMap level = go.GetComponent<LevelOnMap>();
		if (level != null && seen)
		{
			int stars = level.stars == null ? 0 : level.stars.Count(s => s != null && s.activeSelf);
			levels.Add(level.levelNumberText != null && level.levelNumberText.text == "" ? level.levelNumber + "(locked)" : level.levelNumber + new string('*', stars));
			return;
		}
		tk2dTextMesh text = go.GetComponent<tk2dTextMesh>();
		if (seen && text != null && !string.IsNullOrEmpty(text.text))
			texts.Add(text.text.Replace("\n", " "));
		if (seen && (go.GetComponent<tk2dUIItem>() != null || go.GetComponent<PressButton>() != null))
			buttons.Add(Bare(go.name));
		for (int i = 0; i < t.childCount; i++)
			Collect(t.GetChild(i), root, sb, levels, loose, texts, buttons);
	}

	// The grid from the top, a line for each row in the level file's letters (F bomb, W rainbow, L lightning, . empty), the launcher's
	// bubbles, current first, and the stars lit on the score bar.
	static string Grid()
	{
		BubbleManager grid = BubbleManager.instance;
		char[][] rows = new char[grid.rows][];
		for (int r = 0; r < grid.rows; r++)
			rows[r] = new string('.', r % 2 == 0 ? grid.columns : grid.columns - 1).ToCharArray();
		int used = 0;
		foreach (BubbleSpace space in UnityEngine.Object.FindObjectsOfType<BubbleSpace>())
		{
			if (space.isEmpty || space.currentBubbleScript == null)
				continue;
			rows[space.indexOnGrid / grid.columns][space.indexOnGrid % grid.columns] = Letter(space.currentBubbleScript);
			used = Math.Max(used, space.indexOnGrid / grid.columns + 1);
		}
		StringBuilder sb = new StringBuilder("\ngrid:");
		for (int r = 0; r < used; r++)
			sb.Append("\n" + new string(rows[r]));
		List<string> loaded = new List<string>();
		foreach (Bubble b in new[] { Shooter.instance.GetCurrentBubble(), Shooter.instance.nextBubblePosition.GetComponentInChildren<Bubble>(),
			Shooter.instance.thirdBubblePosition.GetComponentInChildren<Bubble>() })
		{
			if (b != null)
				loaded.Add(Letter(b).ToString());
		}
		sb.Append("\nshooter: " + string.Join(" ", loaded));
		sb.Append("\nscore bar stars: " + Host.Objects.Count(g => g.activeInHierarchy && Bare(g.name) == "StarFilled"));
		return sb.ToString();
	}

	static char Letter(Bubble bubble)
	{
		return "BGRPYSFWXLI"[(int)bubble.bubble_type];
	}

	// On screen: within the main camera's view (plus half a unit).
	static bool InView(Transform t)
	{
		Camera camera = Camera.main;
		if (camera == null)
			return true;
		Vector3 d = t.position - camera.transform.position;
		float h = camera.orthographicSize + 0.5f, w = camera.orthographicSize * Screen.width / Screen.height + 0.5f;
		return Math.Abs(d.x) <= w && Math.Abs(d.y) <= h;
	}
}
