using UnityEngine;

/// <summary>
/// A patient prefab that supplies its virus prefabs and the half-size of the area where viruses may
/// spawn.
/// </summary>
public class DoctorPatientBehaviour : MonoBehaviour
{
	[SerializeField]
	private DoctorVirusBehaviour[] _virusPrefab;
	/// <summary>
	/// Each read returns a random element, so every virus can differ.
	/// </summary>
	public DoctorVirusBehaviour virusPrefab { get { return _virusPrefab[Random.Range(0, _virusPrefab.Length)]; } }
	[SerializeField]
	Vector2 _virusRangeRect = new Vector2(5f, 5f);
	/// <summary>
	/// Half extents: a value of (5, 5) spreads viruses over -5..5 on each axis.
	/// </summary>
	public Vector2 virusRangeRect { get { return _virusRangeRect; } }


	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
