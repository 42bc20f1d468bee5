// Stand-in for the MoPub ad network's SDK: no ads can be had here, so a request loads the unit at
// once and a show writes to the log; a rewarded video that is shown counts as watched to the end.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class MoPubManager {
	public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
	static HashSet<string> loaded = new HashSet<string> ();

	public static void Request (string unit){
		loaded.Add (unit);
		Debug.Log ("MoPub: loaded " + unit);
	}

	// A banner stays loaded once shown; an interstitial or a video is used up.
	public static bool Show (string unit, bool keep){
		if (!loaded.Contains (unit)) {
			Debug.Log ("MoPub: nothing loaded for " + unit);
			return false;
		}
		Debug.Log ("MoPub: showing " + unit);
		if (!keep) loaded.Remove (unit);
		return true;
	}

	public static void ShowRewarded (string unit){
		if (Show (unit, false)) OnRewardedVideoReceivedRewardEvent?.Invoke (unit, "reward", 1);
	}
}
