/*
 * Collects loose bubbles that fall into a scoring container and shows the points they earn as a
 * floating label. Each bubble entering the trigger is told to destroy itself for this container
 * type, and its own score plus the container's fixed bonus is added to an accumulator. A ShowScore
 * coroutine shows and clears that total, then the label rises and fades. DeactivateScoreString
 * then either shows the score gathered in the meantime or hides the label.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

public class ContainerScore : MonoBehaviour
{
  public tk2dTextMesh scoreString;
  private Vector3 scoreStringInitialPosition;
  private Color defaultScoreColor;

  public ContainerType containerType;

  private float timer;
  private float delayToShowScore = 0.1f;
  private int accumulatedScore;
  private bool isShowingScore;
  private int containerScore;

  public enum ContainerType {
    score100,
    score500,
    score1000
  }

  /// <summary>
  /// The enum selects the bonus added per bubble, e.g. score500 adds 500 to each bubble's own
  /// score.
  /// </summary>
  void Awake ()
  {
    if(containerType == ContainerType.score100) {
      containerScore = 100;
    }
    else if(containerType == ContainerType.score500) {
      containerScore = 500;
    }
    else if(containerType == ContainerType.score1000) {
      containerScore = 1000;
    }

    // The starting position and colour are saved so every showing can reset the label before
    // animating it.
    scoreStringInitialPosition = scoreString.transform.position;
    defaultScoreColor = scoreString.color;
		scoreString.gameObject.SetActive(false);
  }

  void OnTriggerEnter (Collider other)
  {
    Bubble bubble = other.gameObject.GetComponent<Bubble>();
    bubble.DestroyLooseBubbleOnContainer(containerType);
    accumulatedScore += bubble.GetBubbleScore() + containerScore;

    // The short delay batches bubbles that land close together. For example, two bubbles worth 10
    // each landing in a score100 container within 0.1 s show as one label of 220.
    if(!isShowingScore)
      StartCoroutine(ShowScore(delayToShowScore));
  }

  IEnumerator ShowScore (float delay)
  {
    yield return new WaitForSeconds(delay);

    // isShowingScore is only set after the wait, so a second coroutine started during the wait
    // finds the total already taken and stops here.
    if(accumulatedScore == 0)
      yield break;

    isShowingScore = true;
    scoreString.gameObject.SetActive(true);
    scoreString.color = defaultScoreColor;
    scoreString.transform.position = scoreStringInitialPosition;
    scoreString.text = accumulatedScore.ToString();
    accumulatedScore = 0;
    HOTween.From(scoreString,0.2f, new TweenParms().Prop("color", new Color(defaultScoreColor.r, defaultScoreColor.g, defaultScoreColor.b,0f)));

    iTween.MoveBy(scoreString.gameObject, iTween.Hash("y", 0.4f, "time", 0.5f, "easetype", iTween.EaseType.linear, "oncomplete", "FadeScoreString", "oncompletetarget", gameObject));
  }

  void FadeScoreString ()
  {
    HOTween.To(scoreString,0.5f, new TweenParms().Prop("color", new Color(defaultScoreColor.r, defaultScoreColor.g, defaultScoreColor.b,0f)).OnComplete(DeactivateScoreString));
  }

  /// <summary>
  /// This runs when the fade ends. Points that arrived while the label was on screen are shown
  /// again at once, with no delay.
  /// </summary>
  void DeactivateScoreString ()
  {
    if(accumulatedScore != 0) {
      StartCoroutine(ShowScore(0f));
    }
    else {
      isShowingScore = false;
		  scoreString.gameObject.SetActive(false);
    }
  }
}
