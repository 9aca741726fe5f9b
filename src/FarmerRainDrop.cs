/*
 * A rain drop that falls faster than gravity alone until it lands. It can land by touching a
 * vegetable whose floor matches its landFloor, or by passing that floor's ground line. On landing
 * it hides its sprite, freezes its body, plays its splash particles and destroys itself after the
 * particles' start lifetime. It is also destroyed once it sits too far above its emitter cloud.
 */
using UnityEngine;

public class FarmerRainDrop : MonoBehaviour
{
    private int updateCount = 0;
    private bool isLanded = false;
    private ParticleSystem ps;
    private Rigidbody2D body;

    public bool rotateDirection;
    public string emitterName;
    [SerializeField] private float dropAcceleration = 50;
    public int landFloor;

    private SpriteRenderer spr;
    private GameObject cloud;
    private SpriteRenderer cloudSpr;

    // Use this for initialization
    void Start()
    {
        isLanded = false;
        ps = gameObject.GetComponent<ParticleSystem>();
        body = gameObject.GetComponent<Rigidbody2D>();
        spr = gameObject.GetComponent<SpriteRenderer>();
        // emitterName must be set before Start runs; FarmerRainEmitter assigns it right after
        // Instantiate.
        cloud = GameObject.Find(emitterName);
        cloudSpr = cloud.GetComponent<SpriteRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // Destroys the drop once it is more than half the cloud's height above the cloud's centre.
        if(cloud.transform.position.y < transform.position.y - cloudSpr.bounds.size.y / 2)
        {
            Destroy(gameObject);
        }
        // A drop with no ParticleSystem neither accelerates nor lands here.
        if (ps != null && !isLanded)
        {
            if (landedGroundFlag())
            {
                ps.Play();
                spr.enabled = false;
                body.velocity = Vector2.zero;
                body.gravityScale = 0;
                isLanded = true;
                Destroy(gameObject, ps.startLifetime);
            }
            else
            {
                // The extra downward force is added once per frame, on top of the body's gravity.
                body.AddForce(new Vector2(0, -dropAcceleration));
            }
        }
        if(isLanded)
        {
            return;
        }
    }
    void OnTriggerEnter2D(Collider2D col)
    {
        // The drop passes through its own emitter cloud, matched by name.
        if (col.gameObject.name == emitterName)
        {
            return;
        }

        if (ps != null && !isLanded)
        {
            TSFarmerVegi vegiBehaviour = col.gameObject.GetComponent<TSFarmerVegi>();
            // Only a vegetable on the drop's target floor stops it; vegetables on other floors are
            // passed through.
            if (vegiBehaviour && landedCountFlag(vegiBehaviour.posFloor))
            {
                ps.Play();
                gameObject.GetComponent<SpriteRenderer>().enabled = false;
                body.velocity = Vector2.zero;
                body.gravityScale = 0;
                isLanded = true;
                vegiBehaviour.RainLanded();
                Destroy(gameObject, ps.startLifetime);
            }
        }
    }

    /// <summary>
    /// True only when posFloor equals landFloor and both are 0, 1 or 2: 1 and 1 give true, 3 and 3
    /// give false.
    /// </summary>
    bool landedCountFlag(int posFloor)
    {
        bool isLanded = false;
        if (posFloor == 0 && landFloor == 0)
        {
            isLanded = true;
        }
        if (posFloor == 1 && landFloor == 1)
        {
            isLanded = true;
        }
        if (posFloor == 2 && landFloor == 2)
        {
            isLanded = true;
        }
        return isLanded;
    }

    bool landedGroundFlag()
    {
        bool isLanded = false;
        float landedYpos = gameObject.transform.position.y;
        // Each floor has its own ground line. With landFloor 1, a drop at y = -3.0 is below -2.9
        // and lands. A landFloor outside 0–2 never lands here.
        if (landedYpos < -0.9 && landFloor == 0)
        {
            isLanded = true;
        }
        if (landedYpos < -2.9 && landFloor == 1)
        {
            isLanded = true;
        }
        if (landedYpos < -4.9 && landFloor == 2)
        {
            isLanded = true;
        }
        return isLanded;
    }
}
