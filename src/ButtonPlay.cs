/*
 * Finds the scene's CameraController on start and moves the camera to the game map when clicked.
 */
using UnityEngine;

public class ButtonPlay : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		cameraControllerScript = FindObjectOfType<CameraController>();
	}

	void OnClick() 
	{
		cameraControllerScript.SetCameraToGameMap();
	}

	private CameraController cameraControllerScript;
}
