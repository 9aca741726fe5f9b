/*
 * A buried vegetable that grows in steps and is pulled out by dragging it. It starts at zero scale
 * and springs toward defScale. A grow request (isGrow set by the sun, by rain or by a tap) raises
 * defScale one step and pops the scale to 110%. While it is still in the ground, dragging
 * stretches it and tilts it toward the finger. Stretching past twice the rest height makes it
 * appear: dragging is enabled, a soil puff plays and the ground sprite is hidden. On release, an
 * appeared vegetable gets the animation component named by animName and is destroyed when that
 * animation stops moving.
 */
using UnityEngine;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(PolygonCollider2D))]
[RequireComponent(typeof(TSDragable))]
public class TSFarmerVegi : TSBehaviour
{
    private bool isAppear = false;
    public bool isSmall = false;
    bool isButton = false;
    [SerializeField]
    bool isStrange = false;
    public int posFloor = 0;
    public bool isGrow = false;
    private bool isGrowStart = false;
    private Vector3 growStartScale = new Vector3(0.5f, 0.5f, 0.5f);
    private Vector3 growEndScale;

    private int growStartFrame = 0;
    private int nowGrowTime = 1;
    private int growCount = 0;

    private bool isClickGrow = false;

    [SerializeField]
    GameObject soil_anim = null;

    Vector2 initialDif;

    Vector3 defPos;
    [SerializeField]
    Vector3 defScale;

    float scaleVel = 0;

    bool changeOrderFlag = false;

    [SerializeField]
    private string animName = null;
    FarmerVegiAnimBehaviour anim = null;
    public GameObject curSoil = null;

    [SerializeField]
    private AudioClip animSound = null;

    [SerializeField]
    private AudioClip pullingSound = null;
    AudioHandle handle;

    private TSRotationSnap tsrs;

    void Start()
    {
        isGrow = false;
        isSmall = true;
        // The prefab's scale becomes the target size of the last growth step, and the object is
        // then hidden at zero scale so the spring in BoyonScale pops it up to the 0.5 start scale.
        growEndScale = transform.localScale;
        defScale = growStartScale;
        transform.localScale = Vector3.zero;
        growCount = 0;
        TSDragable tsd = GetComponent<TSDragable>();
        if (tsd != null)
        {
            tsd.enabled = false;
        }
        defPos = transform.position;
        tsrs = GetComponent<TSRotationSnap>();
    }

    void Update()
    {
        if (!isGrow)
        {
            // The spring runs only while the grab state matches the appeared state: in the ground
            // and not held, or appeared and held. It pauses while the player stretches a buried
            // vegetable and after release.
            if ((isAppear && isGrabbed) || (!isAppear && !isGrabbed))
            {
                BoyonScale();
            }
        }
        else
        {
            Grow();
        }
        if (anim != null)
        {
            if (!anim.GetIsMoving())
            {
                // Invoke with delay 0 runs VegiDestroy on a later frame; it is scheduled again
                // each frame for as long as the animation reports it is not moving.
                Invoke("VegiDestroy", 0);
            }
        }
    }

    void VegiDestroy()
    {
        if (animName == "FarmerVegiAnim")
        {
            // Only the "FarmerVegiAnim" kind adds a load to the tractor before the vegetable is
            // removed.
            FindObjectOfType<FarmerTractorBehaviour>().AddBurden();
        }
        Destroy(gameObject);
    }

    void BoyonScale()
    {
        if (transform.localScale.y != defScale.y)
        {
            // Near the target with little speed, the scale snaps exactly to defScale and the
            // spring stops.
            if (Mathf.Abs(defScale.y - transform.localScale.y) < 0.01f && Mathf.Abs(scaleVel) < 0.01f)
            {
                transform.localScale = new Vector3(defScale.x, defScale.y, defScale.z);
                scaleVel = 0;
            }
            float ydif = defScale.y - transform.localScale.y;
            // A damped spring. With defScale.y = 1, scale.y = 0.5 and zero speed, the speed
            // becomes (0 + 0.5 * 0.3) * 0.8 = 0.12 and y becomes 0.62.
            scaleVel = (scaleVel + ydif * 0.3f) * 0.8f;
            float y = transform.localScale.y + scaleVel;
            // Width is defScale.x * defScale.y / y, which keeps the area constant: a taller
            // vegetable gets thinner (y 0.62 gives x about 1.61 when defScale is 1). The z scale
            // is set to 0 here.
            float x = defScale.x * defScale.y / y;
            transform.localScale = new Vector3(x, y);

            // Once it has appeared, the first squash wider than its rest shape moves it to the
            // foreground layer; changeOrderFlag keeps this from happening twice.
            if (isAppear && !changeOrderFlag && (x * defScale.x > y * defScale.y))
            {
                ChangeSortingLayer();
                changeOrderFlag = true;
            }
        }
    }

    void Grow()
    {
        // A vegetable that has been pulled out or is fully grown drops any grow request.
        if (isAppear || !isSmall)
        {
            isGrow = false;
            return;
        }

        int growTiming = 15;
        int growNumTimes = 5;

        Vector3 growScalDif = (growEndScale - growStartScale) / growNumTimes;
        int nowFrame = Time.frameCount;

        // Each grow takes two calls. The first records the frame, bases the step on the current
        // defScale and plays a sound. The next call applies the step.
        if (!isGrowStart)
        {
            isGrowStart = true;
            growStartFrame = Time.frameCount;
            growStartScale = defScale;
            defScale = growStartScale;

            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Farmer/poko_1");
        }

        else if (nowFrame - growStartFrame < growTiming)
        {
            defScale = growEndScale;
            isGrowStart = false;
            isGrow = false;
            growCount = 0;

            // Each step adds growStartScale + (growEndScale - growStartScale) / 5 * nowGrowTime,
            // with the start updated every step. For an end height of 1 the steps give 0.6, 0.76,
            // 0.904 and 0.9808.
            defScale = growStartScale + growScalDif * nowGrowTime;
            transform.localScale = defScale * 1.1f;

            nowGrowTime++;
            // nowGrowTime starts at 1, so the fourth applied step brings it to 5 and ends growth
            // by clearing isSmall.
            if (nowGrowTime >= growNumTimes)
            {
                isGrow = false;
                isSmall = false;
            }
        }
        else
        {
            BoyonScale();
        }
    }

    public void RainLanded()
    {
        int growRainNum = 1;
        growCount++;
        // With a threshold of 1, every rain landing on a small vegetable asks for a grow.
        if (growCount >= growRainNum && isSmall)
        {
            isGrow = true;
        }
    }

    override protected void OnTouchBegan(PointerEventData eventData)
    {
        if (isAppear)
        {
            if (anim)
            {
                anim.Stop();
            }
        }
        isButton = true;
        base.OnTouchBegan(eventData);
        initialDif = eventData.GetWorldPosition() - transform.position;
        // A touch counts as a tap until the first move clears this flag; a release with it still
        // set asks a small vegetable to grow.
        isClickGrow = true;
        if (!isAppear)
        {
            // Rotation snapping is turned off while a buried vegetable is bent, so the tilt set in
            // OnTouchMove holds.
            tsrs.enabled = false;
        }
    }

    override protected void OnTouchMoveBegan(PointerEventData eventData)
    {
        if (isAppear || !isButton)
        {
            return;
        }

        handle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE("Farmer/pulling", handle, AudioPlayOption.Loop);
    }

    override protected void OnTouchMove(PointerEventData eventData)
    {
        if (!isButton)
        {
            return;
        }
        isClickGrow = false;
        if (!isGrow)
        {
            if (!isAppear)
            {
                Vector2 dif = eventData.GetWorldPosition() - transform.position;
                // The stretch follows the drag distance relative to the grab height. With
                // defScale.y = 0.5, initialDif.y = 1 and the finger 1.6 away, y = 0.8.
                float y = defScale.y * dif.magnitude / initialDif.y;
                float angle = Vector2.Angle(initialDif, dif);
                if (angle > 45)
                {
                    angle = 45;
                }
                // The tilt takes its sign from the horizontal drag direction, so dragging right
                // gives a negative angle. If the x offset is unchanged, 0/0 gives NaN, the Abs
                // test fails and the angle falls back to 0.
                angle *= -(((dif.x - initialDif.x) / Mathf.Abs((dif.x - initialDif.x))));
                if (Mathf.Abs(angle) <= 45)
                {
                }
                else
                {
                    angle = 0;
                }
                transform.eulerAngles = new Vector3(0, 0, angle);
                if (y < defScale.y)
                {
                    y = defScale.y;
                }
                float x = defScale.x * defScale.y / y;
                // Stretching past twice the rest height pulls the vegetable out. The height is
                // capped and dragging is handed to TSDragable with the original grab offset.
                if (y > 2f * defScale.y)
                {
                    y = 2f * defScale.y;
                    isAppear = true;
                    TSDragable tsd = GetComponent<TSDragable>();
                    if (tsd != null)
                    {
                        tsd.enabled = true;
                        tsd.SetDiffFromPivot(initialDif);
                        // The object is moved so the finger keeps the same offset from the pivot
                        // it had at the grab.
                        transform.position = eventData.GetWorldPosition() - (Vector3)initialDif;
                    }
                    tsrs.enabled = true;
                    Appear();
                }
                transform.localScale = new Vector3(x, y, 1f);
            }
        }
    }
    override protected void OnTouchEnd(PointerEventData eventData)
    {
        // The looping pull sound is stopped on every release, including touches this object
        // ignored.
        SingletonMonoBehaviour<AudioManager>.Instance.StopManageSE(handle);
        if (!isButton)
        {
            return;
        }

        tsrs.enabled = true;
        if (isAppear)
        {
            transform.localScale = defScale;
            if (animName == "FarmerVegiAnim")
            {
                // The "FarmerVegiAnim" kind is parented to the scene object named "tractor", so it
                // moves with the tractor.
                transform.parent = GameObject.Find("tractor").transform;
            }
            GetComponent<Rigidbody2D>().velocity = Vector2.zero;

            if (!anim)
            {
                // animName must be the class name of a FarmerVegiAnimBehaviour subtype; the
                // component is added only once and reused on later releases.
                System.Type animType =  System.Type.GetType(animName);
                anim = gameObject.AddComponent(animType) as FarmerVegiAnimBehaviour;
                if (animSound)
                {
                    anim.animSound = animSound;
                }
            }
            anim.Go();
        }
        else if (isSmall && isClickGrow)
        {
            isGrow = true;
        }

        if (isAppear && !changeOrderFlag)
        {
            ChangeSortingLayer();
            changeOrderFlag = true;
        }
    }
    void ChangeSortingLayer()
    {
        SpriteRenderer[] srs = GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer sr in srs)
        {
            sr.sortingLayerName = "Foreground";
            // Moves every child sprite to the "Foreground" layer and raises its order by 100, so
            // the pulled vegetable draws over the ground scenery.
            sr.sortingOrder += 100;
        }
    }

    private void Appear()
    {
        string soundName = string.Empty;
        // Only objects whose name contains "chicken" get one of two chicken sounds.
        if (gameObject.name.IndexOf("chicken") >= 0)
        {
            soundName = Random.value > 0.5f ? "Farmer/chicken_1" : "Farmer/chicken_2";
        }
        if (soundName != string.Empty)
        {
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(soundName);
        }
        SingletonMonoBehaviour<AudioManager>.Instance.StopManageSE(handle);
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Farmer/poko_2");

        if (isStrange)
        {
            FindObjectOfType<TSFarmerShape>().GetComponent<SequencialObjectController>().PlaySequence("surpriseShort");
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Farmer/_NA/gegege");
        }
        GameObject soilPuff = Instantiate(soil_anim, defPos, Quaternion.identity);
        SequencialObjectController soc = soilPuff.GetComponent<SequencialObjectController>();

        if (curSoil != null)
        {
            SpriteActivator.SetActiveSprite(curSoil, false);
        }
        // The soil puff lives for exactly one pass of its first sequence: 12 frames at 24 fps
        // gives 0.5 seconds.
        Destroy(soilPuff, (float)soc.seqObjList[0].objList.Length / soc.seqObjList[0].fps);
    }

    public bool GetIsAppear()
    {
        return isAppear;
    }

    public int GetNowGrowTime()
    {
        return nowGrowTime;
    }
}
