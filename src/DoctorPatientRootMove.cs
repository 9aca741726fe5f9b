/*
 * Slides the patient root among three x positions around its scene position: 7 units left to
 * start, back to rest with an OutSine ease, and 15 units right to leave with InSine. DoctorMain
 * polls IsMoving to advance its states.
 */
using UnityEngine;

public class DoctorPatientRootMove : MonoBehaviour
{
	const float RELATIVE_POS_X_BEGIN = -7f;
	const float RELATIVE_POS_X_CHANGE = 15f;

	EaserMove eMove;

	Vector3 defPos;

	private void Awake()
	{
		defPos = transform.position;
		eMove = GetComponent<EaserMove>();
		InitializePosition();
	}

	private void Update()
	{
	
	}

	public void InitializePosition()
	{
		transform.position = defPos + new Vector3(RELATIVE_POS_X_BEGIN, 0f, 0f);
	}

	public void BeginMove()
	{
		Vector3 tgtPos = defPos;
		eMove._ease = EaserEase.OutSine;
		eMove.EaseMove(tgtPos);
	}
	public void ChangeMove()
	{
		Vector3 tgtPos = defPos + new Vector3(RELATIVE_POS_X_CHANGE, 0f, 0f);
		eMove._ease = EaserEase.InSine;
		eMove.EaseMove(tgtPos);
	}

	public bool IsMoving()
	{
		return eMove.isMoving;
	}
}
