/*
 * On each physics step, unless the rotation is approximately tgtRotation, applies a torque of the
 * difference in degrees times rate, turning the body toward its target.
 */
using UnityEngine;

public class TSRotationSnap : TSCommon
{
	public float tgtRotation = 0;
	
	public float rate = 1;
	
	private void FixedUpdate()
	{
		if( !Mathf.Approximately( GetComponent<Rigidbody2D>().rotation, tgtRotation ) )
		{
			RotationSnap();
		}
	}
	
	private void RotationSnap()
	{
		float diff = tgtRotation - GetComponent<Rigidbody2D>().rotation;
		GetComponent<Rigidbody2D>().AddTorque( diff * rate );
	}
	
	public void SetTgtRotation( float rotation )
	{
		tgtRotation = rotation;
	}
}
