/*
 * A scanner that opens after rapid taps during the SCAN state and launches a robot. Each tap adds
 * 50 voltage and voltage drains by 1 per frame. When it passes 100, the scanner plays "open", then
 * flies the robot out. It closes again when the robot is no longer rendered, or returns to normal
 * when the robot reports a touch. Its collider stays off for the whole cycle, so taps are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TSCashierScanner : TSBehaviour
{
	public enum ClassState
	{
		NORMAL,
		OPENING,
		FLYING,
		CLOSING
	}
	public ClassState state;


	CashierStateManager sm;
	SequencialObjectController soc;

	[SerializeField]
	CashierRobot robot;
	[SerializeField]
	Transform robotDefPos;

	int voltage;

	void Start (){
		sm = FindObjectOfType<CashierStateManager> ();
		soc = GetComponent<SequencialObjectController> ();
		state = ClassState.NORMAL;
		SpriteActivator.SetActiveSprite (robot.gameObject, false);
	}

	void Update (){
		// Voltage drains 1 per frame and never goes below 0.
		if (voltage > 0)
			voltage--;
		switch (state) {
		case ClassState.NORMAL:
			break;
		case ClassState.OPENING:
			if (!soc.isPlaying) {
				SpriteActivator.SetActiveSprite (robot.gameObject, true);
				robot.transform.position = robotDefPos.position;
				robot.GetComponent<Rigidbody2D> ().AddForce (Vector2.right * 50);
				robot.Appear ();
				ChangeState (ClassState.FLYING);
			}
			break;
		case ClassState.FLYING:
			if (!robot.GetComponent<Renderer> ().enabled) {
				soc.PlaySequence ("close");
				ChangeState (ClassState.CLOSING);
			}
			// Checked after the renderer test, so if both hold in one frame the scanner ends in
			// NORMAL.
			if (robot.hasTouched) {
				soc.PlaySequence ("normal");
				GetComponent<Collider2D> ().enabled = true;
				ChangeState (ClassState.NORMAL);
			}
			break;
		case ClassState.CLOSING:
			if (!soc.isPlaying) {
				GetComponent<Collider2D> ().enabled = true;
				ChangeState (ClassState.NORMAL);
			}
			break;
		default:
			break;
		}
	}

	protected override void OnTouchBegan(PointerEventData eventData){
		if (sm.state != CashierStateManager.SceneState.SCAN)
			return;
		if (state == ClassState.NORMAL)
		{
			voltage += 50;
			// Two taps reach at most 100, which is not enough. Three taps work if fewer than 50
			// frames pass between the first and the third, since 150 minus the drain must stay
			// above 100.
			if (voltage > 100)
			{
				soc.PlaySequence("open");
				AudioManager.Instance.PlaySE("Cashier/register_open");
				sm.shape.OnRobotSurprised();
				GetComponent<Collider2D>().enabled = false;
				ChangeState(ClassState.OPENING);
			}
		}
	}

	void ChangeState(ClassState tgtState){
		state = tgtState;
	}

}
