/*
 * Shows a score number that fades to transparent over half a second. It then restores white and
 * calls DestroyAPS, so the object does not keep the faded colour.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class PopText : MonoBehaviour
{
	private tk2dTextMesh pointText;
	private string displayString;
	private int score;

	void Awake ()
	{
		pointText = gameObject.GetComponent<tk2dTextMesh>();
	}

	/// <summary>
	/// Only the score is used; position is not applied here.
	/// </summary>
	public void SetPoints (int score, Vector3 position)
	{
		pointText.text = score.ToString();
		StartCoroutine(DelayedDestroy());
	}
	
	IEnumerator DelayedDestroy()
	{
		float delay = 0.5f;
		HOTween.To(pointText,delay, new TweenParms().Prop("color", new Color(1f,1f,1f,0f)));
	  yield return new WaitForSeconds(delay);
	  pointText.color = Color.white;
	  gameObject.DestroyAPS();
	}
}
