/*
 * Response data for a name change: a numeric response code and a name.
 */
using UnityEngine;

namespace UI.Options.Classes
{
    public class ChangeCharNameResponse
    {
        public int ResponseCode;
        public string Name;
    }
}
