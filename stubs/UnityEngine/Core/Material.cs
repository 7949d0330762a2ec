// Stand-in for UnityEngine.Material (Unity engine): a material; nothing is drawn, only a named blank asset.
namespace UnityEngine
{
    public class Material : Object
    {
    }
}
