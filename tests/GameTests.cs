/*
 * Checks the game scripts end to end by driving Host with the same commands a console user types.
 * It reads the returned screen string, the PlayerPrefs file and the captured console log. Each
 * test seeds preferences by writing the file just before PlayGame, which works because the stub
 * rereads it on every call. Tests then assert on screen text, on objects found through
 * FindObjectsOfType, or on how often a line was logged.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Plays the scripts through the host. The engine stand-in is static, so the tests stay in this one
/// class, which xunit runs one at a time, each from a fresh PlayerPrefs file and the main menu.
/// </summary>
public class GameTests {
	/// <summary>
	/// Collects all console output, Debug.Log included, so Logged can count lines from the SDK
	/// stubs and the scripts.
	/// </summary>
	StringWriter log = new StringWriter ();

	/// <summary>
	/// The prefs file is deleted, the static shield flag is reset and output is redirected before
	/// Open. This order makes the main menu start from defaults and gets its ad and analytics lines
	/// into the log, which the first test checks.
	/// </summary>
	public GameTests (){
		File.Delete (PlayerPrefs.path);
		BallControls.isshield = false;
		Console.SetOut (log);
		Host.Open ();
	}

	/// <summary>
	/// Looked up anew on each use, so after a reload it is the new scene's controller.
	/// </summary>
	static GameController Game { get { return Object.FindObjectOfType<GameController> (); } }
	/// <summary>
	/// Active hurdles in creation order, so index 0 is the oldest one still in play.
	/// </summary>
	static HurdleController[] Hurdles { get { return Object.FindObjectsOfType<HurdleController> (); } }

	/// <summary>
	/// Prefs are newline-separated key=value lines. An empty string empties the file, so every key
	/// falls back to its default.
	/// </summary>
	string Play (string prefs = ""){
		File.WriteAllText (PlayerPrefs.path, prefs);
		return Host.Do ("PlayGame");
	}

	int Logged (string line){
		// Counts occurrences by splitting: a log "a x a" split on "a" gives 3 parts, so 2.
		return log.ToString ().Split (line).Length - 1;
	}

	[Fact]
	public void MainMenuRequestsAdsThenPlayGameLoadsTheGame (){
		// The product is 1 only if each line was logged exactly once; a missing or doubled line
		// fails.
		Assert.Equal (1, Logged ("MoPub: loaded banner") * Logged ("MoPub: loaded interstitial") * Logged ("Start: Main Menu"));
		Play ("request=2");
		Assert.Equal (0, PlayerPrefs.GetInt ("request"));
		Assert.Equal (1, Logged ("Complete: Main Menu"));
		Assert.Equal (1, Application.loadedLevel);
		Assert.NotNull (Game);
	}

	[Fact]
	public void PassedHurdleScoresTheLevelNumberAndItsPopupHidesASecondLater (){
		Play ("LevelNumber=6");
		// 211 frames come to about 4.22 s, just past the first hurdle's crossing at 4 s.
		var screen = Host.Do ("wait 4.2");
		Assert.Contains ("ScoreText=6 ", screen);
		Assert.Contains ("points0=+6 [popup0]", screen);
		Assert.Equal (1, Game.levelprogress.value);
		Assert.DoesNotContain ("[popup0]", Host.Do ("wait 1"));
		Assert.Equal (0, Logged ("Trying to Invoke"));
	}

	[Fact]
	public void LevelGoesUpAfterItsCountOfHurdles (){
		Play ();
		// The first hurdle passes the border at 4 s, the 20th at 32.5 s.
		Assert.Contains ("ScoreText=20 CurrentLevelText=2 NextLevelText=3", Host.Do ("wait 33"));
		Assert.Equal (2, PlayerPrefs.GetInt ("LevelNumber"));
		Assert.InRange (log.ToString ().IndexOf ("Start: Level 1 Complete"), 0, log.ToString ().IndexOf ("Start: Level 2 Start"));
		Assert.Equal (0, Game.levelprogress.value);
	}

	[Fact]
	public void GameStartsWithFiveChainedHurdlesFromTheSavedSpawn (){
		// A saved level of 7 is shown as 6, and hurdle indexes start from the saved Spawn of 4.
		Assert.Contains ("CurrentLevelText=6 NextLevelText=7", Play ("LevelNumber=7\nSpawn=4"));
		// Spawning starts at x = 30, and each hurdle sits 15 beyond the last.
		Assert.Equal (new [] { 30f, 45, 60, 75, 90 }, Array.ConvertAll (Hurdles, h => h.transform.position.x));
		Assert.Equal (4, Hurdles [0].index);
		// FinalObject comes after every count / 5 regular hurdles.
		Assert.Equal ("final(Clone)", Hurdles [4].gameObject.name);
		Assert.Equal (1, Logged ("Start: Level 6 Start") * Logged ("MoPub: showing banner"));
	}

	[Theory]
	[InlineData ("LevelNumber=6", "CurrentLevelText=6 NextLevelText=7 currentscore=0 ")]
	[InlineData ("LevelNumber=8\nadtrue=1\nnewscore=40", "CurrentLevelText=8 NextLevelText=9 currentscore=40 ")]
	public void SavedLevelStaysOutsideTheRestartBandsAndAfterAReward (string prefs, string shown){
		Assert.Contains (shown, Play (prefs));
	}

	[Fact]
	public void PassedHurdleSpawnsTheNextAtTheEndOfTheChainOnce (){
		Play ();
		var first = Hurdles [0];
		var last = Hurdles [4];
		Host.Do ("wait 4.1");
		Assert.False (first.gameObject.activeSelf);
		// Once the first hurdle has left, Hurdles [4] is the new one. It must sit 15 past the old
		// last one, to three decimal places.
		Assert.Equal (last.transform.position.x + 15, Hurdles [4].transform.position.x, 3);
		// The trigger is sent again by hand to a hurdle already passed. The assertions require
		// that no sixth hurdle appears and that whatshappening is logged exactly once.
		first.gameObject.SendMessage ("OnTriggerEnter", Array.Find (Object.FindObjectsOfType<Collider> (), c => c.CompareTag ("Border")));
		Assert.Equal (5, Hurdles.Length);
		Assert.Equal (1, Logged ("whatshappening"));
	}

	[Theory]
	[InlineData (8, 33, 0, 6, 20)]
	[InlineData (9, 33, 3, 10, 20)]
	[InlineData (25, 33, 12, 30, 25)]
	[InlineData (41, 20, 15, 20, 50)]
	public void LevelBandsSetTheHurdleRangeAndCount (int level, int prefabs, int min, int max, int count){
		Play ();
		Game.levelnumber = level;
		// Trims the prefab list to the given count before recomputing. For example, level 41 with
		// 20 prefabs expects the range 15 to 20 and 50 hurdles.
		Game.AllHurdles.RemoveRange (prefabs, 33 - prefabs);
		Game.HurdleManagement ();
		Assert.Equal (new [] { min, max, count }, new [] { Game.minrange, Game.maxrange, Game.numberofhurdles });
	}

	[Fact]
	public void MilestoneLevelClearsItsKey (){
		// Keys "1" and "2" both start at 9; level 5 must clear "1" and leave "2".
		Play ("1=9\n2=9");
		Game.levelnumber = 5;
		Game.CheckPlayerState ();
		Assert.Equal (0, PlayerPrefs.GetInt ("1"));
		Assert.Equal (9, PlayerPrefs.GetInt ("2"));
	}

	[Fact]
	public void PowerShowsOnOneHurdleAfterTwentySeconds (){
		Play ();
		Host.Do ("wait 19.9");
		Assert.DoesNotContain (Hurdles, h => h.Powerobj != null && h.Powerobj.activeSelf);
		Host.Do ("wait 0.2");
		// Waits in half-second steps, at most 100, while enablepower stays set, then 3 s more
		// before counting shown power objects.
		for (int i = 0; i < 100 && Game.enablepower; i++) {
			Host.Do ("wait 0.5");
		}
		Host.Do ("wait 3");
		Assert.Single (Hurdles, h => h.Powerobj != null && h.Powerobj.activeSelf);
	}

	[Fact]
	public void HitEndsTheRunWithTheScoreAndThenTheCross (){
		Play ();
		Host.Do ("wait 4.2");
		var screen = Host.Do ("hit");
		// The hurdle hit is the clone numbered by the saved Spawn, since it is the first hurdle in
		// play.
		Assert.Equal (1, Logged ("this name hurdle" + PlayerPrefs.GetInt ("Spawn") + "(Clone)"));
		Assert.Equal (15, Object.FindObjectOfType<BallControls> ().destructionparticle.emitted);
		Assert.Equal (0, HurdleController.speedoffset);
		Assert.Contains ("currentscore=Score: 1 HighestScore=Highest Score: 1 ", screen);
		Assert.Contains ("[BGimage]", screen);
		Assert.Equal (1, PlayerPrefs.GetInt ("HighScore"));
		Assert.DoesNotContain ("[crossobj]", screen);
		// The cross appears only after a further 2 s.
		Assert.Contains ("[crossobj]", Host.Do ("wait 2"));
	}

	[Theory]
	[InlineData (2, "[BGimage]")]
	[InlineData (3, "[adpanel]")]
	public void LossOffersTheAdOnLevelsEndingIn3Or4 (int level, string panel){
		Play ();
		Game.levelnumber = level;
		Assert.Contains (panel, Host.Do ("hit"));
	}

	[Fact]
	public void SixthLossShowsTheInterstitialAndALowerScoreKeepsTheHighScore (){
		// Showad=5 makes this loss the sixth. After the interstitial, the counter is stored as 1.
		Play ("Showad=5\nHighScore=100");
		Host.Do ("hit");
		Assert.Equal (1, Logged ("MoPub: showing interstitial"));
		Assert.Equal (1, PlayerPrefs.GetInt ("Showad"));
		Assert.Equal (100, PlayerPrefs.GetInt ("HighScore"));
	}

	[Fact]
	public void ShieldTurnsOffTheTouchedPartAndDoublesTheScore (){
		// Set before Play and static, so the shield is on from the scene's start.
		BallControls.isshield = true;
		Play ();
		Host.Do ("hit");
		Assert.False (Hurdles [0].transform.GetChild (1).gameObject.activeSelf);
		Assert.False (Game.lost);
		// The shielded pass scores 2 instead of 1.
		Assert.Contains ("ScoreText=2 ", Host.Do ("wait 4.2"));
	}

	[Fact]
	public void LevelUpFadesTheFogMaterialAndBarsToANewHue (){
		Play ();
		// 32 s stops short of the level-up at 32.5 s, so the captured colors come from before it;
		// the extra 1.5 s covers the level-up and part of the fade.
		Host.Do ("wait 32");
		var info = Object.FindObjectOfType<InfoObj> ();
		var fog = RenderSettings.fogColor;
		var mat = info.mat.color;
		var bar = Game.barimages [0].color;
		Host.Do ("wait 1.5");
		Assert.NotEqual (fog, RenderSettings.fogColor);
		Assert.NotEqual (mat, info.mat.color);
		Assert.NotEqual (bar, Game.barimages [0].color);
	}

	[Fact]
	public void NothingMovesWhilePaused (){
		Play ();
		Assert.Contains ("[pausePannel]", Host.Do ("pause"));
		var x = Hurdles [0].transform.position.x;
		Host.Do ("wait 5");
		Assert.Equal (x, Hurdles [0].transform.position.x);
		Assert.DoesNotContain ("[pausePannel]", Host.Do ("resume"));
		Assert.True (Hurdles [0].transform.position.x < x);
	}

	[Fact]
	public void RestartGameClearsTheFlagsAndReloads (){
		Play ();
		var old = Game;
		// Prefs are rewritten after the load, so the test shows how RestartGame treats them: the
		// score reads 0 despite newscore=9.
		File.WriteAllText (PlayerPrefs.path, "request=2\nadtrue=1\nnewscore=9");
		Assert.Contains ("currentscore=0 ", Host.Do ("RestartGame"));
		Assert.NotSame (old, Game);
		Assert.False (Game.requesttutorial);
	}

	[Fact]
	public void RewardedVideoReloadsKeepingScoreAndLevel (){
		Play ();
		Host.Do ("wait 33");
		Host.Do ("hit");
		// The reload after the reward keeps the level 2 and the score 20 reached in the 33 s run.
		Assert.Contains ("CurrentLevelText=2 NextLevelText=3 currentscore=20 ", Host.Do ("Showreward"));
		Assert.Equal (1, Logged ("MoPub: showing rewarded"));
	}

	[Fact]
	public void TutorialPlaysLevelOneFromHurdleZeroAndStopsAtItsEnd (){
		Play ("LevelNumber=6\nSpawn=4");
		// From a saved level of 6, the tutorial shows level 1 and starts from hurdle index 0. The
		// saved level must still be 6 at the end.
		Assert.Contains ("CurrentLevelText=1 ", Host.Do ("TutorialBtn"));
		Assert.Equal (0, Hurdles [0].index);
		var screen = Host.Do ("wait 33");
		Assert.Contains ("ScoreText=20 CurrentLevelText=1 ", screen);
		Assert.Contains ("[playpanel]", screen);
		Assert.Equal (0, Time.timeScale);
		Assert.Equal (6, PlayerPrefs.GetInt ("LevelNumber"));
	}

	[Fact]
	public void SelectShapeDressesThePlayer (){
		Play ();
		// Index 1 selects both the second color and the shape1 texture.
		Assert.EndsWith ("player=" + Game.playercolors [1] + " shape1", Host.Do ("SelectShape 1"));
	}

	[Fact]
	public void RateusOpensTheStore (){
		Play ();
		Host.Do ("Rateus");
		// Matches only the prefix, so any secure store URL passes.
		Assert.Equal (1, Logged ("OpenURL: https://"));
	}

	[Fact]
	public void ReSpawn2AddsOneHurdleNowAndTheNextTwoSecondsLater (){
		Play ();
		var last = Hurdles [4];
		Host.Do ("ReSpawn2");
		// ReSpawn2 adds one hurdle at once, 15 beyond the last; 2 s later a seventh must be in
		// play.
		Assert.Equal (last.transform.position.x + 15, Hurdles [5].transform.position.x, 3);
		Host.Do ("wait 2");
		Assert.Equal (7, Hurdles.Length);
	}
}
