/*
 * Drives the game scripts from text. Open registers two scene builders with Engine, loads scene 0
 * and runs a frame. Main then passes each line it reads to Do, which waits, raises a collision or
 * calls a public method by name, runs one more frame and returns a snapshot of the screen.
 * GamePlayScene wires GameController, InfoObj, BallControls and 33 hurdle prefabs by hand, and
 * keeps the ball, border and panels in static fields that Step, Hit and Screen read. Engine
 * detects no collisions, so Step raises a trigger for each hurdle left of the border, and Hit
 * raises a collision with the hurdle nearest the ball.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Does the engine's part: builds the two scenes in code, runs frames and turns typed lines into
/// button presses, waits and collisions.
/// </summary>
public class Host {
	/// <summary>
	/// These materials outlive scene reloads, so a rebuilt GamePlay scene dresses the same objects.
	/// Screen reads playermat1's texture and playermat2's color.
	/// </summary>
	static Material playermat1 = new Material (), playermat2 = new Material (), levelmat = new Material ();
	/// <summary>
	/// Cleared at each GamePlay build, so Screen lists only the current scene's panels.
	/// </summary>
	static List<GameObject> panels = new List<GameObject> ();
	static GameObject ball;
	static Collider border;

	static void Main (){
		Console.WriteLine (Open ());
		string line;
		while ((line = Console.ReadLine ()) != null) {
			Console.WriteLine (Do (line));
		}
	}

	public static string Open (){
		Engine.scenes = new List<(string, Action)> { ("MainMenu", MainMenuScene), ("GamePlay", GamePlayScene) };
		Application.LoadLevel (0);
		Step ();
		return Screen ();
	}

	/// <summary>
	/// wait S, hit, or a button press with an optional whole-number argument; then one frame runs.
	/// </summary>
	public static string Do (string line){
		var words = line.Trim ().Split (' ');
		if (words [0] == "wait") {
			// Seconds become whole frames. For example, wait 4.2 gives 4.2 / 0.02 = 210 frames,
			// and the Step below adds one, for 211 in all. A count of zero or less runs none here.
			for (var frames = Math.Round (float.Parse (words [1]) / Engine.frame); frames > 0; frames--) {
				Step ();
			}
		} else if (words [0] == "hit") {
			Hit ();
		} else if (!Press (words [0], words.Skip (1).Select (w => (object)int.Parse (w)).ToArray ())) {
			return "unknown: " + words [0];
		}
		// This frame lets Start, Update and any scene load the action asked for take effect before
		// the screen is read.
		Step ();
		return Screen ();
	}

	// A hurdle that has got past the border leaves play through its trigger.
	static void Step (){
		Engine.Frame ();
		// Only active hurdles are found, so a hurdle that stays active left of the border gets the
		// message again on every frame.
		foreach (var hurdle in Object.FindObjectsOfType<HurdleController> ()) {
			if (hurdle.transform.position.x < border.transform.position.x) {
				hurdle.gameObject.SendMessage ("OnTriggerEnter", border);
			}
		}
	}

	static void Hit (){
		// Only hurdles tagged Hurdle count, so the final object is never hit. With no active
		// hurdle, this gives null and nothing is sent.
		var hurdle = Object.FindObjectsOfType<HurdleController> ().Where (h => h.CompareTag ("Hurdle"))
			.OrderBy (h => Math.Abs (h.transform.position.x - ball.transform.position.x)).FirstOrDefault ();
		// Child 1 is the part collider made in Hurdle, reported as the collider that was touched.
		var contact = new ContactPoint { thisCollider = hurdle?.transform.GetChild (1).GetComponent<Collider> () };
		hurdle?.gameObject.SendMessage ("OnCollisionEnter", new Collision { gameObject = ball, contacts = new [] { contact } });
	}

	static bool Press (string name, object[] args){
		var found = false;
		foreach (var script in Object.FindObjectsOfType<MonoBehaviour> ()) {
			// DeclaredOnly keeps inherited methods such as Invoke or StartCoroutine from matching.
			// Every active script that declares the name with the right parameter count is called,
			// so a name shared by two scripts runs both.
			var method = script.GetType ().GetMethod (name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
			if (method != null && method.GetParameters ().Length == args.Length) {
				method.Invoke (script, args);
				found = true;
			}
		}
		return found;
	}

	static string Screen (){
		var shown = Object.FindObjectsOfType<Text> ().Select (t => t.gameObject.name + "=" + t.text)
			.Concat (panels.Where (p => p.activeInHierarchy).Select (p => "[" + p.name + "]"));
		// Texts come as name=text in creation order, then active panels in brackets, then fog and
		// player colors and the texture name, for example "player=RGBA(0.000, 0.500, 1.000, 1.000)
		// shape1".
		return string.Join (" ", shown) + " fog=" + RenderSettings.fogColor + " player=" + playermat2.color + " " + playermat1.mainTexture?.name;
	}

	static void MainMenuScene (){
		new GameObject ("MainMenu").AddComponent<MainMenu> ();
	}

	static void GamePlayScene (){
		panels.Clear ();
		var game = new GameObject ("GameController").AddComponent<GameController> ();
		var info = game.gameObject.AddComponent<InfoObj> ();
		game.players = new List<Texture> { new Texture { name = "shape0" }, new Texture { name = "shape1" } };
		game.playercolors = new List<Color> { new Color (1, 0.5f, 0), new Color (0, 0.5f, 1) };
		game.playermat1 = playermat1;
		game.playermat2 = playermat2;
		info.mat = levelmat;
		// A copy of the list, so InfoObj and the controller do not share one list object.
		info.allcolors = new List<Color> (game.playercolors);
		game.barimages = new [] { Make ("bar").AddComponent<Image> () };
		// The container is inactive, so prefabs take no part in frames. A clone is made without a
		// parent, so it comes into play.
		var prefabs = Make ("prefabs", 0, null, false);
		game.AllHurdles = new List<GameObject> ();
		for (int i = 0; i < 33; i++) {
			game.AllHurdles.Add (Hurdle ("hurdle" + i, i, prefabs, "Hurdle"));
		}
		// Tagged Finish, so Hit never picks it.
		game.FinalObject = Hurdle ("final", 0, prefabs, "Finish");
		// The first hurdle spawns at x = 30. The tests time its crossing of the border at -10 as 4
		// s.
		game.firststartposition = Make ("start", 30).transform;
		game.firstindex = true;
		game.levelprogress = Make ("levelprogress").AddComponent<Slider> ();
		game.ScoreText = Label ("ScoreText");
		game.CurrentLevelText = Label ("CurrentLevelText");
		game.NextLevelText = Label ("NextLevelText");
		game.currentscore = Label ("currentscore");
		game.HighestScore = Label ("HighestScore");
		game.PointsAnimation = new List<Text> ();
		for (int i = 0; i < 3; i++) {
			game.PointsAnimation.Add (Label ("points" + i, Panel ("popup" + i)));
		}
		game.BGimage = Panel ("BGimage");
		game.playpanel = Panel ("playpanel");
		game.pausePannel = Panel ("pausePannel");
		game.adpanel = Panel ("adpanel");
		game.crossobj = Panel ("crossobj");
		game.tapimage = Panel ("tapimage");
		ball = Make ("ball");
		ball.tag = "Player";
		ball.AddComponent<BallControls> ().destructionparticle = Make ("particle", 0, ball, false).AddComponent<ParticleSystem> ();
		border = Make ("border", -10).AddComponent<Collider> ();
		border.gameObject.tag = "Border";
	}

	// A hurdle prefab: child 0 is where the next one spawns, child 1 the part a shield turns off.
	static GameObject Hurdle (string name, int index, GameObject prefabs, string tag){
		var hurdle = Make (name, 0, prefabs);
		hurdle.tag = tag;
		hurdle.AddComponent<Rigidbody> ();
		var controller = hurdle.AddComponent<HurdleController> ();
		controller.speed = -10;
		controller.index = index;
		// Created first, so it is child 0. The local x of 15 gives the 30, 45, 60 spacing the
		// tests expect.
		Make ("next", 15, hurdle);
		Make ("part", 0, hurdle).AddComponent<Collider> ();
		// Only odd-numbered hurdles get a hidden power object; even ones keep Powerobj null.
		if (index % 2 == 1) {
			controller.Powerobj = Make ("power", 0, hurdle, false);
		}
		return hurdle;
	}

	static GameObject Make (string name, float x = 0, GameObject parent = null, bool active = true){
		var made = new GameObject (name);
		// The parent is set before the position, so x is a world position. Under a hurdle at the
		// origin, it equals the local offset.
		made.transform.parent = parent?.transform;
		made.transform.position = new Vector3 (x, 0, 0);
		made.SetActive (active);
		return made;
	}

	static GameObject Panel (string name){
		// Panels start hidden and show only when a script activates them.
		var panel = Make (name, 0, null, false);
		panels.Add (panel);
		return panel;
	}

	static Text Label (string name, GameObject parent = null){
		return Make (name, 0, parent).AddComponent<Text> ();
	}
}
