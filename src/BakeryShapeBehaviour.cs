/*
 * Plays a facial-expression sequence and a narration clip that depend on the bakery scene state.
 * Reaction reads the state manager's state and surprise flag to pick both names, using
 * Random.value to choose between two options. It plays the sequence on the
 * SequencialObjectController fetched in Start, and plays the narration only when visualOnly is
 * false.
 */
using UnityEngine;

public class BakeryShapeBehaviour : MonoBehaviour {

    BakeryStateManager sm;

    SequencialObjectController soc;

    // Use this for initialization
    void Start() {
        sm = FindObjectOfType<BakeryStateManager>();

        soc = GetComponent<SequencialObjectController>();

    }

    // Update is called once per frame
    void Update() { }

    // state0だけVisualやりたい、音声はマネージャーがやるのでvisualOnlyをtrueにする
    public void Reaction(bool visualOnly) {
        string sequenceExp = string.Empty;
        string naName = string.Empty;
        
        if (sm.state == BakeryStateManager.SceneState.MAKE) { // 必ずhandleで再生
            sequenceExp = "smile2";
            naName = (Random.value > 0.5f) ? "Bakery/_NA/tensenwonazotte" : "Bakery/_NA/donna";
        } else if (sm.state == BakeryStateManager.SceneState.PLAY) { // サプライズでなかったら正反応、サプライズだったら下か驚き（どっちかランダム）
            if (sm.isSuprise) {
                if (Random.value > 0.5f) {
                    sequenceExp = "surprise";
                    naName = "Bakery/_NA/hennnano";
                } else {
                    sequenceExp = "dislike";
                    naName = "Bakery/_NA/nandakorya";
                } 
            } else {
                sequenceExp = "smile1";
                naName = (Random.value > 0.5f) ? "Bakery/_NA/dekita" : "Bakery/_NA/oisiipan";
            }
        }

        // Both names stay empty when the state is neither MAKE nor PLAY, so in that case neither
        // the sequence nor the narration plays.
        if (sequenceExp != string.Empty) {
            soc.PlaySequence(sequenceExp);
        }

        if (!visualOnly && naName != string.Empty) {
            AudioManager.Instance.PlayManageSE(naName);
        }

    }
}
