/// <summary>
/// State of gesture recognition process.
/// </summary>
public enum GestureRecognitionState
{
    /// <summary>
    /// Gesture is ready to start. Means that it waits for touches to appear.
    /// </summary>
    Ready,

    /// <summary>
    /// Gesture is analysing state. It might be after at least one touch is pressed.
    /// </summary>
    Started,

    /// <summary>
    /// Gesture recognition is in progress. At least one touch was pressed and it's held.
    /// </summary>
    InProgress,

    /// <summary>
    /// Gesture analysis failed. It means that it can't recognize from current input.
    /// </summary>
    Failed,

    /// <summary>
    /// Gesture is recognized. Main task of the gesture is done and it was recognized,
    /// but all the touches are still pressed.
    /// </summary>
    Ended,

    /// <summary>
    /// Gesture is recognized. Main task of the gesture is done and it was recognized,
    /// but all the touches are still pressed.
    /// </summary>
    [System.Obsolete("Use Ended instead")]
    Recognized = 4,

    /// <summary>
    /// Internal state used to disambiguate synchronised end and retry in Gesture.Accept()
    /// </summary>
    FailAndRetry
}
