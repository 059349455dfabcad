/*
 * Slides a menu onto the screen from one side, parks it at the centre or against the left or right
 * edge, gives it a small punch on arrival, and slides it back out before disabling it. Awake
 * parents the menu to the main camera, measures it and deactivates it. ShowOnScreen must therefore
 * activate it, and each showing runs OnEnable. One darkening overlay is shared by every menu
 * through static fields: it is created once, placed just behind the menu on show, and turned off
 * by any HideFromScreen call.
 */
using UnityEngine;

[RequireComponent (typeof (BoxCollider))]
public class MenuVisualAnimation : MonoBehaviour {

	public enum AppearFromSideType{
		Right, // 0
		Left, // 1
		Top, // 2
		Bottom // 3
	};
	
	public enum ShowOnPosition{
		Center, // 0
		Left, // 1
		Right // 2
	}
	
	public AppearFromSideType appearFrom;
	public float appearTime = 0.1f;
	bool punchOnEnter = true;
	float punchTime = 1f;
	float punchAmplitude = 1f;
	float entranceOffset = 4.5f;
	
	public ShowOnPosition showOnPosition;
	
	public bool offsetFromScreenSideWithAspectRatio = false;
	public float offsetFromScreenSide;
	
	BoxCollider menuBoxCollider;
	
	bool isShowing;
	float backgroundWidth;
	
	static GameObject screenDarkenPrefab;
	static GameObject screenDarkenGO;
	
	Vector3 screenSizeInWorldCoord;
	
	void Awake(){
		transform.parent = Camera.main.transform;
		
		screenDarkenPrefab = Resources.Load("prefabs/ScreenDarken") as GameObject;
		
		if (screenDarkenGO == null){
			screenDarkenGO = Instantiate(screenDarkenPrefab) as GameObject;
			screenDarkenGO.transform.parent = Camera.main.transform;
			screenDarkenGO.SetActive(false);
		}
		
		menuBoxCollider = gameObject.GetComponent<BoxCollider>();
		menuBoxCollider.enabled = false;
		
		// The collider is disabled and flattened to almost no depth, but its width is still used
		// for layout, with backgroundWidth holding half of it.
		menuBoxCollider.size = new Vector3(menuBoxCollider.size.x,menuBoxCollider.size.y,0.0001f);
		backgroundWidth = menuBoxCollider.size.x/2;

		// Width and height of the visible area in world units, taken from the bottom-left and
		// top-right viewport corners.
		screenSizeInWorldCoord = Camera.main.ViewportToWorldPoint(new Vector3(1, 1, 0))
							   - Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 0)); // get size of the whole screen 
	
		gameObject.SetActive(false);
	}

	void OnEnable(){
		if (offsetFromScreenSideWithAspectRatio){
			// A right-side level-start or end-of-level menu is centred in the gap to the right of
			// a panel as wide as the highscore collider (2w) starting at the left edge, and the
			// expression reduces to x = w. With screen width 20, w = 3 and backgroundWidth 4, the
			// gap runs from -4 to 10, so its centre is 3. The test -4 >= -1 fails, so the offset
			// is -3 + 10 - 4 = 3 and the menu ends at 10 - 4 - 3 = 3. If the gap is too narrow,
			// the offset stays 0 and the menu sits against the right edge.
			if (showOnPosition == ShowOnPosition.Right && (gameObject.GetComponent<LevelPlayMenu>() != null
				|| gameObject.GetComponent<EndLevelScoreMenu>() != null))
			{
				offsetFromScreenSide = 0;
				float widthFromBox = ((BoxCollider) LevelOnMapHighScore.instance.collider).size.x/2;
				float nextToLeftScreenPosition = (-screenSizeInWorldCoord.x/2 + widthFromBox*2) + (screenSizeInWorldCoord.x - widthFromBox*2)/2;
				if (-screenSizeInWorldCoord.x/2 + widthFromBox*2 >= nextToLeftScreenPosition - backgroundWidth){
					offsetFromScreenSide = 0;
				} else {
					offsetFromScreenSide = -nextToLeftScreenPosition+ (screenSizeInWorldCoord.x/2 - backgroundWidth);
				}
			
			}
		}
	}
	
	public void ShowOnScreen(){
		// Because of isShowing, repeated calls while the menu is shown do nothing.
		if(!isShowing){
			iTween.Stop(gameObject);
		
			gameObject.SetActive(true);	
			isShowing = true;
			
			SoundManager.PlaySFX("WHOOSH Fast Bright (mono)");
			
			if (appearFrom == AppearFromSideType.Right){
				// Starts just beyond the edge: orthographicSize times the aspect ratio is half the
				// screen width, plus half the menu and entranceOffset. With size 5 at 16:9 and
				// backgroundWidth 3, x = 8.89 + 3 + 4.5 = 16.39.
				transform.localPosition = new Vector3(Camera.main.orthographicSize * Screen.width / Screen.height +  backgroundWidth + entranceOffset, 0, transform.localPosition.z);
			} else if (appearFrom == AppearFromSideType.Left){
				transform.localPosition = new Vector3(- Camera.main.orthographicSize * Screen.width / Screen.height - backgroundWidth - entranceOffset, 0, transform.localPosition.z);
			} else if (appearFrom == AppearFromSideType.Top){
				transform.localPosition = new Vector3(0, Camera.main.orthographicSize + menuBoxCollider.size.y/2 + entranceOffset, transform.localPosition.z);
			} else if (appearFrom == AppearFromSideType.Bottom){
				transform.localPosition = new Vector3(0, -Camera.main.orthographicSize - menuBoxCollider.size.y/2 - entranceOffset, transform.localPosition.z);
			}
			
			if (showOnPosition == ShowOnPosition.Center){
				if (appearFrom == AppearFromSideType.Top || appearFrom == AppearFromSideType.Bottom ){
					iTween.MoveTo(gameObject, iTween.Hash("y", 0f, "islocal", true, "time", appearTime, "oncomplete", "AppearPunch", "easetype", iTween.EaseType.linear));
				} else {
					iTween.MoveTo(gameObject, iTween.Hash("x", 0f, "islocal", true, "time", appearTime, "oncomplete", "AppearPunch", "easetype", iTween.EaseType.linear));
				}
				
			} else if (showOnPosition == ShowOnPosition.Left){
				// The Left and Right targets put the menu's edge on the screen edge, moved inward
				// by offsetFromScreenSide.
				iTween.MoveTo(gameObject, iTween.Hash("x", -screenSizeInWorldCoord.x/2 + backgroundWidth + offsetFromScreenSide, "islocal", true, "time", appearTime, "oncomplete", "AppearPunch", "easetype", iTween.EaseType.linear));
			} else if (showOnPosition == ShowOnPosition.Right){
				iTween.MoveTo(gameObject, iTween.Hash("x", screenSizeInWorldCoord.x/2 - backgroundWidth - offsetFromScreenSide, "islocal", true, "time", appearTime, "oncomplete", "AppearPunch", "easetype", iTween.EaseType.linear));
			}
			
			screenDarkenGO.SetActive(true);
			// Placed at the camera's x and y and 0.1 further along z than the menu.
			screenDarkenGO.transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, transform.position.z + 0.1f);
		}
	}
	
	void AppearPunch(){
		if (punchOnEnter){
			if (appearFrom == AppearFromSideType.Right || appearFrom == AppearFromSideType.Left){
				// Side entries punch along x, while top and bottom entries punch along y.
				iTween.PunchPosition(gameObject, iTween.Hash("x", punchAmplitude, "islocal", true, "time", punchTime));
			} else {
				iTween.PunchPosition(gameObject, iTween.Hash("y", punchAmplitude, "islocal", true, "time", punchTime));
			}
		}
	}
	
	public void HideFromScreen(){
		if(isShowing == true){
			SoundManager.PlaySFX("WHOOSH Fast Air (mono)");
			isShowing = false;
			
			if (appearFrom == AppearFromSideType.Left){
				iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(-screenSizeInWorldCoord.x  - backgroundWidth - entranceOffset, 0, transform.localPosition.z), "islocal", true, "time", appearTime, "oncomplete", "disableObject", "easetype", iTween.EaseType.linear));
			} else if (appearFrom == AppearFromSideType.Right){
				iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(screenSizeInWorldCoord.x + backgroundWidth + entranceOffset, 0, transform.localPosition.z), "islocal", true, "time", appearTime, "oncomplete", "disableObject", "easetype", iTween.EaseType.linear));
			} else if (appearFrom == AppearFromSideType.Top){
				iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(0, Camera.main.orthographicSize + menuBoxCollider.size.y/2 + entranceOffset, transform.localPosition.z), "islocal", true, "time", appearTime, "oncomplete", "disableObject", "easetype", iTween.EaseType.linear));
			} else if (appearFrom == AppearFromSideType.Bottom){
				iTween.MoveTo(gameObject, iTween.Hash("position", new Vector3(0, -Camera.main.orthographicSize - menuBoxCollider.size.y/2 - entranceOffset, transform.localPosition.z), "islocal", true, "time", appearTime, "oncomplete", "disableObject", "easetype", iTween.EaseType.linear));
			}
		}
		
		// Runs even when the menu is not showing, so any hide call turns the shared overlay off.
		screenDarkenGO.SetActive(false);
	} 
	
	void OnDisable(){
		iTween.Stop(gameObject);
		punchOnEnter = true;
	}
	
	void disableObject(){
		// Called by name as the hide tween's oncomplete; it stops the finished tween and any
		// coroutines before deactivating.
		iTween.Stop(gameObject);
		StopAllCoroutines();
		
		gameObject.SetActive(false);
	}
}
