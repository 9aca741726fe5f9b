using UnityEngine;

public static class Vector2Extension
{
    /// <summary>
    /// Rotates v counter-clockwise by degrees, as a rotation about Unity's z axis does.
    /// </summary>
    public static Vector2 V2Rotate(Vector2 v, float degrees)
    {
        float rad = degrees * Mathf.Deg2Rad;
        float cos = Mathf.Cos(rad), sin = Mathf.Sin(rad);
        return new Vector2(v.x * cos - v.y * sin, v.x * sin + v.y * cos);
    }

    public static Vector2 V2FlipX(this Vector2 v)
    {
        return new Vector2(-v.x, v.y);
    }

    public static Vector2 V2FlipY(this Vector2 v)
    {
        return new Vector2(v.x, -v.y);
    }
}
