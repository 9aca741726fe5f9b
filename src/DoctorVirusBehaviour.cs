/*
 * Virus lesion that starts showing only its x-ray form. It reveals its real form at double scale
 * when the open x-ray centers within 1 unit of it, then loses one life per touch on the real form.
 * When life reaches zero it leaves DoctorMain's list, ends the round if it was the last, and is
 * destroyed one second later.
 */
using UnityEngine;
using System.Collections.Generic;

public class DoctorVirusBehaviour : MonoBehaviour
{
	const float APPEAR_DISTANCE_THRESHOLD = 1f;

	DoctorMain main;

	DoctorVirusReal virusReal;
	DoctorVirusXray virusXRay;
	DoctorXrayImage xrayImage;
	DoctorShape shape;

	[SerializeField]
	int _virusLife;
	public int virusLife { get { return _virusLife; } }

	bool isFound;

	//SE
	[SerializeField]
	AudioClip foundSE;
	[SerializeField]
	AudioClip[] foundNA;
	[SerializeField]
	AudioClip[] deathNA;

	void Start ()
	{
		main = FindObjectOfType<DoctorMain>();
		xrayImage = FindObjectOfType<DoctorXrayImage>();
		virusReal = GetComponentInChildren<DoctorVirusReal>();
		virusXRay = GetComponentInChildren<DoctorVirusXray>();
		shape = FindObjectOfType<DoctorShape>();
		HideVirus();
	}
	

	void Update ()
	{
		//倒すのは病巣の方、見つける(白黒時にあぶりだす)のは医者の方
		if (xrayImage.isDuringTakingXray && !isFound)
		{
			CheckFind();
		}
	}

	void CheckFind()
	{
		Vector2 virusPos = transform.position;
		Vector2 imgPos = xrayImage.image.transform.position;
		float sqrDistance = (virusPos - imgPos).sqrMagnitude;
		if (sqrDistance < APPEAR_DISTANCE_THRESHOLD)
		{
			FindVirus();
			xrayImage.Activate(false);
			shape.PlayFindVoice();
			isFound = true;

			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(foundSE);
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(foundNA);
		}
	}

	void FindVirus()
	{
		virusReal.gameObject.SetActive(true);
		virusXRay.gameObject.SetActive(false);
		virusReal.transform.localScale *= 2f;
	}
	void HideVirus()
	{
		virusReal.gameObject.SetActive(false);
		virusXRay.gameObject.SetActive(true);
	}

	void Damage(int force)
	{
		_virusLife -= force;
	}

	//ウイルス中心を押して死んだらtrue、死ななかったらfalseを返す
	public bool CommandWhichTouchingVirus()
	{
		// A virus already at zero returns true without more damage, so touches during the
		// one-second delay before destruction change nothing.
		if(virusLife == 0)
		{
			return true;
		}
		Damage(1);
		// With _virusLife 3, the first two touches return false and the third returns true.
		if(virusLife == 0)
		{
			main.curVirusList.Remove(this);
			if(main.curVirusList.Count == 0)
			{
				main.ChangeState(DoctorMain.SceneState.RESULT);
			}

			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(deathNA);

			Destroy(this.gameObject, 1f);
			return true;
		}
		return false;
	}
}
