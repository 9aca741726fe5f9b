/*
 * Passes ModalUrl or BrowserUrl to MoviePlayer's modal or browser playback when the matching
 * button is clicked.
 */
using UnityEngine;

public class MovieTest : MonoBehaviour {
	
	public string ModalUrl;
	public string BrowserUrl;

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void OnModalButtonClick()
	{
		MoviePlayer.PlayModal(ModalUrl);
	}
	
	public void OnBrowserButtonClick()
	{
		MoviePlayer.PlayBrowser(BrowserUrl);
	}
}
