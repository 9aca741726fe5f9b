/*
 * A cashier character that reacts with a voice line and a sprite sequence. On tap it picks these
 * from the scene state; it also reacts to typing, the robot, the tray and losing its nose.
 * isPushed, isEntering and isNoseAway mark busy phases, and tap, robot and tray reactions are
 * skipped while any is set. After the tray push, Update re-enters the character from below once
 * the push ease ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TSCashierShape : TSBehaviour
{
	CashierStateManager sm;
	public SequencialObjectController soc;
	EaserMove em;

	AudioHandle handle;

	Vector3 defPos;

	bool isPushed;
	bool isEntering;
	bool isNoseAway;

	[SerializeField]
	GameObject nose;
	[SerializeField]
	GameObject nosePrefab;
	Vector3 nosePos;

	void Start (){
		sm = FindObjectOfType<CashierStateManager> ();
		soc = GetComponent<SequencialObjectController> ();
		em = GetComponent<EaserMove> ();
		defPos = transform.position;
		nosePos = nose.transform.position;
	}

	void Update (){
		// Once the push ease ends, the character jumps 5 units below its start and bounces back
		// up. The next Update after that ease returns it to "normal".
		if (isPushed && !em.isMoving) {
			isPushed = false;
			isEntering = true;
			transform.position = defPos + Vector3.down * 5f;
			em._ease = EaserEase.OutBounce;
			em.EaseMove (defPos);
			ChangeSprite ("appear");
		} else if (isEntering && !em.isMoving) {
			isEntering = false;
			ChangeSprite ("normal");
		}
	}

	protected override void OnTouchBegan(PointerEventData eventData){
		PlayShape ();
	}

	public void PlayShape(){
		if (!CheckNormal())
			return;
		string voiceName = "Cashier/";
		string sequenceName = string.Empty;
		if (sm.state == CashierStateManager.SceneState.SCAN) {
			if (sm.isSurprised) {
				voiceName += "_NA/gege";
				sequenceName = "surprise1";
			} else {
				// An even random choice between two voice lines; the RESULT and CHANGE branch
				// works the same way.
				voiceName += Random.value > 0.5f ? "_NA/syohin1" : "_NA/syohin2";
				sequenceName = "regi";
			}
		} else if (sm.state == CashierStateManager.SceneState.RESULT || sm.state == CashierStateManager.SceneState.CHANGE) {
			voiceName += Random.value > 0.5f ? "_NA/arigato" : "_NA/mataokosi";
			sequenceName = "greet";
		} else {
			voiceName += "_NA/irassyaimase";
			sequenceName = "greet";
		}
		if(voiceName != string.Empty)
			Voice (voiceName);
		if(sequenceName != string.Empty)
			ChangeSprite (sequenceName);
	}

	public void Voice(string path){
		handle = AudioManager.Instance.PlayManageSE (path, handle, null, false);
	}

	public void ChangeSprite(string objName){
		soc.PlaySequence (objName);
	}

	bool CheckNormal(){
		return (!isPushed && !isEntering && !isNoseAway);
	}

	public void OnTyping(){
		Voice ("Cashier/_NA/isogasi");
		ChangeSprite ("typing");
	}

	public void OnRobotSurprised(){
		if (!CheckNormal ()) {
			return;
		}
		string path = Random.value > 0.5f ? "Cashier/_NA/uwa" : "Cashier/_NA/hyoe";
		Voice (path);
		ChangeSprite ("surprise2");
	}

	public void OnTraySurprised(){
		if (!CheckNormal ()) {
			return;
		}
		Voice ("Cashier/_NA/uwa");
		ChangeSprite ("attack");
		// Pushes the character 20 units left; Update takes over when this ease stops.
		em.EaseMove (transform.position + Vector3.left * 20);
		em._ease = EaserEase.OutSine;
		isPushed = true;
	}

	public void OnNoseAway(){
		isNoseAway = true;
		Voice ("Cashier/_NA/uwa");
		ChangeSprite ("nose");
		// isNoseAway blocks the other reactions for the 2 s until MakeNose runs.
		Invoke ("MakeNose", 2f);
	} 

	private void MakeNose(){
		isNoseAway = false;
		ChangeSprite ("normal");
		nose = Instantiate (nosePrefab, nosePos, Quaternion.identity);
		// The new nose starts at zero scale at the nose's original position.
		nose.transform.localScale = Vector3.zero;
	}
}
