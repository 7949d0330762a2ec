// Stand-in for UnityEngine.UI.RawImage (Unity UI): the texture shown, kept as state.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        public Texture texture;
    }
}
