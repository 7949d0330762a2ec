// Stand-in for UnityEngine.UI.Toggle (Unity UI): an on/off switch, kept as state.
namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        public bool isOn;
    }
}
