// The "Gameplay" scene as the Unity editor would hold it: the grid, the launcher with its aim, scarabs, score bar, bins, walls, power-ups and HUD.
using UnityEngine;
using DranoNex.ScreenshotCreator;

/// <summary>
/// Builds the gameplay scene's objects in code: a camera, a text pool, the background, the level
/// manager, wall and ceiling colliders, the bubble grid manager with a prefab per bubble type, the
/// launcher with its aim dots and switch button, the scarab spawner, the score bar, the scoring
/// bins, the power-up buttons and a HUD. Templates become prefabs through Host.MakePrefab and are
/// handed to the components that spawn them. MainScene's Make, Text and Button helpers place each
/// child at a local x, y. The grid origin and the bins follow from the shared wall, ceiling and
/// radius constants.
/// </summary>
public static class GameplayScene
{
	// World layout (camera ortho size 8 at the origin): walls' inner faces at x = +-4.5, ceiling at y = 7.
	public const float shooterY = -5.5f, ceilingY = 7f, wallX = 4.5f, radius = 0.5f;

	/// <summary>
	/// Each object comes from new GameObject, so it lands in whatever scene is active when this
	/// runs; the only references kept are those wired into components.
	/// </summary>
	public static void Build()
	{
		// The camera matches the Main scene's camera, with ortho size 8 at z = -10 and its own
		// ScreenshotManager; the HUD texts below are parented to it.
		Transform camera = MainScene.MakeCamera().transform;

		PoolingSystem pool = MainScene.Make<PoolingSystem>(null, "PoolingSystem");
		GameObject popText = new GameObject("PopText");
		popText.AddComponent<tk2dTextMesh>();
		popText.AddComponent<PopText>();
		pool.prefabs.Add(Host.MakePrefab(popText));

		tk2dSprite background = MainScene.Make<tk2dSprite>(null, "Background");
		// At z = 5 the background lies behind everything at z = 0 as seen from the camera at z =
		// -10.
		background.transform.position = new Vector3(0, 0, 5);
		background.gameObject.AddComponent<BackgroundChanger>();

		// Before the spawner and the score bar, whose Awake reads it.
		CurrentLevelManager level = MainScene.Make<CurrentLevelManager>(null, "CurrentLevelManager");
		level.popScoreTextPrefab = popText;
		level.background = background;
		level.shotsLeftText = MainScene.Text(camera, "ShotsLeft", "", 1.5f, -7f);

		// A wall 1 wide, centred at ±(wallX + 0.5) = ±5, has its inner face at ±4.5; the ceiling,
		// centred at y 7.5 and 1 tall, has its lower face at y 7 and spans the 9 units between the
		// walls.
		Box("WallLeft", "Wall", new Vector3(-wallX - 0.5f, 0), new Vector3(1, 20, 2));
		Box("WallRight", "Wall", new Vector3(wallX + 0.5f, 0), new Vector3(1, 20, 2));
		Box("Ceiling", "Ceiling", new Vector3(0, ceilingY + 0.5f), new Vector3(2 * wallX, 1, 2));

		GameObject manager = new GameObject("BubbleManager");
		// (-4.5 + 0.5, 7 - 0.5) = (-4, 6.5) is the centre of a bubble that touches both the left
		// wall and the ceiling.
		manager.transform.position = new Vector3(-wallX + radius, ceilingY - radius, 0);
		BubbleManager bm = manager.AddComponent<BubbleManager>();
		bm.sphere_radius = radius;
		GameObject space = new GameObject("BubbleSpace");
		space.AddComponent<SphereCollider>().isTrigger = true;
		space.AddComponent<BubbleSpace>();
		bm.bubbleSpacePrefab = Host.MakePrefab(space);
		// Entry i becomes the prefab for (BubbleType)i, so this order must follow the enum; the
		// null entry adds a null prefab and keeps every later index aligned.
		string[] sprites = { "bubbleBlue", "bubbleGreen", "bubbleRed", "bubblePurple", "bubbleYellow", "bubbleStone",
			"bombbubble", "rainbow", null, "bubbleLightining", "bubbleInfected" };
		for (int i = 0; i < sprites.Length; i++)
			bm.bubblePrefabs.Add(sprites[i] == null ? null : BubblePrefab((Bubble.BubbleType)i, sprites[i]));

		GameObject shooterGo = new GameObject("Shooter");
		shooterGo.transform.position = new Vector3(0, shooterY, 0);
		Shooter shooter = shooterGo.AddComponent<Shooter>();
		shooter.nextBubblePosition = MainScene.Make<Transform>(shooterGo.transform, "NextBubble", -1.3f, -0.6f).gameObject;
		shooter.thirdBubblePosition = MainScene.Make<Transform>(shooterGo.transform, "ThirdBubble", -2.3f, -0.8f).gameObject;
		BubbleAim aim = shooterGo.AddComponent<BubbleAim>();
		GameObject dot = new GameObject("AimDot");
		dot.AddComponent<AimDot>().dotSprite = MainScene.Make<tk2dSprite>(dot.transform, "DotSprite");
		aim.aimDot = Host.MakePrefab(dot);
		aim.dotDistance = 0.6f;
		aim.numberOfDots = 15;
		// The switch button sits at (-1.3, -6.1), the NextBubble spot's world position under a
		// shooter at (0, -5.5), and sends SwitchBubbles to the shooter.
		MainScene.Button(null, "SwitchButton", shooterGo, "SwitchBubbles", -1.3f, shooterY - 0.6f).GetComponent<BoxCollider>().size = new Vector3(1, 1, 1);

		BouncerSpawner spawner = MainScene.Make<BouncerSpawner>(null, "BouncerSpawner", 0, -8.5f);
		GameObject bouncer = new GameObject("Scarab");
		bouncer.layer = LayerMask.NameToLayer("Bouncer");
		bouncer.AddComponent<SphereCollider>().radius = 0.4f;
		bouncer.AddComponent<Bouncer>().stillSprite = MainScene.Make<tk2dSprite>(bouncer.transform, "ScarabSprite");
		spawner.bouncer = Host.MakePrefab(bouncer);
		spawner.bouncerSpawnLimits = MainScene.Make<BoxCollider>(spawner.transform, "SpawnLimits");
		float[,] spots = { { -3.9f, -4.3f }, { -2.9f, -4.8f }, { -3.9f, -5.4f }, { -2.6f, -5.9f }, { -3.6f, -6.4f }, { -2.2f, -6.8f } };
		for (int i = 0; i < spots.GetLength(0); i++)
			spawner.possiblePositions.Add(MainScene.Make<Transform>(spawner.transform, "ScarabSpot" + (i + 1)).gameObject);
		// Spots are set by world position, not local, so the spawner's own (0, -8.5) does not
		// shift them; spot 1 lands at (-3.9, -4.3).
		for (int i = 0; i < spots.GetLength(0); i++)
			spawner.possiblePositions[i].transform.position = new Vector3(spots[i, 0], spots[i, 1], 0);

		ScoreBar bar = MainScene.Make<ScoreBar>(null, "ScoreBar", -wallX - 0.4f, 0);
		bar.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.4f, 6, 1);
		bar.scoreBarFilling = MainScene.Make<tk2dClippedSprite>(bar.transform, "Filling");
		bar.scoreString = MainScene.Text(camera, "Score", "", -1.5f, -7f);
		bar.starEmpty = Host.MakePrefab(MainScene.Make<tk2dSprite>(null, "StarEmpty").gameObject);
		// The filled star keeps the name StarFilled, which Commands.Grid counts among active
		// objects.
		bar.startFilled = Host.MakePrefab(MainScene.Make<tk2dSprite>(null, "StarFilled").gameObject);

		// Bins below the screen catch every falling bubble, each its own: the middle one stands higher than the wide side ones, so a
		// bubble over a seam meets it alone. Each bin's score shows at the screen's foot, over its bin.
		Bin("Bin500", ContainerScore.ContainerType.score500, -10.75f, 18.5f, -9.6f, -3f);
		// Side bins 18.5 wide, centred at ±10.75, reach from ±1.5 out to ±20, meeting the 3-wide
		// middle bin's edges; each label at local (scoreX - x, -7.4 - y) lands at world (scoreX,
		// -7.4), e.g. (7.75, 2.2) under Bin500.
		Bin("Bin1000", ContainerScore.ContainerType.score1000, 0, 3f, -8.6f, 0);
		Bin("Bin100", ContainerScore.ContainerType.score100, 10.75f, 18.5f, -9.6f, 3f);

		string[] powerUps = { "Rainbow", "Fire", "Lightning", "PreciseAim", "Hammer", "Antidote", "ThreeBubblesSwitch" };
		for (int i = 0; i < powerUps.Length; i++)
		{
			// Buttons stack on the camera 1.1 apart from y 4.5, so the seventh sits at 4.5 - 6.6 =
			// -2.1; (PowerUpType)i ties the array order to the enum's.
			GameObject b = MainScene.Button(camera, "Powerup" + powerUps[i], null, "BuyOrUsePowerUp", 0, 4.5f - i * 1.1f);
			b.layer = LayerMask.NameToLayer("GUI");
			PowerupButton pb = b.AddComponent<PowerupButton>();
			pb.powerUpType = (PowerupButton.PowerUpType)i;
			pb.quantityString = MainScene.Text(b.transform, "Quantity", "+", 0.3f, -0.3f);
			if (pb.powerUpType == PowerupButton.PowerUpType.Hammer)
			{
				HammerPowerUp hammer = b.AddComponent<HammerPowerUp>();
				GameObject h = new GameObject("Hammer");
				h.transform.position = new Vector3(0, 0, -2);
				h.AddComponent<Animation>();
				hammer.hammerPrefab = Host.MakePrefab(h);
				hammer.anchorOffset = new Vector3(0.3f, 0.3f, 0);
			}
		}

		GameObject coins = MainScene.Button(camera, "Coins", null, "OpenBuyCurrencyMenu", 2.5f, 7.3f);
		coins.AddComponent<CurrencyHUD>().amountString = MainScene.Text(coins.transform, "Amount", "");
		MainScene.MakeMenuButton(camera);
	}

	/// <summary>
	/// A static collider on a named layer, with no Rigidbody.
	/// </summary>
	static void Box(string name, string layer, Vector3 position, Vector3 size)
	{
		GameObject go = new GameObject(name);
		go.layer = LayerMask.NameToLayer(layer);
		go.transform.position = position;
		go.AddComponent<BoxCollider>().size = size;
	}

	static void Bin(string name, ContainerScore.ContainerType type, float x, float width, float y, float scoreX)
	{
		GameObject go = new GameObject(name);
		go.transform.position = new Vector3(x, y, 0);
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(width, 0.6f, 4);
		box.isTrigger = true;
		ContainerScore bin = go.AddComponent<ContainerScore>();
		bin.containerType = type;
		bin.scoreString = MainScene.Text(go.transform, "BinScore", "", scoreX - x, -7.4f - y);
	}

	/// <summary>
	/// A kinematic Rigidbody lets the trigger sphere raise trigger events while only scripts move
	/// the bubble.
	/// </summary>
	static GameObject BubblePrefab(Bubble.BubbleType type, string spriteName)
	{
		GameObject go = new GameObject("Bubble" + type);
		tk2dSprite sprite = MainScene.Make<tk2dSprite>(go.transform, "Sprite");
		sprite.SetSprite(spriteName);
		SphereCollider collider = go.AddComponent<SphereCollider>();
		collider.radius = 1;
		collider.isTrigger = true;
		go.AddComponent<Rigidbody>().isKinematic = true;
		Bubble bubble = go.AddComponent<Bubble>();
		bubble.sprite = sprite;
		bubble.bubble_type = type;
		return Host.MakePrefab(go);
	}
}
