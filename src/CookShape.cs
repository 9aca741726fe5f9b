/*
 * Drives the cook character's pose image, which CookMain also sets for results. A tap during
 * SETTING or COOKING shows pose 1 and plays CookMain's normal narration. On release,
 * CallMethodAfterManageSE waits on that handle and returns to pose 0 only if the scene is still in
 * one of those states, so a result pose set meanwhile stays.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CookShape : TSBehaviour {

    private CookMain main;

    private ActiveObjectSelector aos;

    [SerializeField]
    private AudioClip[] commentNA;

    AudioHandle handle;

	// Use this for initialization
	void Start () {
        main = FindObjectOfType<CookMain>();
        aos = GetComponent<ActiveObjectSelector>();
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void ChangePose(int index)
    {
        aos.SelectObjectByIndex(index);
    }

    protected override void OnTouchBegan(PointerEventData eventData)
    {

        if (main.state == CookMain.SceneState.SETTING || main.state == CookMain.SceneState.COOKING)
        {

            aos.SelectObjectByIndex(1);
           handle =  main.PlayNormalNA();
        }
    }
    protected override void OnTouchEnd(PointerEventData eventData)
    {
        GetComponent<CallMethodAfterManageSE>().Init(handle,
               () =>
               {
                   if (main.state == CookMain.SceneState.SETTING || main.state == CookMain.SceneState.COOKING)
                   {
                       aos.SelectObjectByIndex(0);

                   }
               }
            );
    }
}
