/*
 * Declares an empty class in the Characters namespace, with no members.
 */
namespace Characters
{
    public class CharactersMain
    {
    }
}
