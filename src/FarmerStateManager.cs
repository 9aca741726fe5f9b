/*
 * Runs the farm scene as a per-frame state machine: BEGIN, SETTING, CULTIVATE, RESULT, CHANGE,
 * then back to BEGIN. SETTING rebuilds the soil list and sometimes makes a surprise round, which
 * hides one floor's soil and places a surprise vegetable there. It then spawns a random vegetable
 * on each remaining soil and tags each with a floor and sort order. CULTIVATE measures how many
 * vegetables remain, drives the shape's progress sequences, and on zero plays the finish effects.
 * mUpdateCount times the RESULT and CHANGE waits; ChangeState resets it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class FarmerStateManager : MonoBehaviour
{
	[SerializeField]
	bool surpriseDebug = false;

	public enum SceneState
	{
		BEGIN,
		SETTING,
		CULTIVATE,
		RESULT,
		CHANGE
	};
	public SceneState state;

	[SerializeField]
	GameObject[] vegiPrefabArray;
	/// <summary>
	/// Fixed at 11 slots in Start, so soils plus any surprise vegetable must total at most 11.
	/// </summary>
	TSFarmerVegi[] vegiScriptArray;

	[SerializeField]
	List<GameObject> soilObjArray;
	[SerializeField]
	string soilUpperName;
	[SerializeField]
	string soilMiddleName;
	[SerializeField]
	string soilUnderName;
	[SerializeField]
	GameObject soilsParent;

	[SerializeField]
	GameObject[] vegiPrefabKind;
	[SerializeField]
	GameObject[] surpriseVegiPrefabKind;

	/// <summary>
	/// Starts at 0, so the first round is never a surprise. Each plain round adds 0.1, so after
	/// three plain rounds the chance is 0.3. A surprise resets it.
	/// </summary>
	float surpriseRate;

	public GameObject parObj;

	int mUpdateCount;

	public SequencialObjectController shapeSOC;
	public FarmerTractorBehaviour tractor;

	// Use this for initialization
	void Start()
	{
		state = SceneState.BEGIN;
		mUpdateCount = 0;
		vegiScriptArray = new TSFarmerVegi[11];
		AudioManager.Instance.PlayBGM("BGM_work", false, 0);
	}

	// Update is called once per frame
	void Update()
	{
		switch (state)
		{
			case SceneState.BEGIN:
				ChangeState(SceneState.SETTING);
				break;
			case SceneState.SETTING:
                int surpriseFloor = 0;
				string soilDeleteName = string.Empty;
				Vector2 surprisePos = Vector2.zero;
				surpriseDebug = false;
				bool isSurprise = false;
				if(UnityEngine.Random.value < surpriseRate || surpriseDebug)
				{
					isSurprise = true;
					surpriseRate = 0;
				}
				else
				{
					surpriseRate += 0.1f;
				}
				
				// Rebuilt from soilsParent's children each round, because surprise rounds remove
				// entries from the list.
				soilObjArray.Clear();
				foreach (Transform t in soilsParent.transform)
				{
					soilObjArray.Add(t.gameObject);
				}
                if (isSurprise)
				{
                    surpriseFloor = UnityEngine.Random.Range(0, 3);
                    switch (surpriseFloor)
					{
						case 0:
							soilDeleteName = soilUpperName;
							break;
						case 1:
							soilDeleteName = soilMiddleName;
							break;
						case 2:
							soilDeleteName = soilUnderName;
							break;
					}
					foreach (GameObject soil in soilObjArray)
					{
						if (soil.name == soilDeleteName)
						{
							SpriteActivator.SetActiveSprite(soil, false);
						}
						else
						{
							SpriteActivator.SetActiveSprite(soil, true);
						}
					}
					// Every soil with the chosen name is hidden and removed from the list. The
					// surprise vegetable goes to the highest of their y positions, with x left at
					// 0.
					surprisePos.y = soilObjArray.Find((GameObject soil) => { return soil.name == soilDeleteName; }).transform.position.y;
					while (soilObjArray.Find((GameObject soil) => { return soil.name == soilDeleteName; }) != null)
					{
						surprisePos.y = Mathf.Max(surprisePos.y, soilObjArray.Find((GameObject soil) => { return soil.name == soilDeleteName; }).transform.position.y);
						soilObjArray.Remove(soilObjArray.Find((GameObject soil) => { return soil.name == soilDeleteName; }));
					}

				}
				else
				{
					foreach (GameObject soil in soilObjArray)
					{
						SpriteActivator.SetActiveSprite(soil, true);
					}
				}

				if (isSurprise)
				{
					// The surprise vegetable takes the last slot, just past the regular soils.
					vegiPrefabArray = new GameObject[soilObjArray.Count + 1];
					vegiPrefabArray[vegiPrefabArray.Length - 1] = surpriseVegiPrefabKind[UnityEngine.Random.Range(0, surpriseVegiPrefabKind.Length)];
					GameObject vegi = Instantiate(vegiPrefabArray[vegiPrefabArray.Length - 1]);
					// The slot first holds the chosen prefab and is then overwritten with the
					// spawned instance, as in the loop below.
					vegiPrefabArray[vegiPrefabArray.Length - 1] = vegi;
					vegi.transform.parent = parObj.transform;
					vegi.transform.position = surprisePos;
					vegiScriptArray[vegiPrefabArray.Length - 1] = vegiPrefabArray[vegiPrefabArray.Length - 1].GetComponent<TSFarmerVegi>();
					if (surpriseFloor == 0)
					{
						// Sort orders 10, 30 and 50 layer the upper, middle and lower floors.
						// posFloor 0, 1 and 2 match FarmerRainDrop's landFloor values.
						vegi.GetComponent<Renderer>().sortingOrder = 10;
						vegiScriptArray[vegiPrefabArray.Length - 1].posFloor = 0;
					}
					else if (surpriseFloor == 1)
					{
						vegi.GetComponent<Renderer>().sortingOrder = 30;
						vegiScriptArray[vegiPrefabArray.Length - 1].posFloor = 1;
					}
					else
					{
						vegi.GetComponent<Renderer>().sortingOrder = 50;
						vegiScriptArray[vegiPrefabArray.Length - 1].posFloor = 2;
					}
				}
				else
				{
					vegiPrefabArray = new GameObject[soilObjArray.Count];
				}

				for (int i = 0; i < soilObjArray.Count; i++)
				{
					vegiPrefabArray[i] = vegiPrefabKind[UnityEngine.Random.Range(0, vegiPrefabKind.Length)];
					GameObject vegi = Instantiate(vegiPrefabArray[i]);
					vegiScriptArray[i] = vegi.GetComponent<TSFarmerVegi>();
					vegi.transform.parent = parObj.transform;
					vegi.transform.position = soilObjArray[i].transform.position;
					vegiScriptArray[i].curSoil = soilObjArray[i];
					// A soil whose name matches neither the upper nor the middle name counts as
					// the lower floor.
					if (soilObjArray[i].name == soilUpperName)
					{
						foreach (SpriteRenderer spr in vegi.transform.GetComponentsInChildren<SpriteRenderer>())
						{
							spr.sortingOrder = 10;
						}
						vegiScriptArray[i].posFloor = 0;
					}
					else if (soilObjArray[i].name == soilMiddleName)
					{
						foreach (SpriteRenderer spr in vegi.transform.GetComponentsInChildren<SpriteRenderer>())
						{
							spr.sortingOrder = 30;
						}
						vegiScriptArray[i].posFloor = 1;
					}
					else
					{
						foreach (SpriteRenderer spr in vegi.transform.GetComponentsInChildren<SpriteRenderer>())
						{
							spr.sortingOrder = 50;
						}
						vegiScriptArray[i].posFloor = 2;
					}
					vegiPrefabArray[i] = vegi;
				}

				FindObjectOfType<TSFarmerSunBehaviour>().SunSetup();

				ChangeState(SceneState.CULTIVATE);

				break;
			case SceneState.CULTIVATE:

				float remainRate = 0;
				// Destroyed vegetables compare equal to null in Unity, so remainRate is the
				// fraction still present. With 8 of 10 left it is 0.8, which plays process1.
				for (int i = 0; i < vegiPrefabArray.Length; i++)
				{
					if (vegiScriptArray[i] != null)
					{
						remainRate += (1.0f / vegiPrefabArray.Length);
					}
				}

				// While the shape is playing a sequence whose name contains "surprise", no
				// progress sequence is started over it.
				if (shapeSOC.seqObjName.IndexOf("surprise") < 0)
				{
					if (remainRate > 0.9f)
					{
						shapeSOC.PlaySequenceContinuity("normal");
					}
					else if (remainRate > 0.7f)
					{
						shapeSOC.PlaySequenceContinuity("process1");
					}
					else if (remainRate > 0.4f)
					{
						shapeSOC.PlaySequenceContinuity("process2");
					}
					else if (remainRate > 0f)
					{
						shapeSOC.PlaySequenceContinuity("process3");
					}
				}

				
                // remainRate is exactly 0 only when no vegetable remains, since nothing is added
                // in that case.
                if (remainRate == 0)
				{
					ChangeState(SceneState.RESULT);
					shapeSOC.PlaySequenceContinuity("finish");
					AudioManager.Instance.PlaySE("Farmer/_NA/yatta");
					AudioManager.Instance.PlaySE("_Common/fanfareA");
					tractor.ForceRunning();
					TwinkleFX.Make(shapeSOC.transform.position, new Vector2(3f, 3f), 1.0f, 10);
				}

				break;
			case SceneState.RESULT:
				// ChangeState zeroes the counter and each Update ends with an increment, so this
				// fires on the 120th Update spent in RESULT.
				if (mUpdateCount == 120)
					ChangeState(SceneState.CHANGE);
				break;
			case SceneState.CHANGE:
				// By the same counting, the scene returns to BEGIN on the 10th Update in CHANGE.
				if (mUpdateCount >= 10)
					ChangeState(SceneState.BEGIN);
				break;
			default:
				break;
		}

		mUpdateCount++;
	}

	public void ChangeState(SceneState tgtState)
	{
		state = tgtState;
		mUpdateCount = 0;
	}
}
