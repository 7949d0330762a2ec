/*
 * Holds a static PlayerCharacterUpdater reference, which stays null until other code assigns it.
 */
namespace Characters.Actions
{
    public class PlayerCharacterMain
    {
        public static PlayerCharacterUpdater UpdaterForMainCharacter = null;
    }
}
