/*
 * While not grabbed, pulls the body toward tgtPos on each physics step with a force in proportion
 * to distance, mass and snapForce, but only within snapAreaRad; isSnapping reports whether it is
 * inside that area. tgtPos is taken from the current position when awakePosition is set, and from
 * defPos otherwise.
 */
using UnityEngine;

public class TSPositionSnap : TSCommon
{
	// position snap to target position
	public Vector2 defPos;
	public Vector2 tgtPos;

	public bool awakePosition;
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
		if( !isGrabbed ) PositionSnap();
	}

	private void PositionSnap()
	{
		Vector2 diff = tgtPos - (Vector2)transform.position;
		if( diff.magnitude < snapAreaRad )
		{
			// Example: 0.5 units away, with mass 2 and snapForce 100, gives a force of 100.
			GetComponent<Rigidbody2D>().AddForce( diff * GetComponent<Rigidbody2D>().mass * snapForce );
			isSnapping = true;
		}
		else
		{
			isSnapping = false;
		}
	}

	public void SetTgtPosition()
	{
		tgtPos = transform.position;
	}
}
