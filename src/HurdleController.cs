/*
 * Drives one hurdle. Each frame it sets its velocity along X to speed times the static
 * speedoffset, which all hurdles share, so zeroing the offset stops them all. Touching a Border
 * object, by collision or by trigger, makes GameController spawn the next hurdle and score a
 * point, then hides this hurdle. Hitting the player without a shield saves this hurdle's index and
 * ends the run through GameController.Restart.
 */
using UnityEngine;

public class HurdleController : MonoBehaviour {
	

	private Rigidbody hurdlerigidbody;
    public Transform spawnpoint;
	public float speed;
	public static float speedoffset = 1;
	public GameObject diamond;
	public GameController game_controller;
	public bool destroyed;

	public int index;
	public GameObject Powerobj;



	// Use this for initialization
	void Start () {
		game_controller = FindObjectOfType<GameController> ().GetComponent<GameController> ();
		InitializeHurdle ();
	}

	/// <summary>
	/// Every branch reapplies velocity so impacts never leave the hurdle drifting; on a loss or in
	/// the tutorial the shared offset is zeroed first.
	/// </summary>
	void Update(){
		if (BallControls.isshield){
			InitializeHurdle();
		}else if (!game_controller.lost && !game_controller.showTutorial) {
			InitializeHurdle ();

		} else {
			speedoffset = 0;
			InitializeHurdle ();
		}
	}

	void OnCollisionEnter(Collision other){
		// destroyed keeps the collision and trigger paths from scoring the same hurdle twice.
		if (other.gameObject.CompareTag ("Border") && !destroyed) {
			game_controller.ReSpawn ();
			game_controller.LevelManagement ();
			Debug.Log ("whatshappening");
			gameObject.SetActive (false);
			destroyed = true;
		}

		if (other.gameObject.CompareTag ("Player") && gameObject.CompareTag ("Hurdle")) {
			if (!BallControls.isshield) {
				if (!other.gameObject.GetComponent<BallControls> ().isclone) {
					Debug.Log ("You Lost The Game");
					PlayerPrefs.SetInt("Spawn", index);
					other.gameObject.GetComponent<BallControls>().destructionparticle.gameObject.SetActive(true);
					other.gameObject.GetComponent<BallControls>().destructionparticle.Emit(15);
					game_controller.lost = true;
					Debug.Log (other.gameObject.name + " this name " + gameObject.name);
					RestartIt ();
				}

			}else{
				other.gameObject.GetComponent<BallControls>().destructionparticle.gameObject.SetActive(true);
				other.gameObject.GetComponent<BallControls>().destructionparticle.Emit(15);
				// With a shield, the part of this hurdle that was hit is hidden so the ball passes
				// through, and the velocity is restored after the impact.
				Collider thiscol = other.contacts[0].thisCollider;
				thiscol.gameObject.SetActive(false);
				InitializeHurdle();
			}
		}
	}

	void OnTriggerEnter(Collider other){
		if (other.gameObject.CompareTag ("Border") && !destroyed) {
			game_controller.ReSpawn ();
			game_controller.LevelManagement ();
			Debug.Log ("whatshappening");
			gameObject.SetActive (false);
			destroyed = true;
		}
	}

	/// <summary>
	/// Initializes the movement of the hurdle.
	/// </summary>
	void InitializeHurdle(){
		hurdlerigidbody = gameObject.GetComponent<Rigidbody> ();
		hurdlerigidbody.velocity = new Vector3(speed * speedoffset, 0, 0);
	}

	void OnEnable(){
		InitializeHurdle ();
	}

	void RestartIt(){
		game_controller.Restart ();
	}
}
