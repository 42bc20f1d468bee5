/*
 * Runs a play session. On scene load it restores the level and score from PlayerPrefs and lays out
 * a chain of five hurdles. From then on, each hurdle that reaches the border (reported by
 * HurdleController) spawns the next one and scores a point through LevelManagement. When the
 * points reach the level's hurdle count, the level advances, HurdleManagement retunes which
 * prefabs are used and how many, and InfoObj is told to recolor. A loss calls Restart, which saves
 * the score and freezes play, and the PlayerPrefs keys "request", "adtrue", "newscore" and "Spawn"
 * carry state across the scene reload that follows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameController : MonoBehaviour {

	[Header ("GameObjects")]
	[Space]
	public List<Texture> players;
	public List<Color> playercolors;
	public Material playermat1;
	public Material playermat2;
	public List<GameObject> AllHurdles;
	public GameObject FinalObject;
	public GameObject newhurdle;
	public Slider levelprogress;
	public GameObject BGimage;
	public AudioSource AchievementSound;
	public GameObject WinParticle;
	public GameObject tapimage;
	public GameObject playpanel;
	public Text _tutorialtext;

	[Header ("Transform")]
	[Space]
	public Transform startposition;
	public Transform firststartposition;

	[Header ("Text")]
	[Space]
	public Text ScoreText;
	public Text CurrentLevelText;
	public Text NextLevelText;
	public List<Text> PointsAnimation;
	private Text currentpointsqueue;
	private Queue <Text> pointsqueue = new Queue<Text> ();
	public Text currentscore;
	public  Color[] colorcodes;
	public Text HighestScore;

	[Header ("Variables")]
	[Space]
	public int selectedcolor;
	/// <summary>
	/// When true, the next ReSpawn uses the saved or tutorial index instead of a random one, then
	/// clears itself.
	/// </summary>
	public bool firstindex;
	public int LevelScore;
	public int levelpoints;
	public int levelnumber;
	public int numberofhurdles;
	public int hurdleindex;
	/// <summary>
	/// Prefab index window for random hurdles: minrange is inclusive and maxrange exclusive, both
	/// set per level by HurdleManagement.
	/// </summary>
	public int maxrange;
	public int minrange;
	/// <summary>
	/// Regular hurdles placed since the last FinalObject.
	/// </summary>
	public int hurdlesSpawned;
	public bool showTutorial;
	public bool firsttutorial;
	public GameObject pausePannel;
	public GameObject adpanel;
	public bool lost;
	public int newlevelnumber;
	public int showt;
	public bool isready;

	[Header ("RealTime")]
	public GameObject crossobj;
	public float prevtime;
	public float nowtime;

	public bool requesttutorial;

	public Image[] barimages;
	public GameObject[] tutorialsanimimage;
	public GameObject alltutorial;

	/// <summary>
	/// Set by EnablePower on a 20-second timer and consumed by the next spawned hurdle that carries
	/// a power object.
	/// </summary>
	public bool enablepower = false;

	void Start () {
		// TutorialBtn writes 2 before reloading, so this session runs as the tutorial.
		if (PlayerPrefs.GetInt ("request") == 2) {
			requesttutorial = true;
		}
		showt = PlayerPrefs.GetInt ("showtt");
		// After a rewarded-video restart the saved score is kept and the level is not rolled back.
		// Otherwise the level drops back, e.g. 8 gives 8 - 3 + 1 = 6, while 10 and 11 stay as they
		// are.
		if (PlayerPrefs.GetInt ("adtrue") == 1) {
			LevelScore = PlayerPrefs.GetInt ("newscore");
		} else if (PlayerPrefs.GetInt ("LevelNumber") % 5 > 1) {
			newlevelnumber = PlayerPrefs.GetInt ("LevelNumber") % 5;
			PlayerPrefs.SetInt ("LevelNumber", PlayerPrefs.GetInt ("LevelNumber") - newlevelnumber + 1);
		}
		// Defaults to 1 when the key has never been written.
		levelnumber = PlayerPrefs.GetInt ("LevelNumber", 1);
		// Time scale survives scene reloads, so this undoes the 0 left by Restart or pause.
		Time.timeScale = 1;
		for (int i = 0; i < PointsAnimation.Count; i++) {
			pointsqueue.Enqueue (PointsAnimation [i]);
		}
		if (requesttutorial) {
			levelnumber = 1;
			showt = 0;
		}
		CurrentLevelText.text = levelnumber.ToString ();
		NextLevelText.text = (levelnumber + 1).ToString ();
		levelprogress.minValue = 0;
		levelprogress.maxValue = 20;
		HurdleManagement ();
		// Each ReSpawn places a hurdle at startposition and then moves startposition to that
		// hurdle's first child, so these five calls lay out a connected chain.
		startposition = firststartposition;
		for (int i = 0; i < 5; i++) {
			ReSpawn ();
		}
		// The offset is static, so it may still be 0 from a stop in the previous session.
		HurdleController.speedoffset = 1;
		Invoke ("EnablePower", 20f);
		GA_TestLogEvents.Instance.GameAnalyticeEventStart ("Level " + levelnumber + " Start");
		currentscore.text = LevelScore.ToString ();
		MopubMediation.Instance.ShowBanner();
		MopubMediation.Instance.requestgameplayInterstitial();
		MopubMediation.Instance.requestRewardedVideo();
	}
		
	public void ReSpawn (){
		// The first hurdle repeats the one the player lost on (saved as "Spawn" by
		// HurdleController), or prefab 0 in the tutorial.
		if (firstindex) {
			if (requesttutorial) {
				hurdleindex = 0;
			} else {
				hurdleindex = PlayerPrefs.GetInt ("Spawn", 0);
			}
			firstindex = false;
		} else {
			// Integer Random.Range excludes maxrange, so for example levels 9 to 12 pick indices 3
			// to 9.
			hurdleindex = Random.Range (minrange, maxrange);			
		}
		// With 20 hurdles per level this equals 4, so every fifth spawn is the FinalObject and the
		// counter restarts.
		if (hurdlesSpawned == numberofhurdles / 5) {
			newhurdle = (GameObject)Instantiate (FinalObject, startposition.position, Quaternion.Euler (-90, 0, 0));
			hurdlesSpawned = 0;
		} else {
			newhurdle = (GameObject)Instantiate (AllHurdles [hurdleindex], startposition.position, Quaternion.Euler (-90, 0, 0));
			// A pending power goes to the first regular hurdle whose prefab has a power object,
			// and the timer is then re-armed for another 20 seconds.
			if (enablepower && newhurdle.GetComponent<HurdleController>().Powerobj != null) {
				enablepower = false;
				newhurdle.GetComponent<HurdleController>().Powerobj.SetActive (true);
				Debug.Log ("Getting Power "+enablepower);
				Invoke ("EnablePower", 20f);
			}
			hurdlesSpawned++;
		}
		// Every hurdle prefab, FinalObject included, needs a first child to anchor the next
		// hurdle.
		startposition = newhurdle.transform.GetChild (0).transform;		
	}

	public void ReSpawn2(){
		// Places one hurdle picked from the whole list now and schedules a normal ReSpawn two
		// seconds later.
		Invoke ("ReSpawn", 2);
		hurdleindex = Random.Range (0, AllHurdles.Count);
		newhurdle = (GameObject)Instantiate (AllHurdles [hurdleindex], startposition.position, Quaternion.Euler (-90, 0, 0));
		startposition = newhurdle.transform.GetChild (0).transform;
	}

	/// <summary>
	/// Awards points for a passed hurdle and advances the level when all hurdles are passed.
	/// </summary>
	public void LevelManagement (){
		// Dequeue throws on an empty queue, so PointsAnimation needs at least one popup;
		// re-enqueuing at the back reuses the popups in turn.
		currentpointsqueue = pointsqueue.Dequeue ();
		currentpointsqueue.transform.parent.gameObject.SetActive (true);
		levelpoints++;
		// A shield doubles the reward, e.g. +6 instead of +3 on level 3.
		if (BallControls.isshield) {
			LevelScore += levelnumber * 2;
			currentpointsqueue.text = "+"+(2* levelnumber).ToString();
		} else {
			LevelScore += levelnumber;
			currentpointsqueue.text = "+" + levelnumber.ToString ();
		}
		Invoke ("DisableText", 1f);
		pointsqueue.Enqueue (currentpointsqueue);
		levelprogress.value++;
		Debug.Log (numberofhurdles);
		// CheckPlayerState runs after InitializeLevel has already raised levelnumber.
		if (levelpoints == numberofhurdles) {
			GetComponent<InfoObj> ().shouldchange = true;
			InitializeLevel ();
			CheckPlayerState ();
		}
		ScoreText.text = LevelScore.ToString ();


	
	}

	void DisableText(){
		currentpointsqueue.transform.parent.gameObject.SetActive (false);
	}

	/// <summary>
	/// Initializes the level.
	/// </summary>
	void InitializeLevel (){
		// In the tutorial the level never advances; time and all hurdles stop and the play panel
		// is shown.
		if (requesttutorial) {
			Time.timeScale = 0;
			HurdleController.speedoffset = 0;
			playpanel.SetActive (true);
		} else {
			levelprogress.value = 0;
			levelpoints = 0;
			GA_TestLogEvents.Instance.GameAnalyticeEventStart ("Level " + levelnumber + " Complete");
			levelnumber++;
			GA_TestLogEvents.Instance.GameAnalyticeEventStart ("Level " + levelnumber + " Start");
			// Persisted so the next scene load resumes here, subject to the rollback in Start.
			PlayerPrefs.SetInt ("LevelNumber", levelnumber);
			Debug.Log (PlayerPrefs.GetInt ("LevelNumber"));
			CurrentLevelText.text = levelnumber.ToString ();
			NextLevelText.text = (levelnumber + 1).ToString ();
			HurdleManagement ();
			levelprogress.maxValue = numberofhurdles;
		}
             
        
	}

	/// <summary>
	/// Sets the hurdle range and hurdle count for the current level.
	/// </summary>
	public void HurdleManagement(){
		// Higher tiers shift the random window toward later entries of AllHurdles and, from level
		// 25, lengthen the level. Past level 40 a level takes 50 points, with a FinalObject after
		// every 10 regular hurdles.
		if (levelnumber <= 8) {
			maxrange = 6;
			minrange = 0;
			numberofhurdles = 20;
		} else if (levelnumber > 8 && levelnumber <= 12) {
			maxrange = 10;
			minrange = 3;
			numberofhurdles = 20;
		} else if (levelnumber > 12 && levelnumber <= 18) {
			maxrange = 20;
			minrange = 6;
			numberofhurdles = 20;
		} else if (levelnumber > 18 && levelnumber <= 24) {
			maxrange = 25;
			minrange = 9;
			numberofhurdles = 20;
		} else if (levelnumber > 24 && levelnumber <= 30) {
			maxrange = 30;
			minrange = 12;
			numberofhurdles = 25;
		} else if (levelnumber > 30 && levelnumber <= 40) {
			maxrange = 33;
			minrange = 15;
			numberofhurdles = 30;
		} else {
			minrange = 15;
			numberofhurdles = 50;
			maxrange = 33;
		}
		// Clamps the exclusive upper bound so that random indices stay inside the list.
		if (maxrange > AllHurdles.Count) {
			maxrange = AllHurdles.Count;
		}
		levelprogress.maxValue = numberofhurdles;
	}

	public void RestartGame(){
		PlayerPrefs.SetInt("request", 0);
		PlayerPrefs.SetInt ("adtrue", 0);
		Application.LoadLevel (Application.loadedLevel);
	}

	/// <summary>
	/// Reward handler subscribed in OnEnable; the flag makes the reloaded Start restore "newscore"
	/// and skip the level rollback.
	/// </summary>
	public void adrestart(string adunitid,string label,float amount){
		PlayerPrefs.SetInt ("adtrue", 1);
		Application.LoadLevel (Application.loadedLevel);
	}

	/// <summary>
	//pause and stop the game object movement and other stuffes
	/// </summary>
	public void pause(){
		Time.timeScale = 0f;
		pausePannel.SetActive (true);
	}

	public void resume(){
		Time.timeScale = 1f;
		pausePannel.SetActive (false);
	}
	/// <summary>
	/// Called by HurdleController on a loss; the score is stored so that a rewarded restart can
	/// bring it back.
	/// </summary>
	public void Restart(){
		PlayerPrefs.SetInt("request", 0);

		currentscore.text = "Score: "+LevelScore.ToString ();
		PlayerPrefs.SetInt ("newscore", LevelScore);
		if (LevelScore > PlayerPrefs.GetInt ("HighScore")) {
			PlayerPrefs.SetInt ("HighScore", LevelScore);
		}
		HighestScore.text = "Highest Score: " + PlayerPrefs.GetInt ("HighScore").ToString ();
		Time.timeScale = 0;
		// On levels whose remainder mod 5 is 3 or 4, the ad panel is offered instead of the
		// counted interstitial.
		if (levelnumber % 5 >= 3) {
			adpanel.SetActive (true);
		} else {
			showgameplayinterstitialoncross ();
			BGimage.SetActive (true);
		}
		// Uses a realtime wait, since scaled waits do not advance while time scale is 0.
		StartCoroutine (waitforreal ());

	}

	/// <summary>
	/// index must be valid in both lists; the shared materials change for every object that uses
	/// them.
	/// </summary>
	public void SelectShape(int index){
		playermat1.mainTexture = players[index];
		playermat2.color = playercolors[index];

	}

	public void Showreward(){
		MopubMediation.Instance.showRewardedVideos ();
	}

	/// <summary>
	/// At fixed milestone levels this sets numbered PlayerPrefs keys to 0; other levels write
	/// nothing.
	/// </summary>
	public void CheckPlayerState(){
		if (levelnumber == 5) {
			PlayerPrefs.SetInt ("1", 0);
		} else if (levelnumber == 12) {
			PlayerPrefs.SetInt ("2", 0);
		} else if(levelnumber == 21){
			PlayerPrefs.SetInt ("3", 0);
		}else if(levelnumber == 33){
			PlayerPrefs.SetInt ("4", 0);
		}else if(levelnumber == 46){
			PlayerPrefs.SetInt ("5", 0);
		}else if(levelnumber == 61){
			PlayerPrefs.SetInt ("2", 0);
		}else if(levelnumber == 78){
			PlayerPrefs.SetInt ("6", 0);
		}else if(levelnumber == 97){
			PlayerPrefs.SetInt ("7", 0);
		}else if(levelnumber == 118){
			PlayerPrefs.SetInt ("2", 0);
		}else if(levelnumber == 141){
			PlayerPrefs.SetInt ("8", 0);
		}else if(levelnumber == 166){
			PlayerPrefs.SetInt ("9", 0);
		}else if (levelnumber == 193){
			PlayerPrefs.SetInt ("10", 0);
		}else if (levelnumber == 222){
			PlayerPrefs.SetInt ("11", 0);
		}else if (levelnumber == 253){
			PlayerPrefs.SetInt ("12", 0);
		}else if (levelnumber == 286){
			PlayerPrefs.SetInt ("13", 0);
		}else if (levelnumber == 321){
			PlayerPrefs.SetInt ("14", 0);
		}
	}

	/// <summary>
	/// Paired with OnDisable so the handler is dropped when a reload destroys this object.
	/// </summary>
	private void OnEnable(){
		MoPubManager.OnRewardedVideoReceivedRewardEvent += adrestart;
	}

	private void OnDisable(){
		MoPubManager.OnRewardedVideoReceivedRewardEvent -= adrestart;
	}

	/// <summary>
	/// Switches tutorial frames, shows the tap prompt and stops time and every hurdle.
	/// </summary>
	void Tutorial(){
		tutorialsanimimage [0].SetActive (false);
		tutorialsanimimage [1].SetActive (true);
		tapimage.SetActive (true);
		showTutorial = true;
		Time.timeScale = 0f;
		HurdleController.speedoffset = 0f;
		firsttutorial = true;
		isready = true;
	}

	IEnumerator waitforreal(){
		yield return new WaitForSecondsRealtime (2f);
		crossobj.SetActive (true);
    }
	public void Rateus(){
		Application.OpenURL ("https://play.google.com/store/apps/details?id=com.dradenor.runaway.balls.ultimate.challange");
	}
	public void	TutorialBtn(){
		PlayerPrefs.SetInt ("request", 2);
		Application.LoadLevel (Application.loadedLevel);
	}

	/// <summary>
	/// Counts calls in PlayerPrefs; reaching 6 shows the interstitial and resets the count to 1, so
	/// after the first ad one shows every fifth call.
	/// </summary>
	public void	showgameplayinterstitialoncross(){
		PlayerPrefs.SetInt ("Showad", PlayerPrefs.GetInt ("Showad") + 1);
		if (PlayerPrefs.GetInt ("Showad") == 6) {
			Debug.Log ("ShowGamePlayInterstitial");
			MopubMediation.Instance.ShowGamePlayInterstitial ();
			PlayerPrefs.SetInt ("Showad", 1);
		}
	}
	private void EnablePower(){
		enablepower = true;
		Debug.Log ("Why Every time");
	}
}
