/*
 * A draggable boutique item that sits in a display slot and can be dropped onto the
 * BoutiqueItemStocker. At Start each item collects the other items that share its displayPos. When
 * it leaves its slot, ReplaceItem moves a free peer (one neither displayed nor stocked) into that
 * slot with a new colour. A touch removes the item from whichever stocker slot held it. On
 * release, a zero-length raycast at its position decides whether it lands in the stocker. An item
 * taken out of the stocker and dropped elsewhere is dismissed off screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class TSBoutiqueDisplayItem : TSBehaviour
{
    BoutiqueItemStocker stocker;

    /// <summary>
    /// Dismissed items are parked at (50, 0, 0).
    /// </summary>
    Vector3 outPos = Vector3.right * 50f;
    public enum DisplayPos
    {
        HEAD,
        EYEWEAR,
        SHOES,
        TOPS,
        BOTTOM,
    }

    Vector3 defPos;
    SpriteRenderer sr;
    TSDragableThreshold tsdt;
    TSPositionSnap tsps;
    TSDragableRotate tsdr;

    List<TSBoutiqueDisplayItem> myDisplayGroup;
    bool isStocked;
    public bool isDisplayed;
    public DisplayPos displayPos;

    [SerializeField]
    Color[] colors;
    public Color curColor;
    public int curColorIndex;

    Rigidbody2D ropeBody;


    void Start()
    {
        stocker = FindObjectOfType<BoutiqueItemStocker>();

        defPos = transform.position;
        // The second SpriteRenderer found on the object and its children is the one recoloured and
        // re-sorted, so at least two must exist.
        sr = GetComponentsInChildren<SpriteRenderer>()[1];
        tsdt = GetComponent<TSDragableThreshold>();
        tsps = GetComponent<TSPositionSnap>();
        tsdr = GetComponent<TSDragableRotate>();

        ropeBody = FindObjectOfType<BoutiqueCurtainRope>().GetComponent<Rigidbody2D>();

        isStocked = false;

        myDisplayGroup = new List<TSBoutiqueDisplayItem>();
        // The group is built once at Start and never includes the item itself.
        foreach (TSBoutiqueDisplayItem item in FindObjectsOfType<TSBoutiqueDisplayItem>())
        {
            if(item.displayPos == displayPos && item != this)
            {
                myDisplayGroup.Add(item);
            }
        }

        // With -1 as the current index, SetColor's first roll can land on any colour.
        curColorIndex = -1;
        SetColor();
    }

    protected override void OnTouchBegan(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // Only the first matching slot is cleared, checked in the order head, eyewear, shoes,
        // tops, bottom, costume.
        if (this == stocker.headStock)
        {
            stocker.headStock = null;
        }
        else if (this == stocker.eyewearStock)
        {
            stocker.eyewearStock = null;
        }
        else if (this == stocker.shoesStock)
        {
            stocker.shoesStock = null;
        }
        else if (this == stocker.topsStock)
        {
            stocker.topsStock = null;
        }
        else if (this == stocker.bottomStock)
        {
            stocker.bottomStock = null;
        }
        else if (this == stocker.costumeStock)
        {
            stocker.costumeStock = null;
        }

        sr.sortingLayerName = "Foreground";
    }

    protected override void OnTouchEnd(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // A tap that never crosses the drag threshold on an unstocked item swaps in a free peer
        // and dismisses this item. If no peer is free, it only recolours this item.
        if (!tsdt.thresholdOver && !isStocked)
        {
            ReplaceItem(false);
        }

        bool stocked = false;

        // A zero direction makes RaycastAll return colliders that overlap the item's position.
        RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, Vector2.zero);
        foreach(RaycastHit2D hit in hits)
        {
            if (hit.collider.gameObject.GetComponent<BoutiqueItemStocker>() != null)
            {
                Vector3 pos = hit.collider.gameObject.GetComponent<BoutiqueItemStocker>().OnItemStocked(this, gameObject.name);
                tsps.tgtPos = pos;
                stocked = true;
                sr.sortingLayerName = "Background";

                if (tsdr != null)
                {
                    tsdr.SetAnchor(pos);
                }

                // isStocked still holds its value from before this drop, so dropping an already
                // stocked item back on the stocker recolours it.
                if (isStocked)
                {
                    SetColor();
                }

                // The curtain rope gets a torque impulse of 2 or -2, chosen at random.
                float torq = Random.value > 0.5f ? 2f : -2f;
                ropeBody.AddTorque(torq, ForceMode2D.Impulse);

                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Boutique/stock", false);
            }
        }

        // On first stocking, a peer fills the empty display slot. It is passed true, so this item
        // is not dismissed, and it stops counting as displayed.
        if (!isStocked && stocked)
        {
            ReplaceItem(true);
            isDisplayed = false;
        }

        if (isStocked && !stocked)
        {
            Dismiss();
        }

        isStocked = stocked;
    }

    /// <summary>
    /// The colour is rerolled until it differs from the current one. For example, with 3 colours
    /// and index 1, rolls repeat until they give 0 or 2. With a single colour, the loop breaks
    /// after one roll.
    /// </summary>
    void SetColor()
    {
        int tgtIndex = curColorIndex;
        while (tgtIndex == curColorIndex)
        {
            tgtIndex = Random.Range(0, colors.Length);

            if(colors.Length <= 1)
            {
                break;
            }
        }
        curColorIndex = tgtIndex;


        curColor = colors[curColorIndex];
        sr.color = curColor;
    }

    void ReplaceItem(bool stock)
    {
        // Shuffling makes the choice among free peers random.
        myDisplayGroup.ShuffleList();
        TSBoutiqueDisplayItem replaceItem = null;
        foreach(TSBoutiqueDisplayItem dispItem in myDisplayGroup)
        {
            if(dispItem.isDisplayed || dispItem.isStocked)
            {
                continue;
            }

            replaceItem = dispItem;
            break;
        }

        if(replaceItem != null)
        {

            // The peer takes this item's default position as its own, so slot positions travel
            // with the items.
            replaceItem.transform.position = replaceItem.defPos = defPos;
            replaceItem.isDisplayed = true;
            replaceItem.ChangeSnapPos();
            replaceItem.GetComponent<Renderer>().sortingOrder = replaceItem.sr.sortingOrder = sr.sortingOrder;

            replaceItem.transform.localScale = Vector3.one * 0.9f;

            if (replaceItem.GetComponent<TSDragableRotate>() != null)
            {
                replaceItem.GetComponent<TSDragableRotate>().SetAnchor();
            }
            
            replaceItem.SetColor();

            if (!stock)
            {
                Dismiss();
            }
        }
        else
        {
            SetColor();
        }
    }

    public void ChangeSnapPos()
    {
        tsps.tgtPos = defPos;
    }

    /// <summary>
    /// The sprite is shown again because fitting hid it, and the flags are cleared so ReplaceItem
    /// can pick this item later.
    /// </summary>
    public void Dismiss()
    {
        tsps.tgtPos = outPos;
        transform.position = outPos;
        isStocked = false;
        isDisplayed = false;

        gameObject.SetActiveSprite(true);
        sr.sortingLayerName = "Foreground";
    }
}
