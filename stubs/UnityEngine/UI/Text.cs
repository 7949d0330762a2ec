// Stand-in for UnityEngine.UI.Text (Unity UI): the label's string, kept as state.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        public string text = "";
    }
}
