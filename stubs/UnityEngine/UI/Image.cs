// Stand-in for UnityEngine.UI.Image (Unity UI): the sprite and fill amount shown, kept as state.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public Sprite sprite;

        [SerializeField]
        private float fill = 1f;

        /// <summary>
        /// Kept between 0 and 1.
        /// </summary>
        public float fillAmount
        {
            get { return fill; }
            set { fill = value < 0f ? 0f : (value > 1f ? 1f : value); }
        }
    }
}
