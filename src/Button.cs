using UnityEngine;
using System.Collections;

/// <summary>
/// Button used in all the GUI.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class Button : MonoBehaviour
{
	public GameObject normalSprite;
	public GameObject onHooverSprite;
	public bool tintOnHoover;
	public Color tintOnHooverColor;
	
	public bool animateBouncing = true;
	
	/// <summary>
	/// Enables or disables the punch and shake on hoover effect.
	/// </summary>
	public bool punchAndShakeOnHoover = true;
	
	float appearTime = 0.1f;
	
	private float stretchPeriod;
	private Vector3 originalScale;
	private Vector3 targetScale;
	float punchTime = 1f;
	bool isFirstTime = true;
	bool isMouseHovering;
	bool isButtonHovered;
	
	Vector3 colliderOriginalSize;
	BoxCollider boxCollider;
			
	void Awake ()
	{
		// The period is picked once per button so buttons on the same screen do not bounce in
		// step.
		stretchPeriod = Random.Range(0.5f, 0.7f);	//generation the time period of stretching

		originalScale = transform.localScale;	//getting the original scale
		targetScale = originalScale;	//getting original scale because to interpolate between target and original scales, so that target becomes desired scale which changes because of violent rocking
		// With the default ratio of 1.02, a scale of (1, 1) gives a target of (1.02, 1.02); the
		// shake swaps which axis uses the target.
		targetScale.x = originalScale.x * scaleBounceRatio.x;	
		targetScale.y = originalScale.y * scaleBounceRatio.y;
		
		boxCollider = (BoxCollider)collider;
		
		
		// Stored in world units so LateUpdate can divide by the current local scale and keep the
		// clickable area the same size while the button bounces.
		colliderOriginalSize = new Vector3(
			boxCollider.size.x * transform.lossyScale.x,
			boxCollider.size.y * transform.lossyScale.y,
			boxCollider.size.z * transform.lossyScale.z);
		
		if (onHooverSprite != null) {
			onHooverSprite.SetActive(false);
		}
		
		if (normalSprite != null) {
			normalSprite.SetActive(true);
		}
		
		// These assignments always override whatever tint settings were chosen in the inspector.
		tintOnHoover = true;
		tintOnHooverColor = Color.gray;
	}

	void OnEnable () 
	{
		StopBoucing();
		transform.localScale = originalScale;
		targetScale = originalScale;
		targetScale.x = originalScale.x * scaleBounceRatio.x;
		targetScale.y = originalScale.y * scaleBounceRatio.y;
		
		// Start is called again so the appear animation replays every time the button is
		// re-enabled.
		Start();
	}

	void OnDisable()
	{
		StopBoucing();
	}

	
	/// <summary>
	/// Resets the scale and collider as well as stopping tweens, so a half-finished bounce never
	/// leaves the button distorted.
	/// </summary>
	public void StopBoucing() 
	{			
		iTween.Stop(gameObject);
		transform.localScale = originalScale;
		boxCollider.size = colliderOriginalSize;
		StopAllCoroutines();
	}
	
	public void Startbouncing() 
	{
		StartCoroutine(SmoothShake(originalScale, targetScale));
	}
	
	public void Start ()	
	{
		if (animateBouncing) {
			// The button grows from zero scale to its original scale, then punches. appearTime is
			// raised only for this call and is restored afterwards.
			punchAmplitude = 0.2f;
			appearTime = 0.3f;
			transform.localScale = Vector3.zero;
			PunchAndSmoothShake(originalScale, targetScale);
			// Restored right away because PunchAndSmoothShake has already passed the value into
			// the tween and the first wait.
			appearTime = 0.1f;
		}
	}
	
	void AppearPunch() 
	{

		iTween.PunchScale(gameObject, Vector3.one * punchAmplitude, punchTime);
		punchTime = 1f;
		
	}

	void OnHoverEnter() 
	{
		if (punchAndShakeOnHoover) {
			// On hover the button shrinks to 80% and punches inward, with a negative amplitude,
			// for 2 seconds.
			Vector3 origScale = originalScale * 0.8f;
			Vector3 targScale = origScale;
			targScale.x = origScale.x * scaleBounceRatio.x;	
			targScale.y = origScale.y * scaleBounceRatio.y;
			
			punchAmplitude = -0.2f;
			punchTime = 2f; 
						
			// AppearPunch reads the 2 seconds when the scale tween ends, then sets it back to 1.
			PunchAndSmoothShake(origScale, targScale);
		}
		
		
		if (tintOnHoover) {
			// Tinting needs normalSprite to be assigned, because only the component lookup is
			// checked for null.
			tk2dSprite tempSprite = normalSprite.GetComponent<tk2dSprite>();
			
			if (tempSprite != null) {
				tempSprite.color = tintOnHooverColor;
			}
			
		}
	}
	
	void OnHoverExit()
	{
		isButtonHovered = false;
		
		if (punchAndShakeOnHoover) {
			
			punchAmplitude = 0.3f;
			PunchAndSmoothShake(originalScale, targetScale);
		}

		if (tintOnHoover) {
			tk2dSprite tempSprite = normalSprite.GetComponent<tk2dSprite>();
			
			if (tempSprite != null) {
				tempSprite.color = Color.white;
			}
			
		}
	}

	void LateUpdate()
	{
		// OnHover has to be called every frame while the pointer is over the button. If it was not
		// called this frame, the hover has ended.
		if (!isMouseHovering && isButtonHovered) {
			OnHoverExit();
		}
		
		isMouseHovering = false;
			
		// Skipped at zero scale to avoid dividing by zero during the appear animation. For
		// example, a 2-unit-wide collider at local scale 0.5 is set to 4.
		if (transform.localScale != Vector3.zero) {
			boxCollider.size = new Vector3(
				colliderOriginalSize.x / transform.localScale.x, 
				colliderOriginalSize.y / transform.localScale.y,
				0.2f);
		}
		
		
	}

	void OnHover()
	{
		isMouseHovering = true;
		if (animateBouncing && !isButtonHovered) {
			isButtonHovered = true;
			OnHoverEnter();
		}
	}

	private IEnumerator SmoothShake(Vector3 origScale, Vector3 targScale) 	//this is coroutine to generate squash and strectch effect each StretchPeriod seconds
	{
		
		if (animateBouncing) {
			
			if (isFirstTime) {
				
				// On the first run it waits for half the punch plus the appear time, so the shake
				// starts after the punch has mostly finished.
				yield return new WaitForSeconds(punchTime / 2f + appearTime);
				isFirstTime = false;
			} else {
				yield return new WaitForSeconds(stretchPeriod);
			}
			
			//Stretch vertically per stretchPeriod seconds by ping-pong of original and target scale's x and y
			iTween.ScaleTo(gameObject, iTween.Hash("x", targScale.x, "y", origScale.y, "time", stretchPeriod, "easetype", iTween.EaseType.linear));
			
			yield return new WaitForSeconds(stretchPeriod);
		
			iTween.ScaleTo(gameObject, iTween.Hash("x", origScale.x, "y", targScale.y, "time", stretchPeriod, "easetype", iTween.EaseType.linear));
			
			
			// The coroutine restarts itself to loop, and each call is a new coroutine.
			// StopAllCoroutines is the only thing that ends the loop.
			StartCoroutine(SmoothShake(origScale, targScale));		//we recall the coroutine at the end because this coroutine will repeat each stretchPeriod seconds
		}
	}

	private void PunchAndSmoothShake(Vector3 origScale, Vector3 targScale) 
	{
		// Stops any running shake loop so that two loops never drive the scale at the same time.
		StopAllCoroutines();
		
		isFirstTime = true;
		iTween.ScaleTo(gameObject, iTween.Hash("scale", origScale, "time", appearTime, "oncomplete", "AppearPunch", "easetype", iTween.EaseType.linear));
		StartCoroutine(SmoothShake(origScale, targScale));		
	}
	public Vector2 scaleBounceRatio = Vector2.one * 1.02f;
	private float punchAmplitude = 0.2f;

}
