/*
 * Holds one character's recipe, its cached part objects and its animator hub. On Awake it
 * registers itself as GeneratorMain.LastBody, so calls made without an explicit body act on it.
 */
using System.Collections.Generic;
using Characters.Actions;
using Characters.Generator.Classes;
using UnityEngine;

namespace Characters.Generator
{
    public class GeneratorUpdater : MonoBehaviour
    {
        public PlayerCharacterAnimatorEvents AnimatorEvents;
        public RecipeClass Recipe = new RecipeClass();
        public Dictionary<string, GameObject> LoadedElements = new Dictionary<string, GameObject>();

        private void Awake()
        {
            GeneratorMain.LastBody = this;
        }
    }
}
