/*
 * Fields sent as JSON by ChatSystemMain.GetMessages: the client version, the language channel, the
 * last-request date and the stored ServerHashCode.
 */
using System;

namespace ChatSystem.Classes
{
    public class ChatSystemGetMessageRequest
    {
        public string Version;
        public string Channel;
        public string Date;
        public string ServerHashCode;
    }
}
