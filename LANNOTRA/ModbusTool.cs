using System;
using System.Collections.Generic;
using System.IO;

namespace LANNOTRA
{
    public static class ModbusTool
    {
        public static List<String> ModbusCmdList = new List<string>();

        public enum ADDRESS_TYPE : short { ZERO_BASE = -1 }    // "no channel"
        public enum COGWHEEL_TYPE : short { NORMAL = 1 }       // register stride 1

        /// <summary>
        /// Looks the command (its log name, as doModbusCmd builds it) up in the module's Modbus
        /// table file (cmd_Config\modbus\&lt;ID&gt;.ini, read by Document.LoadModReg).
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
                Document.LoadModReg(io);
            }
            if (!io.modPool.hasFile)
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
            if (!reg.hasRecorded || reg.refAddr == 0xFFFF)
                return false;
            fn = reg.funCode;
            addr = (ushort)(reg.refAddr + ch * stride);
            return true;
        }

        /// <summary>
        /// The module's Modbus commands from the service-command CSV CIO.SaveServiceCmd writes
        /// (log_report\&lt;ID&gt;.csv: name, type, command with its CRC, reply, …): the names, the
        /// RTU commands without their CRC ("01 03 00 0A 00 01"), the same as ASCII frames without
        /// their LRC (":0103000A0001"), and the replies. False, the lists empty, without the file.
        /// </summary>
        public static bool LoadRTUCmd(CIO io, List<string> titles, List<string> rtu, List<string> ascii, List<string> rec)
        {
            titles.Clear(); rtu.Clear(); ascii.Clear(); rec.Clear();
            string file = Document.logPath + io.module.ID + ".csv";
            if (!File.Exists(file))
                return false;
            string[] lines = File.ReadAllLines(file);
            for (int i = 1; i < lines.Length; i++)
            {
                string[] col = lines[i].Split(',');
                if (col.Length < 4)
                    continue;
                string[] bytes = col[2].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (bytes.Length < 3)
                    continue;
                string[] frame = new string[bytes.Length - 2];
                Array.Copy(bytes, frame, frame.Length);
                titles.Add(col[0]);
                rtu.Add(string.Join(" ", frame));
                ascii.Add(":" + string.Join("", frame));
                rec.Add(col[3]);
            }
            ModbusCmdList = new List<string>(titles);
            return true;
        }
    }
}
