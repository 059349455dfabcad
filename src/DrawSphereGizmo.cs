using UnityEngine;

/*
 * Used to draw a sphere gizmo on the scene for debugging
 */
public class DrawSphereGizmo : MonoBehaviour {
	
	/// <summary>
	/// Fixed 0.5 world-unit red sphere, unaffected by the object's scale.
	/// </summary>
	void OnDrawGizmos () {
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere (transform.position, 0.5f);
	}
}
