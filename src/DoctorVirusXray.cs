using UnityEngine;

/// <summary>
/// Marker that lets DoctorVirusBehaviour find its X-ray sprite child.
/// </summary>
public class DoctorVirusXray : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
