/*
 * Shows the player's equipped items and a 3D preview of the player model on an equipment screen.
 * OpenEquipment fills the five slot images from the equipment IDs stored on the player, then calls
 * SetCharacter. SetCharacter spawns the model once, only reactivates it afterwards, and each time
 * rebuilds its look from the saved recipe plus the current equipment. RemoveFromSlot moves one
 * equipped item back to the inventory, clears the slot and redraws the model the same way.
 */
using UnityEngine;

namespace InventorySystem.UI
{
    public class UIEquipmentUpdater : MonoBehaviour
    {

        public UnityEngine.UI.Image HelmetImage;
        public UnityEngine.UI.Image ArmourImage;
        public UnityEngine.UI.Image GlovesImage;
        public UnityEngine.UI.Image WeaponImage;
        public UnityEngine.UI.Image ShoesImage;

        public GameObject Description;

        /// <summary>
        /// Created on the first SetCharacter call and reused after that, so only one preview model
        /// exists per component.
        /// </summary>
        private Characters.Generator.GeneratorUpdater LoadedCharacter;
        /// <summary>
        /// Used only when the model is first spawned; changing it later does not move a model that
        /// already exists.
        /// </summary>
        public Vector3 CharPosition = new Vector3(0, -1.8f, 0);
        public Vector3 CharScale = new Vector3(0.5f, 0.5f, 0.5f);

        /// <summary>
        /// Static, so one flag is shared by every instance; LateUpdate clears it each frame, so it
        /// only blocks for the rest of the current frame.
        /// </summary>
        static bool ActiveFrame = false;

        void LateUpdate()
        {
            ActiveFrame = false;
        }
        public void OpenEquipment()
        {
            // A second OpenEquipment in the same frame returns here without reloading icons or the
            // model.
            if (ActiveFrame)
            {
                return;
            }
            ActiveFrame = true;
            Description.SetActive(false);
            LoadIcon(HelmetImage, Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Helmet);
            LoadIcon(ArmourImage, Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Armour);
            LoadIcon(GlovesImage, Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Gloves);
            LoadIcon(WeaponImage, Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Weapon);
            LoadIcon(ShoesImage, Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Shoes);
            SetCharacter();
        }
        public void CloseEquipment()
        {
            // Skips closing if OpenEquipment already ran this frame; the flag is cleared again at
            // the end, so CloseEquipment itself blocks nothing later in the frame.
            if (ActiveFrame)
            {
                return;
            }
            ActiveFrame = true;
            if (LoadedCharacter != null)
            {
                // The model is hidden, not destroyed, so SetCharacter can show it again.
                LoadedCharacter.gameObject.SetActive(false);
            }
            ActiveFrame = false;
        }
        /// <summary>
        /// ID 0 means an empty slot and, like an ID missing from ItemsDictionary, returns with the
        /// image unchanged; RemoveFromSlot is what hides emptied slots. Otherwise the sprite comes
        /// from "ItemsIcons/" plus the item's ItemIcon name.
        /// </summary>
        static void LoadIcon(UnityEngine.UI.Image img, int item)
        {
            if (item == 0)
            {
                return;
            }
            if (!AppSettings.SettingsGlobal.Instance.ItemsDictionary.ContainsKey(item))
            {
                return;
            }
            Sprite icon = ResourcesLoader.Loader.Load("ItemsIcons/" + AppSettings.SettingsGlobal.Instance.ItemsDictionary[item].ItemIcon, typeof(Sprite)) as Sprite;
            img.sprite = icon;
            img.enabled = true;
        }
        /// <summary>
        /// Accepts "helmet", "armour", "gloves", "weapon" or "shoes", compared case-sensitively.
        /// The slot's ID is read first, one of it goes back to the inventory, and only then is the
        /// slot set to 0.
        /// </summary>
        public void RemoveFromSlot(string element)
        {
            int item = 0;
            if (element == "helmet")
            {
                HelmetImage.enabled = false;
                item = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Helmet;
            }
            if (element == "armour")
            {
                ArmourImage.enabled = false;
                item = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Armour;
            }
            if (element == "gloves")
            {
                GlovesImage.enabled = false;
                item = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Gloves;
            }
            if (element == "weapon")
            {
                WeaponImage.enabled = false;
                item = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Weapon;
            }
            if (element == "shoes")
            {
                ShoesImage.enabled = false;
                item = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Shoes;
            }
            InventorySystem.InventoryMain.AddItem(item, 1);
            if (element == "helmet")
            {
                Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Helmet = 0;
            }
            if (element == "armour")
            {
                Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Armour = 0;
            }
            if (element == "gloves")
            {
                Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Gloves = 0;
            }
            if (element == "weapon")
            {
                Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Weapon = 0;
            }
            if (element == "shoes")
            {
                Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Shoes = 0;
            }
            // Redraws the preview so the removed piece disappears from the model.
            SetCharacter();
        }
        public void SetCharacter()
        {
            // First call loads the prefab named "Player/" + gender + "Player" (a gender string "X"
            // gives "Player/XPlayer"), clones it and takes the GeneratorUpdater from its first
            // child.
            if (LoadedCharacter == null)
            {
                string gender = Characters.CharactersStorage.Instance.PlayerCharParams.Gender.ToString();
                GameObject playerModel = ResourcesLoader.Loader.Load("Player/" + gender + "Player", typeof(GameObject)) as GameObject;
                GameObject newPlayer = Instantiate(playerModel);
                newPlayer.transform.localScale = CharScale;
                newPlayer.transform.position = CharPosition;
                LoadedCharacter = newPlayer.transform.GetChild(0).GetComponent<Characters.Generator.GeneratorUpdater>();
            }
            else
            {
                LoadedCharacter.gameObject.SetActive(true);
            }

            // The base recipe is parsed again from the stored "Character_Recipe" JSON on every
            // call, so only the equipment written below differs from the saved look.
            LoadedCharacter.Recipe = JsonUtility.FromJson<Characters.Generator.Classes.RecipeClass>(AppSettings.PlayerPrefsLoader.GetString("Character_Recipe"));

            // Live equipment overrides whatever the saved recipe holds, 0 for empty slots
            // included, before LoadRecipe rebuilds the model.
            LoadedCharacter.Recipe.Equipment.Armour = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Armour;
            LoadedCharacter.Recipe.Equipment.Gloves = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Gloves;
            LoadedCharacter.Recipe.Equipment.Helmet = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Helmet;
            LoadedCharacter.Recipe.Equipment.Shoes = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Shoes;
            LoadedCharacter.Recipe.Equipment.Weapon = Characters.CharactersStorage.Instance.PlayerCharParams.CharParametes.Equipment.Weapon;

            Characters.Generator.GeneratorMain.LoadRecipe(LoadedCharacter);

            // Looked up on the same child object that holds the GeneratorUpdater; Run(0) is called
            // on every refresh.
            Characters.Actions.PlayerCharacterAnimatorEvents PlayerEvent = LoadedCharacter.gameObject.GetComponent<Characters.Actions.PlayerCharacterAnimatorEvents>();
            PlayerEvent.Run(0);
        }
    }
}
