/*
 * Keeps one persistent input handler that sorts each left-button press into a press on a tk2d GUI
 * item or a press on gameplay, and passes gameplay drags to the physics step. Update reads the
 * button every frame and stores the result in inputState. It switches tk2dUIManager input on only
 * while a press counts as GUI. While a gameplay press is held it sets runGameplayOnFixedUpdate.
 * FixedUpdate consumes that flag, calling BubbleAim in the Gameplay or LevelBuilder scenes and
 * CameraController map movement in other scenes, then clears it.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
	public enum InputState
	{
		isNotClicking,
		isClickingOnGUI,
		isClikingOnGameplay
	};

	private int layerGUI;
	public static InputManager instance;
	public InputState inputState;
	bool runGameplayOnFixedUpdate;

	bool isOnGameplay = true;

	void Awake()
	{
		// Only the first instance survives and persists across scene loads; later copies destroy
		// themselves, so the static instance stays one object.
		if( instance == null )
		{
			instance = this;

			Screen.showCursor = true;

			layerGUI = LayerMask.NameToLayer( "GUI" );

			DontDestroyOnLoad(gameObject);
			// Called directly so the press state is reset for the scene already open at start-up.
			OnLevelWasLoaded(Application.loadedLevel);

			isOnGameplay = true;
		}
		else
		{
			Destroy(gameObject);
		}
	}


	void OnLevelWasLoaded( int level )
	{
		inputState = InputState.isNotClicking;
	}

	void Update()
	{
		// Escape quits only when a camera controller exists, it is not in map mode and no menu is
		// showing.
		if( Input.GetKeyDown(KeyCode.Escape) && CameraController.instance != null && !CameraController.isOnMap && !GUIManager.instance.IsShowingMenu() )
		{
			Application.Quit();
		}

		GetMobileInput();
	}


	private void GetMobileInput()
	{
		if (Input.GetMouseButtonDown (0))
		{
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

			// A new press is first treated as gameplay, with tk2d input off; the raycast below
			// switches it back to GUI if it hits a collider carrying a tk2dUIItem.
			if( isOnGameplay )
			{
				inputState = InputState.isClikingOnGameplay;
				tk2dUIManager.Instance.InputEnabled = false;

				if( CameraController.instance != null )
				{
					CameraController.instance.SetupToMoveCameraOnMap();
				}
			}

			RaycastHit hit;
			
			if(Physics.Raycast(ray, out hit))
			{
					tk2dUIItem clickedItem = hit.collider.gameObject.GetComponent<tk2dUIItem>();
					
					if(clickedItem != null) //was clicking on a GUI element
					{
						hit.collider.gameObject.SendMessage("OnHover", SendMessageOptions.DontRequireReceiver);
						inputState = InputState.isClickingOnGUI;
						tk2dUIManager.Instance.InputEnabled = true;
					}
			}
		}
		else if( Input.GetMouseButton( 0 ) )
		{
			// While the button is held, a GUI press whose ray hits a collider without a tk2dUIItem
			// becomes a gameplay press for the rest of the hold.
			if( inputState == InputState.isClickingOnGUI )
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				
				RaycastHit hit;
				
				if(Physics.Raycast(ray, out hit))
				{
						tk2dUIItem clickedItem = hit.collider.gameObject.GetComponent<tk2dUIItem>();
						
						if(clickedItem != null) //was clicking on a GUI element
						{
							hit.collider.gameObject.SendMessage("OnHover", SendMessageOptions.DontRequireReceiver);
						}
						else
						{
							inputState = InputState.isClikingOnGameplay;
							tk2dUIManager.Instance.InputEnabled = false;
							
							if( CameraController.instance != null )
							{
								CameraController.instance.SetupToMoveCameraOnMap();
							}
						}
				}
			}

			// The flag is set on every frame the gameplay press is held, so gameplay input runs
			// only on those frames.
			if( inputState == InputState.isClikingOnGameplay )
			{
				runGameplayOnFixedUpdate = true;
			}
		}

		if( Input.GetMouseButtonUp( 0 ) )
		{
			if( inputState == InputState.isClickingOnGUI )
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				
				RaycastHit hit;
				
				if(Physics.Raycast(ray, out hit))
				{
						tk2dUIItem clickedItem = hit.collider.gameObject.GetComponent<tk2dUIItem>();
						
						if(clickedItem != null) //was clicking on a GUI element
						{
						}
				}
			}
			// Release always ends the press and turns tk2d input back on, whatever the state was
			// before.
			inputState = InputState.isNotClicking;
			tk2dUIManager.Instance.InputEnabled = true;
		}
	}

	void FixedUpdate()
	{
		if( !GUIManager.instance.IsShowingMenu() )
		{
			if( Application.loadedLevelName == "Gameplay" || Application.loadedLevelName == "LevelBuilder" )
			{
				if( isOnGameplay && runGameplayOnFixedUpdate && BubbleAim.instance != null && inputState != InputState.isClickingOnGUI )
				{
					BubbleAim.instance.CheckForGameplayInput();
				}
			}
			else if( !GUIManager.instance.IsShowingMenu())
			{
				if( CameraController.instance != null && runGameplayOnFixedUpdate )
				{
					CameraController.instance.MoveCameraOnMap();
				}
			}
		}

		// Cleared on every physics step, so a held press feeds only the first FixedUpdate after
		// each Update; further steps in the same frame see false.
		runGameplayOnFixedUpdate = false;
	}
}
