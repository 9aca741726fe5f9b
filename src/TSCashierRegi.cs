/*
 * Handles taps on the register. Each tap adds 50 to voltage, and Update drains it by 1 per frame.
 * Three taps within about 50 frames push it over 100, which fires the tray "crash" trigger and
 * blocks taps until voltage drains to zero. OnFinish opens the tray and plays "recOut" when a sale
 * completes.
 */
using UnityEngine;

public class TSCashierRegi : TSBehaviour
{
    CashierStateManager sm;
    [SerializeField]
    Animator trayAnim;
    SequencialObjectController recSOC;
    AudioHandle handle;
    [SerializeField]
    AudioClip typeClip;

    int voltage;
    bool crashed;

    // Use this for initialization
    void Start()
    {
        sm = FindObjectOfType<CashierStateManager>();
        recSOC = GetComponent<SequencialObjectController>();
    }

    // Update is called once per frame
    void Update()
    {
        // crashed is only cleared once voltage reaches 0. A crash at 130 therefore blocks taps for
        // 130 frames.
        if (voltage > 0)
        {
            voltage--;
        }
        else
        {
            crashed = false;
        }
    }

    protected override void OnTouchBegan(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (!crashed)
        {
            voltage += 50;
            sm.shape.OnTyping();

            handle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(typeClip, handle);

            // Example: a tap gives 50, ten frames later 40, another tap gives 90, ten frames later
            // 80, and a third tap gives 130, which crashes.
            if (voltage > 100)
            {
                trayAnim.SetTrigger("crash");
                SingletonMonoBehaviour<AudioManager>.Instance.StopManageSE(handle);
                SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Cashier/register_open", false);

                sm.shape.OnTraySurprised();

                crashed = true;
            }
        }
    }

    public void OnFinish()
    {
        trayAnim.SetTrigger("open");
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Cashier/register_open", false);
        recSOC.PlaySequence("recOut");
    }
}
