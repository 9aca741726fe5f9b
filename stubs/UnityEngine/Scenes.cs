// Stand-in for the engine's scene loading (placeholder, to be filled).
namespace UnityEngine.SceneManagement
{
    public static class SceneManager { internal static void Tick() { } internal static void ResetState() { } }
}
