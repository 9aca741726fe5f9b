/*
 * Plays one of the customer's narration clips when tapped, only while the painter scene is in
 * PAINT; each call passes the previous handle and stores the new one.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class PainterKyaku : TSBehaviour
{
    private PainterMain main;
    [SerializeField]
    private AudioClip[] kyakuNA;
    private AudioHandle handle;

    // Use this for initialization
    void Start()
    {
        main = FindObjectOfType<PainterMain>();
    }

    // Update is called once per frame
    void Update()
    {

    }
    protected override void OnTouchBegan(PointerEventData eventData)
    {
        if (main.state == PainterMain.SceneState.PAINT)
        {
            handle = SingletonMonoBehaviour<AudioManager>.Instance.PlayManageSE(kyakuNA, handle);
       
        }
    }
}
