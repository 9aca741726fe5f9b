/*
 * Changes this object's sprite each time a touch begins, either to the next entry in spriteList,
 * wrapping around at the end, or to a random entry.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TSSpriteSequence : TSCommon
{
	public Sprite[] spriteList;
	private int curSpriteIndex = 0;
	
	[SerializeField]
	private bool showRandom;
	
	protected override void OnTouchBegan( PointerEventData eventData )
	{
		if( showRandom )
		{
			Sprite nextSprite = spriteList[ Random.Range( 0, spriteList.Length ) ];
			// Keeps drawing until the pick differs from the current sprite; with a single entry
			// the loop is skipped.
			while( spriteList.Length > 1 && this.sprite == nextSprite )
			{
				nextSprite = spriteList[ Random.Range( 0, spriteList.Length ) ];
			}
			this.sprite = nextSprite;
		}
		else
		{
			// The index starts at 0 and is incremented before use, so the first touch shows entry
			// 1.
			curSpriteIndex = ( curSpriteIndex + 1 ) % spriteList.Length;
			this.sprite = spriteList[ curSpriteIndex ];
		}
	}
}
