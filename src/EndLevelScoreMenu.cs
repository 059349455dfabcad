/*
 * Runs the end-of-level panel. ShowOnScreen fills in the level number and score, then a coroutine
 * shows one filled star per star achieved with scale, fade, particle and sound effects. Only a
 * three-star result shows the share button. Sharing posts a feed story when logged in to Facebook
 * and otherwise starts a login. The callback lifts the click block and hides the share button once
 * the post goes through.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;
using Holoville.HOTween;

public class EndLevelScoreMenu : MonoBehaviour 
{
	
	
	public string levelName;
	
	/// <summary>
	/// The scene loads in the fade's completion callback after the 2-second fade to white, while
	/// the level number text is set right away.
	/// </summary>
	void LoadLevel() 
	{
		CameraFade.StartAlphaFade(Color.white, false, 2f, 0f, () => { Application.LoadLevel(levelName); }); 
		
		levelNumberText.text = LevelManager.instance.levelNumber.ToString();
	}
	
	void SuccessfullyCompletedLevel() 
	{
		LevelManager.instance.SuccessfullyCompletedLevel();
	}

	
	public tk2dTextMesh levelNumberText;
	public tk2dTextMesh scoreNumberText;
	
	float appearTime = 0.1f;
	
	public GameObject shareButton;
	
	public List<GameObject> starsFilled = new List<GameObject>();
	
	/// <summary>
	/// Needs at least three entries in starsFilled; all three are hidden first so a replayed panel
	/// starts empty.
	/// </summary>
	public void ShowOnScreen() 
	{
		
		for (int i = 0; i < 3; i++) {
			starsFilled[i].SetActive(false);
		}
		
		levelNumberText.text = "Level   " + LevelManager.instance.currentLevel.levelNumber.ToString();
		
		scoreNumberText.text = CurrentLevelManager.LevelScore.ToString("N0");
		
		StartCoroutine(ShowStars());
		
		if (CurrentLevelManager.Instance.numberOfStarsAchieved == 3) {
			shareButton.SetActive(true);
		}
		else {
			shareButton.SetActive(false);
		}
		
	}
	
	/// <summary>
	/// Waits twice appearTime (0.2 s), then shows stars 0.3 s apart, so with two stars achieved
	/// they appear at about 0.2 s and 0.5 s. Each star scales in from four times its size and fades
	/// in from transparent over 0.3 s.
	/// </summary>
	IEnumerator ShowStars() 
	{
		float scaleToAppearFrom = 4f;
		
		yield return new WaitForSeconds(appearTime * 2);
		
		for (int i = 0; i < CurrentLevelManager.Instance.numberOfStarsAchieved; i++) {
			
			SoundManager.PlaySFX("whip");
			starsFilled[i].SetActive(true);
			
			
			iTween.ScaleFrom(starsFilled[i], 
				iTween.Hash(
					"scale", starsFilled[i].transform.localScale * scaleToAppearFrom, 
					"time", 0.3f,
					"oncomplete", "PlayStarHitSound",
					"oncompletetarget", gameObject
				)
			);
			
			// Needs a ParticleSystem among the star's children and a tk2dSprite on the star
			// itself.
			starsFilled[i].GetComponentInChildren<ParticleSystem>().Play();
			HOTween.From(starsFilled[i].GetComponent<tk2dSprite>(), 0.3f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f)));
			
			yield return new WaitForSeconds(0.3f);
		}
		
			
	}
	
	
	void PlayStarHitSound() 
	{
	}
	
	void FbShareScore() 
	{
		if (FB.IsLoggedIn) 
		{
			// Blocks clicks while the feed post is pending; SharedOnFBCallback lifts the block.
			GameManager.instance.EnableClickBlock(true);
			FB.Feed(
				toId: FB.UserId,
				link: GameManager.facebookAppLink, 										// Link to be shared
				linkName: "Bubble Nights",
				linkCaption: "I just got a highscore!", 
				linkDescription: "I got " + CurrentLevelManager.totalScore.ToString("N0") + " score on level " + LevelManager.instance.currentLevel.levelNumber.ToString() + " in the Awesome game Bubble Nights. Can you match me?",
				picture: string.Empty, 
				mediaSource: string.Empty, 
				actionName: string.Empty, 
				actionLink: string.Empty, 
				reference: string.Empty,  
				properties: null, 										// Hashtable
				callback: SharedOnFBCallback										// A callback method that takes a FBResult as the only parmater
				
			);
		} 
		else 
		{
			FacebookManager.instance.LogIn(LevelOnMapHighScore.instance.ConnectedToFacebook);
		}
	}
	
	void SharedOnFBCallback(FBResult result) 
	{
		// The block is lifted before the null check, so it clears even when result is null.
		GameManager.instance.DisableClickBlock();
		
		if (result != null) 
		{
			// A reply that is not a JSON object (an error) counts as not shared, like a cancel.
			var responseObject = Json.Deserialize(result.Text) as Dictionary<string, object>;
			
            object obj = 0;
			
			if (responseObject == null || responseObject.TryGetValue ("cancelled", out obj)) 
			{
				FbDebug.Warn("Request cancelled");						// If the opperation was cancelled or failed
			}
			else 
			{
				// A successful share hides the button so the score is not offered for sharing
				// again.
				shareButton.SetActive(false);
			}
							
		}
	}
}
