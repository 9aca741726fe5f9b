/*
 * Spawns a random item at a random preset point with a chance that grows every frame. genRate
 * rises by 0.01 each Update, and an item appears when genRate beats Random.value, after which it
 * resets to -6. After a reset it takes 600 frames to get back to 0, and the chance then climbs;
 * fifty frames later it is about 0.5 per frame.
 */
using UnityEngine;

public class JanitorBirdGenerator : MonoBehaviour {

    JanitorStateManager sm;
    Transform moveTgt;

    public float genRate = 0f;
    

    public GameObject[] items;
    public Vector3[] genPoints;


    // Use this for initialization
    void Start () {
        sm = FindObjectOfType<JanitorStateManager>();
        moveTgt = sm.worldMoveTgt.transform;
    }

    // Update is called once per frame
    void Update()
    {
        GenerateItem();
    }

    public void GenerateItem()
    {

        if (genRate > UnityEngine.Random.value)
        {
            GameObject item = Instantiate(items[UnityEngine.Random.Range(0, items.Length)]);
            item.transform.position = genPoints[UnityEngine.Random.Range(0, genPoints.Length)];
            if (item.GetComponent<ParallaxMove>())
            {
                // Items that scroll get the manager's world move target.
                item.GetComponent<ParallaxMove>().moveTgt = moveTgt;
            }
            genRate = -6;

        }
        else
        {
            genRate += 0.01f;
        }
    }
}
