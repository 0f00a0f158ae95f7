/*
 * Builds one slot's lines for an offline configuration section: a header, the module ID, the
 * firmware in hex, then one commented line for each stored auto-configuration command.
 */
namespace LANNOTRA
{
    public static partial class OffLineIO
    {
        public static System.Collections.Generic.List<string> IOConfigComment(int slot, CIO io)
        {
            System.Collections.Generic.List<string> LogStr = new System.Collections.Generic.List<string>();

            string ID = io.module.ID;
            // A module ID of a single space or "Empty" yields an empty list.
            if ((ID != " " && ID != "Empty"))
            {
                // Remote modules get an R header, so slot 2 gives "[R2 Configurations]".
                if (io.isRemote) LogStr.Add("[R" + slot.ToString() + " Configurations]"); else LogStr.Add("[Slot" + slot.ToString() + " Configurations]");
                LogStr.Add("ID=" + ID);
                LogStr.Add("Firmware=" + string.Format("{0:X4}h", Utility.ToFirmware(io.module.Firmware)));
                // Titles and commands are paired by index within the slot; with no command list,
                // only the three header lines are returned.
                if (AutoConfigCmd[slot] != null)
                {
                    for (int i = 0; i < AutoConfigCmd[slot].Count; i++)
                    {
                        string Title = AutoConfigTitle[slot][i];
                        string Cmd = AutoConfigCmd[slot][i];
                        string Tmp = GetOffLineCmdComments(io, Title, Cmd);
                        LogStr.Add(Tmp);
                    }
                }
            }
            return LogStr;
        }
    }
}
