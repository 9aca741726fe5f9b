/*
 * An empty component type.
 */
using UnityEngine;

public class BoutiqueWearedItem : MonoBehaviour
{
}
