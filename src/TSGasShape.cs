/*
 * Attendant figure that speaks a voice line and plays a matching sprite sequence chosen from the
 * manager's state, whether the manager calls PlayShape or the player taps it.
 */
using UnityEngine;

public class TSGasShape : TSBehaviour {

    SequencialObjectController soc;

    private GasStateManager sm;

    AudioHandle handle;


    // Use this for initialization
    void Start () {
        
        sm = FindObjectOfType<GasStateManager>();
        soc = GetComponent<SequencialObjectController>();

    }
	
	// Update is called once per frame
	void Update () {
	
	}

    protected override void OnTouchBegan(UnityEngine.EventSystems.PointerEventData eventData)
    {
        PlayShape();
    }

    public void PlayShape()
    {
        string se = string.Empty;
        string spriteName = string.Empty;
        // Checked in priority order: in RESULT or CHANGE the line is thanks or dismay depending on
        // isCorrect. Otherwise a surprise customer gets the startled line, then SELECT and SETTING
        // get their own lines. Any other state, such as REFILL, leaves se empty, and nothing is
        // played.
        if (sm.state == GasStateManager.SceneState.RESULT||sm.state == GasStateManager.SceneState.CHANGE)
        {
            if (sm.isCorrect)
            {
                se = "GasStation/_NA/arigato";
                spriteName = "greet";
            }
            else
            {
                se = (UnityEngine.Random.value > 0.5f) ? "GasStation/_NA/gege" : "GasStation/_NA/hih";
                spriteName = "surprise2";
            }
        }
        else if (sm.isSuprise)
        {
            se = (UnityEngine.Random.value > 0.5f) ? "GasStation/_NA/awawa" : "GasStation/_NA/hih";
            spriteName = "surprise1";
        }
        else if (sm.state == GasStateManager.SceneState.SELECT)
        {
            se = "GasStation/_NA/onaji";
            spriteName = "greet";
        }
        else if (sm.state == GasStateManager.SceneState.SETTING)
        {
            se = "GasStation/_NA/irasshaimase";
            spriteName = "welcome";
        }

        if (se == string.Empty)
        {
            return;
        }
        Voice(se);

        ChangeSprite(spriteName);
    }

    public void Voice(string path)
    {
        // The handle from the previous call is passed back in, and the new one is kept for the
        // next call.
        handle = AudioManager.Instance.PlayManageSE(path,handle);
    }

    public void ChangeSprite(string objName)
    {

        soc.PlaySequence(objName);
    }
}
