/*
 * Moves and animates a race car. A rival builds its own speed and moves by its difference from
 * raceSpeed, so it drifts relative to the scrolling track. Non-rival cars skip that movement and
 * only get the visuals: tires spin from motion, and tilt sprites apply only when a TSRacerPlayer
 * is on the same object. The item generator can call Init before Start runs, which is why Start
 * calls Init only when sm is still unset.
 */
using UnityEngine;

public class RacerMachineBehaviour : MonoBehaviour {

	private RacerStateManager sm;

	private TSRacerPlayer player;

	private Vector2 prevPos;

    private SpriteRenderer machineSR;
    private Sprite normalSprite;
    [SerializeField]
    private Sprite upSprite;
    [SerializeField]
    private Sprite downSprite;
    private int spriteChangeInterval;

    public GameObject[] tires;

	public bool isRivalMachine;

	[SerializeField]
	private float machineSpeed;
	private float machineSpeedMax;
	private float machineSpeedAcc;

	// Use this for initialization
	void Start () 
	{
		player = GetComponent<TSRacerPlayer>();
		if (sm == null) Init();
	}

	public void Init()
	{
		sm = FindObjectOfType<RacerStateManager>();
        machineSR = GetComponent<SpriteRenderer>();
        normalSprite = machineSR.sprite;

        prevPos = transform.position;

		if (isRivalMachine)
		{
			// Rivals top out 0.1 to 0.2 below raceSpeedMax. Example: raceSpeedMax 1 and
			// raceSpeedAccRate 0.01 give a max near 0.85 and a gain of about 0.008 to 0.011 per
			// frame.
			machineSpeedMax = sm.raceSpeedMax - Random.Range(0.1f,0.2f);
			machineSpeedAcc = machineSpeedMax * sm.raceSpeedAccRate * Random.Range(0.9f,1.3f);
			machineSpeed = 0f;
		}
	}

	protected virtual void Update()
	{
		if (isRivalMachine)
		{
			if (sm.state == RacerStateManager.SceneState.RUN || sm.state == RacerStateManager.SceneState.GOAL)
			{
				if (machineSpeed < machineSpeedMax)
				{
					machineSpeed += machineSpeedAcc;
				}
			}

			// While the track scrolls, the car moves left by raceSpeed minus its own speed:
			// raceSpeed 0.5 and machineSpeed 0.4 move it 0.1 left per frame. In the other states
			// it drives right by its own speed.
			if (sm.state == RacerStateManager.SceneState.RUN || sm.state == RacerStateManager.SceneState.NEXT)
			{
				transform.position += (Vector3.left * (sm.raceSpeed - machineSpeed));
			}
			else
			{
				transform.position += Vector3.right * machineSpeed;
			}
		}

        // Per-frame movement since last frame; dy drives the up or down tilt sprite.
        float dx = transform.position.x - prevPos.x;
        float dy = transform.position.y - prevPos.y;

        if (sm.state != RacerStateManager.SceneState.NEXT)
        {
            // Each frame the tires turn about -Z by 100 degrees per unit moved plus 100 per unit
            // of raceSpeed.
            Vector3 rotate = Vector3.back * (dx * 100f + sm.raceSpeed * 100f);
            for (int i = 0; i < tires.Length; i++)
            {
                tires[i].transform.rotation = Quaternion.Euler(tires[i].transform.rotation.eulerAngles + rotate);
            }
        }

        if (spriteChangeInterval > 0)
        {
            spriteChangeInterval--;
        }

        if (sm.state == RacerStateManager.SceneState.RUN)
        {
            if (player != null)
            {
                if (!player.isJumping)
                {
                    // A vertical move of more than 0.3 in one frame shows the up or down sprite
                    // and holds it for 10 frames. The brake sound plays only when no hold was
                    // running, so continued moves don't retrigger it.
                    if (dy > 0.3f)
                    {
                        machineSR.sprite = upSprite;
                        if (spriteChangeInterval == 0)
                        {
                            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Racer/brake", false);
                        }
                        spriteChangeInterval = 10;
                        TireActivate(false);
                    }
                    else if (dy < -0.3f)
                    {
                        machineSR.sprite = downSprite;
                        if (spriteChangeInterval == 0)
                        {
                            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Racer/brake", false);
                        }
                        spriteChangeInterval = 10;
                        TireActivate(false);
                    }
                    else if (spriteChangeInterval == 0)
                    {
                        machineSR.sprite = normalSprite;
                        prevPos = transform.position;
                        TireActivate(true);
                    }
                }
            }
        }
        else if (sm.state == RacerStateManager.SceneState.GOAL)
        {
            machineSR.sprite = normalSprite;
            prevPos = transform.position;
            TireActivate(true);
        }

        prevPos = transform.position;
    }

    void TireActivate(bool b)
    {
        for (int i = 0; i < tires.Length; i++)
        {
            SpriteActivator.SetActiveSprite(tires[i],b);
        }
    }

	/// <summary>
	/// Starts the car just under the current raceSpeed, so it begins drifting left at 0.1 per frame
	/// instead of from a standstill.
	/// </summary>
	public void SetSpeedMax()
	{
		machineSpeed = sm.raceSpeed - 0.1f;
	}

	void OnBecameInvisible() 
	{
		if (isRivalMachine)
		{
			Destroy(gameObject);
		}
	}
}
