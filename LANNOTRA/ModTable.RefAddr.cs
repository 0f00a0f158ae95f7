/*
 * Declares a static ushort list shared by every ModTable instance.
 */
namespace LANNOTRA
{
    using System.Collections.Generic;

    public partial class ModTable
    {
        private static List<ushort> ModbusRefAddr = new List<ushort>();

        public ModTable()
        {
        }
    }
}
