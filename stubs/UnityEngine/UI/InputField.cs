// Stand-in for UnityEngine.UI.InputField (Unity UI): the typed string, kept as state.
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        public string text = "";

        /// <summary>
        /// The Text child that shows what is typed.
        /// </summary>
        public Text textComponent;
    }
}
