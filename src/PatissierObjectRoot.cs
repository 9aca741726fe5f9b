/*
 * Root that the main controller zooms. ZoomIn eases to the serialized scale and lowered position,
 * and ZoomOut eases back to the scale captured in Start and to the origin. Reset snaps to that
 * scale and the origin without easing. The easer components are fetched on first use.
 */
using UnityEngine;

public class PatissierObjectRoot : MonoBehaviour
{
	PatissierMain main;

	EaserMove _eMove;
	public EaserMove eMove
	{
		get{
			if(!_eMove) {
				_eMove = GetComponent<EaserMove>();
			}
			return _eMove;
		}
	}

	EaserScale _eScale;
	public EaserScale eScale
	{
		get{
			if(!_eScale) {
				_eScale = GetComponent<EaserScale>();
			}
			return _eScale;
		}
	}

	[SerializeField]
	float zoomInScale = 0.6f;
	[SerializeField]
	Vector3 zoomInPosition = new Vector3(0f, -2.5f, 0f);

	Vector3 defScale;

	void Start () 
	{
		defScale = transform.localScale;
		main = FindObjectOfType<PatissierMain>();
	}

	void Update () 
	{
		
	}

	public void ZoomIn()
	{
		eScale.EaseScale(Vector3.one*zoomInScale);
		eMove.EaseMove(zoomInPosition);
	}
	public void ZoomOut()
	{
		eScale.EaseScale(defScale);
		eMove.EaseMove(Vector3.zero);
	}
	public void Reset()
	{
		transform.localScale = defScale;
		transform.position = Vector3.zero;
	}
}
