// Stand-in for the Google Analytics plugin: logs each event and screen as a line.
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Debug.Log("[analytics] event " + eventCategory + " / " + eventAction + " / " + eventLabel + " / " + value);
	}

	public void LogScreen(string title)
	{
		Debug.Log("[analytics] screen " + title);
	}
}
