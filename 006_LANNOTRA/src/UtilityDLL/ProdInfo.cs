namespace UtilityDLL
{
    class ProdInfo
    {
    }
}
