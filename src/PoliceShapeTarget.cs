/*
 * Marks the point the shape follows. In CHASE it drifts by curRunVel each frame while its X stays
 * between MIN_SHAPE_XPOS and MAX_SHAPE_XPOS, and each tap pushes it by curTapVel.
 */
using UnityEngine;

public class PoliceShapeTarget : MonoBehaviour {

    PoliceMain main;

    [SerializeField]
    private Vector3 runVelBase = new Vector3(-0.02f, 0, 0);
    [SerializeField]
    private Vector3 tapVelBase = new Vector3(2, 0, 0);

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
        if (main.state == PoliceMain.SceneState.CHASE && IsInArea()) {
            DefaultMove();
        }
	}

    private void DefaultMove() {
        transform.position += curRunVel;
    }

    private bool IsInArea() {
        // Once the drift carries X outside −6 to −2.5, the drift stops until a tap brings the
        // target back inside that range.
        return (transform.position.x >= PoliceMain.MIN_SHAPE_XPOS && transform.position.x <= PoliceMain.MAX_SHAPE_XPOS);
    }

    public void TapMove() {
        transform.position += curTapVel;
        // The clamp keeps X at or below −2.5 however many taps arrive.
        if (transform.position.x > PoliceMain.MAX_SHAPE_XPOS) { // 押しすぎ防止
            transform.position = new Vector3(PoliceMain.MAX_SHAPE_XPOS, transform.position.y, transform.position.z);
        }
    }

    public void Setup(int difficulty) {
        // The result is rebuilt from the base each time, so repeated calls do not accumulate.
        curRunVel = runVelBase + (Vector3.right * (difficulty * diffcultyRate));
    }
}
