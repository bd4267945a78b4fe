// Stand-in for the Unity engine's UnityEngine.EventSystems.EventSystem. There is no pointer,
// so the pointer is never over a UI object.
namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get { return FindObjectOfType<EventSystem>(); } }
        public bool IsPointerOverGameObject() { return false; }
        public bool IsPointerOverGameObject(int pointerId) { return false; }
    }
}
