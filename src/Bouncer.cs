/*
 * A bumper that shows its type through one of three sprites and plays a punch-scale animation on
 * each collision. Its type is set from outside, reapplied each time it is enabled, and reset to
 * Normal after ten calls to IncrementDoubledBubbledCount, whatever the type was.
 */
using UnityEngine;

public class Bouncer : MonoBehaviour {
	public enum BouncerType
	{
		Normal,
		bonusScore2x,
		DoubleBubble
	};
	
	int amountOfTimesDoubledBubble;
	int maxAmountOfTimesToDoubleBubble = 10;
	
	float punchTime = 0.4f;
	float punchAmplitude = 0.3f;
	
	public BouncerType bouncerType
	{
		get;
		private set;
	}
	
	public tk2dSprite stillSprite;
	Vector3 originalLocalScale;
	
	public Vector3 spawnPosition;
	
	void Awake()
	{
		// Saved once so each punch restarts from the true size rather than from a scale caught
		// mid-animation.
		originalLocalScale = stillSprite.transform.localScale;
	}
	
	void OnEnable()
	{
		ChangeBouncerType(bouncerType);
	}
	
	public void IncrementDoubledBubbledCount()
	{
		amountOfTimesDoubledBubble++;
		if(amountOfTimesDoubledBubble >= maxAmountOfTimesToDoubleBubble)
		{
			ChangeBouncerType(BouncerType.Normal);
			amountOfTimesDoubledBubble = 0;
		}
	}
	
	public void ChangeBouncerType(BouncerType type)
	{
		bouncerType = type;


        if (type == BouncerType.Normal)
        {
            stillSprite.SetSprite("scarabGreen");
        }
        else if (type == BouncerType.bonusScore2x)
        {
            stillSprite.SetSprite("scarabPurple");
        }
        else if (type == BouncerType.DoubleBubble)
        {
            stillSprite.SetSprite("scarabGold");
		}
	}
	
	void OnCollisionEnter()
	{
		// Stopping the running tween and restoring the scale first keeps rapid hits from
		// compounding the size.
		iTween.Stop(stillSprite.gameObject);
		stillSprite.gameObject.transform.localScale = originalLocalScale;
		iTween.PunchScale(stillSprite.gameObject, Vector3.one * punchAmplitude, punchTime);
	}
}
