// Stand-in for the engine's 2D physics (placeholder, to be filled).
namespace UnityEngine
{
    public static class Physics2D { internal static void Simulate(float dt) { } internal static void ResetState() { } }
}
