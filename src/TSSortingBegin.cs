using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Raises draw order while touched and restores it on release.
/// </summary>
public class TSSortingBegin : TSCommon
{
	[SerializeField][ SortingLayer ] private string layerName = "Default";
	[SerializeField]
	private int orderInLayer;


	
	private string defLayerName;
	private int defOrderNum;

	[SerializeField]
	private bool relativeMode;

	[SerializeField]
	private bool affectChildren;
	
	private void Start()
	{
		// Defaults come from this object's renderer only; in children mode every child is restored
		// to these same values.
		defLayerName = spriteRenderer.sortingLayerName;
		defOrderNum = spriteRenderer.sortingOrder;
	}
	
	protected override void OnTouchBegan( PointerEventData eventData )
	{
		if( affectChildren )
		{
			foreach( var e in GetComponentsInChildren<SpriteRenderer>() )
			{
				ChangeSort( e );
			}
		}
		else
		{
			ChangeSort( spriteRenderer );
		}
	}
	
	protected override void OnTouchEnd( PointerEventData eventData )
	{
		if( affectChildren )
		{
			foreach( var e in GetComponentsInChildren<SpriteRenderer>() )
			{
				ReturnSort( e );
			}
		}
		else
		{
			ReturnSort( spriteRenderer );
		}
	}
	
	private void ChangeSort( SpriteRenderer sr )
	{
		sr.sortingLayerName = layerName;
		// In relative mode the order is added and later subtracted, so the restore is only correct
		// if nothing else changes it in between.
		if( relativeMode == true ) sr.sortingOrder += orderInLayer;
		else 					   sr.sortingOrder  = orderInLayer;
	}
	private void ReturnSort( SpriteRenderer sr )
	{
		sr.sortingLayerName = defLayerName;
		if( relativeMode == true ) sr.sortingOrder -= orderInLayer;
		else 					   sr.sortingOrder  = defOrderNum;
	}
}
