/// <summary>
/// Options for a managed sound effect: loop, and the start offset in seconds.
/// </summary>
public class AudioPlayOption
{
    public bool loop;
    public float time;

    /// <summary>
    /// A fresh looping option each time, so a caller changing it does not affect others.
    /// </summary>
    public static AudioPlayOption Loop
    {
        get { return new AudioPlayOption { loop = true }; }
    }
}
