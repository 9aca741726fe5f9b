using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Tapping the pan starts cooking, and only while the next dish is set out.
/// </summary>
public class CookPan : TSBehaviour {

    private CookMain main;
	// Use this for initialization
	void Start () {
        main = FindObjectOfType<CookMain>();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    protected override void OnTouchBegan(PointerEventData eventData)
    {
        // Ignores taps in any other state so a round cannot restart mid-count.
        if (main.state != CookMain.SceneState.SETTING) return;
        main.ChangeState(CookMain.SceneState.COOKING);
    }
}
