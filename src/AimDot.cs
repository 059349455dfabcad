using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class AimDot : MonoBehaviour {

	public tk2dSprite dotSprite;
	
	public System.Collections.Generic.List<ParticleSystem> particles = new System.Collections.Generic.List<ParticleSystem>();
	
	private int dotNumber;
	
	private Color currentColor;
	
	//used to make the rainbow effect
	Color[] rainbowColors = {Color.red, new Color(1f, 0.5f, 0f), Color.yellow, Color.green, Color.blue, new Color(0.294f, 0f, 0.51f), new Color(0.56f, 0f, 1f) };
	
	void Awake()
	{
		dotNumber = dotCounter;
		dotCounter++;
	}
	
	public void SetColor(Color color)
	{
		
		if(color != currentColor)
		{
			currentColor = color;
			// Black is not drawn as a colour; it switches the dot into rainbow cycling.
			if(color != Color.black)
			{
				// Stop the rainbow loop and its running tween first, or the next step would
				// overwrite this colour.
				StopAllCoroutines();
				HOTween.Kill(dotSprite);
				dotSprite.color = color;
				for(int i=0; i< particles.Count; i++)
				{
					particles[i].startColor = color;	
				}
			}
			else
			{
				if(!gameObject.activeSelf)
					gameObject.SetActive(true);
				
				StartCoroutine(ChangeRainbowColors(0));		
			}
		}
		
	}
	
	
	IEnumerator ChangeRainbowColors(int j)
	{
		// Subtracting dotNumber puts each dot one colour behind the previous dot, so the rainbow
		// appears to travel along the line. In C#, % of a negative number stays negative, so the
		// length is added and % taken again. For example, dotNumber 3 and j 0 give -3 % 7 = -3,
		// which becomes index 4.
		Color color = rainbowColors[((-dotNumber + j) % rainbowColors.Length + rainbowColors.Length) % rainbowColors.Length];
		HOTween.To(dotSprite, 0.15f, new TweenParms().Prop("color", color));
		for(int i=0; i< particles.Count; i++)
		{
			particles[i].startColor = color;	
		}
		yield return new WaitForSeconds(0.15f);
		j++;
		StartCoroutine(ChangeRainbowColors(j));
	}
	
	/// <summary>
	/// Shared by all dots and only ever incremented, so every dot gets its own rainbow phase.
	/// </summary>
	static int dotCounter = 0;
}
