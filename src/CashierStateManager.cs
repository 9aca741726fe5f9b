/*
 * Runs the cashier scene as a state machine driven by frame counts: BEGIN, then a loop of SETTING,
 * SCAN, RESULT and CHANGE. SETTING spawns the next customer's character and a random basket to the
 * left, eases both in, and records every TSCashierItem in the scene. While in SCAN, items call
 * AddPrice and OnScan as they pass the scanner. OnScan moves to RESULT once all recorded items are
 * scanned. RESULT opens the register and then eases both objects out to the right, and CHANGE
 * destroys them and loops back.
 */
using UnityEngine;

[System.Serializable]
public class CashierCustomer
{
    public GameObject[] baskets;
    public GameObject chara;
}

public class CashierStateManager : MonoBehaviour
{
    public SceneState state;

    public enum SceneState
    {
        BEGIN,
        SETTING,
        SCAN,
        RESULT,
        CHANGE,
    }
    [HideInInspector]
    public TSCashierShape shape;
    TSCashierRegi regi;

    public CashierCustomer[] costomerArray;
    /// <summary>
    /// Starts at -1 so the first increment selects customer 0.
    /// </summary>
    public int curCostomerIndex = -1;
    GameObject curBasket;
    GameObject curChara;
    TSCashierItem[] curItems;
    public Transform basketTgt;
    public Transform charaTgt;

    public int totalPrice;
    public TextMesh priceLabel;
    /// <summary>
    /// The price is right-aligned to 8 characters with group separators and no decimals. For
    /// example, 12345 becomes "  12,345".
    /// </summary>
    string priceLabelFormat = "{0,8:N0}";

    public GameObject scanLine;
    public bool isSurprised;

    int mUpdateCount;

    // Use this for initialization
    void Start()
    {
        shape = FindObjectOfType<TSCashierShape>();
        regi = FindObjectOfType<TSCashierRegi>();

        SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("BGM_work");
    }

    // Update is called once per frame
    void Update()
    {
        switch (state)
        {
            case SceneState.BEGIN:
                ChangeState(SceneState.SETTING);
                break;
            case SceneState.SETTING:
                // SETTING is only entered from Update, so its first frame always sees count 1.
                // That means this spawn block runs before the movement check below.
                if(mUpdateCount == 1)
                {
                    curCostomerIndex = (curCostomerIndex + 1) % costomerArray.Length;

                    GameObject[] baskets = costomerArray[curCostomerIndex].baskets;
                    curBasket = Instantiate(baskets[Random.Range(0, baskets.Length)]);
                    curChara = Instantiate(costomerArray[curCostomerIndex].chara);

                    // The basket starts 20 units left of its target and the character 25 units
                    // left of its own.
                    curBasket.transform.position = basketTgt.position + Vector3.left * 20f;
                    curChara.transform.position = charaTgt.position + Vector3.left * 25f;

                    curBasket.GetComponent<EaserMove>().EaseMove(basketTgt.position);
                    curChara.GetComponent<EaserMove>().EaseMove(charaTgt.position);

                    // This records every active TSCashierItem in the scene, not only the new
                    // basket's contents. It runs after the previous basket was destroyed during
                    // CHANGE.
                    curItems = FindObjectsOfType<TSCashierItem>();

                    totalPrice = 0;
                    priceLabel.text = string.Format(priceLabelFormat, totalPrice);
                }

                if(!curBasket.GetComponent<EaserMove>().isMoving && !curChara.GetComponent<EaserMove>().isMoving)
                {
                    shape.PlayShape();
                    curChara.GetComponent<ActiveObjectSelector>().SelectObjectByName("normal");
                    ChangeState(SceneState.SCAN);
                }
                break;

            case SceneState.SCAN:
                break;

            case SceneState.RESULT:
                // The RESULT timeline runs by frame count: the register opens at 10, the customer
                // leaves at 100, and the scene moves to CHANGE once the character stops.
                if (mUpdateCount == 10)
                {
                    regi.OnFinish();
                    isSurprised = false;
                    TwinkleFX.Make(Vector3.zero, new Vector2(5f, 3f), 1, 10);
                }

                if (mUpdateCount == 100)
                {
                    curChara.GetComponent<ActiveObjectSelector>().SelectObjectByName("side");
                    // InSine easing makes the pair speed up as they leave.
                    curBasket.GetComponent<EaserMove>()._ease = EaserEase.InSine;
                    curChara.GetComponent<EaserMove>()._ease = EaserEase.InSine;

                    curBasket.GetComponent<EaserMove>().EaseMove(basketTgt.position + Vector3.right * 25f);
                    curChara.GetComponent<EaserMove>().EaseMove(charaTgt.position + Vector3.right * 25f);
                    shape.PlayShape();
                }

                if(mUpdateCount > 100 && !curChara.GetComponent<EaserMove>().isMoving)
                {
                    ChangeState(SceneState.CHANGE);
                }
                break;

            case SceneState.CHANGE:
                Destroy(curBasket);
                Destroy(curChara);
                ChangeState(SceneState.SETTING);
                break;
        }

        mUpdateCount++;
    }

    void ChangeState(SceneState tgtState)
    {
        state = tgtState;
        mUpdateCount = 0;
    }

    public void AddPrice(int price)
    {
        totalPrice += price;

        // The total is capped at 999999, so the label never shows more than six digits.
        if (totalPrice >= 1000000)
        {
            totalPrice = 999999;
        }
        
        priceLabel.text = string.Format(priceLabelFormat, totalPrice);
    }

    public void OnSurpised()
    {
        isSurprised = true;
        shape.PlayShape();
    }

    public void OnShapeNozeAway()
    {
        shape.OnNoseAway();
    }

    /// <summary>
    /// The scanning item's surprise flag is passed to the shape before the purchase check. RESULT
    /// starts only when every item recorded in SETTING reports isScaned.
    /// </summary>
    public void OnScan(bool surprise)
    {
        isSurprised = surprise;
        shape.PlayShape();

        bool completePurchase = true;
        foreach(TSCashierItem item in curItems)
        {
            if (!item.isScaned)
            {
                completePurchase = false;
            }
        }

        if (completePurchase)
        {
            ChangeState(SceneState.RESULT);
        }
    }

    public void OnCharaSuprised()
    {
        isSurprised = true;
        shape.PlayShape();
        curChara.GetComponent<ActiveObjectSelector>().SelectObjectByName("surprise");
    }
}
