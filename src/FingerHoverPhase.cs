/// <summary>
/// Hover phase for finger based gestures.
/// </summary>
public enum FingerHoverPhase
{
    /// <summary>
    /// Gesture is ready.
    /// </summary>
    None,

    /// <summary>
    /// Hover started.
    /// </summary>
    Enter,

    /// <summary>
    /// Hover ended.
    /// </summary>
    Exit
}
