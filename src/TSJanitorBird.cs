/*
 * Flies a bird left along a wavy path. While it is held, its child JanitorWiper wipes the window.
 */
using UnityEngine;

public class TSJanitorBird : TSBehaviour {
	private SequencialObjectController soc;
	private JanitorWiper jw;

	public float vSpeed = 2;
	public float hAmp = 1;
	public float freq = 0.3f;

	void Start () {
		this.soc = GetComponent<SequencialObjectController> ();
		this.jw = transform.GetComponentInChildren<JanitorWiper> ();
	}
	
	void Update () {
		// The sine term is added every frame, so it acts as a vertical velocity and the path waves
		// around a straight line.
		transform.position += 
			Vector3.left * vSpeed +
			Vector3.up * hAmp * Mathf.Sin (Time.time * freq * 2 * 3.14159f);
	}


	protected override void OnTouchBegan (UnityEngine.EventSystems.PointerEventData eventData)
	{
		this.soc.PlaySequence ("catch");
		// WipeInit runs first so the first move's stroke starts from the touch point.
		this.jw.WipeInit ();
		this.jw.Activate (true);
	}

	protected override void OnTouchMove (UnityEngine.EventSystems.PointerEventData eventData)
	{
		this.jw.WipeWindow ();
	}

	protected override void OnTouchEnd (UnityEngine.EventSystems.PointerEventData eventData)
	{
		this.soc.PlaySequence ("fly");
		this.jw.Activate (false);
	}
}
