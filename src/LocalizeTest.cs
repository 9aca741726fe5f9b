/*
 * Plays the clip held by localizableAudio on this object's AudioSource. Three buttons set
 * LocalizeSystem.CurrentLanguage to Japanese, English or Chinese.
 */
using UnityEngine;

public class LocalizeTest : MonoBehaviour {

	public LocalizableAudio localizableAudio;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void OnAudioButtonClick()
	{
	    // The clip is read again on every click, not cached at start.
	    this.GetComponent<AudioSource>().clip = this.localizableAudio.clip;
	    this.GetComponent<AudioSource>().Play();
	}
		
	public void OnJapaneseButtonClick()
	{
		LocalizeSystem.CurrentLanguage = LocalizeSystem.Language.Japanese;
	}
		
	public void OnEnglishButtonClick()
	{
		LocalizeSystem.CurrentLanguage = LocalizeSystem.Language.English;
	}
		
	public void OnChineseButtonClick()
	{
		LocalizeSystem.CurrentLanguage = LocalizeSystem.Language.Chinese;
	}
}
