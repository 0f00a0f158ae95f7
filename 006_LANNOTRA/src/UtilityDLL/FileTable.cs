namespace UtilityDLL
{
    class FileTable
    {
    }
}
