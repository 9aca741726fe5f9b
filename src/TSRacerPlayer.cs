/*
 * Player car: trigger contacts with items change raceSpeed and jump boxes launch a jump, while
 * collisions with other machines spawn an explosion and switch to a different random vehicle type
 * with its own speed cap. Speed lives in RacerStateManager, so these methods change the shared
 * race rather than this object's motion. After the goal, Update moves the car right by raceSpeed
 * itself.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class TSRacerPlayer : TSBehaviour 
{
	enum PlayerType
	{
		NORMAL,
		RUN,
		BICYCLE,
		ROCKET,
		SHINKANSEN,

	}

	private PlayerType curPlayerType;
	private RacerStateManager sm;
	private ParallaxMove pm;
	[HideInInspector]
	public bool isJumping;
	private SequencialObjectController soc;
	private EaserMoveLocal jumpEM;

	private Vector3 defPos;

	private int spriteChangeInterval;

	public bool isGoal;


	[SerializeField]
	private GameObject bombPrefab;

	private float crashInterval;

	[SerializeField]
	private GameObject shadow;

	// Use this for initialization
	void Start () 
	{
		sm = FindObjectOfType<RacerStateManager>();
		pm = GetComponent<ParallaxMove>();
		soc = GetComponent<SequencialObjectController>();
		jumpEM = GetComponentInChildren<EaserMoveLocal>();
		defPos = transform.position;

		curPlayerType = PlayerType.NORMAL;
		isJumping = false;
		isGoal = false;
	}

	public void Setting()
	{
		// Places the car intervalLength to the right of its start, matching the distance
		// raceMoveTgt moves in NEXT.
		transform.position = defPos + Vector3.right * sm.intervalLength;
	}

	void Update()
	{
		if (!isGoal)
		{
		}
		else
		{
			transform.position += Vector3.right * sm.raceSpeed;
		}

		// A jump ends when the child easer stops moving, which also hides the shadow.
		if (isJumping)
		{
	        if (!jumpEM.isMoving)
	        {
	            isJumping = false;
                SpriteActivator.SetActiveSprite(shadow,false);

            }
		}

		if (crashInterval > 0)
		{
			// crashInterval is in seconds, unlike the frame counts elsewhere, giving 0.5 seconds
			// between crashes.
			crashInterval -= Time.deltaTime;
		}
	}

	protected override void OnTouchBegan(PointerEventData eventData)
	{
		PlaySE();
	}

	void PlaySE()
	{
        SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE("Racer/racingcar_engine_start");
	}

    void OnTriggerEnter2D(Collider2D col) 
	{
		if (isJumping)
		{
			return;
		}
		RacerItemBehaviour item = col.gameObject.GetComponent<RacerItemBehaviour>();
		if (item != null)
		{
			ChangeSpeed(item.speedEffect);
			Destroy(item.gameObject);
            SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("Racer/item_hirou_a", false);
        }
        else
        {
            RacerJumpBox jumpBox = col.gameObject.GetComponent<RacerJumpBox>();
            if (jumpBox != null)
            {
                isJumping = true;

                // Faster cars jump higher and longer: raceSpeed 0.4 gives height 4 and duration
                // 0.4.
                float jumpHeight = 2f + (sm.raceSpeed * 5f);
                jumpEM.duration = jumpHeight * 0.1f;
                jumpEM.EaseMove(Vector3.up * jumpHeight);
                SpriteActivator.SetActiveSprite(shadow,true);
                SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE("Racer/jump");
            }
        }


    }

	void OnCollisionEnter2D(Collision2D col)
	{
		if (isJumping)
		{
			return;
		}
		if (crashInterval > 0)
		{
			return;
		}

        RacerMachineBehaviour machine = col.gameObject.GetComponent<RacerMachineBehaviour>();
		if (machine != null)
		{
			// The explosion appears midway between the two cars.
			Vector3 bombPos = (transform.position + col.transform.position) * 0.5f;
			Debug.Log("bompPos:" + bombPos);
			Instantiate(bombPrefab,bombPos,Quaternion.identity);
			OnCrash();
			crashInterval = 0.5f;
		}
	}
	
	void ChangeSpeed(float rate)
	{
		sm.raceSpeed *= rate;
	}

	void OnCrash()
	{
		PlayerType nextType = curPlayerType;
		// Redraws until the type differs, which ends because there are five types.
		while(nextType == curPlayerType)
		{
			nextType = EnumCommon.Random<PlayerType>();
		}
		curPlayerType = nextType;
		string sequence = string.Empty;
		switch (curPlayerType)
		{
			case PlayerType.NORMAL:
				sequence = "NORMAL";
				// Caps are multiples of raceSpeedMax: with raceSpeedMax 1, ROCKET sets 2 and RUN
				// sets 0.5, and RacerStateManager then steps raceSpeed toward the new cap.
				sm.curSpeedMax = sm.raceSpeedMax * 1f;
				break;
			case PlayerType.RUN:
				sequence = "RUN";
				sm.curSpeedMax = sm.raceSpeedMax * 0.5f;
				break;
			case PlayerType.BICYCLE:
				sequence = "BICYCLE";
				sm.curSpeedMax = sm.raceSpeedMax * 0.7f;
				break;
			case PlayerType.ROCKET:
				sequence = "ROCKET";
				sm.curSpeedMax = sm.raceSpeedMax * 2f;
				break;
			case PlayerType.SHINKANSEN:
				sequence = "SHINKANSEN";
				sm.curSpeedMax = sm.raceSpeedMax * 1.5f;
				break;
			default:
				sequence = "NORMAL";
				break;
		}
        SingletonMonoBehaviour<AudioManager>.Instance.PlaySE("_Common/explosion",false);
        // Every crash also cuts the current speed by a fifth, for example from 1 to 0.8.
        ChangeSpeed(0.8f);
		soc.PlaySequence(sequence);
	}

	public void ParallaxActivate(bool b)
	{
		pm.Activate(b);
	}


	public void TSActivate(bool b)
	{
		GetComponent<TSElement>().enabled = b;
	}

	public void DragActivate(bool b)
	{
		GetComponent<TSDragable>().enabled = b;
	}
}
