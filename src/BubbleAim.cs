/*
 * Draws a dotted aiming guide from the shooter and fires the current bubble along the direction it
 * shows. Awake builds a pool of dot objects and the layer masks. Input handling turns either the
 * mouse position or a horizontal drag into an angle from straight up, stored as aimDirection, and
 * Shooter.ShootBubble receives that same vector. DrawAim lays the dots along aimDirection,
 * reflecting them off walls, and tints them by the current bubble's type. It runs at Start, on
 * every FixedUpdate and after each input check, so the guide keeps tracking the angle.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BubbleAim : MonoBehaviour {
    public static BubbleAim instance;
	
	private Shooter shooterScript;
	
	/// <summary>
	/// Parallel with aimDotScripts: index i of both lists is the same dot. Every place that adds to
	/// one also adds to the other, and the tint loop at the end of DrawAim relies on this.
	/// </summary>
	private System.Collections.Generic.List<Transform> aimPoints = new System.Collections.Generic.List<Transform>();
    private System.Collections.Generic.List<AimDot> aimDotScripts = new System.Collections.Generic.List<AimDot>();
	
	public GameObject aimDot;
    private Vector3 firstDotPosition;

    public float maxDistanceToShowDot = 2;
    public int numberOfDots = 10;
    public float dragSensitivity = 2;
    /// <summary>
    /// Awake converts this in place by multiplying by PI/360, and the angle is then clamped to plus
    /// or minus the result. The default of 150 becomes about 1.309 rad, which is 75 degrees either
    /// side of straight up.
    /// </summary>
    public float maxAngleToRotate = 150;     // in degree
    public float dotDistance = 1;

    private Vector3 aimDirection = Vector3.up; // default shooting direction

    private float aimAngle;
    private Vector3 lastMouseDownPosition;
    private bool isHoldingMouseButton = false;
    private float elapsedTime = 0;
    /// <summary>
    /// Press length in seconds that separates a tap, which shoots on release, from a drag in the
    /// mobile handler.
    /// </summary>
    private float deltaT = 0.05f;

    private Vector2 shooterPosition;

    private int layerMask;
    private int layerMaskWall;
    private int layerMaskStaticBubbles;
    private int layerMaskCeiling;

    private int wallLayer;
    private int ceilingLayer;
    private int staticBubbleLayer;

    public bool isPreciseAim = true;

    /// <summary>
    /// Holds the latest clamped angles from mouse aiming, five at most. It is cleared after each
    /// release so the next aim is not averaged with the previous one.
    /// </summary>
    private List<float> aimAngleSmoother = new List<float>();

    private enum InputState
    {
        Nothing,
        Dragging,
        Shot
    }

    private InputState inputState = InputState.Nothing;
    
    
	void Awake () {
        // A second BubbleAim destroys its own GameObject and makes no dots, so only the first one
        // stays reachable through instance.
        if (instance == null)
            instance = this;
        else
        {
            Destroy(this.gameObject);
            return;
        }

        wallLayer = LayerMask.NameToLayer("Wall");
        staticBubbleLayer = LayerMask.NameToLayer("StaticBubbles");
        ceilingLayer = LayerMask.NameToLayer("Ceiling");

        layerMaskWall = 1 << wallLayer;
        layerMaskStaticBubbles = 1 << staticBubbleLayer;
        layerMaskCeiling = 1 << ceilingLayer;

        // Each layer adds its own bit, so the sum gives the same mask as a bitwise OR as long as
        // the three layers differ.
        layerMask = layerMaskWall + layerMaskStaticBubbles + layerMaskCeiling;

	    shooterScript = (Shooter)gameObject.GetComponent(typeof(Shooter));
	    // In Awake the list is still empty here, so the pool is built from scratch below.
	    DeleteDots();

        //turn maxAngleToRotate to radian
        maxAngleToRotate = maxAngleToRotate * Mathf.PI / 360;

	    // The pool starts with numberOfDots dots, and DrawAim adds more when a bounced path needs
	    // them but never removes any. The next indexing of element 0 requires numberOfDots to be
	    // at least 1.
	    for (int i = 0; i < numberOfDots; i++) {
			aimPoints.Add((Instantiate(aimDot) as GameObject).transform);
            aimDotScripts.Add(aimPoints[i].GetComponent<AimDot>());
		}
        aimPoints[0].position = transform.position;
	    firstDotPosition = transform.position;

        // Set only here, so mouse aiming always measures from where the object stood at Awake.
        shooterPosition = new Vector2(transform.position.x, transform.position.y);
	}

    void Start()
    {
        // The stored preference replaces the Inspector value before the first draw.
        isPreciseAim = PlayerStatsManager.instance.IsPreciseAimEnabled();

        DrawAim();
    }

    void FixedUpdate()
    {
       DrawAim();
    }

    /// <summary>
    /// Per-frame input entry point. It uses the mouse handler and then redraws, so the dots show
    /// the angle that was just set.
    /// </summary>
    public void CheckForGameplayInput()
    {
        CheckForGameplayInputPC();
        
        DrawAim();
    }

    /// <summary>
    /// Tap-or-drag scheme. A press released within deltaT shoots, and a longer press rotates the
    /// aim by horizontal finger movement. For example, a drag of 0.3 world units to the right with
    /// dragSensitivity 2 adds 0.15 rad.
    /// </summary>
    void CheckForGameplayInputMobile()
    {
        bool canShoot = Shooter.instance.canShoot;

        if (!isHoldingMouseButton && Input.GetMouseButton(0)) //Just started pressing mouse
        {
            isHoldingMouseButton = true;
            elapsedTime = 0;
            //elapsed_time is used to filter out the shot - select a object sequence
        }
        else if (isHoldingMouseButton && Input.GetMouseButton(0) && inputState == InputState.Nothing) // Still holding mouse key
        {
            elapsedTime += Time.deltaTime;
            if (elapsedTime > deltaT) //actual dragging 
            {
                inputState = InputState.Dragging;
                lastMouseDownPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            }
        }
        else if (isHoldingMouseButton && !Input.GetMouseButton(0)) // Stopped pressing mouse
        {
            isHoldingMouseButton = false;
            // A press held past deltaT was a drag, and a tap while canShoot is false is dropped,
            // so both go back to Nothing without a shot.
            if (elapsedTime > deltaT || !canShoot)
            {
                //return to nothing state 
                inputState = InputState.Nothing;
            }
            else
            {
                //call shoot only 
                inputState = InputState.Shot;
            }
        }

        if (inputState == InputState.Dragging)
        {
            Vector3 currentMouseWorldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            float movedX = currentMouseWorldPosition.x - lastMouseDownPosition.x ;
            RotateAim(movedX);
            lastMouseDownPosition = currentMouseWorldPosition;
        }
        else if (inputState == InputState.Shot && canShoot)
        {
            shooterScript.ShootBubble(aimDirection);
            inputState = InputState.Nothing;
        }
    }

    void CheckForGameplayInputPC()
    {
        bool canShoot = Shooter.instance.canShoot;

        // The aim follows the cursor only while it is strictly inside the screen. Outside it, the
        // last angle is kept.
        if(Input.mousePosition.x > 0)
        {
            if (Input.mousePosition.x < Screen.width)
            {
                if (Input.mousePosition.y > 0)
                {
                    if (Input.mousePosition.y < Screen.height)
                    {
                        Vector3 currentMouseWorldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                        RotateAim(currentMouseWorldPosition);
                    }
                }
            }
        }

        if (Input.GetMouseButtonUp(0) && canShoot)
        {
            // A release over a collider carrying a tk2dUIItem does not shoot. A hit on any other
            // collider, or no hit at all, shoots.
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if(Physics.Raycast(ray, out hit))
            {
                tk2dUIItem tkItem = hit.collider.gameObject.GetComponent<tk2dUIItem>();
                if(tkItem == null)
                {
                    shooterScript.ShootBubble(aimDirection);
                }
            }
            else
            {
                shooterScript.ShootBubble(aimDirection);
            }
            inputState = InputState.Nothing;
            aimAngleSmoother.Clear();
        }
    }

    public void EnablePreciseAim()
    {
        isPreciseAim = true;
        DrawAim();
    }

    public void DrawAim()
    {
        Color color = ChooseAimColor();

        if (isPreciseAim)
        {
            RaycastHit hit;
            Vector3 origin = transform.position;
            Vector3 currentDirection = aimDirection;
            bool hasHit = false;
            int currentDotIndex = 0;
            float currentDistance = dotDistance;
			float hitDiscance = 0;
            // Casting a sphere of radius bubbleShotCollisionSphereRatio, rather than a thin ray,
            // makes the guide stop where a bubble of that size would first touch something.
            while (( hasHit = Physics.SphereCast(origin, 
								  Bubble.bubbleShotCollisionSphereRatio, 
								  currentDirection, 
								  out hit, 
								  1000f, 
								  layerMask)) == true)
            {

	                hitDiscance = 0;
	                // Distances restart at zero for each segment, so the first dot of a bounced
	                // segment sits on the previous hit point. With hit.distance 3.5 and
	                // dotDistance 1, dots land at 0, 1, 2 and 3 along the segment.
	                currentDistance = 0;
					if(
						staticBubbleLayer == hit.collider.gameObject.layer ||
						ceilingLayer == hit.collider.gameObject.layer
					)
					{
						break;
					}
	                else
	                {
	                    // hit a wall, draw dots until the point, then change direction and continue casting ray
		                hitDiscance += hit.distance;
		                while(currentDistance < hitDiscance)
		                {
			                if(aimPoints.Count - 1 < currentDotIndex)
			                {
				                aimPoints.Add((Instantiate(aimDot) as GameObject).transform);
				                aimDotScripts.Add(aimPoints[aimPoints.Count - 1].GetComponent<AimDot>());
			                }
			                aimPoints[currentDotIndex].gameObject.SetActive(true);
			                aimPoints[currentDotIndex].position = origin + currentDirection * currentDistance;
			                currentDotIndex++;
			                currentDistance += dotDistance;
		                }
		                // Negating x mirrors the path as if off a vertical wall. The next cast
		                // starts from the hit point.
		                currentDirection = new Vector3(-currentDirection.x, currentDirection.y);
		                origin = hit.point;

	                }
            }
			// hasHit is true here only after the break on a static bubble or the ceiling. If a
			// cast found nothing, the path simply ends after the last wall segment with no final
			// dot.
			if(hasHit)
			{
				if(hit.collider.gameObject.layer == staticBubbleLayer || ceilingLayer == hit.collider.gameObject.layer) 
				{
		            // fill in the dots between the last origin and the hit static bubble or ceiling
					currentDistance = 0;
			        hitDiscance = hit.distance;
			        while(currentDistance < hitDiscance)
			        {
				        if(aimPoints.Count - 1 < currentDotIndex)
				        {
					        aimPoints.Add((Instantiate(aimDot) as GameObject).transform);
					        aimDotScripts.Add(aimPoints[aimPoints.Count - 1].GetComponent<AimDot>());
				        }
				        aimPoints[currentDotIndex].gameObject.SetActive(true);
				        aimPoints[currentDotIndex].position = origin + currentDirection * currentDistance;
				        currentDotIndex++;
				        currentDistance += dotDistance;
			        }
					// from last dot on ray, fill in the dot on the point a bubble would be set static on, mark down as the last used dot in aimPoints array
			        if(aimPoints.Count - 1 < currentDotIndex)
			        {
				        aimPoints.Add((Instantiate(aimDot) as GameObject).transform);
				        aimDotScripts.Add(aimPoints[aimPoints.Count - 1].GetComponent<AimDot>());
			        }
			        aimPoints[currentDotIndex].gameObject.SetActive(true);
					// currentDotIndex is not advanced after this last dot, so the hide loop below
					// starts one past it when hasHit is true.
					aimPoints[currentDotIndex].position = hit.point;
				}
			}
			// hide the unused dots; with no stop, the dot at currentDotIndex was not placed either
			for(int a = hasHit ? currentDotIndex + 1 : currentDotIndex; a < aimPoints.Count; a++)
			{
				aimPoints[a].gameObject.SetActive(false);
			}

        }
        else
        {
	        // The plain guide ignores collisions: dot i goes i times dotDistance from
	        // firstDotPosition along aimDirection, and dot 0 is left where it is.
	        for (int i = 1; i < aimPoints.Count; i++) {
	            aimPoints[i].position = firstDotPosition + aimDirection * i * dotDistance;
	        }
        }
        
        // Tints every pooled dot, hidden ones included.
        for(int a = 0; a < aimPoints.Count; a++)
        {
            aimDotScripts[a].SetColor( color );
        }
    }

    private Color ChooseAimColor()
    {
        // With no current bubble the type stays RandomBubble, which matches none of the checks
        // below and gives white.
        Bubble currentBubble = shooterScript.GetCurrentBubble();
        Bubble.BubbleType type = Bubble.BubbleType.RandomBubble;
        if (currentBubble != null)
            type = currentBubble.bubble_type;

        if (type == Bubble.BubbleType.Red)
            return Color.red;
        if (type == Bubble.BubbleType.Blue)
            return Color.blue;
        if (type == Bubble.BubbleType.Green)
            return Color.green;
        if (type == Bubble.BubbleType.Purple)
            return Color.magenta;
        if (type == Bubble.BubbleType.Yellow)
            return Color.yellow;
        if (type == Bubble.BubbleType.Rainbow)
            return Color.black;
        if (type == Bubble.BubbleType.Fire)
            return new Color(1, 0.6f, 0);
        if (type == Bubble.BubbleType.Lightning)
            return Color.cyan;

        return Color.white;
    }

    private void RotateAim(float movedX)
    {
        // The angle is measured from straight up and is positive to the right, since x = sin and y
        // = cos. An angle of 0 gives (0, 1).
        aimAngle = aimAngle + movedX / dragSensitivity;
        aimAngle = Mathf.Clamp(aimAngle, -maxAngleToRotate, maxAngleToRotate);
        aimDirection = new Vector3(Mathf.Sin(aimAngle), Mathf.Cos(aimAngle));
    }

    private void RotateAim(Vector3 currentMouseWorldPosition)
    {
        Vector2 aimVector = new Vector2(currentMouseWorldPosition.x - shooterPosition.x, currentMouseWorldPosition.y - shooterPosition.y);
        // A cursor below the shooter snaps to the extreme angle on its side instead of giving an
        // angle past horizontal.
        if (aimVector.y < 0) //to prevent 2 branches with acos 
        {
            if (aimVector.x >= 0)
            {
                aimAngle = maxAngleToRotate;
            }
            else
            {
                aimAngle = -maxAngleToRotate;
            }
        }
        else
        {
            float dist = Vector2.Distance(currentMouseWorldPosition, shooterPosition);
            // A cursor exactly on the shooter keeps the previous angle, which avoids dividing by a
            // zero magnitude.
            if (dist != 0)
            {
                // Acos of the cosine between aimVector and up gives an unsigned angle from 0 to
                // PI, and the sign comes from x. For example, (1, 1) gives about 0.785, which the
                // default clamp of 1.309 leaves unchanged.
                aimAngle = Mathf.Acos(Vector2.Dot(aimVector, Vector2.up) / aimVector.magnitude);
                if (aimVector.x < 0)
                {
                    aimAngle = aimAngle * (-1);
                }    
            }   
        }

        aimAngle = Mathf.Clamp(aimAngle, -maxAngleToRotate, maxAngleToRotate);

        // Smoother vector angle result by calculate average by last 5 results
        aimAngleSmoother.Add(aimAngle);
        // Adding a sixth entry drops the oldest, so the average covers at most the last five
        // angles.
        if (aimAngleSmoother.Count >= 6)
        {
            aimAngleSmoother.RemoveAt(0);
        }


        // The moving average replaces the raw angle: 0.2, 0.4 and 0.6 average to 0.4. Every entry
        // was clamped, so the average stays inside the range.
        aimAngle = 0;
        for (int i = 0; i < aimAngleSmoother.Count; i++)
        {
            aimAngle = aimAngle + aimAngleSmoother[i] / aimAngleSmoother.Count;
        }

        aimDirection = new Vector3(Mathf.Sin(aimAngle), Mathf.Cos(aimAngle));

    }
	
	void DeleteDots() {
		// Remove all active dots
		for(int i = 0; i < aimPoints.Count; i++)
			Destroy(aimPoints[i]);
		// Only aimPoints is emptied here; aimDotScripts keeps its entries.
		aimPoints.Clear();
	}
}
