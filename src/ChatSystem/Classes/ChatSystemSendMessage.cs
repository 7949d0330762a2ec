/*
 * Outgoing message built by ChatSystemMain.SendMessage, either sent as JSON at once or held in
 * SendMessagesQuery until ChatSystemChecker sends it.
 */
using System;

namespace ChatSystem.Classes
{
    public class ChatSystemSendMessage
    {
        public string Version;
        public string Channel;
        public string Date;
        public string Message;
        public string ServerHashCode;
    }
}
