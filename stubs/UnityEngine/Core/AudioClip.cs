// Stand-in for UnityEngine.AudioClip (Unity engine): a sound; nothing is played, only a named blank asset.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }
}
