/*
 * Opens the inbox menu through GUIManager when OpenInboxMenu is invoked.
 */
using UnityEngine;

public class InboxOpenButtonComponent : MonoBehaviour 
{
	void OpenInboxMenu()
	{
		GUIManager.instance.OpenInboxMenu();
	}
}
