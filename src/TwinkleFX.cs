using UnityEngine;

public static class TwinkleFX
{
    const string EmitterPath = "Common/TwinkleEmitter";

    /// <summary>
    /// Sparkles within ±area around centre for duration seconds, about count of them, through a
    /// TwinkleEmitter prefab from Resources. Does nothing when the prefab is missing.
    /// </summary>
    public static void Make(Vector3 centre, Vector2 area, float duration, int count)
    {
        GameObject prefab = Resources.Load<GameObject>(EmitterPath);
        if (prefab == null) return;
        GameObject go = Object.Instantiate(prefab, centre, Quaternion.identity) as GameObject;
        TwinkleEmitter te = go.GetComponent<TwinkleEmitter>();
        te.emitRect = area;
        te.emitDuration = duration;
        te.emitFps = Mathf.Max(1, Mathf.RoundToInt(count / duration));
    }
}
