// Stand-in for the Asset Store "Sprite Mask" component (global SpriteMask), which masks the
// sprites under it by a texture or a sprite. Data only: nothing is drawn here.
using UnityEngine;

public class SpriteMask : MonoBehaviour
{
    public enum Type { Texture }

    public Type type;
    public Texture2D texture;
    public Vector2 size;
    public Sprite sprite;
}
