// Stand-in for UnityEngine.RectTransformUtility (Unity engine): turns a tap's screen point into a point in a UI rectangle.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>
        /// The stand-in has no screen: the host's tap position is taken as already measured from
        /// the rectangle's centre, so it is returned unchanged and always counts as inside.
        /// </summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint;
            return rect != null;
        }
    }
}
