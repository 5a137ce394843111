// Stand-in for Unity Analytics (UnityEngine.Analytics): no analytics service; events are recorded and
// printed with the Debug.Log lines.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		/// <summary>The events sent, oldest first.</summary>
		public static readonly List<(string name, IDictionary<string, object> data)> sent = new List<(string, IDictionary<string, object>)>();

		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			sent.Add((customEventName, eventData));
			Debug.Log("Analytics: " + customEventName + (eventData == null ? "" : " " + string.Join(", ", eventData)));
		}
	}
}
