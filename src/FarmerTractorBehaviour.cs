/*
 * Counts burdens loaded onto the tractor and shows a burden sequence at counts 2, 6 and 10.
 * ForceRunning starts the run animation and freezes the count until AnimStopped. BurdenReset
 * zeroes the count, clears the run trigger and hides the burden sequence.
 */
using UnityEngine;

public class FarmerTractorBehaviour : MonoBehaviour
{

    [SerializeField]
    SequencialObjectController burdenSOC;
    public int burdenCount;
    private bool isRunning;

    // Use this for initialization
    public void Start()
    {
        burdenCount = 0;
        isRunning = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (!isRunning)
        {
            // Checked every frame, so the sequence is requested again on each frame the count
            // stays at 2, 6 or 10.
            if (burdenCount == 2)
            {
                burdenSOC.PlaySequenceContinuity("01");
            }
            else if (burdenCount == 6)
            {
                burdenSOC.PlaySequenceContinuity("02");
            }
            else if (burdenCount == 10)
            {
                burdenSOC.PlaySequenceContinuity("03");
            }
        }
    }

    public void BurdenReset()
    {
        burdenCount = 0;
        GetComponent<Animator>().ResetTrigger("runTrigger");
        burdenSOC.DisableSequence();
    }

    public void AddBurden()
    {
        if (!isRunning)
        {
            burdenCount++;
        }
        // The burden shrinks on every call, even while running.
        burdenSOC.transform.localScale = Vector3.one * 0.9f;
    }

    public void ForceRunning()
    {
        GetComponent<Animator>().SetTrigger("runTrigger");
        isRunning = true;
    }

    public void AnimStopped()
    {
        isRunning = false;
    }

}
