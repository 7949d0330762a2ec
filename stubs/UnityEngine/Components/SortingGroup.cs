// Stand-in for UnityEngine.Rendering.SortingGroup (Unity engine): a drawing order number, kept as state.
namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder;
    }
}
