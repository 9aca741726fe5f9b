/*
 * Follows the same flow as the clip player, but picks a random path string from paths and passes
 * the localize flag to each AudioManager call. The handle from single mode is reused on the next
 * touch and is stopped on release when releaseToStop is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TSSoundPath : TSCommon
{
	private string curPath;
	[SerializeField]
	private string[] paths;
	[SerializeField]
	private bool isSingle, isLoop;
	[SerializeField]
	private bool releaseToStop;
	[SerializeField]
	private bool localize;
	
	private AudioHandle	handle;
	
	protected override void OnTouchBegan( PointerEventData eventData )
	{
		SetClip();
		if( isSingle )
		{
			if( isLoop )	handle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE( curPath, handle, AudioPlayOption.Loop, localize );
			else			handle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE( curPath, handle, null, localize );
		}
		else
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( curPath, localize );
		}
	}
	
	protected override void OnTouchEnd( PointerEventData eventData )
	{
		if( releaseToStop ) SingletonMonoBehaviour<AudioManager>.Instance.StopManageSE( handle );
	}
	
	private void SetClip()
	{
		// With int bounds, Random.Range excludes the upper bound, so every path can be chosen.
		curPath = paths[ Random.Range( 0, paths.Length ) ];
	}
}
