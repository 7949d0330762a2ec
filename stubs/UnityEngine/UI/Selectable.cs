// Stand-in for UnityEngine.UI.Selectable (Unity UI): the base of the widgets a player can use, with their interactable flag.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }
}
