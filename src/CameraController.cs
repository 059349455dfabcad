using UnityEngine;

/// <summary>
/// The Main scene's camera: the title screen (where the scene puts the camera) or the level map,
/// which a drag scrolls within its bounds. Sits on the main camera.
/// </summary>
public class CameraController : MonoBehaviour
{
	public static CameraController instance;
	public static bool isOnMap;

	// The camera's x/y limits on the map, in world units.
	public Vector2 mapMinPosition;
	public Vector2 mapMaxPosition;

	Camera cam;
	Vector3 mainScreenPosition;
	Vector3 dragStartMouse;
	Vector3 dragStartCamera;

	void Awake()
	{
		instance = this;
		cam = GetComponent<Camera>();
		if( cam == null )
			cam = Camera.main;
		mainScreenPosition = cam.transform.position;
	}

	/// <summary>
	/// Main opens on the title at the game's start; loaded again after the map was left for a level
	/// or a story, it opens on the map where the player left it.
	/// </summary>
	void Start()
	{
		if( isOnMap )
			SetCameraToGameMap();
		else
			SetCameraToMainScreen();
	}

	/// <summary>
	/// Puts an item's x at the screen's left edge plus offset (world units), whatever the aspect.
	/// </summary>
	public static void PlaceItemWithOffsetOfLeftLimitOfScreen(GameObject item, float offset)
	{
		if( item == null || Camera.main == null )
			return;

		float left = Camera.main.ViewportToWorldPoint(Vector3.zero).x;
		Vector3 p = item.transform.position;
		item.transform.position = new Vector3(left + offset, p.y, p.z);
	}

	/// <summary>
	/// The map shows where it was left, or, the first time, on the player's avatar.
	/// </summary>
	public void SetCameraToGameMap()
	{
		isOnMap = true;

		Vector3 position = GameManager.lastCameraOnMapPosition;
		if( position == Vector3.zero && UsersOnMapManager.instance != null && UsersOnMapManager.instance.playerOnMap != null )
		{
			UsersOnMapManager.instance.RepositionUserOnMap();
			position = UsersOnMapManager.instance.playerOnMap.transform.position;
		}
		PlaceCameraOnMap(position);

		GUIManager.instance.ShowHUD();
		GUIManager.instance.EnableInboxOpenButton();
		ResetMenuButton();

		GameManager.instance.OpenFriendsInteractionsMenuOnMap();
	}

	public void SetCameraToMainScreen()
	{
		if( isOnMap )
			GameManager.lastCameraOnMapPosition = cam.transform.position;

		isOnMap = false;
		cam.transform.position = mainScreenPosition;

		GUIManager.instance.CloseAllLayersAndClearList();
		GUIManager.instance.HideHUD();
		ResetMenuButton();
	}

	/// <summary>
	/// Called when a press starts: the drag is measured from here.
	/// </summary>
	public void SetupToMoveCameraOnMap()
	{
		dragStartMouse = Input.mousePosition;
		dragStartCamera = cam.transform.position;
	}

	/// <summary>
	/// While the press lasts the map follows the finger, so the camera moves the other way.
	/// </summary>
	public void MoveCameraOnMap()
	{
		if( !isOnMap )
			return;

		float worldUnitsPerPixel = 2f * cam.orthographicSize / Screen.height;
		Vector3 drag = (Input.mousePosition - dragStartMouse) * worldUnitsPerPixel;
		PlaceCameraOnMap(dragStartCamera - drag);
	}

	void PlaceCameraOnMap(Vector3 position)
	{
		float x = Mathf.Clamp(position.x, mapMinPosition.x, mapMaxPosition.x);
		float y = Mathf.Clamp(position.y, mapMinPosition.y, mapMaxPosition.y);
		cam.transform.position = new Vector3(x, y, cam.transform.position.z);
		GameManager.lastCameraOnMapPosition = cam.transform.position;
	}

	// The menu button's sub-buttons depend on isOnMap.
	void ResetMenuButton()
	{
		MenuButton menuButton = (MenuButton)FindObjectOfType(typeof(MenuButton));
		if( menuButton != null )
			menuButton.ResetMenu();
	}
}
