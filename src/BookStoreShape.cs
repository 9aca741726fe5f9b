/*
 * Shows the character's reactions in the book-sorting scene. A touch during PLAY plays one managed
 * voice from normalNA and switches to pose 3. On release, CallMethodAfterManageSE receives that
 * voice's handle and a callback that returns the pose to 0. ChangeFaceDirection maps CENTER, LEFT
 * and RIGHT to children 0, 1 and 2 of normalShapeAos.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BookStoreShape : TSBehaviour {

	public enum FaceDirecetionState{
		CENTER=0,
		LEFT,
		RIGHT
	}

	BookStoreMain main;
	ActiveObjectSelector aos;

	bool isOnDrag;
	AudioHandle handle;
	[SerializeField] private AudioClip[] normalNA;

	[SerializeField] private ActiveObjectSelector normalShapeAos;

	void Start () {
		main = FindObjectOfType<BookStoreMain> ();
		aos = GetComponent<ActiveObjectSelector> ();
	}

	void Update () {


	}

	protected override void OnTouchBegan (PointerEventData eventData)
	{
		if (main.state == BookStoreMain.SceneState.PLAY) {
			// The previous handle goes into PlayManageSE and the returned one is kept, so the
			// release callback is tied to the latest voice.
			handle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE (normalNA, handle);
			aos.SelectObjectByIndex (3);
		}
	}

	protected override void OnTouchEnd (PointerEventData eventData)
	{
		if (main.state == BookStoreMain.SceneState.PLAY) {
			GetComponent<CallMethodAfterManageSE> ().Init (handle, 
				() => {
					// The state is checked again because the scene may have left PLAY by the time
					// the callback runs.
					if (main.state == BookStoreMain.SceneState.PLAY) {
						aos.SelectObjectByIndex (0);
					}
				});
		}
	}

	public void ChangeFaceDirection(FaceDirecetionState state){
		switch (state) {
		case FaceDirecetionState.CENTER:
			normalShapeAos.SelectObjectByIndex (0);
			break;
		case FaceDirecetionState.LEFT:
			normalShapeAos.SelectObjectByIndex (1);
			break;
		case FaceDirecetionState.RIGHT:
			normalShapeAos.SelectObjectByIndex (2);
			break;
		}
	}
}
