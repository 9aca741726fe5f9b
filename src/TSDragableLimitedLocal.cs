using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Drag limited to a box of plus or minus limitDistance around defPos, measured in the parent's
/// local space.
/// </summary>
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
		if( setDefaultOnAwake ) defPos = transform.localPosition;
		parent = transform.parent;
	}

	protected override void DragUpdate()
	{
		Rigidbody2D rb = target.GetComponent<Rigidbody2D>();
		rb.velocity = Vector2.zero;

		Vector2 distance = CalcDistance();

		Vector2 force = rb.mass * rate * distance;

		rb.AddForce( force );
	}
	protected override Vector2 CalcDistance()
	{
		// Pointer world position minus the grab offset, so the object does not jump to put its
		// pivot under the finger.
		Vector3 distance = eventData.pressEventCamera.ScreenToWorldPoint( eventData.position ) - (Vector3)diffFromPivot;
		Vector3 localpos = parent.InverseTransformPoint( distance );
		// Offset from defPos in parent space; clamped per axis below, and isLimitX/isLimitY report
		// which axes hit the edge.
		Vector2 diff = (Vector2)localpos - defPos;
		float x = diff.x;
		float y = diff.y;

		bool flagX = false;
		bool flagY = false;
		if( Mathf.Abs( x ) > limitDistance.x )
		{
			x = ( x > 0 ) ? limitDistance.x : -limitDistance.x;
			flagX = true;
		}
		if( Mathf.Abs( y ) > limitDistance.y )
		{
			y = ( y > 0 ) ? limitDistance.y : -limitDistance.y;
			flagY = true;
		}
		isLimitX = flagX;
		isLimitY = flagY;

		// Clamped goal minus the current local position, turned into a world direction so it can
		// drive a world-space force.
		Vector2 tmp = new Vector2( x, y ) + defPos - (Vector2)transform.localPosition;
		tmp = parent.TransformDirection( tmp );
		return tmp;
	}

	protected override void ReleaseUpdate()
	{
		Vector2 tmp = transform.localPosition;
		// Offset from defPos, clamped and added back below.
		tmp -= defPos;
		if( tmp.x > limitDistance.x )	tmp.x = limitDistance.x;
		if( tmp.x < -limitDistance.x )	tmp.x = -limitDistance.x;
		if( tmp.y > limitDistance.y )	tmp.y = limitDistance.y;
		if( tmp.y < -limitDistance.y )	tmp.y = -limitDistance.y;

		transform.localPosition = tmp + defPos;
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
