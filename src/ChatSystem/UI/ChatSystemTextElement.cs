/*
 * Appends a mention of this element's author to the chat input as @AutorName#AutorID plus a
 * trailing space, adding a leading space first when the input already holds text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChatSystem.UI 
{
    public class ChatSystemTextElement : MonoBehaviour
    {
        public string AutorName;
        public int AutorID;
        public Text TextField;
        public void MentionAuthor()
        {
            if (ChatSystemMain.UI.Input.text.Length == 0)
                ChatSystemMain.UI.Input.text = ChatSystemMain.UI.Input.text + "@" + AutorName + "#" + AutorID + " ";
            else
                ChatSystemMain.UI.Input.text = ChatSystemMain.UI.Input.text + " @" + AutorName + "#" + AutorID + " ";
        }
    }
}
