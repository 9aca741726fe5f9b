/*
 * Tracks how strong a flame is while it blows. Rain drops and hose water touching its trigger
 * lower the strength, and each frame it refills a little toward its starting value. The shown size
 * snaps to fifths of that strength through the scale snapper. Nothing happens until FlameBlow
 * plays "begin" and sets the blowing flag. Once the strength drops below zero, the parent monster
 * is told it was beaten and the flame sequence is switched off.
 */
using UnityEngine;

public class FireMonsterFlameBehaviour : MonoBehaviour {
	FireFighterStateManager	sm;

	FireMonsterBehaviour	monster;

	SequencialObjectController	soc;

	[SerializeField]
	SequencialObjectController	blowingSOC;

	TSScaleSnap	tsss;

	bool	isBlowing;

	public float	flameAmount;
	/// <summary>
	/// Captured in Start. It is both the refill ceiling and the divisor for the size step.
	/// </summary>
	float	flameAmountDef;


	// Use this for initialization
	void Start () {
		sm = GameObject.FindObjectOfType<FireFighterStateManager>();

		monster = GetComponentInParent<FireMonsterBehaviour>();
		soc = GetComponent<SequencialObjectController>();
		tsss = GetComponent<TSScaleSnap>();

		flameAmountDef = flameAmount;
	}

	// Update is called once per frame
	void Update () {
		if (isBlowing) {
			// The refill and the beaten check only run once the sequence reads "fire". The
			// triggers still subtract while "begin" plays.
			if (soc.seqObjName == "fire") {
				if (flameAmount > 0f) {
					// Rounds up to the next fifth. With a default of 10 and an amount of 6.1,
					// 6.1*5/10 = 3.05, which rounds up to 4, giving a scale of 0.8.
					tsss.tgtScale = Mathf.Ceil (flameAmount * 5 / flameAmountDef)/5f;

					if (flameAmount < flameAmountDef) {
						flameAmount += 0.005f;
					}
				}

				// Exactly zero is not beaten. Clearing the flag stops all further hits and checks.
				if (flameAmount < 0) {
					monster.Beated();
					soc.DisableSequence();
					isBlowing = false;
				}
			}
		}
	}


	void OnTriggerEnter2D(Collider2D col){
		if (!isBlowing) {
			return;
		}

		if (col.gameObject.GetComponent<FireRainDrop>()!=null) {
			flameAmount -= col.gameObject.GetComponent<FireRainDrop>().rainPower;
		}
		if (col.gameObject.GetComponent<FireFighterHoseWater>()!=null) {
			// Hose water subtracts once on entry and then again on every physics step it stays,
			// through OnTriggerStay2D.
			flameAmount -= sm.nowWaterPower;
		}
	}
	void OnTriggerStay2D(Collider2D col){
		if (!isBlowing) {
			return;
		}
		if (col.gameObject.GetComponent<FireFighterHoseWater>()!=null) {
			flameAmount -= sm.nowWaterPower;
			blowingSOC.PlaySequence ("damaged");
		}
	}

	public void SubFlameAmount(float sub){
		flameAmount -= sub;
	}

	public void FlameBlow(){
		soc.PlaySequence ("begin");
		isBlowing = true;
	}
}
