/*
 * Lazily made single instance that forwards named events to GameAnalytics, marking each as started
 * or completed by the status string it passes.
 */
using GameAnalyticsSDK;

public class GA_TestLogEvents {
	private static GA_TestLogEvents instance;
	private GA_TestLogEvents() { }
	public static GA_TestLogEvents Instance{
		get{
			if (instance == null) {
				instance = new GA_TestLogEvents ();
			}
			return instance;
		}
	}

	public void GameAnalyticeEventStart(string eventname){
		GameAnalytics.NewEvent ("Start", eventname);
	}

	public void GameAnalyticeEventEnd(string eventname){
		GameAnalytics.NewEvent ("Complete", eventname);
	}
}
