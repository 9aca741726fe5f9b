/*
 * Plays the AudioManager's general sound effect whenever a touch begins on this object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TSSoundGeneral : TSCommon
{	
	protected override void OnTouchBegan( PointerEventData eventData )
	{
		SingletonMonoBehaviour<AudioManager>.Instance.PlayGeneralSE();
	}
}
