// Stand-in for UnityEngine.EventSystems (placeholder, to be filled).
namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour { internal static void ProcessFrame() { } internal static void ResetState() { } }
}
