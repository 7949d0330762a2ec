// Stand-in for UnityEngine.Texture (Unity engine): an image; nothing is drawn, only a named blank asset.
namespace UnityEngine
{
    public class Texture : Object
    {
    }
}
