/*
 * Each touch switches the shown sprite between the Japanese and English versions and plays the
 * work title's voice in the newly shown language. The previous handle is passed back to
 * PlayManageSE. Display starts in Japanese.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class WorkTitleSprite : TSBehaviour 
{

	[SerializeField]
	private string workTitle;
	[SerializeField]
	private Sprite spriteJP;
	[SerializeField]
	private Sprite spriteEN;

	private bool isJP;
	private AudioHandle handle;

	private void Start()
	{
		this.isJP = true;
		this.sprite = this.spriteJP;

	}

	protected override void OnTouchBegan(PointerEventData eventData)
	{
		if( this.isJP )
		{
			this.sprite = this.spriteEN;
			// English voices use the "_Name_EN/" prefix and Japanese ones "_Name/".
			this.handle = AudioManager.Instance.PlayManageSE("_Name_EN/"+this.workTitle, this.handle);
		}
		else
		{
			this.sprite = this.spriteJP;
			this.handle = AudioManager.Instance.PlayManageSE("_Name/"+this.workTitle, this.handle);
		}
		this.isJP = !this.isJP;
	}
}
