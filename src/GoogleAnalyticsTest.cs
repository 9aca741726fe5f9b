/*
 * Logs the screen named in testScreenName through AnalyticsManager once at start.
 */
using UnityEngine;

public class GoogleAnalyticsTest : MonoBehaviour 
{
	public string testScreenName;
	
	void Start () 
	{
		AnalyticsManager.Instance.LogScreen(this.testScreenName, true);
	}
	
	void Update () 
	{

	}

	public void OnButton1()
	{
		Debug.Log("OnButton");
	}
}
