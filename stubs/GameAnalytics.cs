// Stand-in for the GameAnalytics SDK: there is no analytics service here, so each event is written
// to the log with its status.
using UnityEngine;

namespace GameAnalyticsSDK {
	public static class GameAnalytics {
		public static void Initialize (){
			Debug.Log ("GameAnalytics: initialized");
		}

		public static void NewEvent (string status, string eventName){
			Debug.Log ("GameAnalytics: " + status + ": " + eventName);
		}
	}
}
