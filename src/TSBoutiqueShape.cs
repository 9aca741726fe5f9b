/*
 * Handles touches on the shop clerk figure. Each touch plays a voice line and a sprite sequence
 * chosen from the scene state and the current customer. Voice and ChangeSprite are also called
 * from BoutiqueStateManager.
 */
using UnityEngine;

public class TSBoutiqueShape : TSBehaviour
{
    BoutiqueStateManager sm;
    SequencialObjectController soc;
    AudioHandle handle;

    private void Start()
    {
        sm = FindObjectOfType<BoutiqueStateManager>();
        soc = GetComponent<SequencialObjectController>();
    }

    protected override void OnTouchBegan(UnityEngine.EventSystems.PointerEventData eventData)
    {
        string voicePath = string.Empty;
        string shapePath = string.Empty;

        // FITTING takes priority. Otherwise, a missing customer or one who has worn items gets
        // praise, and a customer without items gets a hint line.
        if (sm.state == BoutiqueStateManager.SceneState.FITTING)
        {
            voicePath = "Boutique/_NA/wakuwaku";
            shapePath = "curtain";
        }
        else if ((!sm.curCustomer) || sm.curCustomer.hasWeared)
        {
            voicePath = Random.value > 0.5f ? "Boutique/_NA/oniaidesuyo" : "Boutique/_NA/sutekidesu";
            shapePath = "glad";
        }
        else
        {
            voicePath = Random.value > 0.5f ? "Boutique/_NA/himo_wo_hipparuto" : "Boutique/_NA/yohuku_wo_nakani";
            shapePath = "greet";
        }

        if (voicePath != string.Empty)
        {
            Voice(voicePath);
        }

        if (shapePath != string.Empty)
        {
            ChangeSprite(shapePath);
        }
    }

    public void Voice(string path)
    {
        // The returned handle is kept and passed to the next call, so each voice goes through the
        // same managed handle.
        handle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(path, handle, null, false);
    }

    public void ChangeSprite(string objName)
    {
        soc.PlaySequence(objName);
    }
}
