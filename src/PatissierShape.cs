/*
 * Switches the selector between objects 0, 1 and 2. A touch during topping selects 1 and plays
 * hint narration, and Result selects 2. On touch end while object 1 is shown, the handle and a
 * callback go to CallMethodAfterManageSE, and the callback returns to object 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PatissierShape : TSBehaviour
{
	PatissierMain main;
	ActiveObjectSelector aos;

	[SerializeField]
	AudioClip[] hintNA;
	AudioHandle handle;
	void Start () 
	{
		main = FindObjectOfType<PatissierMain>();
		aos = GetComponent<ActiveObjectSelector>();
	}

	void Update () 
	{

	}

	protected override void OnTouchBegan(PointerEventData eventData)
	{
		if(main.state ==  PatissierMain.SceneState.TOPPING)	{
			aos.SelectObjectByIndex(1);
			handle = AudioManager.Instance.PlayManageSE(hintNA, handle);
		}
	}

	protected override void OnTouchEnd(PointerEventData eventData)
	{
		if(aos.curObjIndex == 1)
		{
			GetComponent<CallMethodAfterManageSE>().Init(handle, () => {
				// The state is checked again inside the callback, so if the round has moved to
				// result in the meantime, object 2 stays shown.
				if(main.state ==  PatissierMain.SceneState.TOPPING)	{
					aos.SelectObjectByIndex(0);
				}
			});
		}
	}

	public void Result()
	{
		aos.SelectObjectByIndex(2);
	}

	public void Reset()
	{
		aos.SelectObjectByIndex(0);
	}
}
