/*
 * When a touch begins, sets this object's local scale to defScale on all three axes.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TSScaleBegin : TSCommon
{
	public float defScale = 1.1f;

	protected override void OnTouchBegan( PointerEventData eventData )
	{
		transform.localScale = Vector3.one * defScale;
	}
}
