/*
 * Request data for changing the character name, along with a server hash code and version.
 */
using UnityEngine;

namespace UI.Options.Classes
{
    public class ChangeCharNameRequest
    {
        public string ServerHashCode;
        public string Version;
        public string name;
    }
}
