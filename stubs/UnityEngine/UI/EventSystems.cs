// Stand-in for UnityEngine.EventSystems (Unity UI): the UI component base, the tap handler interface and the tap's data.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    /// <summary>
    /// What the host passes with a tap: the screen position and the camera that saw it (none here).
    /// </summary>
    public class PointerEventData
    {
        public Vector2 position;

        public Camera pressEventCamera;

        public PointerEventData()
        {
        }

        public PointerEventData(Vector2 position)
        {
            this.position = position;
        }
    }
}
