// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic (Unity UI): a UI element's colour; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class MaskableGraphic : Graphic
    {
    }
}
