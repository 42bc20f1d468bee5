/*
 * Lazily created single shared instance holding a level number that starts at 1.
 */
using UnityEngine;

public class GamePlaySetting {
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
