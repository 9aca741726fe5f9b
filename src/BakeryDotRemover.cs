using UnityEngine;

/// <summary>
/// Hides each guide dot it touches and plays a numbered sound, so each dot in a row gets the next
/// clip in order.
/// </summary>
public class BakeryDotRemover : MonoBehaviour {

    int soundCount = 0;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnTriggerEnter2D(Collider2D col) {
        if (col.GetComponent<BakeryGuideDot>()) {
            col.GetComponent<BakeryGuideDot>().Inactivate();
            soundCount++;
            // Clip names run Bakery/dot/1, 2, 3 and on; the count keeps growing until
            // ResetSoundCount, so there must be a clip for every number reached.
            AudioManager.Instance.PlaySE("Bakery/dot/" + soundCount);
        }

    }

    public void ResetSoundCount() {
        soundCount = 0;
    }
}
