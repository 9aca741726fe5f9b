/*
 * While isEmitting is on, spawns FarmerRainDrop objects at random points in a rectangle around the
 * emitter. Each drop gets a scale, the emitter's name and a target floor chosen from the emitter's
 * height. Turning emission off resets the timer.
 */
using UnityEngine;

public class FarmerRainEmitter : MonoBehaviour
{
    public GameObject particleObj;
    public Vector3 particleScale;
    public float emitRate;
    public Vector2 emitRect;
    public bool isEmitting;

    private float elapsedSeconds;

    void Start()
    {
        elapsedSeconds = 0;
    }

    void Update()
    {
        if (!isEmitting)
        {
            elapsedSeconds = 0;
            return;
        }

        elapsedSeconds += Time.deltaTime;
        // At most one drop per frame, and the timer resets to 0 rather than subtracting, so the
        // real rate can fall below emitRate. An emitRate of 10 means waiting more than 0.1 s; an
        // emitRate of 0 makes the interval infinite.
        if (elapsedSeconds > 1 / emitRate)
        {
            // Random point inside emitRect, centred on the emitter and expressed in its local
            // space.
            Vector3 pos = new Vector3((Random.value - 0.5f) * emitRect.x, (Random.value - 0.5f) * emitRect.y, 0);
            GameObject particle = Instantiate(particleObj, transform.TransformPoint(pos), Quaternion.identity);
            ParticleSystemRenderer psr = particle.GetComponent<ParticleSystemRenderer>();
            SpriteRenderer spr = particle.GetComponent<SpriteRenderer>();
            particle.transform.localScale = particleScale;
            particle.GetComponent<FarmerRainDrop>().emitterName = gameObject.name;
            // A cloud below 0.4 never rains on the upper row; Random.Range with ints excludes the
            // upper bound, giving 1 or 2.
            if (transform.position.y < -1.6)
            {
                particle.GetComponent<FarmerRainDrop>().landFloor = 2;
            }
            else if(transform.position.y < 0.4)
            {
                particle.GetComponent<FarmerRainDrop>().landFloor = Random.Range(1, 3);
            }
            else
            {
                particle.GetComponent<FarmerRainDrop>().landFloor = Random.Range(0, 3);
            }
            // The splash renderer copies the drop sprite's sorting so both draw on the same layer
            // and order.
            psr.sortingLayerName = spr.sortingLayerName;
            psr.sortingOrder = spr.sortingOrder;
            elapsedSeconds = 0;
        }
    }

    public void EmitterActivate(bool active)
    {
        isEmitting = active;
    }
}
