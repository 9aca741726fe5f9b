using UnityEngine;

public class RacerItemGenerator : MonoBehaviour {

	private RacerStateManager sm;

	private Transform moveTgt;

	/// <summary>
	/// Chance of spawning once the interval has passed; rises 0.02 per call, reset after a spawn.
	/// </summary>
	private float curGenRate;
	[SerializeField]
	private float genItemIntervalBase;

	private float genItemInterval;

	public GameObject[] items;

	public Vector3[] genPoints;
	// Use this for initialization
	void Start () 
	{
		sm = FindObjectOfType<RacerStateManager>();
		moveTgt = sm.raceMoveTgt;

		genItemInterval = genItemIntervalBase;
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	/// <summary>
	/// Called once per race frame. It counts down distance first, then tries to spawn, so items
	/// space out by distance travelled, not time.
	/// </summary>
	public void GenerateItem()
	{
		if (genItemInterval > 0)
		{
			genItemInterval -= sm.raceSpeed;
		}
		else
		{
			if (curGenRate > Random.value)
			{
				// Spawn points are world positions, not offsets from this object.
				GameObject generated = Instantiate(items[Random.Range(0,items.Length)]);
				generated.transform.position = genPoints[Random.Range(0,genPoints.Length)];
				RacerMachineBehaviour machine = generated.GetComponent<RacerMachineBehaviour>();
				if (machine)
				{
					machine.Init();
					// Rival machines spawned mid-race start just under race speed, so they drift
					// back slowly.
					machine.SetSpeedMax();
				}
                else if (generated.GetComponent<ParallaxMove>())
                {
                    // Non-machine items follow the scrolling track.
                    generated.GetComponent<ParallaxMove>().moveTgt = moveTgt;                    
                }
                curGenRate = 0f;
				genItemInterval = genItemIntervalBase;
			}
			else
			{
				curGenRate += 0.02f;
			}
		}
	}
}
