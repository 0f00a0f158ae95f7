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
        /// Sends the Modbus request "AA 46 &lt;sub&gt;" (function 0x46) and gives the reply's data
        /// after "AA 46 &lt;sub&gt;", up to the CRC (doModbusCmd has already dropped an ASCII LRC).
        /// The code shows neither the sub-functions nor the reply layouts past the name request
        /// (sub-function 0); the ones chosen here, which stubs/ModuleSim answers, are: 0x00 the
        /// name, 0x03 the firmware (both as text, or hex digits when not printable), 0x05 the line
        /// parameters (data bits, npe, protocol in use, supported protocol).
        /// </summary>
        static short Modbus46(CIO io, CmdDebug p, byte sub, ref byte[] data)
        {
            short readCnt = 0, wT = 0;
            byte[] recBuf = new byte[256];
            p.cmd = string.Format("{0:X2} 46 {1:X2}", io.netAddress, sub);
            byte[] cmd = ModbusStrToByte(p.cmd);
            short ret = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref readCnt, recBuf, ref wT);
            p.responseTime = wT;
            int end = readCnt - (io.useProtocol == Protocol.Modbus ? 2 : 0);
            if (ret != (short)ErrorCode.NoError)
                return ret;
            if (end <= 3 || recBuf[1] != 0x46 || recBuf[2] != sub)
                return (short)ErrorCode.ResultStrCheckError;
            data = new byte[end - 3];
            Array.Copy(recBuf, 3, data, 0, data.Length);
            return ret;
        }

        // Printable bytes as text, otherwise as hex digits (BCD style, 0x70 0x17 -> "7017") with
        // trailing zero padding trimmed.
        static string ModbusText(byte[] data)
        {
            foreach (byte b in data)
                if (b < 0x20 || b > 0x7E)
                {
                    string hex = BitConverter.ToString(data).Replace("-", "");
                    while (hex.EndsWith("00")) hex = hex.Substring(0, hex.Length - 2);
                    return hex;
                }
            return Encoding.ASCII.GetString(data);
        }

        /// <summary>
        /// Reads the module name: "$AAM" -> "!AA&lt;name&gt;" over DCON; over Modbus the request
        /// "AA 46 00" (function 0x46, sub-function 0; see Modbus46 for the reply).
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
                byte[] data = null;
                ret = Modbus46(io, p, 0x00, ref data);
                if (ret == (short)ErrorCode.NoError)
                    name = ModbusText(data);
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

        // "$AAF" -> "!AA<firmware>"; over Modbus "AA 46 03" (see Modbus46).
        public static short GetFirmware(CIO io, ref string fw)
        {
            CmdDebug p = new CmdDebug("GetFirmware");
            p.cmdType = (short)CmdType.GET_QUIET;
            if (io.useProtocol > Protocol.DCON)
            {
                byte[] data = null;
                short r = Modbus46(io, p, 0x03, ref data);
                if (r == (short)ErrorCode.NoError)
                    fw = ModbusText(data);
                return r;
            }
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

        // Over Modbus "AA 46 05" -> data bits, npe (0 N81, 1 O81, 2 E81, 3 N82, as the search
        // codes it), the protocol in use and the supported protocol (see Modbus46).
        public static short GetCommunicationPara(CIO io, ref CmdDebug p, ref byte dataBits, ref byte npe, ref byte used, ref byte supported)
        {
            byte[] data = null;
            p.cmdType = (short)CmdType.GET_QUIET;
            short ret = Modbus46(io, p, 0x05, ref data);
            if (ret != (short)ErrorCode.NoError)
                return ret;
            if (data.Length < 4)
                return (short)ErrorCode.ResultStrCheckError;
            dataBits = data[0];
            npe = data[1];
            used = data[2];
            supported = data[3];
            return ret;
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
