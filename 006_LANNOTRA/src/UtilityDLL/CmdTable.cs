namespace UtilityDLL
{
    class CmdTable
    {
    }
}
