/*
 * Raises sprites in drawing order while touched and puts them back on release. Touch start moves
 * this object's renderer, or in affectChildren mode every SpriteRenderer in its hierarchy, to
 * layerName, then either adds orderInLayer to the order (relativeMode) or sets it. Touch end
 * reverses this. Each child's previous layer and order are recorded per renderer at touch start.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class TSSortingBegin : TSCommon
{
	[SerializeField][ SortingLayer ] private string layerName = "Default";
	[SerializeField]
	private int orderInLayer;


	
	private string defLayerName;
	private int defOrderNum;
	// Each child's own layer and order at touch start, for its restore.
	private Dictionary<SpriteRenderer, KeyValuePair<string, int>> childDefSorts = new Dictionary<SpriteRenderer, KeyValuePair<string, int>>();

	[SerializeField]
	private bool relativeMode;

	[SerializeField]
	private bool affectChildren;
	
	private void Start()
	{
		// Defaults come from this object's renderer; in children mode each child keeps its own.
		defLayerName = spriteRenderer.sortingLayerName;
		defOrderNum = spriteRenderer.sortingOrder;
	}
	
	protected override void OnTouchBegan( PointerEventData eventData )
	{
		if( affectChildren )
		{
			foreach( var e in GetComponentsInChildren<SpriteRenderer>() )
			{
				childDefSorts[ e ] = new KeyValuePair<string, int>( e.sortingLayerName, e.sortingOrder );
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
			// Only renderers recorded at touch start are restored, and the record is then cleared
			// for the next touch.
			foreach( var e in childDefSorts )
			{
				ReturnSort( e.Key, e.Value.Key, e.Value.Value );
			}
			childDefSorts.Clear();
		}
		else
		{
			ReturnSort( spriteRenderer, defLayerName, defOrderNum );
		}
	}
	
	private void ChangeSort( SpriteRenderer sr )
	{
		sr.sortingLayerName = layerName;
		if( relativeMode == true ) sr.sortingOrder += orderInLayer;
		else 					   sr.sortingOrder  = orderInLayer;
	}
	private void ReturnSort( SpriteRenderer sr, string defLayer, int defOrder )
	{
		sr.sortingLayerName = defLayer;
		// In relative mode the order is restored by subtracting, so any order change made during
		// the touch is kept; in absolute mode the saved order is written back.
		if( relativeMode == true ) sr.sortingOrder -= orderInLayer;
		else 					   sr.sortingOrder  = defOrder;
	}
}
