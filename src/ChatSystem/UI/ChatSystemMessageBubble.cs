/*
 * Holds inspector references for one chat bubble: its text label and a transform.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ChatSystem.UI
{
	public class ChatSystemMessageBubble : MonoBehaviour
	{
		public Text MessageText;
		public Transform Trans;
	}
}
