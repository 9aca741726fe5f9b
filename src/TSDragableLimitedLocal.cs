/*
 * Keeps a dragged body inside a rectangle around a rest position, measured in its parent's local
 * space. While dragging, CalcDistance clamps the pointer's local offset from defPos to plus or
 * minus limitDistance on each axis, records which axes hit the limit in isLimitX and isLimitY, and
 * returns the gap to that clamped point as a world direction. DragUpdate clears velocity and
 * pushes with a force of mass times rate times that gap. ReleaseUpdate clamps the current local
 * position into the same rectangle, and OnTouchEnd clears the limit flags.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TSDragableLimitedLocal : TSDragable
{
	[HideInInspector] public bool isLimitX;
	[HideInInspector] public bool isLimitY;
	[SerializeField] protected Vector2 defPos = Vector2.zero;
	[SerializeField] protected Vector2 limitDistance;
	[SerializeField] protected Transform parent;

	[SerializeField] private bool setDefaultOnAwake = true;

	protected override void Awake()
	{
		base.Awake();
		// The rest position is read from the scene only when setDefaultOnAwake is on; otherwise
		// the serialized defPos is kept.
		if( setDefaultOnAwake ) defPos = transform.localPosition;
		parent = transform.parent;
	}

	protected override void DragUpdate()
	{
		Rigidbody2D rb = target.GetComponent<Rigidbody2D>();
		// Clearing velocity first means the body's motion comes from this frame's force alone, not
		// from momentum built up in earlier frames.
		rb.velocity = Vector2.zero;

		Vector2 distance = CalcDistance();

		Vector2 force = rb.mass * rate * distance;

		rb.AddForce( force );
	}
	protected override Vector2 CalcDistance()
	{
		Vector3 posFromTouch = eventData.pressEventCamera.ScreenToWorldPoint( eventData.position ) - (Vector3)diffFromPivot;
		Vector3 localpos = parent.InverseTransformPoint( posFromTouch );
		Vector2 diff = (Vector2)localpos - defPos;
		float x = diff.x;
		float y = diff.y;

		bool limitX = false;
		bool limitY = false;
		if( Mathf.Abs( x ) > limitDistance.x )
		{
			x = ( x > 0 ) ? limitDistance.x : -limitDistance.x;
			limitX = true;
		}
		if( Mathf.Abs( y ) > limitDistance.y )
		{
			y = ( y > 0 ) ? limitDistance.y : -limitDistance.y;
			limitY = true;
		}
		isLimitX = limitX;
		isLimitY = limitY;

		// Example: with defPos (0,0), limit (1,1), pointer offset (3,0.5) and the object at
		// (0.2,0), the clamped point is (1,0.5) and the distance is (0.8,0.5) before it is rotated
		// into world direction.
		Vector2 distance = new Vector2( x, y ) + defPos - (Vector2)transform.localPosition;
		distance = parent.TransformDirection( distance );
		return distance;
	}

	protected override void ReleaseUpdate()
	{
		Vector2 offset = transform.localPosition;
		// Offset from defPos, clamped and added back below.
		offset -= defPos;
		if( offset.x > limitDistance.x )	offset.x = limitDistance.x;
		if( offset.x < -limitDistance.x )	offset.x = -limitDistance.x;
		if( offset.y > limitDistance.y )	offset.y = limitDistance.y;
		if( offset.y < -limitDistance.y )	offset.y = -limitDistance.y;

		transform.localPosition = offset + defPos;
	}

	protected override void OnTouchEnd( PointerEventData eventData )
	{
		base.OnTouchEnd( eventData );
		isLimitX = false;
		isLimitY = false;
	}

	public void SetLimitDistance( Vector2 limit )
	{
		this.limitDistance = limit;
	}
}
