/*
 * Touchable real form of a virus. A touch that starts on it or drags onto it deals one damage
 * through the parent DoctorVirusBehaviour. If that kills the virus, it plays the damaged sequence;
 * otherwise it sets its scale to 1.2 and plays a hit sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DoctorVirusReal : TSBehaviour
{
	DoctorMain main;

	[HideInInspector]
	public DoctorVirusBehaviour virus;
	SequencialObjectController soc;

	//SE
	[SerializeField]
	AudioClip damegeSE;

	void Start ()
	{
		main = FindObjectOfType<DoctorMain>();
		virus = GetComponentInParent<DoctorVirusBehaviour>();
		soc = GetComponent<SequencialObjectController>();
	}
	
	void Update ()
	{
	
	}

	protected override void OnTouchBegan(PointerEventData eventData)
	{
		GetDamage();
	}
	protected override void OnTouchEnter(PointerEventData eventData)
	{
		GetDamage();
	}

	void GetDamage()
	{
		if(virus.CommandWhichTouchingVirus())
		{
			soc.PlaySequence("damaged");
		}
		else
		{
			transform.localScale = Vector3.one * 1.2f;

			SingletonMonoBehaviour<AudioManager>.Instance.PlaySE(damegeSE);
		}
	}
}
