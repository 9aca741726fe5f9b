/*
 * When a touch begins, scales each listed object to defScale instead of this one; the base
 * override is not called, so this object keeps its own scale.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class TSScaleBeginOther : TSScaleBegin
{
	[SerializeField] private List<GameObject> scaleObjectList;

	protected override void OnTouchBegan( PointerEventData eventData )
	{
		foreach( var e in scaleObjectList )
		{
			e.transform.localScale = Vector3.one * defScale;
		}
	}
}
