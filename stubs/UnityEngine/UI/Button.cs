// Stand-in for UnityEngine.UI.Button (Unity UI): a tap runs the onClick listeners.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}
