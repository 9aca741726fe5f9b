/*
 * Runs a book-sorting round in slots. Setting instantiates one group's root prefab, shuffles its
 * BookStoreItem children and lays them out evenly around x = 0. Books then trade slots through
 * SwapAnother until CheckComplete finds every one correct. Update drives a frame-counted state
 * machine: BEGIN goes to PLAY after 60 frames, PLAY goes to RESULT through CheckComplete, RESULT
 * goes to CHANGE after 60 frames, and CHANGE rebuilds the round with a different group and returns
 * to PLAY 60 frames later. ConvertPosToIndex and ConvertIndexToPos use the same centred layout as
 * Setting, so slot indices 1 to curBookNum and x positions map onto each other.
 */
using UnityEngine;
using System.Collections.Generic;

public class BookStoreMain : MonoBehaviour
{
	public enum SceneState{
		BEGIN = 0,
		PLAY,
		RESULT,
		CHANGE
	}
	public SceneState state;

	[System.Serializable]	public class BookGroup{
		public float bookInterval;
		public GameObject bookListRoot;
	}
    [SerializeField] private List<BookGroup> bookGroupList;

    [SerializeField] private List<BookStoreItem> bookList;
    private List<Vector3> bookPosList;

    [SerializeField] private ActiveObjectSelector shapeAOS;

    private GameObject curBookRoot;
    private int curBookNum;
    private float curBookInterval;
    private int curBookGroupNum;

    [SerializeField] private ActiveObjectSelector shelfAOS;
	// Stateの更新回数をカウントする
	private int mUpdateCount = 0;


	[SerializeField] private AudioClip swapSE;
	[SerializeField] private AudioClip successSE;
    [SerializeField] private AudioClip[] successNA;

	void Start()
	{
		state = SceneState.BEGIN;
		// This replaces any list set in the Inspector, so bookList only holds the books of the
		// group that Setting builds.
		bookList = new List<BookStoreItem> ();
		curBookGroupNum = 0;
		Setting ();

		SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM ("BGM_work", false);
	
	}
		
	void Setting(){
		BookGroup cur = bookGroupList [curBookGroupNum];
		curBookRoot = Instantiate (cur.bookListRoot);
		curBookInterval = cur.bookInterval;

		// This counts only the direct children of the root. That count alone sets the layout
		// width, the slot index range and which shelf is shown.
		curBookNum = curBookRoot.transform.childCount;
		Debug.Log ("curBookNum=" + curBookNum);
		// Sorting orders 10, 15, 20 and so on go to the books in hierarchy order, before the
		// shuffle decides their slots.
		int order = 10;
		foreach (BookStoreItem cChild in curBookRoot.GetComponentsInChildren<BookStoreItem>()) {
			bookList.Add (cChild);
			cChild.SetDefaultOrder (order);
			order += 5;
		}
		bookList.ShuffleList ();
		// Reshuffles until the book in the first slot is not one whose name contains "01".
		while (bookList [0].name.Contains ("01")) {
			bookList.ShuffleList ();
		}

		// 配置位置
		int index = 1;
		// Centres the row on x = 0. For example, 5 books at interval 2 start at (5 - 1) * 0.5 * -2
		// = -4 and sit at -4, -2, 0, 2 and 4, with a drag limit of 4 on either side.
		float xPos = (curBookNum - 1) * 0.5f * -curBookInterval;
		float limitDistance = Mathf.Abs (xPos);
		foreach (BookStoreItem cBookStoreItem in bookList) {
			cBookStoreItem.transform.localPosition = Vector3.right * xPos;
			cBookStoreItem.GetComponent<TSDragableLimitedLocal> ().SetLimitDistance (Vector2.right * limitDistance);
			// Slot indices start at 1, matching ConvertPosToIndex and ConvertIndexToPos.
			cBookStoreItem.curIndex = index;

			cBookStoreItem.GetComponent<TSPositionSnapLocal> ().SetTgtPosition ();
			xPos += curBookInterval;
			index++;
		}

		// Counts of 3, 5, 7 and 10 pick the shelf object with the same name; any other count falls
		// back to "3".
		switch (curBookNum) {
		case 3: shelfAOS.SelectObjectByName ("3"); break;
		case 5: shelfAOS.SelectObjectByName ("5"); break;
		case 7: shelfAOS.SelectObjectByName ("7"); break;
		case 10: shelfAOS.SelectObjectByName ("10"); break;
		default: shelfAOS.SelectObjectByName ("3"); break;

		}
	}

    void Update()
    {
        // Stateによって更新処理を変更する
        switch (state) {
        case SceneState.BEGIN:
            // mUpdateCount counts Update calls since the last ChangeState, so 60 here means
            // frames, not seconds.
            if (mUpdateCount == 60) {
                ChangeState (SceneState.PLAY);
            }
            break;
        case SceneState.PLAY:
            break;
		case SceneState.RESULT:
			if (mUpdateCount == 1) {
				// 先に物音を鳴らす
				SingletonMonoBehaviour<AudioManager>.Instance.PlaySE (successSE);
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE (successNA);
				shapeAOS.SelectObjectByIndex (1);
			}
			if (mUpdateCount == 60) {
				ChangeState (SceneState.CHANGE);
			}
			break;
		case SceneState.CHANGE:
			// When ChangeState runs inside Update, it resets the count to 0 and the same Update
			// then raises it to 1. A check for 1 therefore runs on the first Update spent in
			// CHANGE.
			if (mUpdateCount == 1) {
				// 既存オブジェクトの削除
				ClearPreviousObjects ();
				// 新規オブジェクトの生成
				SetNextGroupNumber ();
				Setting ();
				shapeAOS.SelectObjectByIndex (0);
			}
			if (mUpdateCount == 60) {
				ChangeState (SceneState.PLAY);
			}
			break;
        default:
            break;
        }
        // Stateの更新回数をカウントする
        mUpdateCount++;
    }

    // シーンのステータスを変更する
    private void ChangeState(SceneState tgtState)
    {
        Debug.Log("ChangeState:" + tgtState);
        // シーンのStateを変更する
        state = tgtState;
        // Stateの更新回数をリセットする
        mUpdateCount = 0;
    }

    public int ConvertPosToIndex(float posX){
        // Inverts ConvertIndexToPos and rounds to the nearest slot. With 5 books at interval 2, x
        // = 1.9 gives an offset of 5.9; 5.9 / 2 = 2.95 rounds to 3, so the index is 4.
        float offset = posX - (curBookNum - 1) * 0.5f * -curBookInterval;
        return Mathf.RoundToInt (offset / curBookInterval) + 1;
    }

    public float ConvertIndexToPos(int index){
        return (curBookNum - 1) * 0.5f * -curBookInterval + curBookInterval * (index - 1);
    }

    public void SwapAnother(BookStoreItem curItem, int from, int to){
        BookStoreItem another = null;
        foreach (BookStoreItem cBookStoreItem in bookList) {
            // Finds the book currently in slot from; if several match, the last one in bookList
            // wins.
            if (cBookStoreItem.curIndex == from) {
                another = cBookStoreItem;
            }
        }
        // The other book is sent to slot to and curItem takes slot from, with each snap target set
        // to that slot's x position.
        another.GetComponent<TSPositionSnapLocal> ().SetTgtPosition(Vector2.right * ConvertIndexToPos (to));
        another.curIndex = to;

        curItem.GetComponent<TSPositionSnapLocal> ().SetTgtPosition(Vector2.right * ConvertIndexToPos (from));
        curItem.curIndex = from;
		SingletonMonoBehaviour<AudioManager>.Instance.PlaySE (swapSE);
    }

    public void CheckComplete(){
        bool isComp = true;
        foreach (BookStoreItem cBookStoreItem in bookList) {
            // Stops at the first book that reports itself incorrect.
            if (!cBookStoreItem.CheckCorrect ()) {
                isComp = false;
                Debug.Log("notComplete:"+cBookStoreItem.name);
                break;
            }
        }

        if (isComp) {
			ChangeState (SceneState.RESULT);
			// 本の動きを止める
			foreach (BookStoreItem cBookStoreItem in bookList) {
	            // Disabling each TSElement freezes the books while RESULT and CHANGE run.
	            cBookStoreItem.GetComponent<TSElement> ().isEnabled = false;
	        }
        }
    }

	private void SetNextGroupNumber(){
		int befNum = curBookGroupNum;
		// Rolls again until the index differs from the current group, so the same group is not
		// played twice in a row. The int overload of Random.Range excludes the upper bound.
		while(curBookGroupNum == befNum){
			curBookGroupNum = Random.Range (0, bookGroupList.Count);
		}
	}

	private void ClearPreviousObjects(){
		// Destroying the root also removes every book under it, and clearing the list lets the
		// next Setting fill it afresh.
		Destroy (curBookRoot.gameObject);
		bookList.Clear ();
	}
}
