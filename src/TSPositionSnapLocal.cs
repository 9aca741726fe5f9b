/*
 * Local-space position snap that can also choose a grid cell on release. On each physics step
 * while not grabbed, it springs toward tgtPos within snapAreaRad. It settles exactly once both the
 * offset and the speed fall below 0.01. On the first step after release, it works out a new tgtPos
 * from the grid.
 */
using UnityEngine;

public class TSPositionSnapLocal : TSCommon
{
	// position snap to target position
	public Vector2 defPos;
	public Vector2 tgtPos;

	public bool awakePosition;
	private bool prevGrabbed = false;

	[SerializeField][ Range( 1, 4 ) ]
	private float gridSwitchRate = 1f;// 1 ~ 4
	[SerializeField]
	private Vector2 gridSnap = Vector2.zero;
	public float snapForce = 100f;
	public float snapAreaRad = 2f;

	[HideInInspector] public bool isSnapping = true;

	private void Awake()
	{
		if( awakePosition ) SetTgtPosition();
		else				tgtPos = defPos;
	}

	private void FixedUpdate()
	{
		if( !isGrabbed )
		{
			if( tgtPos != (Vector2)transform.localPosition ) PositionSnap();

			// prevGrabbed makes this run only once, on the step right after release.
			if( prevGrabbed ) CheckGridSnap();
		}
		prevGrabbed = isGrabbed;
	}

	private void PositionSnap()
	{
		Vector2 diff = tgtPos - (Vector2)transform.localPosition;
		if( diff.magnitude < snapAreaRad )
		{
			GetComponent<Rigidbody2D>().AddForce( diff * GetComponent<Rigidbody2D>().mass * snapForce );
			isSnapping = true;
			// Settling copies tgtPos into the position and zeroes velocity, so the spring stops
			// making tiny moves.
			if( diff.magnitude < 0.01f )
			{
				if( GetComponent<Rigidbody2D>().velocity.magnitude < 0.01f )
				{
					transform.localPosition = tgtPos;
					GetComponent<Rigidbody2D>().velocity = Vector2.zero;
				}
			}
		}
		else
		{
			isSnapping = false;
		}
	}

	private void CheckGridSnap()
	{
		if( gridSnap.x != 0 )
		{
			float x = Mathf.Round( transform.localPosition.x / gridSnap.x ) * gridSnap.x;
			// If rounding lands on the current target, the offset from it times gridSwitchRate is
			// rounded instead, so a short drag can still change cells. Example: grid 1, target 0,
			// released at 0.4 rounds to 0; with rate 2, 0.8 rounds to 1, so the target becomes 1.
			if( x == tgtPos.x )
				x += Mathf.Round( ( transform.localPosition.x - tgtPos.x ) * gridSwitchRate / gridSnap.x ) * gridSnap.x;

			SetTgtPosition( new Vector2( x, tgtPos.y ) );
		}
		// The y step reads tgtPos.x after the x step has already updated it.
		if( gridSnap.y != 0 )
		{
			float y = Mathf.Round( transform.localPosition.y / gridSnap.y ) * gridSnap.y;
			if( y == tgtPos.y )
				y += Mathf.Round( ( transform.localPosition.y - tgtPos.y ) * gridSwitchRate / gridSnap.y ) * gridSnap.y;
			
			SetTgtPosition( new Vector2( tgtPos.x, y ) );
		}
	}

	public void SetTgtPosition()
	{
		tgtPos = transform.localPosition;
	}

	public void SetTgtPosition( Vector2 tgt )
	{
		tgtPos = tgt;
	}

	public Vector2 GetTgtPosition()
	{
		return tgtPos;
	}
}
