using UnityEngine;

public class BakeryGuideDot : MonoBehaviour {

    public bool isActive = true;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Marks the dot as done so BakeryGuideGroup stops counting it, and hides its sprite.
    /// </summary>
    public void Inactivate() {
        isActive = false;
        SpriteActivator.SetActiveSprite(gameObject, false);
    }
}
