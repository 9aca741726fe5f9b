/*
 * A cashier item that stays inert until Appear is called. After that it hovers near its start x
 * while untouched and is pushed right once it is leaving. Appear starts a managed sound that the
 * first touch stops. Going off screen hides the renderer and resets its flags and sorting so it
 * can appear again.
 */
using UnityEngine;

public class CashierRobot : TSCashierItem
{
    public bool isAppear;
    float defX;
    [SerializeField]
    AudioClip robotSound;
    AudioHandle handle;

    protected override void Start()
    {
        base.Start();

        defX = transform.position.x;
    }

    protected override void AutoMove()
    {
        if (isAppear == false)
        {
            return;
        }

        if (!isGrabbed && !hasTouched)
        {
            // Each frame an upward force of 200 is applied while MovePosition pins x to defX plus
            // or minus 0.1, which makes it hover and jitter.
            GetComponent<Rigidbody2D>().AddForce(Vector2.up * 200f);
            GetComponent<Rigidbody2D>().MovePosition(new Vector2(defX + Random.Range(-0.1f, 0.1f), transform.position.y));
        }
        else if (isLeaving)
        {
            // AutoMove only runs when the item is not grabbed, so this right impulse applies after
            // a scanned item is released.
            GetComponent<Rigidbody2D>().AddForce(Vector2.right * 10f, ForceMode2D.Impulse);
        }
    }

    protected override void OnTouchBegan(UnityEngine.EventSystems.PointerEventData eventData)
    {
        // The base OnTouchBegan is not called. Its sorting and hasTouched steps are repeated here,
        // along with a layer change and stopping the robot's sound.
        GetComponent<Renderer>().sortingLayerName = "Foreground";
        GetComponent<Renderer>().sortingOrder = defOrder + 100;
        hasTouched = true;
        SingletonMonoBehaviour<AudioManager>.Instance.StopManageSE(handle);
    }

    protected override void OnTriggerEnter2D(Collider2D col)
    {
        base.OnTriggerEnter2D(col);
        Debug.Log("col:" + col.name);
    }

    public void Appear()
    {
        isAppear = true;
        handle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(robotSound, handle);
    }

    void OnBecameInvisible()
    {
        GetComponent<Renderer>().enabled = false;
        // Clearing isAppear stops AutoMove, leaving the robot inert until Appear is called again.
        hasTouched = isAppear = isLeaving = false;
        GetComponent<Renderer>().sortingLayerName = "Middle";
        GetComponent<Renderer>().sortingOrder = defOrder;
    }
}
