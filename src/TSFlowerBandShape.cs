/*
 * A band member that never leaves the scene. It keeps the sequences already on its controller and
 * uses a base rate of 3 fps. When touched at its home position it speaks one of two voice lines,
 * and when picked up from anywhere but a stage it plays "act1" or "act2". Dismiss sends it home
 * instead of destroying it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TSFlowerBandShape : TSFlowerBand
{
    AudioHandle voiceHandle;

    override protected void StartExtra()
    {
        // Does not call the base version, so "normal" is not started here.
        baseFPS = 3;
    }

    override protected void AnimationSetting()
    {

    }

    override protected void OnTouchBegan(PointerEventData eventData)
    {
        bool wasOnStage = myStage != null;
        base.OnTouchBegan(eventData);

        // The voice plays only while the snap target is still the home position, that is, when it
        // has not been placed on a stage.
        if (tsps.tgtPos == (Vector2)defaultPosition)
        {
            string voiceName = Random.value > 0.5f ? "Florist/_NA/tanani" : "Florist/_NA/torikago";
            voiceHandle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(voiceName, voiceHandle);
        }
        if (!wasOnStage)
        {
            string actName = Random.value > 0.5f ? "act1" : "act2";
            soc.PlaySequence(actName);
        }
    }

    override public void Dismiss()
    {
        myStage = null;
        tsps.tgtPos = defaultPosition;
        ChangeSortOrder(100);
        soc.PlaySequence("normal");
        SingletonMonoBehaviour<AudioManager>.Instance.StopManageSE(handle);
    }
}
