/*
 * Calls a delegate once the AudioManager singleton no longer reports the sound handle as playing,
 * checking at the end of each frame. Calling Init again stops the pending wait, so the earlier
 * callback never fires.
 */
using UnityEngine;
using System.Collections;

public class CallMethodAfterManageSE : MonoBehaviour {
	public delegate void func();
	Coroutine waitCr;

	// Use this for initialization
	public void Init (AudioHandle handle, func Function) {
		if (waitCr != null) this.StopCoroutine (waitCr);
		waitCr = this.StartCoroutine (CallMethodAfterTrueCoroutine (handle, Function));
	}
	IEnumerator CallMethodAfterTrueCoroutine(AudioHandle handle, func Function){
		while (SingletonMonoBehaviour<AudioManager>.Instance.IsPlayingManageSE(handle)) {
			yield return new WaitForEndOfFrame ();
		}
		Function ();
	}
}
