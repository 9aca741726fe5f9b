/*
 * Obstacle that slides left when moved and switches its visible object through
 * ActiveObjectSelector when hit or stomped.
 */
using UnityEngine;

public class DeliveryObstacle : MonoBehaviour, IDeliveryFailAnimation
{
    protected ActiveObjectSelector aos;
    private DeliveryMain main;

    [SerializeField]
    private float speedCoef = 1f;

    float _obstacleYPos;
    public float obstacleYpos
    {
        get
        {
            return _obstacleYPos;
        }
    }
    public bool isFoot
    {
        get;
        private set;
    }
    public bool isTargetFailAnimation
    {
        get;
        set;
    }

    // Use this for initialization
    void Start()
    {
        aos = GetComponent<ActiveObjectSelector>();
        main = FindObjectOfType<DeliveryMain>();
        isTargetFailAnimation = false;
    }

    // Update is called once per frame
    void Update()
    {

    }
    public void Move(float speed = 0)
    {
        // Moves speed × speedCoef units left per call; the default speed of 0 leaves it in place.
        transform.position += Vector3.left * speed * speedCoef;
    }
    public virtual void FailAnimation()
    {
        aos.SelectObjectByIndex(1);
    }
    public virtual void FootAnimation()
    {
        // isFoot lets DeliveryShape ignore later contacts with an obstacle that was already
        // stomped.
        isFoot = true;
        aos.SelectObjectByIndex(1);
    }
}
