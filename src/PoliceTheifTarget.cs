/*
 * Marks the point the thief follows. In CHASE it moves by curRunVel each frame until its X passes
 * MAX_THIEF_DISTANCE (15). Taps push it by curTapVel without a clamp.
 */
using UnityEngine;

public class PoliceTheifTarget : MonoBehaviour {

    PoliceMain main;

    [SerializeField]
    private Vector3 runVelBase;
    [SerializeField]
    private Vector3 tapVelBase;

    public Vector3 curRunVel;
    public Vector3 curTapVel;

    [SerializeField]
    private float diffcultyRate; // 難易度の増える係数

	void Start () {
        main = FindObjectOfType<PoliceMain>();
        curRunVel = runVelBase;
        curTapVel = tapVelBase;
	}
	
	void Update () {
        if (main.state == PoliceMain.SceneState.CHASE && !IsOverDistance()) {
            DefaultMove();
        }
	}

    private void DefaultMove() {
        transform.position += curRunVel;
    }

    private bool IsOverDistance() {
        return (transform.position.x > PoliceMain.MAX_THIEF_DISTANCE);
    }

    public void TapMove() {
        transform.position += curTapVel;
    }

    public void Setup(int difficulty) {
        // PoliceMain calls this at each BEGIN. For example, difficulty 2 with a rate of 0.01 adds
        // 0.02 to X per frame, always computed from the base.
        curRunVel = runVelBase + (Vector3.right * (difficulty * diffcultyRate));
    }
}
