// Stand-in for Unity Analytics (UnityEngine.Analytics): plain, no network; CustomEvent logs the
// event's name and data.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName)
		{
			return CustomEvent(customEventName, null);
		}

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			string line = "Analytics.CustomEvent " + customEventName;
			if (eventData != null)
			{
				foreach (KeyValuePair<string, object> pair in eventData)
				{
					line += " " + pair.Key + "=" + pair.Value;
				}
			}
			Debug.Log(line);
			return AnalyticsResult.Ok;
		}
	}
}
