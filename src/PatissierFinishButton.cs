/*
 * Ends the topping phase. A touch during topping moves the main controller to the result state,
 * switches the selector to object 1 and plays finish narration through a managed handle. While
 * topping, the button's scale is set to 1.1 every two seconds. Reset returns the selector to
 * object 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PatissierFinishButton : TSBehaviour
{
	PatissierMain main;
	ActiveObjectSelector aos;
	float elapsedSeconds;

	[SerializeField]
	AudioClip[] finishNA;
	AudioHandle handle;
	// Use this for initialization
	void Start ()
	{
		main = FindObjectOfType<PatissierMain>();
		aos = GetComponent<ActiveObjectSelector>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(main.state == PatissierMain.SceneState.TOPPING)
		{
			elapsedSeconds += Time.deltaTime;
			if(elapsedSeconds > 2f)
			{
				transform.localScale = Vector3.one * 1.1f;
				elapsedSeconds = 0f;
			}
		}
	}

	protected override void OnTouchBegan(PointerEventData eventData)
	{
		if(main.state ==  PatissierMain.SceneState.TOPPING)	{
			main.ChangeState(PatissierMain.SceneState.RESULT);
			aos.SelectObjectByIndex(1);
			handle = AudioManager.Instance.PlayManageSE(finishNA, handle);
		}
	}

	public void Reset()
	{
		aos.SelectObjectByIndex(0);
	}
}
