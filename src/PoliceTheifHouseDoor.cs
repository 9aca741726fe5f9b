/*
 * Reacts to the first touch on a door during INVESTIGATION. The door plays its open sequence and
 * sound, and if it hides the thief, it also spawns the thief at the door and switches the game to
 * FIND.
 */
using UnityEngine;

public class PoliceTheifHouseDoor : TSBehaviour {

    PoliceMain main;
    PoliceTheifHouse house;

    SequencialObjectController soc;

    public bool isInTheif;

    private bool isChecked = false; // 1度目のタッチかどうか
    [SerializeField]
    private AudioClip openSE;

    void Start() {
        main  = FindObjectOfType<PoliceMain>(); 
        house = GetComponentInParent<PoliceTheifHouse>();

        soc = GetComponent<SequencialObjectController>();
    
    }
    void Update() {
    }

    protected override void OnTouchBegan(UnityEngine.EventSystems.PointerEventData eventData) {
        bool isStateInvestigation = (main.state == PoliceMain.SceneState.INVESTIGATION);
        // 1度目のタッチかどうか
        if (isStateInvestigation && !isChecked) {
            // The flag is never reset, so each door opens once; every round instantiates a new
            // house with new doors.
            isChecked = true;
            if (isInTheif) {
                // The thief must exist before FIND, because the CHASE entry and the adapt calls
                // use curTheif.
                main.SetUpTheif(house.theif, gameObject.transform.position, Quaternion.identity);
                main.ChangeState(PoliceMain.SceneState.FIND);
                soc.PlaySequence("open");
                
            } else {
                soc.PlaySequence("open");
            }
            AudioManager.Instance.PlaySE(openSE);
        }
    }
}
