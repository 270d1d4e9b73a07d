// Stand-in for the GameAnalytics SDK (namespace GA, GA_Queue, GA_User): events are written to the
// log; nothing is sent.
using UnityEngine;

namespace GA
{
	public static class SettingsGA
	{
		public static void SetCustomArea(string customArea)
		{
			Debug.Log("GameAnalytics area: " + customArea);
		}
	}

	public static class API
	{
		public static class Design
		{
			public static void NewEvent(string eventName)
			{
				Debug.Log("GameAnalytics design event: " + eventName);
			}

			public static void NewEvent(string eventName, float value)
			{
				Debug.Log("GameAnalytics design event: " + eventName + " = " + value);
			}
		}

		public static class Business
		{
			public static void NewEvent(string eventName, string currency, int amount)
			{
				Debug.Log("GameAnalytics business event: " + eventName + " " + amount + " " + currency);
			}
		}

		public static class User
		{
			public static void NewUser(GA_User.Gender gender, int? birthYear, int? friendCount)
			{
				Debug.Log("GameAnalytics new user: " + gender + " " + birthYear + " " + friendCount);
			}
		}
	}
}

public class GA_User
{
	public enum Gender
	{
		Female,
	}
}

public static class GA_Queue
{
	/// <summary>
	/// Would send the queued events now; they were only logged.
	/// </summary>
	public static void ForceSubmit()
	{
		Debug.Log("GameAnalytics submit: nothing to send");
	}
}
