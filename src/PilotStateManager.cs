/*
 * Drives a piloting scene each frame: device tilt and a handle's rotation set a target, a damped
 * spring moves dirCenter toward it, and dirCenter sets the environment's target rotation and
 * raises or lowers planeHeight between two marker heights. Update also eases dirSpeed toward the
 * target that SpeedChange sets, and spends it as distance that spawns buildings through
 * MakeBuilds. While isUncontroll is set, Update only shakes the scene. OnBtnPushed charges a
 * counter that Update drains; going over 100 enters a third-person mode that LeaveTPSMode ends.
 */
using UnityEngine;

public class PilotStateManager : MonoBehaviour {

	public Vector3 defaultCenter = new Vector3(0,2,0);
	public Vector3 dirCenter;
	private Vector3 centerSpeed;
	private Vector3 centerTgt;


	private float maxSpeed = 30f;
	private float minSpeed = 3f;
	public float dirSpeed;
	private float speedTgt;

	private float inputFactor = 12f;
	private float accFactor = 0.01f;
	private float dampFactor = 0.95f;
	private float maxmumDirMag = 15f;
	private bool isHiSpeed;

	public Transform centerDummy;

	private float planeHeightCal;
	public float planeHeight;
	private float maxPlaneHeight;
	private float minPlaneHeight;
    private float spacePlaneHeight;

	[SerializeField]
	private Transform tgtMaxHeight;

	[SerializeField]
	private Transform tgtMinHeight;

    [SerializeField]
    private Transform tgtSpaceHeight;

	private float curTime;

	public Transform cockpit;
	private Vector3 cockDefPos;

	public Transform handle;

	[HideInInspector]
	public bool isUncontroll;

	[SerializeField]
	private SequencialObjectController shapeSOC;

	public Transform env;
	[SerializeField]
	private GameObject baseBuild;

	[SerializeField]
	private GameObject[] buildsArray;
	private int buildsIndex;

	[SerializeField]
	private float buildsInterval;
	private float buildsIntervalTemp;
	private int buildOrder = -1;

	[HideInInspector]
	public bool isInSpace;


	private int btnVoltage;
	[SerializeField]
	private GameObject plane;

	private bool isTPSMode;

    private AudioHandle hispeedHandle;

    void Start () 
	{
		centerTgt = dirCenter
			= defaultCenter;

		centerSpeed = Vector3.zero;
		dirSpeed = 1f;
		speedTgt = 3f;

		planeHeight = planeHeightCal = 0;
		maxPlaneHeight = tgtMaxHeight.position.y;
		minPlaneHeight = tgtMinHeight.position.y;
        spacePlaneHeight = tgtSpaceHeight.position.y;

		cockDefPos = cockpit.position;

		isUncontroll = false;
        isInSpace = false;

        SingletonMonoBehaviour<AudioManager>.Instance.PlayBGM("BGM_work",false);
        SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE("Pilot/room_noise",null,AudioPlayOption.Loop,false);

        MakeBuilds();
	}
	
	void Update () 
	{
        if( isUncontroll )
        {
            Uncontrolled();
            return;
        }

        Debug.Log("acc:" + Input.acceleration);
        Vector3 acc = Input.acceleration;

        float tiltY = 0f;

        // Tilt is reduced to -1, 0 or +1: the sign of acc.z picks up or down, except that a
        // negative z with acc.y at or below -0.5 counts as level.
        if (acc.y > -0.5f && acc.z < 0f)
        {
            tiltY = -1f;
        }
        else if (acc.z > 0f)
        {
            tiltY = 1f;
        }

        centerTgt = new Vector3(acc.x, tiltY, 0f) * inputFactor;

        // add handle 

        float handleRot = handle.rotation.z;
        centerTgt += Vector3.left * handleRot * 2f * inputFactor;

        centerTgt += defaultCenter;

        // Damped spring: each frame the velocity gains 1% of the remaining distance and keeps 95%
        // of itself. Example: dirCenter (0,2,0), target (0,14,0) and zero speed give a velocity of
        // (0,0.114,0) after the first frame.
        centerSpeed += (centerTgt - dirCenter) * accFactor;
        centerSpeed *= dampFactor;

        dirCenter += centerSpeed;

        if (dirCenter.magnitude > maxmumDirMag)
        {
            dirCenter = dirCenter.normalized * maxmumDirMag;
        }
        else if (dirCenter.magnitude < 0.01f)
        {
            dirCenter = Vector3.zero;
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            SpeedChange(true);
        }
        else if (Input.GetKeyUp(KeyCode.Space))
        {
            SpeedChange(false);
        }

        // Speed falls fast and rises slowly, never passing speedTgt: it drops 1 per frame and
        // climbs 0.1 per frame. Going from 3 to 30 takes 270 frames, and from 30 to 3 takes 27.
        if (dirSpeed > speedTgt)
        {
            dirSpeed = Mathf.Max(dirSpeed - 1f, speedTgt);
        }
        else if (dirSpeed < speedTgt)
        {
            dirSpeed = Mathf.Min(dirSpeed + 0.1f, speedTgt);
        }

        // Height Cal
        planeHeightCal += (dirCenter - defaultCenter).y * 0.02f;
        // The vertical offset of dirCenter from defaultCenter was just added at 0.02 per unit, so
        // an offset of 10 climbs 0.2 per frame; these clamps keep the raw value within the marker
        // heights.
        if (planeHeightCal > maxPlaneHeight)
        {
            planeHeightCal = maxPlaneHeight;
        }

        if (planeHeightCal < minPlaneHeight)
        {
            planeHeightCal = minPlaneHeight;
        }

        planeHeight = Easer.Ease2(EaserEase.InOutSine, minPlaneHeight, maxPlaneHeight, planeHeightCal);

        curTime += Time.deltaTime * 30f;
        planeHeight += Mathf.Sin(curTime) * 0.001f;

        isInSpace = planeHeight > spacePlaneHeight ? true : false;


        // Near the ceiling, dirCenter.y may not exceed the height left to climb; with 10 units
        // left, for example, it is capped at 10. Otherwise, near the floor, it may not drop below
        // the negative of the room left to descend.
        if (maxPlaneHeight - planeHeight < maxmumDirMag)
        {
            dirCenter = new Vector3(dirCenter.x
                , Mathf.Min(dirCenter.y, maxPlaneHeight - planeHeight)
                , dirCenter.z);
        }
        else if (minPlaneHeight - planeHeight > -maxmumDirMag)
        {

            dirCenter = new Vector3(dirCenter.x
                , Mathf.Max(dirCenter.y, minPlaneHeight - planeHeight)
                , dirCenter.z);
        }

        if(isHiSpeed)
        {
            cockpit.position = cockDefPos + (
                new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * Random.Range(0.1f, 0.2f)
            );
        }

        env.GetComponent<TSRotationSnap>().tgtRotation = dirCenter.x  * 1f;

        if (isTPSMode)
        {
            plane.GetComponent<TSRotationSnap>().tgtRotation = -dirCenter.x * 1f;           
        }
        // dirSpeed is spent as distance, so buildings spawn about ten times as often at speed 30
        // as at speed 3.
        buildsIntervalTemp += dirSpeed;
        if (buildsIntervalTemp > buildsInterval)
        {
            MakeBuilds();
            buildsIntervalTemp = 0f;
        }

        if (btnVoltage > 0)
        {
            btnVoltage --;
        }
	}

	public void SpeedChange(bool hispeed)
	{
		if (hispeed)
		{         
			speedTgt = maxSpeed;

            if(shapeSOC.seqObjName != "surprise2" &&  shapeSOC.seqObjName != "surprise1")
            {
                 shapeSOC.PlaySequence("surprise1");
            }
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Pilot/_NA/hyoe", false);
            // The previous handle is passed back in and the returned one is kept, so the low-speed
            // branch can stop this loop.
            hispeedHandle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE("Pilot/rocket_engine",hispeedHandle,AudioPlayOption.Loop,false);
        }
        else
		{
			speedTgt = minSpeed;
			cockpit.position = cockDefPos;

            if(shapeSOC.seqObjName != "normal")
            {
			    shapeSOC.PlaySequence("normal");
            }

            SingletonMonoBehaviour<AudioManager>.Instance.StopManageSE(hispeedHandle);
        }

        isHiSpeed = hispeed;
    }

	/// <summary>
	/// Spawns one building under env. About one spawn in ten advances buildsIndex round-robin
	/// through buildsArray, so the first special pick is element 1 when the array has more than one
	/// entry; every other spawn uses baseBuild.
	/// </summary>
	void MakeBuilds()
	{
		GameObject build = null;

        if(Random.value > 0.9f)
        {
            buildsIndex = (buildsIndex + 1) % buildsArray.Length;
            build = Instantiate(buildsArray[buildsIndex]);
        }
        else
        {
            build = Instantiate(baseBuild);
        }
		
		build.transform.parent = env;
        build.transform.localPosition = Vector3.up * 1f;
		build.transform.Find("offsetX").transform.localPosition += Vector3.right
            * Random.Range(-10f, 10f);
        build.transform.localRotation = Quaternion.Euler(Vector3.zero);

		// Sorting order starts at -1 and drops by one per spawn, so each newer building draws
		// behind older ones.
		foreach (var item in build.GetComponentsInChildren<SpriteRenderer>()) {
			item.sortingOrder = buildOrder;
		}
		buildOrder--;
	}

    private void Uncontrolled()
    {
        if(Random.value > 0.9f)
        env.GetComponent<Rigidbody2D>().AddTorque(Random.Range(-20f,20f),ForceMode2D.Impulse);

        cockpit.position = cockDefPos + (
                new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * Random.Range(0.1f, 0.2f)
            );

        if(shapeSOC.seqObjName != "surprise2")
        {
		    shapeSOC.PlaySequence("surprise2");
        }
    }

	/// <summary>
	/// Each push adds 40 and Update removes 1 per frame, so presses must come close together to
	/// pass 100. Three pushes 10 frames apart reach exactly 100 and need a fourth.
	/// </summary>
	public void OnBtnPushed()
	{
		if (isTPSMode)
		{
			return;
		}

		btnVoltage += 40;
		if (btnVoltage > 100)
		{
			cockpit.GetComponent<EaserScale>().EaseScaleWithTgt(0.04f);
			plane.GetComponent<EaserAlpha>().EaseAlpha(100f);
			// Invoke finds the method by name, so TPSActivate must keep this name; the plane's
			// collider turns on 0.7 seconds later.
			Invoke ("TPSActivate",0.7f); 
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Pilot/shun", false);
			isTPSMode = true; 
			if (Random.value > 0.7f)
			{
				SpeedChange(true);
			}
		}
	}
	void TPSActivate()
	{
		plane.GetComponent<Collider2D>().enabled = true;
	}

	/// <summary>
	/// Rotation and speed reset at once, but isTPSMode stays set for another 0.5 seconds, so button
	/// presses are ignored until then.
	/// </summary>
	public void LeaveTPSMode()
	{
		Invoke("LeaveTPSModeDelay",0.5f); 
		plane.GetComponent<TSRotationSnap>().tgtRotation = 0f;
		SpeedChange(false);
	}
	void LeaveTPSModeDelay()
	{
		isTPSMode = false; 
	}

}
