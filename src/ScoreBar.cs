/*
 * Drives a score meter with a clipped fill sprite, whose visible height tracks the level score
 * against the third-star score. Empty star markers sit at each star threshold, and filled stars
 * are added as they are earned. Awake keeps a single static instance and destroys any duplicate.
 * Start reads the thresholds from CurrentLevelManager and places the markers along the box
 * collider's height. UpdateScorebar refreshes the text and tweens the fill.
 */
using UnityEngine;
using Holoville.HOTween;

public class ScoreBar : MonoBehaviour
{
  public tk2dClippedSprite scoreBarFilling;
  public GameObject starEmpty;
  public GameObject startFilled;
  public tk2dTextMesh scoreString;

  private BoxCollider boxCollider;
  private int maxTargetScore = 10000;

  public static ScoreBar instance;
  void Awake ()
  {
    if(instance == null) {
      instance = this;
      boxCollider = (BoxCollider) gameObject.collider;
      // The fill starts with zero visible height.
      scoreBarFilling.ClipRect = new Rect(0, 0, 1, 0);
      if(scoreString != null) {
        scoreString.text = "Score: " + CurrentLevelManager.LevelScore.ToString();
      }

    }
    else {
      Destroy(gameObject);
    }

  }

  void Start ()
  {
    // The third-star score becomes the full scale of the bar, replacing the default of 10000.
    maxTargetScore = CurrentLevelManager.Instance.thirdStarScore;
    Bounds barBounds      = scoreBarFilling.GetBounds();
    float boxHeight       = boxCollider.size.y;
    // A threshold maps to y = bottom + height * target / max. For example, height 4, target 2500
    // and max 10000 put the marker 1 unit above the bottom.
    float bottomPosition  = transform.position.y - boxCollider.size.y/2;

    //FirstStar
    GameObject tempStar = (GameObject) Instantiate(starEmpty);
    float targetScore = CurrentLevelManager.Instance.firstStarScore;
    tempStar.transform.position = new Vector3(transform.position.x, ((boxHeight * targetScore)/maxTargetScore) + bottomPosition,tempStar.transform.position.z);

    //SecondStar
    tempStar = (GameObject) Instantiate(starEmpty);
    targetScore = CurrentLevelManager.Instance.secondStarScore;
    tempStar.transform.position = new Vector3(transform.position.x, ((boxHeight * targetScore)/maxTargetScore) + bottomPosition,tempStar.transform.position.z);

    //ThirdStar
    tempStar = (GameObject) Instantiate(starEmpty);
    targetScore = CurrentLevelManager.Instance.thirdStarScore;
    // The third star's ratio is always 1, so its marker goes straight to the top of the box.
    tempStar.transform.position = new Vector3(transform.position.x, bottomPosition + boxHeight,tempStar.transform.position.z);

    if(scoreString != null) {
      scoreString.text = "Score: " + CurrentLevelManager.LevelScore.ToString();
    }
  }

  public void UpdateScorebar (int score)
  {
    if(scoreString != null) {
      scoreString.text = "Score: " + CurrentLevelManager.LevelScore.ToString();
    }
    // Once the fill reaches full height, later calls only refresh the text. Mathf.Min caps the
    // ratio, e.g. 12000 out of 10000 gives 1.
    if(scoreBarFilling.ClipRect.height < 1) {
      HOTween.To(scoreBarFilling, 0.5f, "ClipRect", new Rect(0, 0, 1, Mathf.Min((float) score/maxTargetScore, 1)));
    }
  }

  /// <summary>
  /// A starNumber of 2 or 3 picks that star's threshold; any other value uses the first star's. The
  /// matching "star-N" sound plays.
  /// </summary>
  public void AddStar (int starNumber)
  {
    float boxHeight       = boxCollider.size.y;
    float bottomPosition  = transform.position.y - boxCollider.size.y/2;
    GameObject tempStar = (GameObject) Instantiate(startFilled);

    float targetScore = CurrentLevelManager.Instance.firstStarScore;
    if(starNumber == 2) {
      targetScore = CurrentLevelManager.Instance.secondStarScore;
    }
    else if(starNumber == 3) {
      targetScore = CurrentLevelManager.Instance.thirdStarScore;
    }

    tempStar.transform.position = new Vector3(transform.position.x, ((boxHeight * targetScore)/maxTargetScore) + bottomPosition,tempStar.transform.position.z);
	SoundManager.PlaySFX("star-" + starNumber);
  }
}
