/*
 * Places one part in a row that scrolls sideways and wraps like a carousel. SetUp stores the
 * part's offset from the row's drag target and a wrap length. Update follows the target with that
 * offset, and GetSnapTgt applies the same wrap to where the part will rest.
 */
using UnityEngine;

public class PainterParts : MonoBehaviour
{

    [SerializeField]
    private Transform moveTgt;

    private float initX;
    private float minX;
    private float maxX;

    private float loopDistance;

    public bool isSelected;

    [SerializeField]
    private int _partID;

    public int partID
    {
        get
        {
            return _partID;
        }
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        transform.localPosition = Vector3.right * initX + moveTgt.localPosition;

        // Shifts by whole loop lengths into [-length/2, length/2]; with a length of 30, x = 20
        // becomes -10.
        while (transform.localPosition.x < minX)
            transform.localPosition += Vector3.right * loopDistance;
        while (transform.localPosition.x > maxX)
            transform.localPosition -= Vector3.right * loopDistance;
    }

    public void SetUp(float dis)
    {
        // Measured from the snap target, so GetSnapTgt returns the part's laid-out x while the row
        // rests there.
        initX = transform.localPosition.x - moveTgt.GetComponent<TSPositionSnapLocal>().GetTgtPosition().x;
        loopDistance = dis;


        minX = -dis * 0.5f;
        maxX = dis * 0.5f;
    }

    public float GetSnapTgt()
    {
        float tgt = moveTgt.GetComponent<TSPositionSnapLocal>().GetTgtPosition().x + initX;

        while (tgt < minX)
            tgt += loopDistance;
        while (tgt > maxX)
            tgt -= loopDistance;

        return tgt;
    }

}
