/*
 * Prepares the menu scene: ads are requested in Awake, analytics starts in Start, and PlayGame
 * ends the menu event and loads GamePlay.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using GameAnalyticsSDK;


public class MainMenu : MonoBehaviour {

	// Use this for initialization
	void Awake(){
		MopubMediation.Instance.RequestBanner ();
		MopubMediation.Instance.requestgameplayInterstitial ();
	}
	void Start () {
		GameAnalytics.Initialize();
		GA_TestLogEvents.Instance.GameAnalyticeEventStart ("Main Menu");
	}

	public void PlayGame(){
		// Clears the tutorial request so GamePlay starts as a normal session.
		PlayerPrefs.SetInt("request", 0);
		GA_TestLogEvents.Instance.GameAnalyticeEventEnd ("Main Menu");
		SceneManager.LoadScene ("GamePlay");
	}
}
