using System;
using System.Collections.Generic;

namespace LANNOTRA
{
    public static class ModbusTool
    {
        public static List<String> ModbusCmdList = new List<string>();

        public enum ADDRESS_TYPE : short { ZERO_BASE = -1 }    // "no channel"
        public enum COGWHEEL_TYPE : short { NORMAL = 1 }       // register stride 1

        /// <summary>
        /// Looks the command (its log name, as doModbusCmd builds it) up in the module's Modbus
        /// table file (cmd_Config\modbus\&lt;ID&gt;.ini, or the table CIO.LoadModbusTable reads).
        /// On a hit gives its function code and register address; a channel command found only
        /// as its CH0_ entry gives CH0's address plus ch * stride. False, with fn and addr left as
        /// they are, when the module has no table or no such entry: callers then use their
        /// built-in defaults.
        /// </summary>
        public static bool GetModbusCmd(CIO io, ref CmdDebug p, int ch, int stride, ref ushort fn, ref ushort addr)
        {
            if (!io.modPool.hasLoaded)
            {
                io.modPool.hasLoaded = true;
                if (!Document.LoadModReg(io))
                    io.LoadModbusTable();
            }
            if (!io.modPool.hasFile && !io.hasModbusTable)
                return false;
            string name = p.cmdName;
            ModbusReg reg = io.modPool.GetModReg(p);
            if (reg.hasRecorded && reg.refAddr != 0xFFFF)
            {
                fn = reg.funCode;
                addr = reg.refAddr;
                return true;
            }
            if (ch < 0 || !name.StartsWith("CH"))
                return false;
            int cut = name.IndexOf('_');
            if (cut < 0)
                return false;
            p.cmdName = "CH0" + name.Substring(cut);
            reg = io.modPool.GetModReg(p);
            p.cmdName = name;
            io.modPool.GetModReg(p);
            if (!reg.hasRecorded || reg.refAddr == 0xFFFF)
                return false;
            fn = reg.funCode;
            addr = (ushort)(reg.refAddr + ch * stride);
            return true;
        }
    }
}
