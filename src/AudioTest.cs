/*
 * Runs an audio test screen. At start it copies a template button once per entry in clips, gives
 * each button's AudioSource its clip, and makes a click select that button. The play, stop and
 * loop handlers then act on the selected button's AudioSource, while the other handlers play BGM,
 * plain SE and handle-managed SE through AudioManager. Each frame it stores a sync sound's
 * playback time, so a sync loop started later is given that time as its start option.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AudioTest : MonoBehaviour {

	public AudioClip[] clips;
	public GameObject audioButton;
	public Text clipNameText;
	public Toggle loopToggle;
	public Color normalColor;
	public Color selectedColor;
	/// <summary>
	/// Stays null until a clip button is clicked; the loop, play, one-shot and stop handlers return
	/// early while it is null.
	/// </summary>
	private GameObject selectedButton;

	/// <summary>
	/// Each handle is passed into the next PlayManageSE call and replaced by its return value, so
	/// the same field follows one managed sound across clicks.
	/// </summary>
	private AudioHandle singleSeHandle;
	private AudioHandle loopSeHandle;

	public AudioClip[] syncSeClips;
	/// <summary>
	/// Slot 0 belongs to syncSeClips[0] and slot 1 to syncSeClips[1]; both are stopped together.
	/// </summary>
	private AudioHandle[]  syncSeHandle = new AudioHandle[2];
	private float syncTime;

	#region UnityMethods
	void Start ()
	{
		this.CreateAudioButton();
	}

	void Update()
	{
		this.UpdateSyncSE();
	}
	#endregion
	#region PrivateMethods
	private List<GameObject> audioButtonList = new List<GameObject>();

	// createAudioButton
	private void CreateAudioButton()
	{
		// The template button serves clip 0, so only clips.Length - 1 copies are made: one clip
		// needs no copies and three clips need two.
		this.audioButtonList.Add(this.audioButton);
	
		if (this.clips.Length > 1)
		{
			for (int i=1; i<this.clips.Length; i++)
			{
				GameObject button = GameObject.Instantiate<GameObject>(this.audioButton);
				// Assigning parent this way keeps the world transform, so the copy's local scale
				// is reset to one to match the template.
				button.transform.parent = this.audioButton.transform.parent;
				button.transform.localScale = Vector3.one;
				this.audioButtonList.Add(button);
			}
		}
		
		// ボタンのセットアップ
		for (int i=0; i<this.clips.Length; i++) 
		{
			this.audioButtonList[i].GetComponent<AudioSource>().clip = this.clips[i];
			Button button = this.audioButtonList[i].GetComponent<Button>();
			// The lambda captures the Button declared inside this loop body, so each listener
			// passes its own button rather than the last one.
			button.onClick.AddListener( () => this.OnAudioButtonClick( button ) );
		}
	}

	private void UpdateSyncSE()
	{
		// Stops at the first handle whose time is not about zero; if both read about zero,
		// syncTime keeps the last value read.
		foreach( AudioHandle	audioHandle in this.syncSeHandle ){

			this.syncTime = AudioManager.Instance.GetTimeManageSE(audioHandle);
			if( !Mathf.Approximately(syncTime, 0) ){
				break;
			}
		}
	}
	#endregion
	#region InherentMethods
	// ボタンをクリックしたときのコールバック
	public void OnAudioButtonClick(Button button)
	{
		this.selectedButton = button.gameObject;
		this.clipNameText.text = button.GetComponent<AudioSource>().clip.name;
		// Mirrors the clip's loop flag into the toggle, so OnToggleClick writes back the same
		// value until the user changes it.
		this.loopToggle.isOn = button.GetComponent<AudioSource>().loop;
	}
		
	public void OnToggleClick()
	{
		Debug.Log("OnToggleClick : "+this.loopToggle.isOn);
		if( this.selectedButton == null )
		{
			return;
		}
		this.selectedButton.GetComponent<AudioSource>().loop = this.loopToggle.isOn;
	}
		
	public void OnPlayButtonClick()
	{
		if( this.selectedButton == null )
		{
			return;
		}
		this.selectedButton.GetComponent<AudioSource>().Play();
	}
		
	public void OnPlayOneShotButtonClick()
	{
		if( this.selectedButton == null )
		{
			return;
		}
		// PlayOneShot layers the clip over whatever the source is already playing, while Play
		// restarts it.
		this.selectedButton.GetComponent<AudioSource>().PlayOneShot(this.selectedButton.GetComponent<AudioSource>().clip);
	}

	public void OnStopButtonClick()
	{
		if( this.selectedButton == null )
		{
			return;
		}
		this.selectedButton.GetComponent<AudioSource>().Stop();
	}

	public void OnBgmButtonClick()
	{
		AudioManager.Instance.PlayBGM("BGM_a");
	}
		
	public void OnBgmStopButtonClick()
	{
		AudioManager.Instance.StopBGM();
	}
		
	public void OnSeButtonClick()
	{
		AudioManager.Instance.PlaySE("sampleSE");
	}

	public void OnSingleSeButtonClick()
	{
		this.singleSeHandle = AudioManager.Instance.PlayManageSE("sampleVoice",this.singleSeHandle);
	}

	public void OnLoopSeButtonClick()
	{
		AudioPlayOption option = new AudioPlayOption();
		option.loop = true;
		// The returned handle is kept so OpLoopSeStopButtonClick can stop this loop.
		this.loopSeHandle = AudioManager.Instance.PlayManageSE("FireFighter/rain_loop", this.loopSeHandle, option);
	}

	public void OpLoopSeStopButtonClick()
	{
		AudioManager.Instance.StopManageSE(this.loopSeHandle);
	}

	public void OnSyncSE01ButtonClick()
	{
		AudioPlayOption option = new AudioPlayOption();
		option.loop = true;
		// For example, if the other sync loop is 1.5 s in, this one is given 1.5 as its start
		// time.
		option.time = this.syncTime;
		this.syncSeHandle[0] = AudioManager.Instance.PlayManageSE(this.syncSeClips[0],this.syncSeHandle[0],option);
	}
	
	
	public void OnSyncSE02ButtonClick()
	{
		AudioPlayOption option = new AudioPlayOption();
		option.loop = true;
		option.time = this.syncTime;
		this.syncSeHandle[1] = AudioManager.Instance.PlayManageSE(this.syncSeClips[1],this.syncSeHandle[1],option);
	}
	
	public void OnSyncSEStopButtonClick()
	{
		AudioManager.Instance.StopManageSE(this.syncSeHandle[0]);
		AudioManager.Instance.StopManageSE(this.syncSeHandle[1]);
	}
	#endregion
}
