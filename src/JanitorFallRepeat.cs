using UnityEngine;

public class JanitorFallRepeat : MonoBehaviour {

    Vector3 defPos;

    [SerializeField]
    float fallHeight;

    // Use this for initialization
    void Start () {
        defPos = transform.position;
    }
	
	// Update is called once per frame
	void Update () {

        // Anything that falls below fallHeight is put back 10 units above its start, with no spin.
        if (transform.position.y < fallHeight)
        {
            transform.position = defPos + Vector3.up * 10f;
            GetComponent<Rigidbody2D>().angularVelocity = 0f;
            transform.rotation = Quaternion.identity;

        }
    }
}
