/*
 * Cycles a SpriteRenderer through sprites for a budget of frames, then falls back to the sprite it
 * started with. Activate sets the budget and swaps at once. Update then waits intervalCount frames
 * after each swap without spending budget; otherwise it spends one frame and swaps with chance
 * swapRate.
 */
using UnityEngine;

public class AutoSpriteSwap : MonoBehaviour {

	[SerializeField] private Sprite defSprite;
	public Sprite[] sprites;
	int spriteIndex;
	public float swapRate;
	[SerializeField] private bool activeOnAwake = true;
	[SerializeField] private int durationCount;
	private int remainCount;
	[SerializeField] private int intervalCount;
	private int intervalRemainCount;
	SpriteRenderer sr;

	// Use this for initialization
	void Start () {
		sr = this.GetComponent<SpriteRenderer> ();
		defSprite = sr.sprite;
		spriteIndex = 0;
		remainCount = 0;
		intervalRemainCount = 0;
		if (activeOnAwake) {
			// A count of -1 goes to -2, -3 and so on and never reaches 0, so swapping has no end.
			Activate (-1);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (remainCount == 0) {
			sr.sprite = defSprite;
			return;
		}
		if (intervalRemainCount > 0) {
			intervalRemainCount--;
			return;
		}
		if (Random.value < swapRate) {
			SwapSprite ();
		}
		remainCount--;
	}
	void SwapSprite(){
		// The index advances before use, so the first swap from index 0 shows sprites[1] when
		// there is more than one sprite.
		if (++spriteIndex >= sprites.Length) {
			spriteIndex = 0;
		}
		sr.sprite = sprites [spriteIndex];
		intervalRemainCount = intervalCount;
	}
	public void Activate(int count){
		remainCount = count;
		SwapSprite ();
	}
	public void Activate(){
		Activate (durationCount);
	}

}
