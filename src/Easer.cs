using UnityEngine;

/// <summary>
/// Easing curves: Ease returns from + (to - from) * f(t) for t in 0..1. Every curve has f(0) = 0;
/// f(1) = 1 except RacerJump and SinLoop, which go out and come back to from.
/// </summary>
public static class Easer
{
    const float Back = 1.70158f;

    public static float Ease(EaserEase ease, float from, float to, float t)
    {
        return from + (to - from) * Curve(ease, t);
    }

    /// <summary>
    /// Eases value, lying in min..max, as the share (value - min) / (max - min) of that range.
    /// </summary>
    public static float Ease2(EaserEase ease, float min, float max, float value)
    {
        return Ease(ease, min, max, (value - min) / (max - min));
    }

    public static Vector3 EaseVector3(EaserEase ease, Vector3 from, Vector3 to, float t)
    {
        return from + (to - from) * Curve(ease, t);
    }

    static float Curve(EaserEase ease, float t)
    {
        // The ends are exact, so a finished ease lands on its value.
        if (t <= 0) return 0;
        if (t >= 1) return ease == EaserEase.RacerJump || ease == EaserEase.SinLoop ? 0 : 1;
        switch (ease)
        {
        case EaserEase.InSine: return 1 - Mathf.Cos(t * Mathf.PI / 2);
        case EaserEase.OutSine: return Mathf.Sin(t * Mathf.PI / 2);
        case EaserEase.InOutSine: return (1 - Mathf.Cos(t * Mathf.PI)) / 2;

        case EaserEase.InBack: return t * t * ((Back + 1) * t - Back);
        case EaserEase.OutBack: return 1 - Curve(EaserEase.InBack, 1 - t);
        case EaserEase.InOutBack: return InOut(EaserEase.InBack, t);

        case EaserEase.InCubic: return t * t * t;
        case EaserEase.OutCubic: return 1 - Curve(EaserEase.InCubic, 1 - t);
        case EaserEase.InOutCubic: return InOut(EaserEase.InCubic, t);

        case EaserEase.InElastic: return 1 - Curve(EaserEase.OutElastic, 1 - t);
        case EaserEase.OutElastic: return Mathf.Pow(2, -10 * t) * Mathf.Sin((t * 10 - 0.75f) * (2 * Mathf.PI / 3)) + 1;
        case EaserEase.InOutElastic: return InOut(EaserEase.InElastic, t);

        case EaserEase.InBounce: return 1 - Curve(EaserEase.OutBounce, 1 - t);
        case EaserEase.OutBounce:
            const float n = 7.5625f, d = 2.75f;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        case EaserEase.InOutBounce: return InOut(EaserEase.InBounce, t);

        // 着地して二度跳ねる
        case EaserEase.MonsterBounce: return 1 - Mathf.Abs(Mathf.Cos(2.5f * Mathf.PI * t)) * (1 - t);
        // 山なりに上がって戻る
        case EaserEase.RacerJump: return Mathf.Sin(Mathf.PI * t);
        // 一周して戻る
        case EaserEase.SinLoop: return Mathf.Sin(2 * Mathf.PI * t);
        // ぼよんと行き過ぎて揺れ戻る
        case EaserEase.OutBoyon: return 1 - Mathf.Cos(3 * Mathf.PI * t) * (1 - t) * (1 - t);

        default: return t; // Flat
        }
    }

    // The In curve on the first half, mirrored on the second.
    static float InOut(EaserEase inEase, float t)
    {
        return t < 0.5f ? Curve(inEase, t * 2) / 2 : 1 - Curve(inEase, (1 - t) * 2) / 2;
    }
}
