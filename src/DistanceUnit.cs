/// <summary>
/// Units used to measure distance.
/// </summary>
public enum DistanceUnit
{
    /// <summary>
    /// Pixels.
    /// </summary>
    Pixels,

    /// <summary>
    /// Inches.
    /// </summary>
    Inches,

    /// <summary>
    /// Centimeters.
    /// </summary>
    Centimeters
}
