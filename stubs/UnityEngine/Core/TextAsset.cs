// Stand-in for UnityEngine.TextAsset (Unity engine): the text of a .json / .txt file under Resources.
namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly string content;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            content = text ?? "";
        }

        public string text
        {
            get { return content; }
        }
    }
}
