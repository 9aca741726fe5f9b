using System;

public static class EnumCommon
{
    /// <summary>
    /// One of the enum's values at random.
    /// </summary>
    public static T Random<T>() where T : struct
    {
        Array values = Enum.GetValues(typeof(T));
        return (T)values.GetValue(UnityEngine.Random.Range(0, values.Length));
    }
}
