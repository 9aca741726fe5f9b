/*
 * Static helpers that either play a movie address full screen, with controls, aspect fit and black
 * bars, or open it in the browser.
 */
using UnityEngine;

public class MoviePlayer 
{
	public static void PlayModal(string url)
	{
		Handheld.PlayFullScreenMovie(url, Color.black,FullScreenMovieControlMode.Full,FullScreenMovieScalingMode.AspectFit);
	}

	public static void PlayBrowser(string url)
	{
		Application.OpenURL(url);
	}
}
