/*
 * Opens the url_Android address with Application.OpenURL, then logs the ToTouchCardStorePage
 * screen to analytics.
 */
using UnityEngine;

public class OpenBrowserSwitch : MonoBehaviour
{
	[SerializeField] string url_iOS;
	[SerializeField] string url_Android;
    [SerializeField] string url_Default;

    public void PlayBrowser()
	{
        Application.OpenURL(url_Android);
	    
        AnalyticsManager.Instance.LogScreen("ToTouchCardStorePage", true);
    }

}
