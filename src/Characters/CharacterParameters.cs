/*
 * Stores a name and a health value, defaulting to 100, on a Unity object.
 */
using Characters.Calculations;
using Characters.Parameters;
using UnityEngine;

namespace Characters
{
    public class CharacterParameters : MonoBehaviour
    {
        public string Name = string.Empty;
        public int Health = 100;
    }
}
