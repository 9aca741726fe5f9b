using UnityEngine;

namespace unitycoder_MobilePaint
{
    /// <summary>
    /// A white paint texture of texWidth x texHeight, shown on this object's renderer when it has one;
    /// DrawCustomBrush stamps customBrush into it in paintColor.
    /// </summary>
    public class MobilePaintCustom : MonoBehaviour
    {
        public Texture2D customBrush;
        public Color paintColor = Color.black;
        public int texWidth = 512;
        public int texHeight = 512;
        [System.NonSerialized] public Texture2D tex;

        void Awake()
        {
            tex = new Texture2D(texWidth, texHeight);
            var pixels = new Color[texWidth * texHeight];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.white;
            tex.SetPixels(pixels);
            tex.Apply();
            var r = GetComponent<Renderer>();
            if (r != null) r.material.mainTexture = tex;
        }

        /// <summary>
        /// Stamps the brush centred on pixel (x, y), blending paintColor by the brush alpha. z is not
        /// used (callers pass 0).
        /// </summary>
        public void DrawCustomBrush(int x, int y, int z)
        {
            Color[] brush = customBrush.GetPixels();
            int bw = customBrush.width, bh = customBrush.height;
            for (int j = 0; j < bh; j++)
            {
                for (int i = 0; i < bw; i++)
                {
                    int px = x - bw / 2 + i, py = y - bh / 2 + j;
                    if (px < 0 || py < 0 || px >= texWidth || py >= texHeight) continue;
                    tex.SetPixel(px, py, Color.Lerp(tex.GetPixel(px, py), paintColor, brush[j * bw + i].a));
                }
            }
            tex.Apply();
        }
    }
}
