/*
 * Eases the x scale toward tgtScale on each physics step with a damped spring and applies the
 * result to all three axes.
 */
using UnityEngine;

public class TSScaleSnap : TSCommon
{
	public float tgtScale = 1;
	private float scaleVel = 0;

	private void FixedUpdate()
	{
		if( transform.localScale.x != tgtScale ) ScaleSnap();
	}

	private void ScaleSnap()
	{
		// Once it is close and slow, it snaps exactly to the target, so the inequality check in
		// FixedUpdate stops calling it.
		if( Mathf.Abs( tgtScale - transform.localScale.x ) < 0.01f && Mathf.Abs( scaleVel ) < 0.01f )
		{
			transform.localScale = new Vector3( tgtScale, tgtScale, tgtScale );
			scaleVel = 0;
			return;
		}

		float diff = tgtScale - transform.localScale.x;
		// Velocity gains 0.3 of the gap and then keeps 0.8 of itself; going from 1 to 1.5 at rest,
		// the first step adds 0.12, giving 1.12.
		scaleVel = ( scaleVel + diff * 0.3f ) * 0.8f;
		float scale = transform.localScale.x + scaleVel;
		transform.localScale = new Vector3( scale, scale, scale );
	}

	public void SetTgtScale( float scale )
	{
		tgtScale = scale;
	}
}
