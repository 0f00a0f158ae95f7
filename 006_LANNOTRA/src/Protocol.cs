using System;
using System.Text;

namespace LANNOTRA
{
    /// <summary>
    /// The protocol ids (the values of CIO.useProtocol) and the module probes the search and the
    /// protocol classes share: name, firmware, protocol, INIT* state, and the Modbus string and
    /// scaling helpers.
    /// </summary>
    public static class Protocol
    {
        public const short Invalid = -1;      // unknown/auto, a case label grouped with DCON
        public const short DCON = 0;
        public const short Modbus = 1;        // Modbus RTU
        public const short ModbusTCP = 2;
        public const short ModbusASCII = 3;

        // "01 03 02 00 0A": the first len bytes as hex tokens, as doModbusCmd writes p.cmd.
        public static string ModbusByteToStr(byte[] buf, int len)
        {
            len = Math.Min(len, buf.Length);
            if (len <= 0) return string.Empty;
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < len; i++)
            {
                if (i > 0) sb.Append(' ');
                sb.Append(buf[i].ToString("X2"));
            }
            return sb.ToString();
        }

        // "01 46 00 " -> {0x01, 0x46, 0x00}; a token that is not hex throws FormatException.
        public static byte[] ModbusStrToByte(string s)
        {
            string[] tokens = s.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            byte[] buf = new byte[tokens.Length];
            for (int i = 0; i < tokens.Length; i++)
                buf[i] = Convert.ToByte(tokens[i], 16);
            return buf;
        }

        // Sends one DCON query "<head><AA><tail>" and checks the reply starts with '!'.
        static short DCONQuery(CIO io, CmdDebug p, string head, int addr, string tail)
        {
            short readCnt = 0, wT = 0, ret = (short)ErrorCode.CmdError;
            string rec = string.Empty;
            p.cmd = string.Format("{0}{1:X2}{2}", head, addr, tail);
            if (!io.isOffline)
                ret = IOAPI.doDCONCmd(io, p, ref readCnt, p.cmd, ref rec, ref wT);
            p.rec = rec;
            p.responseTime = wT;
            if (ret == (short)ErrorCode.NoError && (rec.Length < 3 || rec[0] != '!'))
                ret = (short)ErrorCode.ResultStrCheckError;
            return ret;
        }

        /// <summary>
        /// Reads the module name: "$AAM" -> "!AA&lt;name&gt;" over DCON; over Modbus the request
        /// "AA 46 00" (function 0x46, sub-function 0). The reply layout after "AA 46 00" is not
        /// shown by the code; the one chosen here, which stubs/ModuleSim answers, is the name's
        /// bytes up to the CRC/LRC: printable bytes are the name as text, otherwise the bytes are
        /// read as hex digits (BCD style, 0x70 0x17 -> "7017") with trailing zero padding trimmed.
        /// </summary>
        public static short CheckModuleName(CIO io, ref CmdDebug p, ref string name)
        {
            short ret;
            p.cmdType = (short)CmdType.GET_QUIET;
            if (io.useProtocol <= Protocol.DCON)
            {
                ret = DCONQuery(io, p, "$", io.netAddress, "M");
                if (ret == (short)ErrorCode.NoError)
                    name = p.rec.Substring(3);
            }
            else
            {
                short readCnt = 0, wT = 0;
                byte[] recBuf = new byte[256];
                p.cmd = string.Format("{0:X2} 46 00", io.netAddress);
                byte[] cmd = ModbusStrToByte(p.cmd);
                ret = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref readCnt, recBuf, ref wT);
                p.responseTime = wT;
                int end = readCnt - (io.useProtocol == Protocol.Modbus ? 2 : 0);     // the CRC; doModbusCmd has dropped the ASCII LRC
                if (ret == (short)ErrorCode.NoError)
                {
                    if (end <= 3 || recBuf[1] != 0x46)
                        return (short)ErrorCode.ResultStrCheckError;
                    bool printable = true;
                    for (int i = 3; i < end; i++)
                        if (recBuf[i] < 0x20 || recBuf[i] > 0x7E) printable = false;
                    if (printable)
                        name = Encoding.ASCII.GetString(recBuf, 3, end - 3);
                    else
                    {
                        name = BitConverter.ToString(recBuf, 3, end - 3).Replace("-", "");
                        while (name.EndsWith("00")) name = name.Substring(0, name.Length - 2);
                    }
                }
            }
            if (ret == (short)ErrorCode.NoError)
                io.module.ID = name;
            return ret;
        }

        // The probe each search try makes; it reports the try to the search's progress display.
        public static short GetModuleName(CIO io, ref string name)
        {
            EventCenter.SearchProgress(io);
            CmdDebug p = new CmdDebug("GetModuleName");
            return CheckModuleName(io, ref p, ref name);
        }

        // Backplane variant: the caller has switched to the slot and opened the port.
        public static short GetModuleName(int slot, ref CIO io)
        {
            string name = string.Empty;
            io.slotLocate = (short)slot;
            CmdDebug p = new CmdDebug("GetModuleName");
            return CheckModuleName(io, ref p, ref name);
        }

        // "$AAF" -> "!AA<firmware>" (DCON only; Modbus has no firmware request here).
        public static short GetFirmware(CIO io, ref string fw)
        {
            if (io.useProtocol > Protocol.DCON)
                return (short)ErrorCode.CmdError;
            CmdDebug p = new CmdDebug("GetFirmware");
            p.cmdType = (short)CmdType.GET_QUIET;
            short ret = DCONQuery(io, p, "$", io.netAddress, "F");
            if (ret == (short)ErrorCode.NoError)
                fw = p.rec.Substring(3);
            return ret;
        }

        // "$AAP" -> "!AA<supported><used>": the supported-protocol digit, then the one in use.
        public static short GetModuleProtocol(CIO io, ref CmdDebug p, ref byte used, ref byte supported)
        {
            p.cmdType = (short)CmdType.GET_QUIET;
            short ret = DCONQuery(io, p, "$", io.netAddress, "P");
            if (ret != (short)ErrorCode.NoError)
                return ret;
            if (p.rec.Length < 5 || !Char.IsDigit(p.rec[3]) || !Char.IsDigit(p.rec[4]))
                return (short)ErrorCode.ResultStrCheckError;
            supported = (byte)(p.rec[3] - '0');
            used = (byte)(p.rec[4] - '0');
            return ret;
        }

        // The Modbus register that holds the line parameters is not known to this code: the
        // caller then takes the module as DCON-only.
        public static short GetCommunicationPara(CIO io, ref CmdDebug p, ref byte dataBits, ref byte npe, ref byte used, ref byte supported)
        {
            return (short)ErrorCode.CmdError;
        }

        // In INIT mode a module answers "$00M" at the default line settings.
        public static short GetINIPin(CIO io, ref CmdDebug p, ref bool isInit)
        {
            p.cmdType = (short)CmdType.GET_QUIET;
            short ret = DCONQuery(io, p, "$", 0, "M");
            isInit = (ret == (short)ErrorCode.NoError);
            return ret;
        }

        // A two's-complement reading in engineering units of the range code's span.
        public static float ScaleHexToFloat(CIO io, int kind, int typeCode, short hex)
        {
            float max = Var.gTypeMax[typeCode & 0xFF];
            float min = Var.gTypeMin[typeCode & 0xFF];
            if (min < 0)
                return hex >= 0 ? hex * max / 32767f : hex * (-min) / 32768f;
            string uni = Var.gsUniRangeCode[typeCode & 0xFF];
            if (uni != null && uni.IndexOf("[FFFFh]") >= 0)
                return min + (ushort)hex * (max - min) / 65535f;
            return hex * max / 32767f;
        }

        public static short GetRangeLimit(CIO io, int kind, int rangeCode, ref float max, ref float min, ref short type, ref bool bipolar, ref int span, ref short unit, ref int v1, ref int v2)
        {
            int rc = rangeCode & 0xFF;
            max = Var.gTypeMax[rc];
            min = Var.gTypeMin[rc];
            span = Var.gMEnginSize[rc];
            bipolar = min < 0;
            type = (short)(span > 0 ? Math.Round(Math.Log10(span)) : 0);
            unit = 0;
            v1 = v2 = 0;
            return (short)ErrorCode.NoError;
        }
    }

    public static class Modbus
    {
        // CRC-16/Modbus (init 0xFFFF, reflected polynomial 0xA001), low byte first.
        public static byte[] CalculateCrc(byte[] data, int len)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < len; i++)
            {
                crc ^= data[i];
                for (int b = 0; b < 8; b++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }
            return new byte[] { (byte)(crc & 0xFF), (byte)(crc >> 8) };
        }

        // Modbus ASCII LRC: the two's complement of the byte sum.
        public static byte CalculateLrc(byte[] data)
        {
            byte sum = 0;
            foreach (byte b in data)
                sum += b;
            return (byte)(-sum);
        }
    }
}
