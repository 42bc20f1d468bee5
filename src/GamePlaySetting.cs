using UnityEngine;

public class GamePlaySetting : MonoBehaviour {
	/// <summary>
	/// The instance property builds the object with new instead of finding or adding a component.
	/// </summary>
	private static GamePlaySetting instance;
	private GamePlaySetting() { }
	public static GamePlaySetting Instance{
		get{
			if (instance == null) {
				instance = new GamePlaySetting ();
			}
			return instance;
		}
	}
	public int LevelNumber = 1;
}
