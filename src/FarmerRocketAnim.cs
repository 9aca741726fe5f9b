/*
 * Launches a rocket: it plays the "rocket" sequence and puts child renderers one order behind the
 * body. It then eases the rocket 20 units up over 2 s while its rigidbody drifts right at 5
 * units/s, with a looping sound. Leaving view clears isMoving and stops that sound.
 */
using UnityEngine;

[RequireComponent(typeof(EaserMove))]
public class FarmerRocketAnim : FarmerVegiAnimBehaviour {

	EaserMove eMove;

	AudioHandle handle;
	
    public override void Go ()
    {
		GetComponent<SequencialObjectController> ().PlaySequence ("rocket");

		eMove = GetComponent<EaserMove> ();

		foreach (Transform child in gameObject.transform) {
			child.GetComponent<Renderer> ().sortingLayerName = GetComponent<Renderer> ().sortingLayerName;
			child.GetComponent<Renderer> ().sortingOrder = GetComponent<Renderer> ().sortingOrder - 1;
		}
        eMove.duration = 2f;
        eMove.tgtPos = transform.position;
        eMove.tgtPos.y += 20f;
        eMove.EaseMove ();
        GetComponent<Rigidbody2D>().velocity = Vector2.right * 5f;
		if (animSound != null) {
			// The previous handle goes back in and the returned one is kept, so OnBecameInvisible
			// can stop this loop.
			handle = AudioManager.Instance.PlayManageSE (animSound, handle, AudioPlayOption.Loop);
		}
    }

    void OnBecameInvisible ()
    {
		isMoving = false;
		AudioManager.Instance.StopManageSE (handle);
	}

	public override void Stop () {
		eMove.Stop ();
	}
}
