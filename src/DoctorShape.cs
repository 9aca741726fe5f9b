/*
 * Doctor character whose poses and voices follow the game. Touching it during SEARCH shows a
 * thinking pose with a voice, and it returns to normal after the voice ends. Holding the open
 * x-ray over a point above its pivot gives a found pose and sounds. Every pose change goes through
 * ChangeAOS, which switches the normal and x-ray selectors to the same index.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DoctorShape : TSBehaviour
{
	const float APPEAR_DISTANCE_THRESHOLD = 1f;

	const int ANIM_NORMAL = 0;
	const int ANIM_THINK = 1;
	const int ANIM_FINISH = 2;
	const int ANIM_FOUND = 3;

	DoctorMain main;

	ActiveObjectSelector aos;
	[SerializeField]
	ActiveObjectSelector aosXRay;
	DoctorXrayImage xrayImage;
	bool isFound;

	//SE
	AudioHandle handle;

	[SerializeField]
	AudioClip[] normalNA;
	[SerializeField]
	AudioClip[] finishNA;
	[SerializeField]
	AudioClip[] findNA;
	[SerializeField]
	AudioClip[] nextNA;
	[SerializeField]
	AudioClip foundSE;
	[SerializeField]
	AudioClip foundNA;

	void Start ()
	{
		main = FindObjectOfType<DoctorMain>();
		aos = GetComponent<ActiveObjectSelector>();
		xrayImage = FindObjectOfType<DoctorXrayImage>();	//表示中はColliderがOffになるのでFindObjectつかいました
	}
	
	void Update ()
	{
		//倒すのは病巣の方、見つける(白黒時にあぶりだす)のは医者の方
		if (xrayImage.isDuringTakingXray && !isFound)
		{
			CheckFind();
		}
	}
	protected override void OnTouchBegan(PointerEventData eventData)
	{
		if(main.state == DoctorMain.SceneState.SEARCH)
		{
			ChangeAOS(ANIM_THINK);

			handle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(normalNA, handle);
		}
	}
	protected override void OnTouchEnd(PointerEventData eventData)
	{
		if (main.state == DoctorMain.SceneState.SEARCH)
		{
			// Defers the return to the normal pose until the managed voice held in handle
			// finishes, and skips it if the game has left SEARCH by then.
			GetComponent<CallMethodAfterManageSE>().Init(handle, () =>
				{
					if (main.state == DoctorMain.SceneState.SEARCH)
					{
						ChangeAOS(ANIM_NORMAL);
					}
				}
			);
		}
	}

	void CheckFind()
	{
		// The test point sits 2.8 units above the pivot; a squared distance below 1 means the
		// x-ray image is within 1 unit of it.
		Vector2 shapePos = transform.position + Vector3.up * 2.8f;
		Vector2 imgPos = xrayImage.image.transform.position;
		float sqrDistance = (shapePos - imgPos).sqrMagnitude;
		if (sqrDistance < APPEAR_DISTANCE_THRESHOLD)
		{
			xrayImage.Activate(false);
			PlayFindVoice();
			isFound = true;

			handle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(foundNA, handle);
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(foundSE);

			GetComponent<CallMethodAfterManageSE>().Init(handle, () =>
				{
					if (main.state == DoctorMain.SceneState.SEARCH)
					{
						ChangeAOS(ANIM_NORMAL);
					}
				}
			);
			ChangeAOS(ANIM_FOUND);
		}
	}

	public void PlayFindVoice()
	{
		handle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(findNA, handle);
	}
	public void PlayFinishVoice()
	{
		handle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(finishNA, handle);
		ChangeAOS(ANIM_FINISH);
	}
	public void PlayNextVoice()
	{
		handle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(nextNA, handle);
	}

	public void Reset()
	{
		ChangeAOS(ANIM_NORMAL);
		isFound = false;
	}

	void ChangeAOS(int index)
	{
		// Any pose other than found clears isFound, so discovery can trigger again once the found
		// pose is replaced.
		if(index != ANIM_FOUND)	//発見中は弾く
		{
			isFound = false;
		}
		aos.SelectObjectByIndex(index);
		aosXRay.SelectObjectByIndex(index);
	}
}
