using UnityEngine;
using System.Collections;

/// <summary>
/// Waits until a managed sound effect stops, then invokes the callback once.
/// </summary>
public class CallMethodAfterManageSE : MonoBehaviour {
	public delegate void func();

	// Use this for initialization
	public void Init (AudioHandle handle, func Function) {
		// Stopping by name does not stop a coroutine started from an IEnumerator, so a second Init
		// runs both waits.
		this.StopCoroutine ("CallMethodAfterTrueCoroutine");
		this.StartCoroutine (CallMethodAfterTrueCoroutine (handle, Function));
	}
	IEnumerator CallMethodAfterTrueCoroutine(AudioHandle handle, func Function){
		while (SingletonMonoBehaviour<AudioManager>.Instance.IsPlayingManageSE(handle)) {
			yield return new WaitForEndOfFrame ();
		}
		Function ();
	}
}
