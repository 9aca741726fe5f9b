/*
 * Simulates a water stream each frame as a gravity-and-drag path from the start point toward the
 * target, stopping at the first point that lands on an object tagged Fire_WaterCollision. While
 * active, the drawn line grows by one vertex per frame up to the path length, a splash follows its
 * tip, and after a set time a rainbow material fades in. When inactive, the line, particles and
 * rainbow reset. SetActiveWater toggles the stream and its looping sound, and Update switches the
 * stream off when the target comes within 2 units of the nozzle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WaterArchRenderer : MonoBehaviour {
	
	LineRenderer line;

	public Transform sPosObj;
	public Transform ePosObj;
	public Transform tPosObj;

	public float startAngle;
	public float archAmp = 1f;
	public bool isActive;

	public int MaxVertNum = 200;
	public Vector3 gravity = new Vector3(0,-0.3f,0);
	public float speedFactor = 0.05f;
	public float dragFactor = 0.99f;

	public int progress;
	public ParticleSystem collidePtcl;

	public ParticleSystem splashPtcl;
	public Transform pos0obj;
	public Transform pos1obj;

	[SerializeField] EaserEase _ease;

	// Use this for initialization
	public void Start () {
		line = GetComponent<LineRenderer>();
		progress = 0;

		ResetRainbow();
	}
	
	// Update is called once per frame
	public void Update () 
	{
		if(isActive) UpdateRainbow();
		else ResetRainbow();

		Vector3 sPos = sPosObj.position;
		// The aim point comes from tPosObj; ePosObj is an output that marks where the stream
		// actually ends.
		Vector3 ePos = tPosObj.position;
		if(isActive) {
			Vector3 nozzleTopPos = FindObjectOfType<FireNozzleRotate>().transform.position;
			float nozzDist = Vector3.Distance(ePos, nozzleTopPos);
			if(nozzDist < 2.0f) { // target is too close
				SetActiveWater(false);
			}
		}

		float stepLength = Vector3.Distance(sPos,ePos) * speedFactor;

		// velocity
		Vector3 shotVector = (Vector3.Normalize(ePos - sPos) * stepLength);
		List<Vector3> vert = new List<Vector3>();
		vert.Add(sPos);
		Vector3 nowPos = sPos;
		// Park the end marker far away until the visible tip places it below.
		ePosObj.position = new Vector2(-2000,-2000);
		// Adds lift of gravity times distance over twice the step length; with speedFactor 0.05
		// that is 10 times gravity, or 3 units upward for the default gravity.
		shotVector -= gravity * Vector3.Magnitude(ePos-sPos) / (stepLength * 2.0f);
		for(int i = 1; i < MaxVertNum; i++) {
			nowPos += shotVector;
			shotVector += gravity;
			shotVector *= dragFactor;
			// check collision
			bool colBreak = false;
			RaycastHit2D[] hits;
			hits = Physics2D.RaycastAll(nowPos, Vector2.zero);
			foreach(RaycastHit2D hit in hits)
			{	
				GameObject hitObj = hit.collider.gameObject;
				if(hitObj.tag == "Fire_WaterCollision")
				{
					colBreak = true;
					if(hit.collider.name.IndexOf("ground")!=-1) {
						// Points that hit a ground collider are snapped to the ground height.
						nowPos = new Vector3(nowPos.x,-5.6f,nowPos.z);
					}
					// Hitting anything not named exactly ground cancels the rainbow.
					if(hit.collider.gameObject.name != "ground") {
						ResetRainbow();
					}
				}
			}

			vert.Add(nowPos);
			if(colBreak) break;
		}
		int vertMax = vert.Count;
		if(isActive) {
			splashPtcl.enableEmission = true;
			// One more vertex is revealed per frame, so the stream appears to travel out from the
			// nozzle.
			if(progress < vertMax) {
				progress++;
				collidePtcl.enableEmission = true;
			} else progress = vertMax;
		} else {
			if(progress>0) progress = 0;
			collidePtcl.enableEmission = false;
			splashPtcl.enableEmission = false;
			splashPtcl.transform.position = sPos;
			splashPtcl.Clear();
		}
		line.SetVertexCount(progress);
		Vector3 beforeSplash = Vector3.zero;
		Vector3 beforeNezz = Vector3.zero;
		for(int i = 0; i < progress; i++) {
			line.SetPosition(i, vert[i]);
			if(i == 0) {
				beforeSplash = vert[i];
			}
			if(i == 1) {
				beforeNezz = vert[i];
			}
			// The last visible vertex carries the splash and the end marker, placed at z -3.
			if(i == progress-1) {
				splashPtcl.transform.position = new Vector3(vert[i].x,vert[i].y,-3.0f);
				ePosObj.position = new Vector3(vert[i].x,vert[i].y,-3.0f);
			}
		}
		pos0obj.position = beforeSplash;
		pos1obj.position = beforeNezz;

			// startAngle is the angle of the first segment in degrees, or -10 when inactive.
			Vector3 nozzleDir = beforeNezz - beforeSplash;
			float angle = Mathf.Atan2(nozzleDir.y, nozzleDir.x);
			startAngle = (Mathf.Rad2Deg) * angle;
		if(isActive == false) {
			startAngle = -10f;
		}

	}

	[SerializeField] float rainbowCurTime;
	[SerializeField] float rainbowOccurTime;
	[SerializeField] byte speedRainbowAlpha;
	[SerializeField] byte tgtRainbowAlpha;
	bool isRainbow;
	int rainbowNum = 1;
	void UpdateRainbow() {
		rainbowCurTime += Time.deltaTime;
		// The fade starts once per activation, after rainbowOccurTime seconds.
		if(rainbowCurTime >= rainbowOccurTime) {
			if(isRainbow == false) {
				isRainbow = true;
				StartCoroutine("RainbowCoroutine");
			}
		}

	}

	/// <summary>
	/// Raises the second material's tint alpha by speedRainbowAlpha/255 per frame until it reaches
	/// tgtRainbowAlpha/255.
	/// </summary>
	IEnumerator RainbowCoroutine() {
		Color c = line.materials[rainbowNum].GetColor("_TintColor");
		while( line.materials[rainbowNum].GetColor("_TintColor").a < tgtRainbowAlpha/255f) {
			c.a += speedRainbowAlpha/255f;
			line.materials[rainbowNum].SetColor("_TintColor", c);
			yield return new WaitForEndOfFrame();
		}
	}

	public void ResetRainbow() {
		isRainbow = false;
		Color c = line.materials[rainbowNum].GetColor("_TintColor");
		// The coroutine was started by name, so it is stopped by name.
		StopCoroutine("RainbowCoroutine");
		{c.a = 0f;}
		line.materials[rainbowNum].SetColor("_TintColor", c);
		rainbowCurTime = 0f;
	}
	
	[SerializeField] AudioClip waterSound;
	AudioHandle handle;
	public void SetActiveWater(bool active) {
		isActive = active;
		if(active) {
			handle = AudioManager.Instance.PlayManageSE(waterSound, handle, AudioPlayOption.Loop);
		} else {
			AudioManager.Instance.StopManageSE(handle);
		}
	}

}
