/*
 * Plays a random clip from clips through the AudioManager singleton when a touch begins. In single
 * mode it uses a managed handle: it passes the previous handle and stores the one returned,
 * looping if asked. Otherwise it plays a one-shot. With releaseToStop, the handle is stopped on
 * touch end.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TSSoundClip : TSCommon
{
	private AudioClip curClip;
	[SerializeField]
	private AudioClip[] clips;
	[SerializeField]
	private bool isSingle, isLoop;
	[SerializeField]
	private bool releaseToStop;

	private AudioHandle	handle;

	protected override void OnTouchBegan( PointerEventData eventData )
	{
		SetClip();
		if( isSingle )
		{
			if( isLoop )	handle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE( curClip, handle, AudioPlayOption.Loop );
			else			handle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE( curClip, handle, null );
		}
		else
		{
			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE( curClip );
		}
	}
	
	protected override void OnTouchEnd( PointerEventData eventData )
	{
		if( releaseToStop ) SingletonMonoBehaviour<AudioManager>.Instance.StopManageSE( handle );
	}
	
	private void SetClip()
	{
		// With int bounds, Random.Range excludes the upper bound, so any index from 0 to Length-1
		// can be picked.
		curClip = clips[ Random.Range( 0, clips.Length ) ];
	}
}
