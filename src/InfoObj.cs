/*
 * Recolors the scene after each completed level. GameController sets shouldchange, and Update then
 * blends the shared material and the fog toward a random hue, tinting GameController's bar images
 * to match.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InfoObj : MonoBehaviour {

	public Material mat;
	public List<Color> allcolors;
	public Queue <Color> allcolorsqueue = new Queue<Color>();
	private Color nextcolor;
	private Color fognextcolor;
	private float cooldown = 0.5f;
	public float rdcolor;
	public float waittime = 3f;
	public Color startcolor;
	public bool shouldchange;
	public GameController game_controller;

	// Use this for initialization
	void Start () {
		game_controller = FindObjectOfType<GameController> ().GetComponent<GameController> ();
		for (int i = 0; i < allcolors.Count; i++) {
			allcolorsqueue.Enqueue (allcolors [i]);
		}
		// The first fog color uses the inspector value of rdcolor; only afterwards is a random hue
		// drawn for the next change.
		RenderSettings.fogColor = Color.HSVToRGB (rdcolor, 0.4f, 0.9f);
		for (int i = 0; i < game_controller.barimages.Length; i++) {
			game_controller.barimages [i].color = mat.color + Color.HSVToRGB (0, 0, 0.5f);
		}
		rdcolor = Random.value;
		nextcolor = Color.HSVToRGB (rdcolor, 1f, 0.4f);
		fognextcolor = Color.HSVToRGB (rdcolor, 0.4f, 0.9f);
	}

	void Update(){
		// Counts down even when idle, so the 3-second hold only delays a change requested soon
		// after the previous one.
		waittime -= Time.deltaTime;
		if (shouldchange) {
			if (waittime < 0) {

				// Each frame lerps by deltaTime over the remaining cooldown, so the blend closes
				// in as cooldown runs out. The first blend takes about 0.5 s and later ones about
				// 1 s, and the final frame snaps the material and picks the next hue.
				if (cooldown <= Time.deltaTime) {
					mat.color = nextcolor;
					rdcolor = Random.value;
					nextcolor = Color.HSVToRGB (rdcolor, 1f, 0.4f);
					fognextcolor = Color.HSVToRGB (rdcolor, 0.4f, 0.9f);
					waittime = 3;
					shouldchange = false;
					cooldown = 1;
				} else {
					for (int i = 0; i < game_controller.barimages.Length; i++) {
						game_controller.barimages [i].color = fognextcolor + Color.HSVToRGB (0, 0, 0.3f);
					}
					RenderSettings.fogColor = Color.Lerp (RenderSettings.fogColor, fognextcolor, Time.deltaTime / cooldown);
					mat.color = Color.Lerp (mat.color, nextcolor, Time.deltaTime / cooldown);
					cooldown -= Time.deltaTime;
				}
			}
		}
	}

}
