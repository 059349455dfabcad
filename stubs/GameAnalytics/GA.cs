// Stand-in for GameAnalytics (GA): design and business events and the custom user id are written to the log (Debug.Log); nothing is sent anywhere.
using UnityEngine;

namespace GA.API
{
	public static class Design
	{
		public static void NewEvent(string eventName)
		{
			Debug.Log("GA design event: " + eventName);
		}

		public static void NewEvent(string eventName, float value)
		{
			Debug.Log("GA design event: " + eventName + " = " + value);
		}
	}

	public static class Business
	{
		public static void NewEvent(string eventName, string currency, int amount)
		{
			Debug.Log("GA business event: " + eventName + " " + amount + " " + currency);
		}
	}
}

namespace GA
{
	public static class SettingsGA
	{
		public static void SetCustomUserID(string id)
		{
			Debug.Log("GA custom user id: " + id);
		}
	}
}
