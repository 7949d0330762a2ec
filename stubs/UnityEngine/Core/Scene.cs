// Stand-in for UnityEngine.SceneManagement.Scene (Unity engine): which scene is loaded, by build index.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly int index;

        internal Scene(int buildIndex)
        {
            index = buildIndex;
        }

        public int buildIndex
        {
            get { return index; }
        }
    }
}
