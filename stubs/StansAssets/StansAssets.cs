// Stand-in for Stan's Assets (Ultimate Mobile, Android Native): kept singletons; local notifications are only kept in a pending list; there is no push or advertising service, so those answers carry no id.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T _instance;

	// The one in the scene, or a new kept one.
	public static T instance {
		get {
			if (_instance == null) {
				_instance = (T)FindObjectOfType(typeof(T));
				if (_instance == null) {
					GameObject go = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<T>();
				}
			}
			return _instance;
		}
	}
}

public class UM_PushRegistrationResult
{
	public readonly string deviceId;
	public bool IsSucceeded { get { return !string.IsNullOrEmpty(deviceId); } }

	public UM_PushRegistrationResult(string deviceId)
	{
		this.deviceId = deviceId;
	}
}

public class UM_ScheduledNotification
{
	public string Message;
	public int Seconds;
}

public class UM_NotificationController : SA_Singleton<UM_NotificationController>
{
	// What the device would show later: read by tests.
	public readonly List<UM_ScheduledNotification> PendingNotifications = new List<UM_ScheduledNotification>();

	public event Action<UM_PushRegistrationResult> OnPushIdLoadResult;

	public void ScheduleLocalNotification(string title, string message, int seconds)
	{
		PendingNotifications.Add(new UM_ScheduledNotification { Message = message, Seconds = seconds });
	}

	public void CancelAllLocalNotifications()
	{
		PendingNotifications.Clear();
	}

	public void RetrieveDevicePushId()
	{
		if (OnPushIdLoadResult != null)
			OnPushIdLoadResult(new UM_PushRegistrationResult(""));
	}
}

public class GP_AdvertisingIdLoadResult
{
	public readonly string id;
	public bool IsSucceeded { get { return !string.IsNullOrEmpty(id); } }

	public GP_AdvertisingIdLoadResult(string id)
	{
		this.id = id;
	}
}

public class GooglePlayUtils : SA_Singleton<GooglePlayUtils>
{
	public static event Action<GP_AdvertisingIdLoadResult> ActionAdvertisingIdLoaded;

	public void GetAdvertisingId()
	{
		if (ActionAdvertisingIdLoaded != null) ActionAdvertisingIdLoaded(new GP_AdvertisingIdLoadResult(""));
	}
}
