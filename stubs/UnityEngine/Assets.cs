// Stand-in for the engine's asset loading (placeholder, to be filled).
namespace UnityEngine
{
    public static class Resources { internal static void ResetState() { } }
}
