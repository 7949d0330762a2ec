// Stand-in for UnityEngine.Sprite (Unity engine): a picture; nothing is drawn, only a named blank asset.
namespace UnityEngine
{
    public class Sprite : Object
    {
    }
}
