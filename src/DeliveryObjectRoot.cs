/*
 * Scales and moves the object between its default size at the centre and a smaller size at
 * zoomOutPosition, using the EaserScale and EaserMove components found in Start; Reset snaps it
 * back to default scale at the world origin.
 */
using UnityEngine;
using System.Collections;

public class DeliveryObjectRoot : MonoBehaviour
{
    private const float HIT_ANIM_START_AMP = 1f;

    public const float ZOOM_IN_DURATION  = 0.5f;
    public const float ZOOM_OUT_DURATION = 0.5f;

    [SerializeField]
    private float zoomOutScale = 0.6f;
    [SerializeField]
    private Vector3 zoomOutPosition = new Vector3(0, -2.5f, 0);
    private Vector3 zoomInPosition = new Vector3(0, 0, 0);

    private DeliveryMain main;

    private EaserScale eScale;
    private EaserMove eMove;

    private Vector3 defScale;

    float _zoomOutDuration;

    // Use this for initialization
    void Start()
    {
        main = FindObjectOfType<DeliveryMain>();

        eScale = GetComponent<EaserScale>();
        eMove  = GetComponent<EaserMove>();
        defScale = transform.localScale;
    }

    // Update is called once per frame
    void Update()
    {

    }
    public void ZoomOut()
    {
        // The duration is set on both easers before each ease, since the same components serve
        // both directions.
        eScale.duration = ZOOM_IN_DURATION;
        eMove.duration  = ZOOM_IN_DURATION;
        eScale.EaseScale(defScale * zoomOutScale);
        eMove.EaseMove(zoomOutPosition);
    }
    public void ZoomIn()
    {
        eScale.duration = ZOOM_OUT_DURATION;
        eMove.duration = ZOOM_OUT_DURATION;
        eScale.EaseScale(defScale);

        // In the RESULT state the zoomed-in target is (2.5, 0, 0) instead of the origin.
        if (main.state == DeliveryMain.SceneState.RESULT)
        {
            eMove.EaseMove(new Vector3(2.5f, 0));
        }
        else
        {
            eMove.EaseMove(Vector3.zero);
        }
    }

    IEnumerator HitAnimCoroutine()
    {
        Vector3 beforeAnimPos = transform.position;

        float hitAnimElapsedSeconds = 0f;

        float amp = HIT_ANIM_START_AMP;
        float speed = 30;

        while (true)
        {
            // Amplitude shrinks by 10% each frame from 1, so the shake stops after about 44 frames
            // (0.9^44 ≈ 0.0098); x swings around zoomOutPosition.x rather than the starting x, and
            // the starting position is restored at the end.
            amp = amp * 0.9f;
            transform.position = new Vector3(amp * Mathf.Cos(hitAnimElapsedSeconds * speed) + zoomOutPosition.x, beforeAnimPos.y, beforeAnimPos.z);
            
            if (Mathf.Abs(amp) <= 0.01f)
            {
                transform.position = beforeAnimPos;
                break;
            }

            hitAnimElapsedSeconds += Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }
    public void Reset()
    {
        transform.localScale = defScale;
        transform.position   = Vector3.zero;
    }
}
