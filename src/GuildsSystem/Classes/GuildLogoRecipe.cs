/*
 * Serializable logo description made of two ints and two UnityEngine.Color values, each Color
 * holding r, g, b and a floats.
 */
using UnityEngine;

namespace GuildsSystem.Classes
{
    [System.Serializable]
    public class GuildLogoRecipe
    {
        public int fs;
        public int bs;
        public Color fc;
        public Color bc;
    }
}
