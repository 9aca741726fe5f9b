/*
 * Plays a farmer voice line when the farmer is touched. The line is picked from the name of the
 * sequence that the farmer's SequencialObjectController is playing, with a 50/50 choice between
 * two lines for the normal, process and finish states.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TSFarmerShape : TSBehaviour
{
    private SequencialObjectController soc;
    AudioHandle handle;

    void Start()
    {
        soc = GetComponent<SequencialObjectController>();
    }

    override protected void OnTouchBegan(PointerEventData eventData)
    {
        string soundName = string.Empty;

        switch (soc.seqObjName)
        {
            case "normal":
            case "process1":
            case "process2":
            case "process3":
                soundName = Random.value > 0.5f ? "Farmer/_NA/sodatete" : "Farmer/_NA/touch";
                break;
            case "surprise":
                soundName = "Farmer/_NA/oh";
                break;
            case "finish":
                soundName = Random.value > 0.5f ? "Farmer/_NA/dekita" : "Farmer/_NA/yatta";
                break;
            default:
                break;
        }

        // The previous handle is passed in and the returned one is kept, so each new voice goes
        // through the same managed handle.
        handle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(soundName, handle);
    }
}
