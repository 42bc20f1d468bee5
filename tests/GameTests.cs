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
	StringWriter log = new StringWriter ();

	public GameTests (){
		File.Delete (PlayerPrefs.path);
		BallControls.isshield = false;
		Console.SetOut (log);
		Host.Open ();
	}

	static GameController Game { get { return Object.FindObjectOfType<GameController> (); } }
	static HurdleController[] Hurdles { get { return Object.FindObjectsOfType<HurdleController> (); } }

	string Play (string prefs = ""){
		File.WriteAllText (PlayerPrefs.path, prefs);
		return Host.Do ("PlayGame");
	}

	int Logged (string line){
		return log.ToString ().Split (line).Length - 1;
	}

	[Fact]
	public void MainMenuRequestsAdsThenPlayGameLoadsTheGame (){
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
}
