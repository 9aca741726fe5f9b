/// <summary>
/// Method used by <see cref="TransformGesture"/> to calculate transform changes.
/// </summary>
public enum TwistMethod
{
    /// <summary>
    /// Initial method. Mostly fine tuned in methods of <see cref="TransformGesture"/>.
    /// </summary>
    Standard,

    /// <summary>
    /// Up vector method. Algorithmicaly most correct method. Should be used when <see cref="LocalOverlayPoint"/> falls
    /// within <see cref="TransformGesture"/>s area.
    /// </summary>
    Pivot,
}
