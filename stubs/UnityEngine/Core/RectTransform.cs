// Stand-in for UnityEngine.RectTransform (Unity engine): a Transform with UI anchors and offsets; a new one is 100 x 100 centred on its anchor.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        [SerializeField]
        private Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);

        [SerializeField]
        private Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);

        [SerializeField]
        private Vector2 offsetMinValue = new Vector2(-50f, -50f);

        [SerializeField]
        private Vector2 offsetMaxValue = new Vector2(50f, 50f);

        public Vector2 anchorMin
        {
            get { return anchorMinValue; }
            set { anchorMinValue = value; }
        }

        public Vector2 anchorMax
        {
            get { return anchorMaxValue; }
            set { anchorMaxValue = value; }
        }

        public Vector2 offsetMin
        {
            get { return offsetMinValue; }
            set { offsetMinValue = value; }
        }

        public Vector2 offsetMax
        {
            get { return offsetMaxValue; }
            set { offsetMaxValue = value; }
        }

        /// <summary>
        /// The rectangle in its own space, centred: its size is the part of the parent's size
        /// between the anchors plus the offsets (a root's parent size is 0 x 0).
        /// </summary>
        public Rect rect
        {
            get
            {
                Vector2 parentSize = Vector2.zero;
                RectTransform parentRect = parent as RectTransform;
                if ((object)parentRect != null)
                {
                    Rect r = parentRect.rect;
                    parentSize = new Vector2(r.width, r.height);
                }
                Vector2 size = Vector2.Add(Vector2.Scale(parentSize, Vector2.Subtract(anchorMaxValue, anchorMinValue)), Vector2.Subtract(offsetMaxValue, offsetMinValue));
                return new Rect(-size.x / 2f, -size.y / 2f, size.x, size.y);
            }
        }
    }
}
