/*
 * Controls the pan lid. Its Animator plays CookMain's close and open triggers, and tapping the lid
 * during COOKING ends the countdown through CheckResult.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CookPanFuta : TSBehaviour {

    private CookMain main;

    private Animator anim;
    
	void Start () {
        main = FindObjectOfType<CookMain>();
        anim = GetComponent<Animator>();
	}
	
	void Update () {
		
	}


    protected override void OnTouchBegan(PointerEventData eventData)
    {
        if (main.state != CookMain.SceneState.COOKING) return;
        main.CheckResult();
    }

    public void CloseFuta()
    {
        anim.SetTrigger("close");
    }

    public void OpenFuta()
    {
        anim.SetTrigger("open");
    }
}
