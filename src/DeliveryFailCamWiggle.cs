/*
 * Shakes this object on delivery failure by handing its PosWiggler a starting amplitude of 2 on
 * both axes and a 0.9 decay factor.
 */
using UnityEngine;
using System.Collections;

public class DeliveryFailCamWiggle : MonoBehaviour, IDeliveryFailAnimation
{
	const float HIT_ANIM_START_AMP = 2f;

	PosWiggler _wiggle;
	PosWiggler wiggle
	{
		get
		{
			// Looks up the PosWiggler on first use and reuses the cached reference on later calls.
			if (_wiggle == null)
			{
				_wiggle = GetComponent<PosWiggler>();
			}
			return _wiggle;
		}
	}

	public bool isTargetFailAnimation { get { return true; } }

	void Start ()
	{
	
	}

	public void FailAnimation()
	{
		wiggle.amp = Vector2.one * HIT_ANIM_START_AMP;
		wiggle.ampDecrease = 0.9f;
		wiggle.StartWiggle();
	}
	
	void Update ()
	{
	
	}

	IEnumerator HitAnimCoroutine()
	{
		Vector3 beforeAnimPos = transform.position;
		float hitAnimElapsedSeconds = 0;
		float amp = HIT_ANIM_START_AMP;
		float speed = 30f;

		while (true)
		{
			amp *= 0.9f;

			transform.position = new Vector3(amp * Mathf.Cos(hitAnimElapsedSeconds * speed), beforeAnimPos.y, beforeAnimPos.z);

			if(Mathf.Abs(amp) <= 0.01f)
			{
				transform.position = beforeAnimPos;
				break;
			}
			hitAnimElapsedSeconds += Time.deltaTime;
			yield return new WaitForEndOfFrame();
		}
	}
}
