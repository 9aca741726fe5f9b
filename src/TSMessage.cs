/*
 * Routes each touch callback to UnityEvents set up in the inspector. Every override passes its
 * TSEventType and the PointerEventData to Execute, which invokes each dataList entry whose
 * eventType matches. Several entries can share a type, and all of them fire in array order.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TSMessage : TSCommon
{
	[System.Serializable]
	public class MessageData
	{
		public TSEventType eventType;
		public MessageEvent messageEvent;
	}
	/// <summary>
	/// Unity can serialize and show a UnityEvent in the inspector only through a concrete subclass
	/// of the generic type.
	/// </summary>
	[System.Serializable]
	public class MessageEvent : UnityEngine.Events.UnityEvent< PointerEventData > {}

	public MessageData[] dataList;

	/// <summary>
	/// A null list, null entries and entries without an event are skipped instead of throwing.
	/// </summary>
	private void Execute( TSEventType eventType, PointerEventData eventData )
	{
		if( dataList == null ) return;
		
		foreach( var e in dataList )
		{
			if( e != null && e.eventType == eventType && e.messageEvent != null )
				e.messageEvent.Invoke( eventData );
		}
	}


	protected override void OnTouchBegan( PointerEventData eventData )
	{
		Execute( TSEventType.TouchBegan, eventData );
	}
	protected override void OnTouchEnd( PointerEventData eventData )
	{
		Execute( TSEventType.TouchEnd, eventData );
	}
	protected override void OnClick( PointerEventData eventData )
	{
		Execute( TSEventType.Click, eventData );
	}
	protected override void OnTouchMoveBegan( PointerEventData eventData )
	{
		Execute( TSEventType.TouchMoveBegan, eventData );
	}
	protected override void OnTouchMoveEnd( PointerEventData eventData )
	{
		Execute( TSEventType.TouchMoveEnd, eventData );
	}
	protected override void OnTouchMove( PointerEventData eventData )
	{
		Execute( TSEventType.TouchMove, eventData );
	}
	protected override void OnTouchDrop( PointerEventData eventData )
	{
		Execute( TSEventType.TouchDrop, eventData );
	}
	protected override void OnTouchEnter( PointerEventData eventData )
	{
		Execute( TSEventType.TouchEnter, eventData );
	}
	protected override void OnTouchLeave( PointerEventData eventData )
	{
		Execute( TSEventType.TouchLeave, eventData );
	}
}
