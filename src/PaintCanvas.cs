using UnityEngine;

/// <summary>
/// An erasable copy of baseTexture (tex, also shown on this object's renderer when it has one).
/// TempleteErase clears the alpha under a rotated stamp along a stroke; blankRate is the share of
/// pixelNum pixels erased so far.
/// </summary>
public class PaintCanvas : MonoBehaviour
{
    public Texture2D baseTexture;
    [System.NonSerialized] public Texture2D tex;
    // 消去率の分母（既定はテクスチャの画素数）
    [System.NonSerialized] public int pixelNum;

    Color[] pixels;
    bool[] erased;
    int erasedNum;

    public float blankRate
    {
        get { return Mathf.Min(1f, (float)erasedNum / pixelNum); }
    }

    void Awake()
    {
        tex = new Texture2D(baseTexture.width, baseTexture.height);
        pixelNum = baseTexture.width * baseTexture.height;
        var r = GetComponent<Renderer>();
        if (r != null) r.material.mainTexture = tex;
        ResetCanvas();
    }

    public void ResetCanvas()
    {
        pixels = baseTexture.GetPixels();
        erased = new bool[pixels.Length];
        erasedNum = 0;
        tex.SetPixels(pixels);
        tex.Apply();
    }

    /// <summary>
    /// Erases, in pixel coordinates, every pixel under the stamp (alpha 0.5 or more) turned by
    /// rotationDeg, at steps of a quarter stamp from prev to cur.
    /// </summary>
    public void TempleteErase(Vector2 cur, Vector2 prev, float rotationDeg, Texture2D stamp)
    {
        Color[] sp = stamp.GetPixels();
        int sw = stamp.width, sh = stamp.height, w = tex.width, h = tex.height;
        float rad = -rotationDeg * Mathf.Deg2Rad, cos = Mathf.Cos(rad), sin = Mathf.Sin(rad);
        int reach = Mathf.CeilToInt(Mathf.Sqrt(sw * sw + sh * sh) / 2);
        int steps = Mathf.CeilToInt(Vector2.Distance(prev, cur) / Mathf.Max(1, Mathf.Min(sw, sh) / 4));
        for (int i = 0; i <= steps; i++)
        {
            Vector2 c = steps == 0 ? cur : Vector2.Lerp(prev, cur, (float)i / steps);
            for (int y = -reach; y <= reach; y++)
            {
                for (int x = -reach; x <= reach; x++)
                {
                    int px = (int)c.x + x, py = (int)c.y + y;
                    if (px < 0 || py < 0 || px >= w || py >= h) continue;
                    // Turns the canvas offset back into the unrotated stamp.
                    int sx = Mathf.FloorToInt(x * cos - y * sin + sw / 2f);
                    int sy = Mathf.FloorToInt(x * sin + y * cos + sh / 2f);
                    if (sx < 0 || sy < 0 || sx >= sw || sy >= sh || sp[sy * sw + sx].a < 0.5f) continue;
                    int k = py * w + px;
                    pixels[k].a = 0;
                    if (!erased[k])
                    {
                        erased[k] = true;
                        erasedNum++;
                    }
                }
            }
        }
        tex.SetPixels(pixels);
        tex.Apply();
    }
}
