/*
 * Lets a touch on this object drag a different TSBase, dragTarget, and forwards pointer down and
 * pointer up to it. Awake points the inherited target at dragTarget, fixes rate at 1000 and, if
 * asked, records the target's starting position so it can return there on release. Dragging either
 * moves the target straight to the pointer (directTransform) or uses the inherited force path,
 * where CalcDistance can keep the grab offset and lock either axis.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TSDragableOther : TSDragable
{
	public TSBase dragTarget;
	// Specify target object to the instance

	[SerializeField]
	private bool releaseToRuturnPos;
	[SerializeField]
	private bool releaseToStop;
	private Vector3 tgtDefPos;

	[SerializeField]
	private bool directTransform;
	[SerializeField]
	private bool rapidStart;
	[SerializeField]
	private bool relativeMove;

	[SerializeField]
	private bool moveHorizontal = true;
	[SerializeField]
	private bool moveVertical = true;

	protected override void Awake()
	{
		target = dragTarget;
		rate = 1000;
		if( releaseToRuturnPos ) tgtDefPos = target.transform.position;
	}
	protected override void DragUpdate()
	{
		if( directTransform )
		{
			// The cast to Vector2 drops the z from ScreenToWorldPoint, so the target is placed at
			// z 0.
			target.transform.position = (Vector2)eventData.pressEventCamera.ScreenToWorldPoint( eventData.position );
		}
		else
		{
			base.DragUpdate();
		}
	}

	protected override Vector2 CalcDistance()
	{
		Vector3 pos  = eventData.pressEventCamera.ScreenToWorldPoint( eventData.position );
		Vector3 targetPos = target.transform.position;
		Vector3 diff = pos - targetPos;

		// In relative mode diffFromPivot is set at touch start, so the target keeps its grab
		// offset instead of centring on the pointer.
		if( relativeMove )
			diff -= (Vector3)diffFromPivot;

		if( !moveHorizontal )
			diff[ 0 ] = 0;

		if( !moveVertical )
			diff[ 1 ] = 0;

		return diff;
	}


	protected override void OnTouchBegan(PointerEventData eventData)
	{
		base.OnTouchBegan( eventData );
		if( rapidStart )
			target.transform.position = (Vector2)eventData.pressEventCamera.ScreenToWorldPoint( eventData.position );
		
		if( relativeMove )
			diffFromPivot = TSExtendMethod.GetWorldPosition( eventData ) - target.transform.position;
		
		target.OnPointerDown( eventData );
	}

	protected override void OnTouchMove(PointerEventData eventData)
	{
		base.OnTouchMove( eventData );
	}

	protected override void OnTouchEnd(PointerEventData eventData)
	{
		base.OnTouchEnd( eventData );
		// tgtDefPos is recorded in Awake only when this flag is set, so the return uses the same
		// flag.
		if( releaseToRuturnPos )
		{
			target.transform.position = tgtDefPos;
			// The returned target's own Rigidbody2D is stopped.
			if( releaseToStop && target.GetComponent<Rigidbody2D>() )
				target.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		}
		target.OnPointerUp( eventData );
	}
}
