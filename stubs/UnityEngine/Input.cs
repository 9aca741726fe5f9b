// Stand-in for UnityEngine.Input (placeholder, to be filled).
namespace UnityEngine
{
    public static class Input { internal static void BeginFrame() { } internal static void ResetState() { } }
}
