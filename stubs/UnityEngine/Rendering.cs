// Stand-in for the engine's rendering data (placeholder, to be filled).
namespace UnityEngine
{
    public class Renderer : Component { internal static void UpdateVisibility() { } }
    public static class Screen { public static int width { get { return 1280; } } public static int height { get { return 720; } } }
}
