using UnityEngine;

/// <summary>
/// A managed voice returned by AudioManager.PlayManageSE. It stays valid while its AudioSource plays
/// this voice; once the source is given to another voice the handle reads as stopped.
/// </summary>
public class AudioHandle
{
    internal AudioSource source;
}
