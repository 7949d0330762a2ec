// Stand-in for UnityEngine.Playables (Unity engine): the namespace that the start scene's script names; it plays nothing.
namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour
    {
    }
}
