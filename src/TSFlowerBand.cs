/*
 * A band member that is dragged onto a stage and then plays its looping part in time with the rest
 * of the band. Awake caches the FlowerStateManager, every stage and its own components, and builds
 * the "play" and "normal" sequences from numbered children. Picking it up leaves its stage and
 * silences it. The first drag past the threshold asks the manager for a replacement at the home
 * position. A drop near a stage snaps it there, dismisses the member already on that stage and
 * starts the part at the band's current progress. A drop elsewhere snaps it back, and a member
 * that already spawned its replacement dismisses itself. A stage and its member point at each
 * other through stageSprite and myStage.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(TSPositionSnap))]
public class TSFlowerBand : TSBehaviour
{
    public AudioClip myBandPart;

    [SerializeField]
    protected int socLoopTimes = 1;
    [SerializeField]
    private GameObject myPrefab = null;
    protected FlowerStateManager fsm;
    protected FlowerBandStage[] stages;
    public FlowerBandStage myStage;

    private bool madeClone = false;

    protected SequencialObjectController soc;
    protected TSDragableThreshold tsdt;
    protected SpriteRenderer[] srArray;
    protected TSPositionSnap tsps;
    public Vector3 defaultPosition;
    public AudioHandle handle;

    protected int baseFPS = 15;

    protected float snapDistance = 2.0f;
    private void Awake()
    {
        fsm = FindObjectOfType<FlowerStateManager>();
        stages = FindObjectsOfType<FlowerBandStage>();
        tsps = GetComponent<TSPositionSnap>();
        tsdt = GetComponent<TSDragableThreshold>();
        soc = GetComponent<SequencialObjectController>();
        AnimationSetting();
        srArray = GetComponentsInChildren<SpriteRenderer>();
        defaultPosition  = transform.position;
    }

    void Start()
    {
        StartExtra();
    }

    virtual protected void AnimationSetting()
    {
        SequencialObject playSeq = new SequencialObject();
        SequencialObject normalSeq = new SequencialObject();
        System.Collections.Generic.List<GameObject> anims = new System.Collections.Generic.List<GameObject>();
        System.Collections.Generic.List<GameObject> normal = new System.Collections.Generic.List<GameObject>();
        // Children must be named "001", "002" and so on with no gaps; the scan stops at the first
        // missing number or at 199. All found frames form "play", and only "001" forms "normal".
        for (int i = 1; i < 200; i++)
        {
            Transform child = transform.Find(string.Format("{0:000}", i));
            if (i == 1 && child)
            {
                normal.Add(child.gameObject);
            }
            if (child)
            {
                anims.Add(child.gameObject);
            }
            else
            {
                break;
            }
        }
        playSeq.objList = anims.ToArray();
        playSeq.name = "play";
        playSeq.fps = 15;
        playSeq.loopable = true;
        // soc.seqObjList must already have at least two slots, because the sequences are written
        // by index.
        soc.seqObjList[0] = playSeq;
        normalSeq.objList = normal.ToArray();
        normalSeq.name = "normal";
        soc.seqObjList[1] = normalSeq;
    }

    virtual protected void StartExtra()
    {
        soc.PlaySequence("normal");
    }

    override protected void OnTouchBegan(PointerEventData eventData)
    {
        if (myStage != null)
        {
            // Both sides of the stage link are cleared so the stage reads as empty while this
            // member is held.
            myStage.stageSprite = null;
            myStage = null;
            SingletonMonoBehaviour<AudioManager>.Instance.StopManageSE(handle);
        }
        
        StopMusic();
        tsps.enabled = false;
        ChangeSortOrder(200);
    }

    override protected void OnTouchMove(PointerEventData eventData)
    {
        // madeClone makes sure each object spawns only one replacement, however long the drag
        // lasts.
        if (tsdt.thresholdOver && !madeClone)
        {
            fsm.MakeFlower(myPrefab, defaultPosition);
            madeClone = true;
        }
    }

    override protected void OnTouchEnd(PointerEventData eventData)
    {
        foreach (FlowerBandStage stage in stages)
        {
            // Distance is measured in 2D, ignoring z. The first stage in the array within
            // snapDistance (2 units) wins.
            if (((Vector2)stage.transform.position - (Vector2)transform.position).magnitude < snapDistance)
            {
                myStage = stage;
                ChangeSortOrder(stage.myOrder);
                PlayMusic();
                if (myStage.stageSprite != null)
                {
                    // The member already on this stage is dismissed so a stage holds one member at
                    // a time.
                    myStage.stageSprite.Dismiss();
                    myStage.stageSprite = null;
                }
                tsps.tgtPos = stage.transform.position;
                tsps.enabled = true;
                myStage.stageSprite = this;
                return;
            }
        }
        // No stage was close enough, so snapping is re-enabled toward the last target.
        tsps.enabled = true;
        if (madeClone)
        {
            Dismiss();
        }
        ChangeSortOrder(100);
    }

    public void PlayMusic()
    {
        float progress = fsm.GetBandProgress();
        AudioPlayOption option = new AudioPlayOption();
        // The part joins at the band's position in the loop: an 8-second clip at progress 0.25
        // starts at 2 seconds.
        option.time = myBandPart.length * progress;
        option.loop = true;
        handle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(myBandPart, handle, option);

        SingletonMonoBehaviour<AudioManager>.Instance.SetPitchSE(handle, fsm.pitch);
        if (soc)
        {
            soc.PlaySequence("play", progress * socLoopTimes);
            // The animation speed follows the pitch: 15 fps at pitch 1.2 becomes 18 fps.
            soc.curSeqObj.fps = Mathf.RoundToInt(baseFPS * fsm.pitch);
        }
    }

    public void StopMusic()
    {
        SingletonMonoBehaviour<AudioManager>.Instance.StopManageSE(handle);
        if (soc)
        {
            soc.PlaySequence("normal");
        }
    }

    public void SetSequenceFPS()
    {
        soc.curSeqObj.fps = Mathf.RoundToInt(baseFPS * fsm.pitch);
    }

    public void EnterLoop(TSFlowerBand bandSolo)
    {
        // Restarts the loop for every member when no one is soloing, and otherwise only for the
        // soloist.
        if (bandSolo == null || bandSolo == this)
        {
            soc.PlayCurrentSequence();
            handle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(myBandPart, handle, AudioPlayOption.Loop);
            SingletonMonoBehaviour<AudioManager>.Instance.SetPitchSE(handle, fsm.pitch);
        }
    }

    virtual public void Dismiss()
    {
        // A replacement is made here if dragging never made one, so the home position is refilled.
        if (!madeClone)
        {
            fsm.MakeFlower(myPrefab, defaultPosition);
        }
        myStage = null;
        StopMusic();
        this.enabled = false;
        SpriteActivator.SetActiveSprite(gameObject, false);
        // Hidden and disabled at once, but only destroyed after 1 second.
        Destroy(gameObject, 1f);
        fsm.GetBandMember();
    }

    protected void ChangeSortOrder(int order)
    {
        foreach (SpriteRenderer sr in srArray)
        {
            if (sr.gameObject.GetComponent<Eyemover>())
            {
                // Sprites with an Eyemover draw one order above the rest, so the eyes stay on top
                // of the body.
                sr.sortingOrder = order + 1;
            }
            else
            {
                sr.sortingOrder = order;
            }
        }
    }
}
