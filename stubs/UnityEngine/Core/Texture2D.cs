// Stand-in for UnityEngine.Texture2D (Unity engine): a 2D image; nothing is drawn, only a named blank asset.
namespace UnityEngine
{
    public class Texture2D : Texture
    {
    }
}
