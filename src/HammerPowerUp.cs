/*
 * Runs a hammer power-up that pops a tapped bubble instead of shooting. ActivateHammer shows a
 * hammer that follows the pointer, disables the shooter and sets the input state to GUI clicking.
 * While the static flag is on, Update raycasts each click to find a bubble on the StaticBubbles
 * layer. HammerBubble then plays the swing, pops that bubble's slot through BubbleManager and uses
 * up one hammer. DeactivateHammer then restores the shooter and input. The flag is static, so all
 * instances share it.
 */
using UnityEngine;
using System.Collections;

public class HammerPowerUp : MonoBehaviour
{
  public static bool isHammerPowerUpOn = false;

	public GameObject hammerPrefab;
	public Vector3 anchorOffset;	
	private GameObject hammer;

	private GameObject hammeredBubble;

	private Animator animatorScript;
  private Animation hammerAnimation;
	private float timer;


	void Awake ()
	{
		// The configured x/y offset is kept, but z comes from the prefab, so the hammer follows
		// the pointer at a fixed depth.
		anchorOffset = new Vector3(anchorOffset.x,anchorOffset.y, hammerPrefab.transform.position.z);
  		// One hammer instance is created here and reused for every activation.
  		hammer = (GameObject) Instantiate(hammerPrefab, Vector3.zero, new Quaternion());
      		animatorScript = hammer.GetComponent<Animator>();
      		hammerAnimation = hammer.GetComponent<Animation>();
      		hammer.SetActive(false);
	}

	void Update ()
	{
		if(isHammerPowerUpOn)
		{
			Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			hammer.transform.position = new Vector3(mousePosition.x + anchorOffset.x, mousePosition.y + anchorOffset.y ,anchorOffset.z);


			if(Input.GetMouseButtonDown(0)) {

				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				// The first hit in the returned array that lies on the StaticBubbles layer becomes
				// the target; other hits are ignored.
				RaycastHit[] hits = Physics.RaycastAll(ray);
				hammeredBubble = null;
				foreach ( RaycastHit hit in hits )
				{
					if(hit.collider.gameObject.layer == LayerMask.NameToLayer("StaticBubbles"))
					{
						hammeredBubble = hit.collider.gameObject;
						break;
					}
				}

				if(hammeredBubble != null)
				{
					StartCoroutine(HammerBubble());
				}
			}
		}
	}


  IEnumerator HammerBubble ()
  {
    timer = 0;
    bool playSound = true;
    // Clearing the flag stops Update from moving the hammer or taking another click during the
    // swing. The hammer stays visible, which SetHammerPowerUpOnOff uses to ignore presses.
    isHammerPowerUpOn = false;
    // ActivateHammer left the clip paused at frame 0; speed 1 plays the swing.
    hammerAnimation["Hammering"].speed = 1f;
    hammerAnimation.Play("Hammering");
    // The loop polls every 0.1 s. The whoosh plays once, on the first tick where the timer exceeds
    // 0.4, which is the fifth tick.
    while(hammerAnimation.isPlaying) { //wait until animation ends
    	yield return new WaitForSeconds(0.1f);

      timer += 0.1f;
      if(timer > 0.4f && playSound) {
        SoundManager.PlaySFX("WHOOSH Deep Smooth 01 (mono)");
        playSound = false;    
      }
    }

    SoundManager.PlaySFX("Thud");

    // The pop targets the grid slot the hit bubble is assigned to, not the bubble object itself.
    BubbleManager.instance.HammerPopBubble(hammeredBubble.GetComponent<Bubble>().bubbleSpaceAssigned);
    PlayerStatsManager.instance.SubtractHammer();
    DeactivateHammer();
  }

  public void SetHammerPowerUpOnOff()
  {

	// Turns the hammer on only during play, before the level ends and when it is off. A press
	// during a swing (hammer shown, power-up off) does nothing; any other call turns it off.
	if(hammer.activeSelf && !isHammerPowerUpOn)
	  return;
	if(GameManager.instance.isOnGameplay && !CurrentLevelManager.Instance.hasGameEnded && !isHammerPowerUpOn) {
	  ActivateHammer();
	}
	else {
	  DeactivateHammer();
	}
  }

  public void ActivateHammer()
  {

    isHammerPowerUpOn = true;

    hammer.SetActive(true);
    hammer.transform.parent = BubbleManager.instance.transform;
    Shooter.instance.DisableShooter();

    Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
    hammer.transform.position = new Vector3(mousePosition.x + anchorOffset.x, mousePosition.y + anchorOffset.y ,anchorOffset.z);

    // The clip is enabled at time 0 with speed 0, so the hammer shows the first pose of the swing
    // without moving.
    hammerAnimation["Hammering"].enabled = true;
    hammerAnimation["Hammering"].weight = 1;
    hammerAnimation["Hammering"].time = 0;
    hammerAnimation["Hammering"].speed = 0f;
    InputManager.instance.inputState = InputManager.InputState.isClickingOnGUI;
  }

  public void DeactivateHammer ()
  {
    
    Shooter.instance.EnableShooterWithDelay(0.2f);
    isHammerPowerUpOn = false;
    // The hammer is detached from BubbleManager before it is hidden, which undoes the parenting
    // done in ActivateHammer.
    hammer.transform.parent = null;
    hammer.SetActive(false);
    InputManager.instance.inputState = InputManager.InputState.isNotClicking;
  }


}
