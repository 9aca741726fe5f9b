/*
 * Plays the top BGM on start. When Play is called with an index, it builds a movie address from
 * baseURL, the matching tgtFile entry and ".mp4", then plays it full screen, but only if the index
 * is in range and a network is reachable.
 */
using UnityEngine;

public class AnimeMenuMain : MonoBehaviour 
{
	public string baseURL;
	[SerializeField] string[] tgtFile;
	[SerializeField] PlayType playType;
	[SerializeField] string[] fileUrls;
	[SerializeField] string[] youtubeUrls;

    // Use this for initialization
    void Start ()
	{
        SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM(AudioManager.BGM.ID.BGM_top);
    }

	public enum PlayType
	{
		Modal,Browser
	}

	public void Play(int index)
	{
		// Indices outside tgtFile, from which the path is built, are ignored.
		if (index < 0 || index >= tgtFile.Length)
        {
			return;
		}
		if (Application.internetReachability == NetworkReachability.NotReachable) {
            DialogWindow.Show("しっぱいしました", "つうしんじょうたいを\nかくにんしてください",DialogWindow.DefaultOkButtonLabels, DialogWindow.DialogType.OK, null);
			return;
		}
		
		string ending = ".mp4";
		// No separator is added, so baseURL must end with its own; for example, baseURL "movies/"
		// and tgtFile[2] "ep3" give "movies/ep3.mp4".
		string loadFilePathName = baseURL + tgtFile[index] + ending;
		Debug.Log("movie open : " + loadFilePathName);
		MoviePlayer.PlayModal(loadFilePathName);
    }
}
