/*
 * Forwards each touch that begins on this object to PilotStateManager.OnBtnPushed.
 */
using UnityEngine;

public class PilotBtn : TSBehaviour
{
	private PilotStateManager sm;

	void Start ()
	{
		sm = FindObjectOfType<PilotStateManager> ();


	}

	protected override void OnTouchBegan (UnityEngine.EventSystems.PointerEventData eventData)
	{
		sm.OnBtnPushed ();
		
	}
}
