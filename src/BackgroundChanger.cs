/*
 * Widens the background sprite to match the screen's aspect ratio when the object wakes.
 */
using UnityEngine;

public class BackgroundChanger : MonoBehaviour {
	private tk2dSprite backgroundSprite;
	
	void Awake()
	{
		backgroundSprite = gameObject.GetComponent<tk2dSprite>();
		
		float screenAspectRatio = (float)Screen.width / (float)Screen.height;
		float baseResolution = 1.5f;
		
		// A ratio of 1.5 leaves x unchanged; a 16:9 screen (about 1.78) multiplies x by about
		// 1.19.
		backgroundSprite.scale = new Vector3(backgroundSprite.scale.x * (screenAspectRatio / baseResolution),backgroundSprite.scale.y ,backgroundSprite.scale.z);
	}
}
