/*
 * Opens the given URL with Application.OpenURL; it is meant to be called from a UI event.
 */
using UnityEngine;

public class OpenBrowser : MonoBehaviour 
{
	public void PlayBrowser(string url)
	{
		Application.OpenURL(url);
	}
}
