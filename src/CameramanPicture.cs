/*
 * A photo instantiated after each shot; CameramanShape sets its pictureState before Start runs.
 * Start stacks it two sorting orders above the newest picture, gives its image the fail or success
 * material captured by CameramanMain, places it and fires the matching animator trigger. Fail
 * pictures destroy themselves after 3 s, while success pictures stay until CameramanMain clears
 * them on CHANGE.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class CameramanPicture : MonoBehaviour {

	private int picSortingOrder = 100;

	public enum PictureState{
		FAIL = 0,
		SUCCESS
	}
	public PictureState pictureState;

	CameramanMain main;

	Animator anim;
	[SerializeField] GameObject pictureTextureObject;
	[SerializeField] GameObject pictureWhiteObject;
	[SerializeField] GameObject pictureImageObject;
	private SortingLayer imageSort;
	SpriteRenderer pictureWhiteSp;
	[SerializeField] Camera renderTextureCamera;

	// Use this for initialization
	void Start () {
		main = FindObjectOfType<CameramanMain> ();
		anim = GetComponent<Animator>();
		imageSort = pictureImageObject.GetComponent<SortingLayer> ();
		SetSortingOrder ();
		AnimationInit ();
		DestroyAfterTime ();
	}
	
	// Update is called once per frame
	void Update () {

	}

	void SetTexture(){
	}

	void SetSortingOrder(){
		// The search includes this picture, still at 100. So the first picture gets 102 and its
		// image 103, and the next gets 104 and 105.
		List<CameramanPicture> pictures = FindObjectsOfType<CameramanPicture> ().ToList();
		if (pictures.Count != 0) {
			int newestNum = pictures.OrderByDescending (pic => pic.picSortingOrder).ToArray () [0].picSortingOrder;
			picSortingOrder = newestNum+2;
		}
		imageSort.OrderInLayer = picSortingOrder + 1;
	}

	void AnimationInit(){
		Debug.Log ("PictureState:"+pictureState);
		switch (pictureState) {
		case PictureState.FAIL:
			pictureImageObject.GetComponent<MeshRenderer> ().material = main.failMaterial;
			// Fail pictures land at a random x between -12 and 12, while success pictures sit at
			// the origin.
			transform.position = new Vector2 (Random.Range (-12f, 12f), 0);
			anim.SetTrigger ("fail");
			break;
		case PictureState.SUCCESS:
			pictureImageObject.GetComponent<MeshRenderer> ().material = main.successMaterial;
			transform.position = Vector2.zero;
			anim.SetTrigger ("success");
			break;
		}
	}

	void DestroyAfterTime(){
		switch (pictureState) {
		case PictureState.FAIL:
			Destroy (gameObject, 3.0f);
			break;
		case PictureState.SUCCESS:
			break;
		}
	}

	public void TwincleMake(){
		TwinkleFX.Make(Vector3.zero, Vector2.one * 5f, 1f, 20 );
	}
}
