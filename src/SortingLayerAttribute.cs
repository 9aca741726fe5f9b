using UnityEngine;

/// <summary>
/// Inspector marker: shows a string field as a sorting-layer picker. No runtime behaviour.
/// </summary>
public class SortingLayerAttribute : PropertyAttribute
{
}
