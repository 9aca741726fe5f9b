/*
 * Sinks a big vegetable into the ground according to the grow stage of the TSFarmerVegi on the
 * same object, and shows a matching soil sprite under it. It also shakes the camera through the
 * camera's PosWiggler while the player pulls it. Start caches the components, spawns the soil
 * object and sets its sorting order by floor. Until the vegetable has appeared, Update lowers the
 * object and shows one soil child per stage; after that it destroys the soil. The touch handlers
 * act only on touches that begin at or above the object. Dragging upward raises the wiggle
 * amplitude, and once the vegetable appears, a sound, a fading shake and the farmer's "surprise"
 * sequence start once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class TSFarmerBigVegi : TSBehaviour
{
    TSFarmerVegi vegi = null;
    PosWiggler cameraPw = null;
    Vector3 initialDif;
    bool isStopWiggleCoroutine = false;
    bool isButton = false;
    [SerializeField]
    private GameObject bigSoil = null;
    [SerializeField]
    private GameObject groundParent = null;

    Vector3 defPos;

    void Start()
    {
        defPos = transform.position;
        vegi = GetComponent<TSFarmerVegi>();
        cameraPw = FindObjectOfType<Camera>().GetComponent<PosWiggler>();
        // The field is overwritten with the spawned instance, so from here on bigSoil means the
        // object in the scene and no longer the prefab.
        bigSoil = Instantiate(bigSoil, transform.position, transform.rotation);

        // Floors 0, 1 and 2 give sorting orders 18, 38 and 58; any other floor keeps the orders
        // set in the prefab.
        if (vegi.posFloor == 0)
        {
            foreach (Transform soilStage in bigSoil.transform)
            {
                soilStage.GetComponent<Renderer>().sortingOrder = 18;
            }
        }
        if (vegi.posFloor == 1)
        {
            foreach (Transform soilStage in bigSoil.transform)
            {
                soilStage.GetComponent<Renderer>().sortingOrder = 38;
            }
        }
        if (vegi.posFloor == 2)
        {
            foreach (Transform soilStage in bigSoil.transform)
            {
                soilStage.GetComponent<Renderer>().sortingOrder = 58;
            }
        }
    }

    void Update()
    {
        if (!vegi.GetIsAppear())
        {

            // The depth shrinks as the vegetable grows: stage 1 sits (5 - 1) / 2 = 2 units below
            // its start, stage 3 sits 1 unit below, and stage 5 sits at the start position.
            transform.position = defPos + Vector3.down * (5 - vegi.GetNowGrowTime()) / 2.0f;
            if (vegi.GetNowGrowTime() < 5)
            {
                foreach (Transform soilStage in bigSoil.transform)
                {
                    // Only the child named "0" plus the stage number stays visible, so stage 3
                    // shows the child "03" and hides all the others.
                    if (soilStage.name == "0" + vegi.GetNowGrowTime())
                    {
                        soilStage.GetComponent<Renderer>().enabled = true;
                    }
                    else
                    {
                        soilStage.GetComponent<Renderer>().enabled = false;
                    }
                }
            }
            else
            {
                // From stage 5 on, the soil stays on its last sprite, "04".
                foreach (Transform soilStage in bigSoil.transform)
                {
                    if (soilStage.name == "04")
                    {
                        soilStage.GetComponent<Renderer>().enabled = true;
                    }
                    else
                    {
                        soilStage.GetComponent<Renderer>().enabled = false;
                    }
                }
            }
        }
        else
        {
            Destroy(bigSoil);
        }
    }

    override protected void OnTouchBegan(PointerEventData eventData)
    {
        // A touch below the pivot marks the gesture as not ours, and the move and end handlers
        // then return at once.
        if (transform.position.y > eventData.GetWorldPosition().y)
        {
            isButton = false;
            return;
        }
        isButton = true;
        // The wiggle starts with zero amplitude, so the camera stays still until OnTouchMove
        // scales it up.
        cameraPw.amp = Vector2.zero;
        cameraPw.StartWiggle();
        base.OnTouchBegan(eventData);
        initialDif = (eventData.GetWorldPosition() - transform.position);
    }

    override protected void OnTouchMove(PointerEventData eventData)
    {
        if (!isButton)
        {
            return;
        }
        if (!vegi.GetIsAppear())
        {
            Vector2 dif = eventData.GetWorldPosition() - transform.position;
            if (dif.y - initialDif.y > 0)
            {
                // The shake grows with the upward stretch. With initialDif.y = 1 and dif.y = 1.5,
                // the amplitude is 0.1 * (1.5 - 1) = 0.05 on both axes.
                cameraPw.amp = 0.1f * ((dif.y / Mathf.Abs(initialDif.y)) - 1) * Vector2.one;
            }
            else
            {
                cameraPw.amp = Vector2.zero;
            }
        }
        else
        {
            // isStopWiggleCoroutine is never reset, so the sound, the fade-out and the surprise
            // sequence happen once per object.
            if (!isStopWiggleCoroutine)
            {
                isStopWiggleCoroutine = true;
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Farmer/nukeru");
                StartCoroutine("StopWiggleCoroutine");
                FindObjectOfType<TSFarmerShape>().GetComponent<SequencialObjectController>().PlaySequence("surprise");
            }
        }
    }

    override protected void OnTouchEnd(PointerEventData eventData)
    {
        if (!isButton)
        {
            return;
        }
        if (!vegi.GetIsAppear())
        {
            cameraPw.StopWiggle();
        }
        else
        {
            // Stopping the shake is delayed to 90% of the EaserMoveParabola duration, so it ends
            // just before that motion finishes.
            Invoke("StopWiggle", GetComponent<EaserMoveParabola>().duration * 0.9f);
        }
    }

    public void StopWiggle()
    {
        cameraPw.StopWiggle();
    }

    /// <summary>
    /// The amplitude jumps to 1 and drops by 0.1 each frame, so the shake fades over roughly ten
    /// frames and then stops.
    /// </summary>
    IEnumerator StopWiggleCoroutine()
    {
        cameraPw.amp = Vector2.one;
        while (cameraPw.amp.y > 0)
        {
            cameraPw.amp -= 0.1f * Vector2.one;
            yield return new WaitForEndOfFrame();
        }
        cameraPw.StopWiggle();
    }
}
