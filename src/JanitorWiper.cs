/*
 * Turns a moving wiper object into erase strokes on the current paint canvas. WipeWindow raycasts
 * forward from wipeTexPos and converts the hit UV into pixels of the canvas base texture. It then
 * erases with wipeTex from the previous pixel position to the current one, and WipeInit seeds that
 * previous position and starts the looping wipe sound. FixedUpdate, while active, records the last
 * position and turns the object toward its direction of travel. That movement speed also sets the
 * sound's pitch and volume, and both wipe methods do nothing outside the PLAY state.
 */
using UnityEngine;

public class JanitorWiper : MonoBehaviour {
	protected JanitorStateManager sm;

	public Texture2D wipeTex;

	[SerializeField]
	private AudioClip wipeSE = null;
	private AudioHandle handle;

	protected Vector2 curTexPos;
	protected Vector2 prevTexPos;
	protected Vector3 prevObjPos;
	private float speed;

	[SerializeField]
	private SpriteRenderer wipeSprite = null;
	[SerializeField]
	Transform wipeTexPos = null;

	public bool isActive = false;
	public bool isInit = false;

	void Start(){
		this.sm = FindObjectOfType<JanitorStateManager> ();
		if (this.wipeTexPos == null)
			this.wipeTexPos = this.transform;
		if (this.wipeSprite)
			this.wipeSprite.enabled = false;
	}

	public void WipeInit(){

		if ( sm.state != JanitorStateManager.SceneState.PLAY )
			return;

		RaycastHit hit;
		hit = new RaycastHit ();

		// Rays go along +z for up to 100 units; on a miss isInit stays false, so the next
		// WipeWindow tries again.
		if (Physics.Raycast (wipeTexPos.position, Vector3.forward, out hit, 100)) {

			// コライダー上のテクスチャの位置を調べ、
			this.curTexPos.x = hit.textureCoord.x * sm.curCanvas.baseTexture.width;
			this.curTexPos.y = hit.textureCoord.y * sm.curCanvas.baseTexture.height;
			// Starting prev equal to cur makes the first stroke a single dab rather than a line
			// from an old point.
			this.prevTexPos = this.curTexPos;
			this.isInit = true;

			this.handle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE ( wipeSE, this.handle, AudioPlayOption.Loop);
		}
	}

	// 窓を拭う
	public void WipeWindow () {
		// initしてないよ！とおこられたらしてやる
		if (!this.isInit) { WipeInit (); }

		if ( sm.state != JanitorStateManager.SceneState.PLAY )
			return;

		RaycastHit hit;
		hit = new RaycastHit ();

		if (Physics.Raycast (wipeTexPos.position, Vector3.forward, out hit, 100)) {

			// コライダー上のテクスチャの位置を調べ、
			this.curTexPos.x = hit.textureCoord.x * sm.curCanvas.baseTexture.width;
			this.curTexPos.y = hit.textureCoord.y * sm.curCanvas.baseTexture.height;

			float objZ = GetComponent<Rigidbody2D>()? GetComponent<Rigidbody2D>().rotation : 0;


			// Erasing also needs the position from the last FixedUpdate to be over a collider, so
			// a stroke coming in from outside is not drawn.
			if( Physics.Raycast (this.prevObjPos, Vector3.forward, out hit,100) ){
				sm.curCanvas.TempleteErase ( curTexPos, prevTexPos, objZ, this.wipeTex );

				SetSoundPitch ();
			}

			this.prevTexPos = curTexPos;
		} else {
			// 範囲外の場合、初期化状態を解く
			this.isInit = false;
			SingletonMonoBehaviour<AudioManager>.Instance.StopManageSE ( handle );
		}
	}

	// 範囲外に出るとかしたら外から呼ぶ
	public void ResetWipe(){
		this.isInit = false;
		SingletonMonoBehaviour<AudioManager>.Instance.StopManageSE ( handle );
	}

	public void Activate(bool active){
		if( wipeSprite )
			this.wipeSprite.enabled = active;

		if( !active )
			SingletonMonoBehaviour<AudioManager>.Instance.StopManageSE ( handle );
		
		this.isActive = active;
	}


		
	void FixedUpdate () {
		if (this.isActive) {

			// はたきの移動方向に合わせてちゃんと回す

			var move = this.transform.position - this.prevObjPos;
			var moveRadian = Mathf.Atan2 (move.y, move.x);
			var moveDegree = 180 / Mathf.PI * moveRadian;

			// Squared distance per physics step; moving 0.1 units gives 0.01 and a speedRate of
			// 0.2.
			speed = move.sqrMagnitude;

			// Gap between the travel direction and the current facing, plus 90, wrapped to
			// -180..180; the torque scales with this gap, the mass and the speed.
			float angle = moveDegree - transform.rotation.eulerAngles.z + 90;
			while (angle > 180)
				angle -= 360;
			while (angle < -180)
				angle += 360;
			float speedRate = Mathf.Clamp01 (speed * 20);

			if ( GetComponent<Rigidbody2D> () ) {
				GetComponent<Rigidbody2D> ().AddTorque (angle * GetComponent<Rigidbody2D> ().mass * speedRate);
			}

			this.prevObjPos = transform.position;
		}
	}

	void SetSoundPitch(){

		Debug.Log ( "wipeVel:" + this.speed );
		// Pitch runs from 1 to 2 as speed goes from 0.5 to 1. Volume is on only above 0.05, about
		// 0.22 units per physics step.
		var soundPitch = Mathf.Clamp (this.speed * 2,1,2);

		var soundVol = speed > 0.05f? 1:0;

		SingletonMonoBehaviour<AudioManager>.Instance.SetVolumeSE (handle, soundVol);
		SingletonMonoBehaviour<AudioManager>.Instance.SetPitchSE (handle, soundPitch);
		SingletonMonoBehaviour<AudioManager>.Instance.SetPitchSE (handle, soundPitch);
	}
}
