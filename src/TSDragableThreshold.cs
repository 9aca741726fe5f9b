/*
 * Works like its base drag, but motion starts only after the pointer has pulled farther than
 * thresholdDistance. Once that happens, thresholdOver stays set and DragUpdate runs every frame
 * until touch end resets it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TSDragableThreshold : TSDragable
{
	protected Vector2 defPos;

	[HideInInspector] public bool thresholdOver;
	[SerializeField] protected float thresholdDistance;

	protected override void Awake()
	{
		base.Awake();
		// defPos is a world position here; SetDefPos re-records it after the object has moved.
		defPos = transform.position;
	}

	private void Update()
	{
		if( isGrabbed )
		{
			if( !thresholdOver )
			{
				if( CalcDistance().magnitude > thresholdDistance ) thresholdOver = true;
			}
			if( thresholdOver )
			{
				DragUpdate();
			}
		}

	}

	protected override void OnTouchEnd( PointerEventData eventData )
	{
		this.eventData = null;
		thresholdOver = false;
	}

	protected override void OnTouchMove( PointerEventData eventData )
	{
		this.eventData = eventData;
	}

	public void SetDefPos()
	{
		defPos = transform.position;
	}
}
