// Stand-in for UnityEngine.CanvasGroup (Unity engine): a UI group's alpha, interactable and blocksRaycasts flags, kept as state.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;

        public bool interactable = true;

        public bool blocksRaycasts = true;
    }
}
