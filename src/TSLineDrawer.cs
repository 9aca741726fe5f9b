/*
 * Draws the pointer's path with a child LineRenderer during a touch and erases it on release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TSLineDrawer : TSCommon
{
	private LineRenderer line;
	private int curIndex = 0;
	private Vector3 prevPos;
	private float vertDistance = 0.1f;
	
	private void Start()
	{
		line = GetComponentInChildren<LineRenderer>();
	}
	
	protected override void OnTouchBegan( PointerEventData eventData )
	{
		curIndex = 0;
		line.SetVertexCount( curIndex + 1 );
		line.SetPosition( curIndex, eventData.GetWorldPosition() );
		prevPos = eventData.GetWorldPosition();
	}
	protected override void OnTouchMove( PointerEventData eventData )
	{
		// A vertex is added only once the pointer is more than vertDistance (0.1 world units) from
		// the last one, so slow moves don't pile up points.
		if( Vector3.Distance( eventData.GetWorldPosition(), prevPos ) > vertDistance )
		{
			curIndex++;
			line.SetVertexCount( curIndex + 1 );
			line.SetPosition( curIndex, eventData.GetWorldPosition() );
			prevPos = eventData.GetWorldPosition();
		}
	}
	protected override void OnTouchEnd( PointerEventData eventData )
	{
		// A count of 0 erases the whole line, and the next touch starts again from index 0.
		line.SetVertexCount( 0 );
	}
}
