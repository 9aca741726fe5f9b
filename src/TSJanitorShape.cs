/*
 * Controls the cleaner character on the gondola. Dragging it past the drag threshold makes it wipe
 * through its own JanitorWiper, and releasing ends the wipe. When it is neither held nor falling,
 * it casts down each frame; if the gondola is not below, it falls until it lands on the gondola.
 * PlayShape picks a voice and sprite sequence from the manager's state, and all voices share one
 * managed handle.
 */
using UnityEngine;

public class TSJanitorShape : TSBehaviour {
	private JanitorStateManager sm;

	private SequencialObjectController soc;

	private TSDragableThreshold tsdt;

	private JanitorWiper jw;

	private bool isWipable;

	[SerializeField]
	GameObject gondola = null;

	private AudioHandle handle;

	private bool isFalling = false;

	// シーンに置いたオブジェクトをつかんで飛ばせる
	void Start () {
		this.sm = FindObjectOfType<JanitorStateManager> ();
		this.soc = GetComponent<SequencialObjectController> ();
		this.tsdt = GetComponent<TSDragableThreshold> ();
		this.jw = GetComponent<JanitorWiper> ();
		this.isWipable = false;
	}

	void Update(){
		// The check is skipped while falling, so the fall voice plays once per fall.
		if( this.isGrabbed == false && this.isFalling == false ){
			CheckGondola ();
		}
	}

	protected override void OnTouchBegan (UnityEngine.EventSystems.PointerEventData eventData)
	{
		PlayShape ();
		// Grabbing the character cancels a fall.
		this.isFalling = false;
	}

	protected override void OnTouchMove (UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (this.tsdt.thresholdOver) {
			// The surprise voice plays only on the first threshold-crossing move of a drag.
			if( !this.isWipable){
				this.Voice("Janitor/_NA/gege");
			}

			this.isWipable = true; 
			this.ChangeSprite("wipe");
			this.jw.Activate (true);
			this.jw.WipeWindow ();


		}
	}

	protected override void OnTouchEnd (UnityEngine.EventSystems.PointerEventData eventData)
	{
		if (this.isWipable) {
			this.isWipable = false;
			this.ChangeSprite("normal");
			this.jw.Activate (false);
			// Clearing isInit makes the next drag start a fresh stroke instead of one from the
			// last release point.
			this.jw.isInit = false;
		}
	}

	void OnCollisionEnter2D( Collision2D col ){

		Debug.Log ( "collide " + col.collider.name );

		if (this.isFalling && col.gameObject == this.gondola) {
			string path = Random.value>0.5f? "Janitor/_NA/yo" : "Janitor/_NA/ho";

			Voice ( path );
			ChangeSprite ( "land" );

			this.isFalling = false;
		}
	}

	public void PlayShape(){

		string voice = string.Empty;
		string key = string.Empty;

		if (this.sm.state == JanitorStateManager.SceneState.RESULT) {
			// 内部成果によるリアクションの違い
			voice = sm.isInsideChara? "Janitor/_NA/gege":"Janitor/_NA/dekita";
			// Random.Range on ints excludes the upper bound, so the key is surprise1 to surprise4.
			key = sm.isInsideChara? "surprise" + Random.Range(1,5) : "smile";

		} else {
			voice = Random.value > 0.5f ? "Janitor/_NA/mado_fukou":"Janitor/_NA/yubide";
			key = "clean";
		}



		if (voice == string.Empty)
			return;
		
		Voice ( voice );
		ChangeSprite (key);
	}

	public void Voice( string path ){
		handle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE ( path, handle );
	}

	public void ChangeSprite( string objName ){
		soc.PlaySequence (objName);
	}

	private void CheckGondola(){
		// Any hit on the gondola along the downward ray counts, even behind other colliders.
		var hits = Physics2D.RaycastAll ( this.transform.position, -Vector2.up );
		foreach (var hit in hits) {
			if (hit.collider.gameObject == this.gondola) {
				return;
			}
		}
		this.isFalling = true;
		Voice ("Janitor/_NA/uo");
		ChangeSprite ("fall");

	}


}
