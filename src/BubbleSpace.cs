/*
 * Keeps one grid slot that holds at most one bubble, tracks whether the slot is taken, and keeps
 * BubbleManager's per-type bubble counts in step. SetCurrentBubble takes a bubble in: it moves it
 * to the StaticBubbles layer, sizes it to the slot radius, parents and snaps it to the slot, and
 * increments its type's count. Every pop or destroy path ends in FreeSpace, and the pop paths and
 * DestroyBubble first decrement that count.
 */
using UnityEngine;

public class BubbleSpace : MonoBehaviour
{
	public bool isEmpty;
	public GameObject currentBubble;
	public Bubble currentBubbleScript;
	public float sphere_radius = 0.2f;
	private Vector3 position; //Used for gizmos only
	public bool isGonnaPopBubble;
	public int indexOnGrid;
		
	/// <summary>
	/// A new slot starts empty. The stored radius and the collider radius are set together so the
	/// scene-view gizmo matches the physics shape.
	/// </summary>
	public void Initialize (float radius, int index)
	{
		indexOnGrid = index;
		sphere_radius = radius;
		((SphereCollider) collider).radius = radius;
		isEmpty = true;
	}
	
	public void SetRadius (float radius)
	{
		sphere_radius = radius;
		((SphereCollider) collider).radius = radius;
	}

	public void SetCurrentBubble (GameObject bubble)
	{
		isEmpty = false; //When stuck a bubble, fill the bubblespace
		currentBubble = bubble;
		bubble.layer = LayerMask.NameToLayer("StaticBubbles");
	
		//Make the bubble shooted a child of the grid splot. This way, we can move the gridspot later on.

		Bubble script = (Bubble) currentBubble.GetComponent(typeof(Bubble)); 
		// The script is cached so PopBubble(int) can use it without looking up the component
		// again.
		currentBubbleScript = script;

		script.SetSize(sphere_radius); // Set Size match the Hex size
		script.SetBubbleState(Bubble.BubbleState.Static, this);

		currentBubble.transform.parent = transform;
		// Snapping to the slot's position after parenting centres the bubble exactly on the grid
		// spot.
		currentBubble.transform.position = transform.position;

		BubbleManager.IncrementBubbleTypeCount(script.bubble_type);
	}

	public GameObject GetCurrentBubble ()
	{
		return currentBubble;
	}


	/// <summary>
	/// This marks the slot taken without assigning a bubble, so isEmpty can be false while
	/// currentBubble is null. DestroyBubble and EditorDestroyBubble check for that case.
	/// </summary>
	public void FillSpace ()
	{
		isEmpty = false;
	}

	public void FreeSpace ()
	{
		isEmpty = true;
		currentBubble = null;
	}

  public void PopBubble ()
  {
    Bubble script = (Bubble) currentBubble.GetComponent(typeof(Bubble));
    BubbleManager.DecrementBubbleTypeCount(script.bubble_type);

    script.PopAndDestroyBubble();
    FreeSpace();
  }

  /// <summary>
  /// Unlike PopBubble(), this uses the cached script, adds the given score and skips the bubble
  /// work when the slot holds none, but it still frees the slot.
  /// </summary>
  public void PopBubble (int score)
  {
    if(currentBubble != null) {
      currentBubbleScript.AddScore(score);
      BubbleManager.DecrementBubbleTypeCount(currentBubbleScript.bubble_type);
      currentBubbleScript.PopAndDestroyBubble();
    }
    FreeSpace();
  }

  /// <summary>
  /// The bubble is released through LooseBubble rather than destroyed, and its type count is not
  /// decremented here.
  /// </summary>
  public void LoosenBubble ()
  {
    Bubble script = (Bubble) currentBubble.GetComponent(typeof(Bubble));
    script.LooseBubble();
    FreeSpace();
  }

	public void DestroyBubble()
	{
		if(!isEmpty)
		{
		  if(currentBubble != null) {
        Bubble script = (Bubble) currentBubble.GetComponent(typeof(Bubble));
        BubbleManager.DecrementBubbleTypeCount(script.bubble_type);
		    Destroy(script.gameObject);
		  }
		  FreeSpace();
		}
	}
	
	/// <summary>
	/// This is the editor-time variant. It uses DestroyImmediate and leaves the type counts
	/// unchanged.
	/// </summary>
	public void EditorDestroyBubble()
	{
		if(!isEmpty)
		{
		  if(currentBubble != null) {
				DestroyImmediate(currentBubble);
			}	
			FreeSpace();
		}
	}
	
	/*
	 * Draws the sphere of each GridSpot in the scene view.
	 */
	void OnDrawGizmos ()
	{
		position = transform.position;
		Gizmos.DrawWireSphere (position, sphere_radius);
	}
}
