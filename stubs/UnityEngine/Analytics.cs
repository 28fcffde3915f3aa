// Stand-in for Unity Analytics (UnityEngine.Analytics): CustomEvent prints the event and does nothing more.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Analytics
{
	/// <summary>
	/// Only Ok exists here; Unity's AnalyticsResult also has failure values such as NotInitialized
	/// and TooManyItems.
	/// </summary>
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName)
		{
			return CustomEvent(customEventName, null);
		}

		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			StringBuilder line = new StringBuilder("[Analytics] ").Append(customEventName);
			if (eventData != null)
			{
				line.Append(" {");
				bool first = true;
				foreach (KeyValuePair<string, object> pair in eventData)
				{
					line.Append(first ? "" : ", ").Append(pair.Key).Append('=').Append(pair.Value);
					first = false;
				}
				line.Append('}');
			}
			Debug.Log(line.ToString());
			return AnalyticsResult.Ok;
		}
	}
}
