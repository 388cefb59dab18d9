/*
 * Declares an empty public class with no members in this namespace.
 */
namespace Game.CustomUITypeEditors
{
    public class GUIStyleDataUITypeEditor
    {
    }
}
