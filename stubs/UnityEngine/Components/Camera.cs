// Stand-in for UnityEngine.Camera (Unity engine): a camera that renders nothing.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public void Render()
        {
        }
    }
}
