using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Swipe controller for one strip; its parent must hold a PainterPartsGroup.
/// </summary>
public class PainterPartsController : TSBehaviour
{
    private PainterMain main;
    private PainterPartsGroup partsGroup;

    // Use this for initialization
    void Start()
    {
        main = FindObjectOfType<PainterMain>();
        partsGroup = transform.parent.GetComponent<PainterPartsGroup>();
    }

    // Update is called once per frame
    void Update()
    {
    }

    protected override void OnTouchEnd(PointerEventData eventData)
    {
    }
}
