/*
 * Base for bakery breads. Start calls the virtual Setting hook that subclasses fill in. isRemain
 * tells the state manager the bread is still in play. OnShown plays the soundClip under clipPath
 * unless it is empty.
 */
using UnityEngine;

using UnityEngine.EventSystems;

public class TSBakeryItem : TSBehaviour {
	[SerializeField]
	string soundClip = default(string);
	string clipPath = "Bakery/_NA/";
	public bool isRemain = true;

	void Start () {
		Setting();
	}

	void Inactivate(){
		SpriteActivator.SetActiveSprite(gameObject, false);
		isRemain = false;
	}

	protected virtual void Setting() { }

	public virtual void OnShown() {
		if (soundClip != string.Empty) {
			Debug.Log("BreadName:" + soundClip);
			AudioManager.Instance.PlaySE(clipPath + soundClip);
		}
	}
}
