/// <summary>
/// Possible states for <see cref="ContinuousGesture"/>.
/// </summary>
public enum ContinuousGesturePhase
{
    /// <summary>
    /// Gesture is ready to begin.
    /// </summary>
    None,
    /// <summary>
    /// Gesture has been recognized and tracking has started.
    /// </summary>
    Started,
    /// <summary>
    /// Gesture state has been updated.
    /// </summary>
    Updated,
    /// <summary>
    /// Gesture has been completed.
    /// </summary>
    Ended,
}
