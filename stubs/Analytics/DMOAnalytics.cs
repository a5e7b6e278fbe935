// Stand-in for the Disney DMO analytics service: each event is written as one line to the log, nothing is sent.
using System.Collections.Generic;
using System.Linq;

namespace Disney.DMOAnalytics {
	public class DMOAnalytics {
		public static readonly DMOAnalytics SharedAnalytics = new DMOAnalytics();

		public void LogAnalyticsEventWithContext(string name, Dictionary<string, object> context) {
			UnityEngine.Debug.Log("[analytics] " + name + " {" + string.Join(", ", (context ?? new Dictionary<string, object>()).Select(kv => kv.Key + "=" + kv.Value)) + "}");
		}
	}
}
