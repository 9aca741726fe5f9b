/*
 * Sets the draw order of the renderer on its object (a MeshRenderer has no inspector field for it).
 * Shadows UnityEngine.SortingLayer in the global namespace.
 */
using UnityEngine;

public class SortingLayer : MonoBehaviour
{
    public int OrderInLayer
    {
        get { return GetComponent<Renderer>().sortingOrder; }
        set { GetComponent<Renderer>().sortingOrder = value; }
    }
}
