/*
 * Declares an empty internal class that holds no data or logic.
 */
namespace UtilityDLL
{
    class ProdInfo
    {
    }
}
