/*
 * Runs the boutique scene as a state machine driven by frame counts. Update switches on state, and
 * mUpdateCount counts frames since the last ChangeState, so steps keyed to counts 1, 30 or 60 fire
 * once each time a state is entered. ChangeCurCustomer spawns the next customer to the left and
 * sends the current one away. AWAKE and CHANGE wait until that newcomer's EaserMove stops before
 * going to VISIT. EnterStateFitting is the outside way from SELECT into FITTING. FITTING closes
 * the curtains, hands the stocked items to the customer, reopens the curtains and returns through
 * SHOW to SELECT.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoutiqueStateManager : MonoBehaviour
{
    public SceneState state;
    /// <summary>
    /// ChangeState resets this to 0 and Update adds one at its end, so a state entered from Update
    /// first sees 1 on the next frame.
    /// </summary>
    private int mUpdateCount;

    public enum SceneState
    {
        AWAKE,
        VISIT,
        SELECT,
        FITTING,
        SHOW,
        CHANGE,
    }

    public GameObject[] customerPrefabArray;
    /// <summary>
    /// Start picks a random value and ChangeCurCustomer adds one before spawning. With 4 prefabs
    /// and a roll of 3, the first customer is index 0.
    /// </summary>
    private int curCustomerIndex;
    [HideInInspector]
    public BoutiqueCustomer curCustomer;
    /// <summary>
    /// This is the most recently spawned customer. It only becomes curCustomer once VISIT runs, so
    /// during CHANGE curCustomer still refers to the outgoing one.
    /// </summary>
    private BoutiqueCustomer nextCustomer;

    private BoutiqueItemStocker stocker;

    public SequencialObjectController curtainL;
    public SequencialObjectController curtainR;

    [SerializeField]
    private TSBoutiqueShape shape;
    [SerializeField]
    private Transform tgtCustormer;

    // Use this for initialization
    void Start()
    {
        state = SceneState.AWAKE;
        stocker = FindObjectOfType<BoutiqueItemStocker>();

        curCustomerIndex = Random.Range(0, customerPrefabArray.Length);
        // At this point curCustomer is null and state is AWAKE, so this call only spawns a
        // customer and changes no state.
        ChangeCurCustomer(false);

        SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("BGM_work");
    }

    // Update is called once per frame
    void Update()
    {
        switch(state)
        {
            case SceneState.AWAKE:
                // AWAKE is set directly in Start without ChangeState, so the count starts at 0 and
                // this check first runs on the third Update.
                if(mUpdateCount > 1 && !nextCustomer.gameObject.GetComponent<EaserMove>().isMoving)
                {
                    ChangeState(SceneState.VISIT);
                    curCustomer = nextCustomer;
                }
                break;
            case SceneState.VISIT:
                // VISIT makes the waiting customer current, greets with one of two voice lines at
                // 50/50 odds, and hands control to SELECT in the same frame.
                if(mUpdateCount == 1)
                {
                    curCustomer = nextCustomer;
                    curCustomer.CustomerAppear();
                    shape.ChangeSprite("greet");
                    string audioPath = Random.value > 0.5f ? "Boutique/_NA/irasshaimase" : "Boutique/_NA/yokoso";
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(audioPath, false);
                    ChangeState(SceneState.SELECT);
                }
                break;
            // SELECT does nothing by itself. Only EnterStateFitting or ChangeCurCustomer move the
            // scene on from here.
            case SceneState.SELECT:
                break;
            case SceneState.FITTING:
                // The FITTING timeline runs by frame count: the curtains close at 1, the items
                // move onto the customer at 30, and the curtains open at 60.
                if (mUpdateCount == 1)
                {
                    curtainL.PlaySequence("close");
                    curtainR.PlaySequence("close");
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Boutique/xylophone_down", false);
                }

                if (mUpdateCount == 30)
                {
                    // Non-null stock slots are gathered in the order head, eyewear, shoes, tops,
                    // bottom, costume. Each shelf sprite is hidden, and FittingItems receives an
                    // empty list if nothing is stocked.
                    List<TSBoutiqueDisplayItem> items = new List<TSBoutiqueDisplayItem>();

                    if (stocker.headStock != null)
                    {
                        items.Add(stocker.headStock);
                        stocker.headStock.gameObject.SetActiveSprite(false);
                    }

                    if (stocker.eyewearStock != null)
                    {
                        items.Add(stocker.eyewearStock);
                        stocker.eyewearStock.gameObject.SetActiveSprite(false);
                    }
                    
                    if (stocker.shoesStock != null)
                    {
                        items.Add(stocker.shoesStock);
                        stocker.shoesStock.gameObject.SetActiveSprite(false);
                    }

                    if (stocker.topsStock != null)
                    {
                        items.Add(stocker.topsStock);
                        stocker.topsStock.gameObject.SetActiveSprite(false);
                    }

                    if (stocker.bottomStock != null)
                    {
                        items.Add(stocker.bottomStock);
                        stocker.bottomStock.gameObject.SetActiveSprite(false);
                    }

                    if (stocker.costumeStock != null)
                    {
                        items.Add(stocker.costumeStock);
                        stocker.costumeStock.gameObject.SetActiveSprite(false);
                    }

                    curCustomer.FittingItems(items);
                }

                if (mUpdateCount == 60)
                {
                    curtainL.PlaySequence("open");
                    curtainR.PlaySequence("open");
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Boutique/xylophone_up", false);

                    ChangeState(SceneState.SHOW);
                }
                break;

            case SceneState.SHOW:
                // Only the left curtain's isPlaying is checked before returning to SELECT.
                if(!curtainL.isPlaying)
                {
                    ChangeState(SceneState.SELECT);
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Boutique/jajan", false);
                    TwinkleFX.Make(Vector3.zero, new Vector2(3f, 5f), 1, 10);
                }
                break;

            case SceneState.CHANGE:
                if (mUpdateCount == 1)
                {
                    shape.ChangeSprite("greet");
                    SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Boutique/_NA/arigato", false);
                }

                // The farewell plays at count 1. After count 10, once the new customer stops
                // moving, the stock is cleared and the outgoing customer's items are disabled.
                if (mUpdateCount > 10 && !nextCustomer.gameObject.GetComponent<EaserMove>().isMoving)
                {
                    stocker.RemoveStockAll();

                    curCustomer.DisableAllItems();
                    ChangeState(SceneState.VISIT);
                }
                break;
        }

        mUpdateCount++;
    }

    void ChangeState(SceneState tgtState)
    {
        state = tgtState;
        mUpdateCount = 0;
    }

    /// <summary>
    /// off is 20 units. The current customer eases toward x = 20 unless it is already exiting, and
    /// it is destroyed 3 seconds later. The new one is placed at x = -20.
    /// </summary>
    public void ChangeCurCustomer(bool alreadyExit)
    {
        float off = 20f;

        if (curCustomer != null)
        {
            if (!alreadyExit)
            {
                curCustomer.gameObject.GetComponent<EaserMove>().EaseMove(Vector3.right * off);
            }
            Destroy(curCustomer.gameObject, 3.0f);
        }

        // The index wraps around the prefab array: with 3 prefabs, index 2 is followed by 0.
        curCustomerIndex = (curCustomerIndex + 1) % customerPrefabArray.Length;
        GameObject newCustomerObj = Instantiate(customerPrefabArray[curCustomerIndex]);
        newCustomerObj.transform.position = Vector3.left * off;

        nextCustomer = newCustomerObj.GetComponent<BoutiqueCustomer>();

        // The scene only switches to CHANGE from SELECT. In any other state the new customer is
        // spawned and the state is left as it is.
        if(state == SceneState.SELECT)
        {
            ChangeState(SceneState.CHANGE);
        }
    }

    public void EnterStateFitting()
    {
        // Calls are ignored unless the scene is in SELECT, so a fitting cannot restart while one
        // is running.
        if (state == SceneState.SELECT)
        {
            ChangeState(SceneState.FITTING);
        }
    }
}
