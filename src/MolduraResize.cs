/*
 * Widens the attached sprite by screen aspect over 1.5 on Awake: a 1920x1080 screen scales x by
 * about 1.19.
 */
using UnityEngine;

public class MolduraResize : MonoBehaviour {
	
	
	private tk2dSprite moldura;
	
	private void Awake () {
		moldura = gameObject.GetComponent<tk2dSprite>();
		
		float ratio = ((float)Screen.width / (float)Screen.height);
		
		float resizeValue = 1.5f;
		
		moldura.scale = new Vector3(moldura.scale.x *(ratio / resizeValue), moldura.scale.y, moldura.scale.z);
	}
}
