/*
 * Holds references to one opponent row's icon, cup icon, position and name.
 */
namespace Arena.UI
{
    using UnityEngine;
    using UnityEngine.UI;

    public class OpponentElement : MonoBehaviour
    {
        public RawImage Icon;
        public Image CupIcon;
        public Text Position;
        public Text Name;
    }
}
