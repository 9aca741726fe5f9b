/*
 * Runs the cake-decorating round as a state machine. At start, ChangeState(BEGIN) immediately
 * moves on to SETTING and spawns the first cake. Update moves SETTING to TOPPING after one second,
 * zooming in, and moves RESULT to CHANGE after three seconds. Entering RESULT hides the cake,
 * enables item colliders, zooms out and plays effects. Entering CHANGE clears the item list,
 * destroys the cake, resets price and helpers, spawns a random cake and returns to SETTING.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PatissierMain : MonoBehaviour
{
	#region CONSTS
	const float RESULT_FINISH_SECONDS = 3f;
	const float SURPRISE_RATE = 0.1f;

	const int ADDITEM_MAX_COUNT = 200;
	#endregion
	public enum SceneState
	{
		BEGIN,
		SETTING,
		TOPPING,
		RESULT,
		CHANGE
	}
	public SceneState state;

	[SerializeField]
	List<PatissierCake> cakePrefabs;
	public List<PatissierToppingItem> toppingItemPrefabList
	{get{return _toppingItemPrefabList;}}
	[SerializeField]
	List<PatissierToppingItem> _toppingItemPrefabList;
	public List<PatissierToppingItem> toppingItemPrefabListSurprise
	{get{return _toppingItemPrefabListSurprise;}}
	[SerializeField]
	List<PatissierToppingItem> _toppingItemPrefabListSurprise;

	PatissierChangeButton toppingChangeButton;
	int curItemIndex;
	public PatissierToppingItem curToppingItem {get; private set;}

	PatissierObjectRoot objRoot;
	PatissierFinishButton finishBtn;
	PatissierShape shape;
	
	public PatissierCake curCake {get; private set;}
	List<PatissierToppingItem> curToppedItemList = new List<PatissierToppingItem>();
	float elapsedSeconds;

	[SerializeField]
	AudioClip[] finishSE;

	int _totalPrice;
	/// <summary>
	/// The price is clamped to ±99999, so setting 100050 stores 99999.
	/// </summary>
	public int totalPrice
	{
		get{ return _totalPrice; }
		private set {
			if(value > 99999) {
				_totalPrice = 99999;
			}
			else if(value < -99999) {
				_totalPrice = -99999;
			}
			else {
				_totalPrice = value;
			}
		}
	}
	// Use this for initialization
	void Start ()
	{
		objRoot = FindObjectOfType<PatissierObjectRoot>();
		toppingChangeButton = FindObjectOfType<PatissierChangeButton>();
		finishBtn = FindObjectOfType<PatissierFinishButton>();
		shape = FindObjectOfType<PatissierShape>();
		toppingItemPrefabList.ShuffleList();
		SetCurItemAtRandom(true);
		
		ChangeState(SceneState.BEGIN);

		AudioManager.Instance.PlayBGM( "BGM_work", false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		switch (state) 
		{
			case SceneState.BEGIN:
				break;
			case SceneState.SETTING:
				if(elapsedSeconds > 1f)
				{
					objRoot.ZoomIn();
					ChangeState(SceneState.TOPPING);
					toppingItemPrefabList.ShuffleList();
				}
				break;
			case SceneState.TOPPING:
				break;
			case SceneState.RESULT:
				if(elapsedSeconds > RESULT_FINISH_SECONDS)
				{
					ChangeState(SceneState.CHANGE);
				}
				break;
			case SceneState.CHANGE:
				break;
			default:
				break;
		}
		// The timer is advanced after the switch, and ChangeState zeroes it, so each state's timer
		// counts from that state's entry.
		elapsedSeconds += Time.deltaTime;
	}

	void Setting()
	{
		curCake = Instantiate(cakePrefabs[0], Vector3.zero, Quaternion.identity);
	}

	void ClearObjectAndReset()
	{
		Debug.Log("Clear");
		curToppedItemList.Clear();
		Destroy(curCake.gameObject);
		totalPrice = 0;
		finishBtn.Reset();
		shape.Reset();
		curCake = Instantiate(cakePrefabs.GetRandomOne(), Vector3.zero, Quaternion.identity);
	}

	public void ChangeState(SceneState tgtState)
	{
		Debug.Log("ChangeState:"+tgtState);
		state = tgtState;
		elapsedSeconds = 0f;
		switch (state) 
		{
			case SceneState.BEGIN:
				// BEGIN switches to SETTING first, so the state is already SETTING when Setting()
				// creates the first cake, which is cakePrefabs[0].
				ChangeState(SceneState.SETTING);
				Setting();
				break;
			case SceneState.SETTING:
				break;
			case SceneState.TOPPING:
				break;
			case SceneState.RESULT:
				SpriteActivator.SetActiveTS(curCake.gameObject, false);
				foreach(PatissierToppingItem item in curToppedItemList)
				{
					item.SetCollider(true);
				}
				objRoot.ZoomOut();
				shape.Result();
				AudioManager.Instance.PlaySE(finishSE);
				TwinkleFX.Make(Vector3.zero, Vector2.one*5f, 2f, 10);
				break;
			case SceneState.CHANGE:
				ClearObjectAndReset();
				// After the reset the round restarts from SETTING, so BEGIN runs only from Start.
				ChangeState(SceneState.SETTING);
				break;
			default:
				break;
		}	
	}

	public void SetCurItemAtRandom()
	{
		SetCurItemAtRandom(false);
	}

	public void SetCurItemAtRandom(bool isInit)
	{
		if(isInit)
		{
			curToppingItem = toppingItemPrefabList[curItemIndex];
		}
		else
		{
			// About 10% of changes draw from the surprise list, and only when it has two or more
			// entries. Items whose palette renderer equals the current one are excluded.
			bool isSurprise = Random.Range(0f, 1f) < SURPRISE_RATE;
			if(isSurprise && toppingItemPrefabListSurprise.Count > 1) {
				var list = toppingItemPrefabListSurprise.Where(item => item.spPaletteImage != curToppingItem.spPaletteImage).ToList();
				curToppingItem = list.GetRandomOne();
			}
			else
			{
				// Otherwise the code steps through the main list cyclically: with 5 items, index 4
				// wraps to 0.
				curItemIndex = (curItemIndex+1)%(toppingItemPrefabList.Count);
				curToppingItem = toppingItemPrefabList[curItemIndex];
			}
		}

		toppingChangeButton.ChangeSprite(curToppingItem.spPaletteImage.sprite);
	}

	public void AddItem(PatissierToppingItem item)
	{
		curToppedItemList.Add(item);
		totalPrice += item.price;

		// Caps the list at 200. The 201st add destroys the oldest item, but its price stays in the
		// total.
		if(curToppedItemList.Count > ADDITEM_MAX_COUNT)
		{
			GameObject oldest = curToppedItemList[0].gameObject;
			curToppedItemList.RemoveAt(0);
			Destroy(oldest);
		}
	}
}
