/*
 * Shows a sprite that stays hidden until RacerStateManager calls LampReady on entering READY, then
 * LampStart when the race runs, and LampOff before the next race.
 */
using UnityEngine;

public class RacerLampBehaviour : MonoBehaviour {

    public Sprite startSprite;
    public Sprite readySprite;

    void Start()
    {
        GetComponent<Renderer>().enabled = false;
    }

	public void LampReady()
    {
        GetComponent<SpriteRenderer>().sprite = readySprite;
        GetComponent<Renderer>().enabled = true;
    }

    public void LampStart()
    {
        GetComponent<SpriteRenderer>().sprite = startSprite;
    }

    public void LampOff()
    {
        GetComponent<SpriteRenderer>().sprite = null;
    }
}
