/*
 * Rotates a body about an anchor so it follows the pointer's angle, within rotMin to rotMax
 * degrees. Touch start turns off TSRotationSnap and stores the pointer's starting angle around the
 * anchor. Each Update while grabbed applies a torque in proportion to the pointer's angle change
 * in radians minus the body's rotation, clamped to plus or minus forceLimit. Touch end clears
 * eventData and turns snapping back on, so TSRotationSnap pulls the body toward its target
 * rotation again.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[ RequireComponent( typeof( TSRotationSnap ) ) ]
public class TSDragableRotate : TSCommon
{
	protected TSBase target;
	protected Vector2 targetAnchor;
	protected TSRotationSnap RotSnap;
	
	protected PointerEventData eventData = null;
	protected float diffFromPivot;

	[SerializeField]
	protected float rate = 70f;
	[SerializeField]
	protected float forceLimit = 200f;

	[SerializeField]
	protected float rotMax = 30f;
	[SerializeField]
	protected float rotMin = -30f;

	protected virtual void Awake()
	{
		// The target is this object itself, so its own Rigidbody2D receives the torque.
		target = this;
		SetAnchor();
		RotSnap = gameObject.GetComponent<TSRotationSnap>();
	}

	private void Update()
	{
		if( isGrabbed ) DragUpdate();
	}
	private void DragUpdate()
	{
		Rigidbody2D rb = target.GetComponent<Rigidbody2D>();
		rb.angularVelocity = 0;


		// CalcDistance is in radians and Rigidbody2D.rotation is in degrees, hence the Deg2Rad.
		// Example: a 0.5 rad sweep with the body at 10 degrees (0.175 rad) gives 0.325, and with
		// mass 1 and rate 70 a force of about 22.7.
		float distance = CalcDistance() - GetComponent<Rigidbody2D>().rotation * Mathf.Deg2Rad;

		float force = rb.mass * rate * distance;

		// Within 1 degree of a limit, torque is dropped to zero when the pointer's angle is also
		// at or past that limit, so the body is not driven further out.
		if( ( GetComponent<Rigidbody2D>().rotation >= rotMax - 1f && CalcDistance() >= ( rotMax - 1f ) * Mathf.Deg2Rad ) ||
			( GetComponent<Rigidbody2D>().rotation <= rotMin + 1f && CalcDistance() <= ( rotMin + 1f ) * Mathf.Deg2Rad ) )
			force = 0;
		else
		{
			if( force > forceLimit ) force = forceLimit;
			if( force < -forceLimit ) force = -forceLimit;
		}
		rb.AddTorque( force );
		
	}
	protected virtual float CalcDistance()
	{
		// Wrapping keeps the result between -π and π, so crossing the atan2 seam (3.0 to -3.0 rad)
		// reads as a 0.28 rad turn rather than -6.0.
		float dir = Mathf.Atan2( eventData.GetWorldPosition().y - targetAnchor.y, eventData.GetWorldPosition().x - targetAnchor.x ) - diffFromPivot;
		while( dir < -Mathf.PI ) dir += 2 * Mathf.PI;
		while( dir > Mathf.PI ) dir -= 2 * Mathf.PI;
	
		return dir;
	}

	protected override void OnTouchBegan( PointerEventData eventData )
	{
		RotSnap.enabled = false;
		this.eventData = eventData;
		diffFromPivot = Mathf.Atan2( eventData.GetWorldPosition().y - targetAnchor.y, eventData.GetWorldPosition().x - targetAnchor.x );
	}

	protected override void OnTouchEnd( PointerEventData eventData )
	{
		RotSnap.enabled = true;
		this.eventData = null;
	}
	
	protected override void OnTouchMove( PointerEventData eventData )
	{
		this.eventData = eventData;
	}

	/// <summary>
	/// Returns the negated angle of the difference between the unit directions from the anchor to
	/// the current and previous pointer positions, or 0 when there is no event or camera.
	/// </summary>
	private float GetWorldRotateDelta( PointerEventData eventData )
	{
		if( eventData == null || eventData.pressEventCamera == null ) return 0;
		
		var pos = eventData.position;
		var prevPos = pos - eventData.delta;
		
		var worldPos = eventData.pressEventCamera.ScreenToWorldPoint( pos );
		var prevWorldPos = eventData.pressEventCamera.ScreenToWorldPoint( prevPos );
		
		var dirChange = ( (Vector2)worldPos - targetAnchor ).normalized - ( (Vector2)prevWorldPos - targetAnchor ).normalized;
		
		return -Mathf.Atan2( dirChange.y, dirChange.x );
	}

	public void SetAnchor()
	{
		HingeJoint2D hinge = GetComponent<HingeJoint2D>();

		// With a hinge, its connectedAnchor is used as the pivot; without one, the object's world
		// position is.
		if( hinge != null )	// if the object has Hinge2D's component
			targetAnchor = hinge.connectedAnchor;
		else
			targetAnchor = transform.position;
	}
	public void SetAnchor( Vector3 anchor )
	{
		targetAnchor = anchor;		
	}
}
