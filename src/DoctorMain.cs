/*
 * Runs the doctor minigame as a loop of four states. BEGIN spawns a random patient with one to
 * three viruses and slides it in, SEARCH leaves play to the touch handlers, RESULT lasts two
 * seconds after the last virus dies, and CHANGE slides the patient out and destroys it.
 * ChangeState performs each state's entry actions and zeroes elapsedSeconds. Update polls the
 * root's movement and that timer to leave a state. Viruses remove themselves from curVirusList and
 * call ChangeState(RESULT) when it empties.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class DoctorMain : MonoBehaviour
{
	public enum SceneState
	{
		BEGIN,
		SEARCH,
		RESULT,
		CHANGE,
	}
	const float RESULT_FINISH_SECONDS = 2f;

	const int VIRUS_NUM_MIN = 1;
	const int VIRUS_NUM_MAX = 3;

	[SerializeField]
	SceneState _state;
	public SceneState state { get { return _state; } }

	DoctorShape shape;

	DoctorPatientBehaviour curPatient;
	DoctorPatientBehaviour prevPatient;
	[SerializeField]
	List<DoctorPatientBehaviour> patientPrefabList;
	[SerializeField]
	List<DoctorPatientBehaviour> surprisePatientPrefabList;
	[SerializeField]
	float surpriseRate;
	float elapsedSeconds;

	[SerializeField]
	Transform patientRoot;
	[SerializeField]
	DoctorPatientRootMove patientRootMove;
	[SerializeField]
	DoctorXrayImage xrayImage;

	[HideInInspector]
	public List<DoctorVirusBehaviour> curVirusList = new List<DoctorVirusBehaviour>();
	int virusNum = VIRUS_NUM_MIN;

	//SE
	[SerializeField]
	AudioClip[] patientNA;
	[SerializeField]
	AudioClip[] patientCureNA;
	[SerializeField]
	AudioClip finishSE;

	void Start ()
	{
		// shape must be found before ChangeState runs, since entering BEGIN calls shape.Reset.
		patientRootMove = FindObjectOfType<DoctorPatientRootMove>();
		shape = FindObjectOfType<DoctorShape>();

		ChangeState(SceneState.BEGIN);
		SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("BGM_work", false);
	}

	void Setup()
	{
		Debug.Log("Setup");
		//患者
		bool isSurprise = (UnityEngine.Random.Range(0f, 1f) < surpriseRate);
		if (isSurprise)
		{
			Debug.Log("surprise!!");
			curPatient = surprisePatientPrefabList[UnityEngine.Random.Range(0, surprisePatientPrefabList.Count)];
		}
		else
		{
			curPatient = patientPrefabList[UnityEngine.Random.Range(0, patientPrefabList.Count)];
			// Rerolls until the prefab differs from last round's; with only one prefab, repeats
			// are allowed, so the loop cannot spin forever.
			while (curPatient == prevPatient && patientPrefabList.Count > 1)
			{
				curPatient = patientPrefabList[UnityEngine.Random.Range(0, patientPrefabList.Count)];
			}
		}
		prevPatient = curPatient;

Debug.Log("Setup2");
		curPatient = Instantiate(curPatient);
		curPatient.transform.parent = patientRoot;
		curPatient.transform.localPosition = Vector2.zero;

		//病巣
		virusNum = UnityEngine.Random.Range(VIRUS_NUM_MIN, VIRUS_NUM_MAX+1);
		for (int i = 0; i < virusNum; i++)
		{
			DoctorVirusBehaviour virus;
			Vector2 virusPos = SelectedVirusRandomPos();

			virus = Instantiate(curPatient.virusPrefab);
			virus.transform.parent = curPatient.transform;
			virus.transform.localPosition = virusPos;
			curVirusList.Add(virus);
		}
	}
	/// <summary>
	/// Draws batches of 100 offsets within plus or minus virusRangeRect and keeps those whose world
	/// point lies on one of this patient's colliders. It also drops any offset within
	/// betweenVirusDistanceMin of a virus already placed. It retries with a new batch until one
	/// survives, then returns the first survivor.
	/// </summary>
	Vector2 SelectedVirusRandomPos(float betweenVirusDistanceMin = 2f)
	{
		// A.ランダムで出す
		List<Vector2> availableVirusPosList = new List<Vector2>();

		// 出せる位置が出てくるまで
		while(availableVirusPosList.Count == 0)
		{
			// B.とりあえずどこでも
			availableVirusPosList = Enumerable.Range(1, 100).Select(
				_ => InitialVirusRandomPos()
			).ToList();

			// C.患者以外の位置のときは洗い落とす
			availableVirusPosList = availableVirusPosList.Where(
				vec => Physics2D.RaycastAll(vec + (Vector2)curPatient.transform.position, Vector2.zero).
					Where(
						hit => {
							// Only this patient's colliders count; the previous patient is destroyed at the
							// end of this frame and still answers.
							return hit.collider.gameObject.GetComponentInParent<DoctorPatientBehaviour>() == curPatient;
						}
					).Count() > 0
			).ToList();

			// D.今あるウイルスの位置と近いときは洗い落とす
			if (curVirusList.Count > 0)
			{
				foreach (var virus in curVirusList)
				{
					// Each pass drops candidates too close to one virus; with the default 2, a
					// candidate at (1, 0) beside a virus at (0, 0) is dropped.
					availableVirusPosList = availableVirusPosList.Where(vec => Vector2.Distance(vec, virus.transform.localPosition) > betweenVirusDistanceMin).ToList();
				}
			}
		}
		return availableVirusPosList[0];
	}
	Vector2 InitialVirusRandomPos()
	{
		float posx = UnityEngine.Random.Range(-curPatient.virusRangeRect.x, curPatient.virusRangeRect.x);
		float posy = UnityEngine.Random.Range(-curPatient.virusRangeRect.y, curPatient.virusRangeRect.y);
		return new Vector2(posx, posy);
	}

	void Update ()
	{
		elapsedSeconds += Time.deltaTime;
		switch (state)
		{
		case SceneState.BEGIN:
			if(!patientRootMove.IsMoving())
			{
				ChangeState(SceneState.SEARCH);
			}
			break;
		case SceneState.SEARCH:
			//判定はあっちでやる
			break;
		case SceneState.RESULT:
			if (elapsedSeconds >= RESULT_FINISH_SECONDS)
			{
				ChangeState(SceneState.CHANGE);
			}
			break;
		case SceneState.CHANGE:
			if (!patientRootMove.IsMoving())
			{
				// The patient is destroyed only once it has slid fully out; entering BEGIN then
				// spawns the next one.
				DestroyPatient();
				ChangeState(SceneState.BEGIN);
			}
			break;
		}
	}

	public void ChangeState(SceneState tgtstate)
	{
		_state = tgtstate;
		elapsedSeconds = 0;
		switch (tgtstate)
		{
		case SceneState.BEGIN:	//患者と病巣の生成、しぇいぷのリセットを行います
			// Spawns the patient under patientRoot, snaps the root 7 units left and starts easing
			// it back to rest.
			Setup();
			patientRootMove.InitializePosition();
			patientRootMove.BeginMove();
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(patientNA);
			shape.Reset();
			break;
		case SceneState.SEARCH:
			break;
		case SceneState.RESULT:
			// Switches the patient to its second visual and closes the x-ray before the finish
			// sounds and pose.
			curPatient.GetComponent<ActiveObjectSelector>().SelectObjectByIndex(1);
			xrayImage.Activate(false);
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(finishSE);
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(patientCureNA);
			shape.PlayFinishVoice();

			break;
		case SceneState.CHANGE:
			patientRootMove.ChangeMove();
			shape.PlayNextVoice();
			break;
		}
	}

	void DestroyPatient()
	{
		Destroy(curPatient.gameObject);
	}
}
