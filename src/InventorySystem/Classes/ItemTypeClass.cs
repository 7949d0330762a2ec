/*
 * Gives each inventory item category an integer, counting up from zero.
 */
namespace InventorySystem.Classes
{
    public enum ItemTypeClass
    {
        Ingredient = 0,
        Junk,
        Helmet,
        Armour,
        Shoes,
        Gloves,
        Weapon,
        /// <summary>
        /// Numbered implicitly, so Consumable is 7.
        /// </summary>
        Consumable,
        /// <summary>
        /// No category (8); appended so the numbers above stay as stored.
        /// </summary>
        None
    }
}
