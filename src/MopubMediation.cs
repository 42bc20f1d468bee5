/// <summary>
/// Single lazily created instance that maps three ad kinds to fixed unit names and forwards
/// requests and shows to MoPubManager. A banner show asks for the unit to stay loaded; an
/// interstitial show passes false, and rewarded videos go through ShowRewarded.
/// </summary>
public class MopubMediation {
	private static MopubMediation instance;
	private MopubMediation() { }
	public static MopubMediation Instance{
		get{
			if (instance == null) {
				instance = new MopubMediation ();
			}
			return instance;
		}
	}
	public string bannerunit = "banner";
	public string interstitialunit = "interstitial";
	public string rewardedunit = "rewarded";

	public void RequestBanner(){
		MoPubManager.Request (bannerunit);
	}

	public void ShowBanner(){
		MoPubManager.Show (bannerunit, true);
	}

	public void requestgameplayInterstitial(){
		MoPubManager.Request (interstitialunit);
	}

	public void ShowGamePlayInterstitial(){
		MoPubManager.Show (interstitialunit, false);
	}

	public void requestRewardedVideo(){
		MoPubManager.Request (rewardedunit);
	}

	public void showRewardedVideos(){
		MoPubManager.ShowRewarded (rewardedunit);
	}
}
