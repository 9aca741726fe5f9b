/*
 * X-ray lens that opens while touched during SEARCH, easing the material's _Radius to 0.8 over 0.3
 * seconds with a looping sound. It closes when released or when the shape or a virus is found.
 * isDuringTakingXray turns true only once the ease completes, and the find checks read that flag.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class DoctorXrayImage : TSBehaviour
{
	[SerializeField]
	Renderer _image;
	public Renderer image { get { return _image; } }

	Material xRayMat;

	DoctorMain main;

	float curRad;

	public bool isDuringTakingXray { get; private set; }

	//SE
	AudioHandle handle;
	[SerializeField]
	AudioClip searchSE;

	void Start ()
	{
		main = FindObjectOfType<DoctorMain>();
		xRayMat = image.material;
		isDuringTakingXray = false;
	}
	
	void Update ()
	{
	
	}

	public void Activate(bool active)
	{
Debug.Log("activate:"+active);
		// Stopping by the same string name cancels any running ease, so a lens that has been
		// closed is not flagged open later by a stale coroutine.
		StopCoroutine("RadiusEase");
		if (active)
		{	
			//0から初期値に徐々に近づける
			curRad = xRayMat.GetFloat("_Radius");
			StartCoroutine("RadiusEase");
		}
		else
		{
			//0に戻す
			xRayMat.SetFloat("_Radius", 0);
			isDuringTakingXray = false;
			SingletonMonoBehaviour<AudioManager>.Instance.StopManageSE(handle);
		}
	}

	protected IEnumerator RadiusEase()
	{
		float duration = 0.3f;
		float _t = 0f;
		while (_t <= 1f)
		{
			var rad = Easer.Ease(EaserEase.OutBoyon, curRad, 0.8f, _t);
			xRayMat.SetFloat("_Radius", rad);
			if (_t == 1f)
			{
				break;
			}
			_t += Time.deltaTime / duration;
			if (_t > 1f)
			{
				// Clamping to exactly 1 lets the last pass write the ease at t = 1 and then break.
				_t = 1f;
			}
			yield return new WaitForEndOfFrame();
		}
		isDuringTakingXray = true;
	}


	//患者の前でXrayをしていたら見れる
	protected override void OnTouchBegan(PointerEventData eventData)
	{
		if (IsCanTakeXray())
		{
			Activate(true);
			handle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(searchSE, handle, AudioPlayOption.Loop);
		}
	}
	protected override void OnTouchEnd(PointerEventData eventData)
	{
		if (IsCanTakeXray())
		{
			Activate(false);
			SingletonMonoBehaviour<AudioManager>.Instance.StopManageSE(handle);
		}
	}
	bool IsCanTakeXray()
	{
		return main.state == DoctorMain.SceneState.SEARCH;
	}
}
