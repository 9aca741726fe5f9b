/// <summary>
/// Motion phase for finger based gestures.
/// </summary>
public enum FingerMotionPhase
{
    /// <summary>
    /// Gesture is ready.
    /// </summary>
    None,

    /// <summary>
    /// Gesture recognized.
    /// </summary>
    Started,

    /// <summary>
    /// Gesture state changed.
    /// </summary>
    Updated,

    /// <summary>
    /// Gesture ended.
    /// </summary>
    Ended,
}
