/*
 * Shows pressSprite while touched and restores the sprite captured in Awake when the touch ends.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TSSpriteSwap : TSCommon
{
	public Sprite pressSprite;
	private Sprite normalSprite;
	
	private void Awake()
	{
		normalSprite = this.sprite;
	}
	
	protected override void OnTouchBegan( PointerEventData eventData )
	{
		this.sprite = pressSprite;
	}
	protected override void OnTouchEnd( PointerEventData eventData )
	{
		this.sprite = normalSprite;
	}
}
