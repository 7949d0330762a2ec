// Stand-in for UnityEngine.Font (Unity engine): a font; nothing is drawn, only a named blank asset.
namespace UnityEngine
{
    public class Font : Object
    {
    }
}
