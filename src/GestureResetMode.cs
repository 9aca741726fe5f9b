/// <summary>
/// Three reset modes with implicit values, Default being zero.
/// </summary>
public enum GestureResetMode
{
    Default,
    NextFrame,
    EndOfTouchSequence
}
