/*
 * Keeps one loop clock for the band members found in the scene. Update advances bandTime while any
 * member is on a stage, wraps it by the current loop length and tells staged members to re-enter
 * the loop. SoloPlay plays one staged member and stops the others, or plays every staged member
 * when the solo is cleared. ChangePitch changes the loop length and rescales bandTime so that
 * progress carries on from the same point.
 */
using UnityEngine;

public class FlowerStateManager : MonoBehaviour {

	public TSFlowerBand[] bandMember;
	[HideInInspector]public TSFlowerBand bandSolo;
	public bool isPlaying;

	public float bandTime = 0f;
	[SerializeField] float musicDurationBase;
	float musicDuration;
	[HideInInspector] public float pitch = 1f;

	// Use this for initialization
	void Start () {
		GetBandMember();
		// Loop length is the average clip length of members that have a band part; for example,
		// clips of 8 and 10 seconds give 9.
		musicDurationBase = GetMusicDuration();
		musicDuration = musicDurationBase;
		AudioManager.Instance.StopBGM(0);
	}
	
	// Update is called once per frame
	void Update () {
		if(CheckBandPlaying()) {
			bandTime += Time.deltaTime;
			Debug.Log("bandTime "+bandTime.ToString("F1")+"/"+musicDuration.ToString("F1"));
			if(bandTime > musicDuration) {
				// Subtracting instead of zeroing keeps the overshoot, so the next loop starts in
				// phase.
				bandTime -= musicDuration;
				foreach(TSFlowerBand t in bandMember) {
					if(t.myStage) t.EnterLoop(bandSolo);
				}
			}
		}
	}

	float GetMusicDuration() {
		float dur = 0.0f;
		int cnt=0;
		foreach(TSFlowerBand t in bandMember) {
			if(t.myBandPart) {
				dur += t.myBandPart.length;
				cnt++;
			}
		}
		dur/=cnt;
		return dur;
	}

	bool CheckBandPlaying() {
		bool playing = false;
		foreach(TSFlowerBand t in bandMember) {
			if(t.myStage) playing = true;
		}
		isPlaying = playing;
		return isPlaying;
	}
	
	public void GetBandMember() {
		bandMember = FindObjectsOfType<TSFlowerBand>();
		Debug.Log("BandMenber:"+bandMember.Length);
	}

	public float GetBandProgress() {
		// With nothing on stage the clock is reset, so progress reads zero.
		if(!isPlaying) bandTime = 0f;
		float prg = bandTime/musicDuration;
		if(prg > 0.999f) prg = 0.999f;
		return prg;
	}

	public void MakeFlower(GameObject prefab, Vector3 pos) {
		if(prefab == null) return;
		GameObject plant = Instantiate(prefab, pos, Quaternion.identity);
		plant.transform.localScale = Vector3.zero;
		// Refresh the member list so that any TSFlowerBand on the new object takes part in loops
		// and pitch changes.
		GetBandMember();
	}

	public void SoloPlay(TSFlowerBand flower) {
		
		// The pot calls this every frame, so a repeated selection must not restart the music.
		if(bandSolo == flower) return;
		bandSolo = flower;
		foreach(TSFlowerBand t in bandMember) {
			if(!t.myStage) continue;
			if(bandSolo) {
				if(t == bandSolo) {
					t.PlayMusic();
				} else {
					t.StopMusic();
				}
			} else {
				t.PlayMusic();
			}
		}
	}

	public void ChangePitch(float newPitch) {
		float prePitch = pitch;
		pitch = newPitch;
		float pitchRatio = pitch / prePitch;
		// Example with a 10 s base going from pitch 1 to 1.25: duration becomes 8 s and bandTime 5
		// becomes 4, so progress stays at 0.5.
		musicDuration = musicDurationBase / pitch;
		bandTime = bandTime / pitchRatio;

		foreach(TSFlowerBand t in bandMember) {
			if(!t.myStage) continue;
			t.SetSequenceFPS();
			AudioManager.Instance.SetPitchSE(t.handle, pitch);
		}
	}

}
