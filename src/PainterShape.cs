/*
 * Drives the painter character's pose image; PainterMain sets result poses through ChangePose.
 * During PAINT a tap plays one of its narration clips and shows pose 1. On release,
 * CallMethodAfterManageSE waits on that clip's handle and then returns to pose 0 only if PAINT is
 * still active.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PainterShape : TSBehaviour {

    private PainterMain main;

    private ActiveObjectSelector aos;

    [SerializeField]
    private AudioClip[] normalNA;

    AudioHandle handle;

	// Use this for initialization
	void Start () {
        main = FindObjectOfType<PainterMain>();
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
        if (main.state == PainterMain.SceneState.PAINT)
        {

            handle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(normalNA, handle);
            ChangePose(1);
        }
    }
    protected override void OnTouchEnd(PointerEventData eventData)
    {
        if (main.state == PainterMain.SceneState.PAINT)
        {
            GetComponent<CallMethodAfterManageSE>().Init(handle,
                   () =>
                   {
                       if (main.state == PainterMain.SceneState.PAINT)
                           ChangePose(0);
                   }
                );
        }
    }
}
