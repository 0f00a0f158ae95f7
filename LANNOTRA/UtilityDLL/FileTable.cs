/*
 * Declares an empty internal class with no state or callable members.
 */
namespace UtilityDLL
{
    class FileTable
    {
    }
}
