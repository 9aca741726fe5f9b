/*
 * Makes a draggable item whose slot is tracked in curIndex and counts as correct when it equals
 * tgtIndex. While isGrabbed holds, Update maps the item's local x to a slot index through main and
 * asks main to swap when that index changes. It also shows the grabbed frame sprite, shifts the
 * children down and raises the sorting order; otherwise it restores the normal look. Dragging
 * steers the shape's face by world x, and releasing recenters the face and asks main to check
 * completion.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BookStoreItem : TSBehaviour
{
    /// <summary>
    /// Added to defOrder while grabbed so the held item and its children draw above the others;
    /// with defOrder 10 the frame gets 110.
    /// </summary>
    private const int INCREASE_OF_SORTING_ORDER = 100;

    private enum BookItemState
    {
        NORMAL,
        GRABBED
    }

    private BookStoreMain main;
    private BookStoreShape shape;
    private Transform bg;
    private Transform image;
    private SpriteRenderer wakuSp;
    private Vector2 bgDefPos;
    private Vector2 imageDefPos;
    private Vector2 wakuSpDefPos;

    [SerializeField]
    private Sprite spriteWakuNormal;
    [SerializeField]
    private Sprite spriteWakuGrabbed;

    private SpriteRenderer _sp;
    SpriteRenderer sp
    {
        get
        {
            if (_sp == null)
            {
                _sp = GetComponent<SpriteRenderer>();
            }
            return _sp;
        }
    }

    /// <summary>
    /// Base sorting order, 0 until SetDefaultOrder is called; Update writes either this or the
    /// raised value every frame.
    /// </summary>
    private int defOrder;

    public int curIndex;
    public int tgtIndex;

    void Start()
    {
        main = FindObjectOfType<BookStoreMain>();
        shape = FindObjectOfType<BookStoreShape>();

        bg = transform.Find("bg");
        image = transform.Find("image");
        wakuSp = transform.Find("waku").GetComponent<SpriteRenderer>();

        bgDefPos = bg.transform.localPosition;
        imageDefPos = image.transform.localPosition;
        wakuSpDefPos = wakuSp.transform.localPosition;
    }
    void Update()
    {
        if (isGrabbed)
        {
            // The local x is mapped to a slot; when it differs from curIndex, main is asked to
            // swap with this item, passing the new slot and the old one.
            int index = main.ConvertPosToIndex(transform.localPosition.x);

            if (index != curIndex)
            {
                main.SwapAnother(this, index, curIndex);
            }
            SetBookSprite(BookItemState.GRABBED);
            SetOrder(defOrder + INCREASE_OF_SORTING_ORDER);
        }
        else
        {
            SetBookSprite(BookItemState.NORMAL);
            SetOrder(defOrder);
        }
    }
    public bool CheckCorrect()
    {
        return curIndex == tgtIndex;
    }

    protected override void OnTouchMove(PointerEventData eventData)
    {
        ChangeShapeFaceUsingBookPosX();
    }
    protected override void OnTouchEnd(PointerEventData eventData)
    {
        shape.ChangeFaceDirection(BookStoreShape.FaceDirecetionState.CENTER);
        main.CheckComplete();
    }

    public void SetDefaultOrder(int order)
    {
        defOrder = order;
    }
    void SetOrder(int order)
    {
        // Returning when nothing changed avoids three transform.Find lookups every frame, since
        // Update calls this each frame.
        if (sp.sortingOrder == order)
        {
            return;
        }
        sp.sortingOrder = order;
        // Layers the children under the root: with order 110, bg gets 108, image 109 and waku 110,
        // the same as the root sprite.
        transform.Find("bg")   .GetComponent<SpriteRenderer>().sortingOrder = order - 2;
        transform.Find("image").GetComponent<SpriteRenderer>().sortingOrder = order - 1;
        transform.Find("waku") .GetComponent<SpriteRenderer>().sortingOrder = order;
    }
    void SetBookSprite(BookItemState state)
    {
        switch (state)
        {
            case BookItemState.NORMAL:

                wakuSp.sprite = spriteWakuNormal;

                bg.transform.localPosition = bgDefPos;
                image.transform.localPosition = imageDefPos;
                wakuSp.transform.localPosition = wakuSpDefPos;
                break;

            case BookItemState.GRABBED:

                // The grabbed item's parts drop 0.25 units below their saved positions; the NORMAL
                // case puts them back.
                float shiftY = -0.25f;


                wakuSp.sprite = spriteWakuGrabbed;

                bg.transform.localPosition = new Vector2(bgDefPos.x, bgDefPos.y + shiftY);
                image.transform.localPosition = new Vector2(imageDefPos.x, imageDefPos.y + shiftY);
                wakuSp.transform.localPosition = new Vector2(wakuSpDefPos.x, wakuSpDefPos.y + shiftY);

                break;
        }
    }

    void ChangeShapeFaceUsingBookPosX()
    {
        float itemPosX = transform.position.x;

        float faceAreaWidth = 1f;

        // An x of exactly 1 or -1 falls into none of the three areas, so the face keeps its last
        // direction; x = -1.5 gives LEFT.
        bool centerArea = (itemPosX > -faceAreaWidth) && (itemPosX < faceAreaWidth);
        bool leftArea   = itemPosX < -faceAreaWidth;
        bool rightArea  = itemPosX >  faceAreaWidth;

        if (centerArea)
        {
            shape.ChangeFaceDirection(BookStoreShape.FaceDirecetionState.CENTER);
        }
        else if (leftArea)
        {
            shape.ChangeFaceDirection(BookStoreShape.FaceDirecetionState.LEFT);
        }
        else if (rightArea)
        {
            shape.ChangeFaceDirection(BookStoreShape.FaceDirecetionState.RIGHT);
        }
    }
}
