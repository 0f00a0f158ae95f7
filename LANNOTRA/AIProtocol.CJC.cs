/*
 * Reads and writes cold-junction offsets, temperature offsets, the 7016 channel selection, an AI
 * module's digital output and a bridge setting, over either the DCON ASCII protocol or Modbus as
 * chosen per call by io.useProtocol. Each method records the command name, the command text, the
 * reply and the response time in the CmdDebug passed by reference, and returns an ErrorCode value
 * as a short, with 0 meaning success. On the DCON path, slot or offline modules not flagged
 * remote8K go through the OffLineIO command cache. Getters build a reply from the cached entry, a
 * live module overwrites it with its real reply, and a good reply is written back to the cache;
 * setters store their command body in the cache before a live module is sent the command. On the
 * Modbus path, ModbusTool.GetModbusCmd may supply the function code and register; when it returns
 * false the method logs this and builds a raw frame from built-in addresses.
 */
using System;

namespace LANNOTRA
{
    /// <summary>
    /// AI/AO模块[Protocol模块]
    /// </summary>
    public static partial class AIProtocol
    {
        /// <summary>
        /// 转换冷端温度补偿:
        /// </summary>
        /// <param name="io">待操作的模块对象CIO,例如io</param>
        /// <param name="p">指令结构,用于保存其它状态属性,例如p</param>
        /// <param name="chIndex">通道号不用参数传入时设置为-1,例如$AA9CH
        /// 或$AASnCH通道index，0-7</param>
        /// <param name="CJCOffset">冷端温度补偿,例如7.0</param>
        /// <returns>返回码:0成功</returns>
        public static short GetCJCOffset(CIO io, ref CmdDebug p, short chIndex,
            ref float CJCOffset)
        {
            // dlen and dTime receive the reply length and response time from the bus calls; ret
            // starts as NoError and is overwritten by each cache or bus step below.
            short dlen = 0, dTime = 0, ret = (short)ErrorCode.NoError;
            // The caller's CmdDebug is replaced by a fresh object, so nothing the caller put in p
            // before this call survives; the other methods here write into the existing p instead.
            p = new CmdDebug("");
            p.cmdType = (int)CmdType.GET;
            // chIndex -1 selects the module-wide offset; any other value is a channel and gets
            // Var.CHStr's channel text in front of the name.
            if (chIndex == -1)
                p.cmdName = "MODULE_CJC_OFFSET";
            else
                p.cmdName = Var.CHStr((int)chIndex) + "CJC_OFFSET";
            switch (io.useProtocol)
            {
                // Protocol.Invalid is handled exactly like DCON, so a module with no protocol
                // chosen still gets the ASCII command.
                case Protocol.Invalid:
                case Protocol.DCON:
                    string cmd = string.Empty, reStr = string.Empty;
                    // normalIO modules are addressed by net address alone; any other module type
                    // also carries its slot after an 'S'. Example: address 1, channel 3 gives
                    // "$019C3", and in slot 2 it gives "$01S2C39".
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {//非底座
                        if (chIndex == -1)
                        {
                            cmd = string.Format("${0:X2}9", io.netAddress);
                        }
                        else
                        {
                            cmd = string.Format("${0:X2}9C{1:X1}", io.netAddress, chIndex);
                        }
                    }
                    else
                    {
                        if (chIndex == -1)
                        {
                            cmd = string.Format("${0:X2}S{1:X1}9", io.netAddress, io.slotLocate);
                        }
                        else
                        {
                            cmd = string.Format("${0:X2}S{1:X1}C{2:X1}9",
                                io.netAddress, io.slotLocate, chIndex);
                        }

                    }

                    p.cmd = cmd;
                    #region Offline IO
                    // For slot or offline modules not flagged remote8K, a reply is first built
                    // from the OffLineIO cache; for a live module the bus reply below replaces it,
                    // so the cache decides the result only when the module is offline.
                    if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                    {
                        int index = -1; string xml = string.Empty;
                        if (chIndex == -1)
                            xml = "MODULE_CJC_OFFSET";
                        else
                            xml = string.Format("CH{0}_CJC_OFFSET", chIndex);
                        // An empty entry or a negative index is reported as TimeOut.
                        string RpCmd = OffLineIO.GetCmd(io.slotLocate, xml, ref index);
                        if (RpCmd == string.Empty || index < 0)
                            ret = (short)ErrorCode.TimeOut;
                        else
                        {
                            // The two hex digits just before the entry's last character are parsed
                            // as a byte and used as the reply's lead character. The five
                            // characters from index 3 are the sign and four hex digits; an entry
                            // written below as "249" + "+02BC" + "21F" yields "+02BC".
                            string addr = Convert.ToChar(
                                Convert.ToByte(RpCmd.Substring(RpCmd.Length - 3, 2), 16)).ToString();
                            string data =
                                RpCmd.Substring(3, 5);
                            // The rebuilt reply has the same shape as a live one (lead character,
                            // two-digit address, data), so one parser below serves both.
                            reStr = string.Format("{0}{1:X2}{2}", addr, io.netAddress, data);
                            ret = (short)ErrorCode.NoError;
                        }
                    }
                    #endregion
                    #region Online IO
                    // A live module always queries the bus here, and both reStr and ret are
                    // replaced; an offline module keeps the cache result.
                    if (!io.isOffline)
                    {
                        ret = IOAPI.doDCONCmd(io, p, ref dlen, p.cmd, ref reStr, ref dTime);
                    }

                    // The reply text and time are stored in p before any parsing, so p.rec holds
                    // the text even when the check below fails.
                    if (ret == (short)ErrorCode.NoError)
                    {
                        p.responseTime = dTime;
                        p.rec = reStr;
                        // A good reply is '!', two address characters, a sign at index 3 and four
                        // hex digits from index 4.
                        if (reStr.Length > 0 && reStr[0] == '!')
                        {
                            // Example: "!01+02BC" gives rCJC 0x02BC = 700, so the module-wide
                            // offset becomes 7.00.
                            ushort rCJC = Convert.ToUInt16(reStr.Substring(4, 4), 16);
                            if (reStr.Substring(3, 1) == "+")
                            {
                                if (chIndex == -1)
                                {
                                    CJCOffset = rCJC / 100f;
                                }
                                else
                                {
                                    // For channel offsets, IDs containing "7019" or "8019" use
                                    // hundredths like the module value; all others use tenths, so
                                    // the same 700 gives 70.0.
                                    if (io.module.ID.IndexOf("7019") >= 0 ||
                                       io.module.ID.IndexOf("8019") >= 0)
                                        CJCOffset = rCJC / 100f;
                                    else
                                        CJCOffset = rCJC / 10f;
                                }
                            }
                            else if (reStr.Substring(3, 1) == "-")
                            {
                                // A '-' sign negates the same magnitude. If index 3 holds any
                                // other character, CJCOffset is left unchanged and NoError is
                                // still returned.
                                if (chIndex == -1)
                                {
                                    CJCOffset = rCJC * -1 / 100f;
                                }
                                else
                                {
                                    if (io.module.ID.IndexOf("7019") >= 0 ||
                                       io.module.ID.IndexOf("8019") >= 0)
                                        CJCOffset = rCJC * -1 / 100f;
                                    else
                                        CJCOffset = rCJC * -1 / 10f;
                                }
                            }
                            #region offline IO
                            // After a good reply, the cache entry is rewritten from the reply data
                            // so a later offline read returns this value. GetCmd is called only to
                            // obtain the entry's index, and its string is replaced at once.
                            if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                            {
                                int index = -1; string xml = string.Empty;
                                if (chIndex == -1)
                                    xml = "MODULE_CJC_OFFSET";
                                else
                                    xml = string.Format("CH{0}_CJC_OFFSET", chIndex);
                                string RpCmd = OffLineIO.GetCmd(io.slotLocate, xml, ref index);
                                string data =
                                  reStr.Substring(3, reStr.Length - 3);
                                // The entry becomes "249", the reply data from index 3 to the end,
                                // "C" and the channel for channel offsets, then "21F". This is the
                                // layout the offline read above slices at index 3 for five
                                // characters.
                                if (chIndex == -1)
                                    RpCmd = "249" + data + "21F";
                                else
                                    RpCmd = "249" + data + "C" + chIndex + "21F";
                                string reCmd = OffLineIO.UpdateCmd(io,
                                    io.netAddress, io.slotLocate, ref index, xml, RpCmd);
                            }
                            #endregion
                            // ret is set back to NoError, so the cache update never changes the
                            // result.
                            ret = (short)ErrorCode.NoError;
                        }
                        else
                            ret = (short)ErrorCode.ResultStrCheckError;
                    }
                    #endregion
                    break;
                // Every protocol other than DCON or Invalid takes this Modbus path.
                default:
                    ushort modReg;
                    // 70 is 0x46, so the frame is address, 46, 2B, then 00 for the module value or
                    // 0x80 plus the channel. Example: address 1, channel 3 gives "01 46 2B 83".
                    modReg = 70;
                    if (chIndex == -1)
                        p.cmd = string.Format("{0:X2} {1:X2} 2B 00",
                            io.netAddress, modReg);
                    else
                        p.cmd = string.Format("{0:X2} {1:X2} 2B {2:X2}",
                            io.netAddress, modReg, 0x80 + chIndex);
                    byte[] sCmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rBuf = new byte[1024];
                    // doModbusCmd fills rBuf and dlen and reports its result through the return
                    // code, which is passed back unchanged on failure.
                    ret = IOAPI.doModbusCmd(io, p, (short)sCmd.Length, sCmd, ref dlen, rBuf, ref dTime);
                    if (ret == (short)ErrorCode.NoError)
                    {
                        short val = 0;
                        if (chIndex == -1)
                        {
                            // Bytes 3 and 4 form a big-endian value that is cast to signed.
                            // Example: 0xFF, 0x38 gives -200, so -2.00.
                            val = (short)(rBuf[3] * 256 + rBuf[4]);
                            CJCOffset = val / 100f;
                        }
                        else
                        {
                            if (io.module.ID.IndexOf("7019") >= 0 || io.module.ID.IndexOf("8019") >= 0)
                            {
                                val = (short)(rBuf[3] * 256 + rBuf[4]);
                                CJCOffset = val / 100f;
                            }
                            else
                            {
                                // For other modules only byte 4 is used, as a signed byte in
                                // tenths. Example: 0xF6 is -10, giving -1.0.
                                val = rBuf[4];
                                CJCOffset = (sbyte)val / 10f;
                            }
                        }
                        p.responseTime = dTime;
                        p.rec = Protocol.ModbusByteToStr(rBuf, dlen);
                        ret = (short)ErrorCode.NoError;
                    }
                    else
                    {
                        // On failure, whatever bytes arrived are still recorded in p, and ret
                        // carries the error.
                        p.responseTime = dTime;
                        p.rec = Protocol.ModbusByteToStr(rBuf, dlen);
                    }
                    break;
            }
            return ret;
        }
        /// <summary>
        /// 获取AI底板的冷端温度:
        /// 读取内置的温度传感器值.
        /// </summary>
        /// <param name="io">操作模块</param>
        /// <param name="p">返回指令的状态属性</param>
        /// <param name="CJCTemp">温度值</param>
        /// <returns>返回码:0成功</returns>
        public static short GetCJCTemp(CIO io, ref CmdDebug p, ref float CJCTemp)
        {
            short dlen = 0, dTime = 0, ret = (short)ErrorCode.NoError;
            // cmdType is set to -1 rather than to a CmdType value, and p is written into rather
            // than replaced.
            p.cmdType = -1;
            p.cmdName = "CJC_TEMPERATURE";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    string cmd = string.Empty, reStr = string.Empty;
                    // Example: address 1 gives "$013", and in slot 2 it gives "$01S23".
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        cmd = string.Format("${0:X2}3", io.netAddress);
                    }
                    else
                    {
                        cmd = string.Format("${0:X2}S{1:X1}3", io.netAddress, io.slotLocate);
                    }

                    p.cmd = cmd;
                    // Offline modules are not queried: the temperature is reported as 0 with
                    // NoError, and nothing is sent or cached.
                    if (io.isOffline)
                    {
                        CJCTemp = 0;
                        ret = (short)ErrorCode.NoError;
                    }
                    else
                    {
                        ret = IOAPI.doDCONCmd(io, p, ref dlen, cmd, ref reStr, ref dTime);
                        if (ret == (short)ErrorCode.NoError)
                        {
                            p.responseTime = dTime;
                            p.rec = reStr;
                            // A good reply starts with '>', followed by seven characters parsed as
                            // a number using Var.provider. Example: ">+025.30" gives 25.3.
                            if (reStr[0] == '>')
                            {
                                CJCTemp = Convert.ToSingle(reStr.Substring(1, 7),
                                    Var.provider);
                                ret = (short)ErrorCode.NoError;
                            }
                            else
                                ret = (short)ErrorCode.ResultStrCheckError;
                        }
                    }
                    break;
                default:
                    ushort addr, fc;
                    // The defaults are 4 and 0x80, and GetModbusCmd may replace them with the
                    // module's own mapping. When it returns false, only a log line is written and
                    // the read still goes out with whatever values addr and fc hold.
                    addr = 4;
                    fc = 0x80;
                    string TagName = string.Empty;
                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref addr, ref fc))
                    {//Use Special
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                    }
                    ushort regV = 0;
                    ret = ModFun.modReadInt(io, ref p, addr, fc, ref regV);
                    if (ret == (short)ErrorCode.NoError)
                    {
                        // The register holds signed hundredths. Example: 0x09C4 is 2500, giving
                        // 25.00, and 0xFF9C is -100, giving -1.00.
                        CJCTemp = ((short)regV) / 100f;
                    }
                    break;
            }
            return ret;
        }
        /// <summary>
        /// 设置AI底板Temperature温度Offset偏移值:
        /// </summary>
        /// <param name="io">待操作的模块对象CIO,例如io</param>
        /// <param name="p">指令结构,用于保存其它状态属性,例如p</param>
        /// <param name="chIndex">通道号,例如$AA9CH
        /// 或$AASnCH通道index，0-7</param>
        /// <param name="Offset">温度偏移Value值,Value例如-40 or 10</param>
        /// <returns>返回码:0成功</returns>
        public static short SetTemperatureOffset(CIO io, ref CmdDebug p,
            short chIndex, short Offset)
        {
            short dlen = 0, dTime = 0, ret = (short)ErrorCode.NoError;
            p.cmdType = (int)CmdType.SET;
            p.cmdName = Var.CHStr((int)chIndex) + "TEMPERATURE_OFFSET";
            switch (io.useProtocol)
            {
                case Protocol.DCON:
                case Protocol.Invalid:
                    string cmd = string.Empty, reStr = string.Empty;
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {//非底座
                        // Offset is sent as its low byte in two hex digits, so a negative value
                        // goes as two's complement. Example: address 1, channel 2, Offset -40
                        // gives "@01A2C2TD8", and Offset 10 ends in "T0A".
                        cmd = string.Format("@{0:X2}A2C{1:X1}T{2:X2}", io.netAddress,
                            chIndex, (Offset & 0xFF));
                    }
                    else
                    {
                        cmd = string.Format("@{0:X2}S{1:X1}C{2:X1}A2T{3:X2}", io.netAddress,
                            io.slotLocate, chIndex, (Offset & 0xFF));
                    }

                    p.cmd = cmd;
                    #region Offline IO
                    // Slot or offline modules store the command body that follows the lead
                    // character and address under this channel's key, along with the lead
                    // character's code in hex. "@01A2C2TD8" stores "A2C2TD8" with code "40". A
                    // negative index is reported as TimeOut.
                    if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                    {
                        int index = -1;
                        string cdStr = cmd.Substring(3);
                        string cmdName = string.Format("CH{0}_TEMPERATURE_OFFSET", chIndex);
                        reStr = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate,
                            ref index, string.Format("{0:X2}", Convert.ToByte(cmd[0])), cmdName, cdStr);
                        if (index < 0)
                            ret = (short)ErrorCode.TimeOut;
                        else
                            ret = (short)ErrorCode.NoError;
                    }
                    #endregion
                    #region Online IO
                    // A live module is still sent the command, and its reply decides ret over the
                    // cache result.
                    if (!io.isOffline)
                    {
                        ret = IOAPI.doDCONCmd(io, p, ref dlen, p.cmd, ref reStr, ref dTime);
                    }
                    if (ret == (short)ErrorCode.NoError)
                    {
                        p.responseTime = dTime;
                        p.rec = reStr;
                        // Only the leading '!' is checked; an acknowledgement carries nothing else
                        // to parse.
                        if (reStr.Length > 0 && reStr[0] == '!')
                        {
                        }
                        else
                            ret = (short)ErrorCode.ResultStrCheckError;
                    }
                    #endregion
                    break;
                // Only the three Modbus variants are handled; any other protocol returns CmdError.
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    ushort modLoc;
                    ushort modReg; string TagName = string.Empty;
                    // The defaults are function 6 (write single register) and register 0;
                    // GetModbusCmd may replace both.
                    modLoc = 6; modReg = 0;
                    if (!ModbusTool.GetModbusCmd(io, ref p, chIndex,
                        1/*0-write,1-read*/, ref modLoc, ref modReg))
                    {//Use Special
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // Without a mapping, the register is 0xC0 plus the channel for ID "tTH8",
                        // and 0x20 plus the channel otherwise.
                        if (io.module.ID == "tTH8")
                            modReg = 0xC0;
                        else
                            modReg = 0x20;
                        // The data word carries the offset in its low byte, with FF above it for
                        // negatives. With function 6, address 1, channel 2: -40 gives "01 06 01 22
                        // FF D8" and 10 gives "01 06 01 22 00 0A".
                        if (Offset < 0)
                            p.cmd = string.Format("{0:X2} {1:X2} 01 {2:X2} FF {3:X2}",
                               io.netAddress, modLoc, (modReg + chIndex), Offset & 0xFF);
                        else
                            p.cmd = string.Format("{0:X2} {1:X2} 01 {2:X2} 00 {3:X2}",
                               io.netAddress, modLoc, (modReg + chIndex), Offset);
                        byte[] sCmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] rBuf = new byte[1024];
                        ret = IOAPI.doModbusCmd(io, p, (short)sCmd.Length, sCmd, ref dlen, rBuf, ref dTime);
                        if (ret == (short)ErrorCode.NoError)
                        {
                            p.responseTime = dTime;
                            p.rec = Protocol.ModbusByteToStr(rBuf, dlen);
                            ret = (short)ErrorCode.NoError;
                        }
                        else
                        {
                            p.responseTime = dTime;
                            p.rec = Protocol.ModbusByteToStr(rBuf, dlen);
                        }
                    }
                    //Write Int
                    else
                    {
                        // With a mapping, the value is sign-extended from its low byte, so -40
                        // becomes 0xFFD8 and 10 stays 0x000A before it is written to the mapped
                        // register.
                        if (Offset < 0)
                            ret = ModFun.modWriteInt(io, ref p, modReg, (short)(0xFF00 | (Offset & 0xFF)));
                        else
                            ret = ModFun.modWriteInt(io, ref p, modReg, (short)(Offset & 0xFF));
                    }
                    break;
                default:
                    ret = (short)ErrorCode.CmdError;
                    break;
            }
            return ret;
        }
        /// <summary>
        /// 获取AI底板的Temperature温度Offset偏移校准值:
        /// </summary>
        /// <param name="io">待操作的模块对象CIO,例如io</param>
        /// <param name="p">指令结构,用于保存其它状态属性,例如p</param>
        /// <param name="chIndex">通道号,例如$AA9CH
        /// 或$AASnCH通道index，0-7</param>
        /// <param name="Offset">返回Temperature Offset偏移校准值,例如:-40 or 10</param>
        /// <returns>返回码:0成功</returns>
        public static short GetTemperatureOffset(CIO io, ref CmdDebug p, short chIndex, ref float Offset)
        {
            short dlen = 0, dTime = 0, ret = (short)ErrorCode.NoError;
            p.cmdType = (int)CmdType.GET;
            p.cmdName = Var.CHStr((int)chIndex) + "TEMPERATURE_OFFSET";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    string cmd = string.Empty, reStr = string.Empty;
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {//非底座
                        // Example: address 1, channel 2 gives "@01A3C2", and in slot 4 it gives
                        // "@01S4C2A3".
                        cmd = string.Format("@{0:X2}A3C{1:X1}", io.netAddress, chIndex);
                    }
                    else
                    {
                        cmd = string.Format("@{0:X2}S{1:X1}C{2:X1}A3",
                            io.netAddress, io.slotLocate, chIndex);
                    }

                    p.cmd = cmd;
                    #region Offline IO
                    // Slot or offline modules first rebuild a reply from the cached entry for this
                    // channel; a live module's real reply replaces it below.
                    if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K) //If Offline IO
                    {
                        int index = -1; string xml = string.Format("CH{0}_TEMPERATURE_OFFSET", chIndex);
                        string RpCmd = OffLineIO.GetCmd(io.slotLocate, xml, ref index);
                        if (RpCmd == string.Empty || index < 0)
                            ret = (short)ErrorCode.TimeOut;
                        else
                        {
                            // The two characters at index 7 are taken as data. For an entry laid
                            // out as written further down, "40A2C2TD8" followed by "21F", they are
                            // "D8".
                            string addr = Convert.ToChar(
                                Convert.ToByte(RpCmd.Substring(RpCmd.Length - 3, 2), 16)).ToString();
                            string data =
                                RpCmd.Substring(7, 2);
                            reStr = string.Format("{0}{1:X2}{2}", addr, io.netAddress, data);
                            ret = (short)ErrorCode.NoError;
                        }
                    }
                    #endregion
                    #region Online IO
                    if (!io.isOffline)
                    {
                        ret = IOAPI.doDCONCmd(io, p, ref dlen, p.cmd, ref reStr, ref dTime);
                    }

                    if (ret == (short)ErrorCode.NoError)
                    {
                        p.responseTime = dTime;
                        p.rec = reStr;
                        if (reStr.Length > 0 && reStr[0] == '!')
                        {
                            // The two hex digits at index 3 are a signed byte in tenths. Example:
                            // "!01D8" gives -40, so -4.0, and "!010A" gives 1.0.
                            Offset = (Convert.ToSByte(reStr.Substring(3, 2), 16)) / 10f;
                            #region offline IO
                            // A good reply refreshes this channel's cache entry. GetCmd only
                            // supplies the index, and the entry is rebuilt as "40A2C", the
                            // channel, "T", the reply data after index 3, and "21F".
                            if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                            {
                                int index = -1; string xml = string.Format("CH{0}_TEMPERATURE_OFFSET", chIndex);
                                string RpCmd = OffLineIO.GetCmd(io.slotLocate, xml, ref index);
                                string data =
                                  reStr.Substring(3, reStr.Length - 3);
                                RpCmd = "40A2C" + chIndex + "T" + data + "21F";
                                string reCmd = OffLineIO.UpdateCmd(io,
                                    io.netAddress, io.slotLocate, ref index, xml, RpCmd);
                            }
                            #endregion
                            ret = (short)ErrorCode.NoError;
                        }
                        else
                            ret = (short)ErrorCode.ResultStrCheckError;
                    }
                    #endregion
                    break;
                default:
                    ushort modLoc;
                    ushort modReg; string TagName = string.Empty;
                    // The defaults are function 3 (read holding registers) and register 0x20.
                    modLoc = 3; modReg = 0x20;
                    if (!ModbusTool.GetModbusCmd(io, ref p, chIndex,
                        1/*0-write,1-read*/, ref modLoc, ref modReg))
                    {//Use Special
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // Without a mapping, one register is read at 0x01C0 plus the channel for
                        // "tTH8", or 0x0120 plus the channel otherwise. Example with function 3,
                        // address 1, channel 2: "01 03 01 22 00 01".
                        if (io.module.ID == "tTH8")
                            p.cmd = string.Format("{0:X2} {1:X2} 01 {2:X2} 00 01",
                                io.netAddress, modLoc, (0xC0 + chIndex));
                        else
                            p.cmd = string.Format("{0:X2} {1:X2} 01 {2:X2} 00 01",
                                io.netAddress, modLoc, (0x20 + chIndex));

                        byte[] sCmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] rBuf = new byte[1024];
                        ret = IOAPI.doModbusCmd(io, p, (short)sCmd.Length, sCmd, ref dlen, rBuf, ref dTime);

                        if (ret == (short)ErrorCode.NoError)
                        {
                            // rBuf[4] is the low byte of the single register in the reply, read
                            // signed in tenths, so 0xD8 gives -4.0.
                            Offset = (sbyte)rBuf[4] / 10f;
                            p.responseTime = dTime;
                            p.rec = Protocol.ModbusByteToStr(rBuf, dlen);
                            ret = (short)ErrorCode.NoError;
                        }
                        else
                        {
                            p.responseTime = dTime;
                            p.rec = Protocol.ModbusByteToStr(rBuf, dlen);
                        }
                    }
                    else//Use Normal
                    {
                        ushort regV = 0;
                        ret = ModFun.modReadInt(io, ref p, modLoc, modReg, ref regV);
                        if (ret == (short)ErrorCode.NoError)
                        {
                            // Only the low byte of the mapped register counts, so 0xFFD8 and
                            // 0x00D8 both give -4.0.
                            Offset = (sbyte)(regV & 0xFF) / 10f;
                            ret = (short)ErrorCode.NoError;
                        }
                    }
                    break;
            }
            return ret;
        }
        /// <summary>
        /// 设置AI模块的DO输出:
        /// </summary>
        /// <param name="io">待操作的模块对象CIO,例如io</param>
        /// <param name="p">指令结构,用于保存其它状态属性,例如p</param>
        /// <param name="chIndex">输出通道号</param>
        /// <param name="DOut">
        ///   DOut = 1: Output High[对应Dcon指令DO +]  
        ///   DOut = 0: Output Low [对应Dcon指令DO -]
        /// </param>
        /// <returns>返回码:0成功</returns>
        public static short SetAI_DOOutput(CIO io, ref CmdDebug p, short chIndex, short DOut)
        {
            short dlen = 0, dTime = 0, ret = (short)ErrorCode.NoError;
            // cmdType is set to 2 directly rather than through CmdType.
            p.cmdType = 2;
            p.cmdName = Var.CHStr((int)chIndex) + "MFDO";
            switch (io.useProtocol)
            {
                case Protocol.DCON:
                case Protocol.Invalid:
                    // On the DCON path only normalIO modules are handled; any other module type
                    // sends nothing and returns NoError.
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {//非底座
                        string cmd = string.Empty, reStr = string.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // DOut is written as two hex digits. Example: address 1 with DOut 1
                            // gives "@01DO01".
                            cmd = string.Format("@{0:X2}DO{1:X2}", io.netAddress, DOut);
                        }
                        else
                        {
                            cmd = string.Format("@{0:X2}S{1}DO{2:X2}",
                                io.netAddress, io.slotLocate, DOut);
                        }

                        p.cmd = cmd;
                        #region Online IO
                        // An offline module is not contacted; a fixed "!01" reply is used, so the
                        // acknowledgement check below passes.
                        if (!io.isOffline)
                        {
                            ret = IOAPI.doDCONCmd(io, p, ref dlen, cmd, ref reStr, ref dTime);
                        }
                        else { ret = (short)ErrorCode.NoError; reStr = "!01"; }
                        if (ret == (short)ErrorCode.NoError)
                        {
                            p.responseTime = dTime;
                            p.rec = reStr;
                            if (reStr[0] == '!')
                            {
                            }
                            else
                                ret = (short)ErrorCode.ResultStrCheckError;
                        }
                        else
                        {
                            // On failure, if the reply starts with '?' and io.wdtTimeout is set, a
                            // configuration event asks for the watchdog status to be cleared. The
                            // error code is returned in either case.
                            if (reStr[0] == '?')
                            {
                                if (io.wdtTimeout)
                                    EventCenter.OnIOConfigEvent(io, (int)ConfigGrade.normalConfigError,
                                        "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                            }
                            return ret;
                        }

                        #endregion
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    ushort code;
                    ushort addr;
                    string TagName = string.Empty;
                    // The defaults are function 5 (write single coil) and coil 0.
                    code = 5; addr = 0;
                    if (!ModbusTool.GetModbusCmd(io, ref p, chIndex,
                        1/*0-write,1-read*/, ref code, ref addr))
                    {//Use Special
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // Without a mapping, the listed module IDs address the coil by channel
                        // number alone; all other modules use 0x20 plus the channel.
                        if (io.module.ID == "7005" || io.module.ID.IndexOf("026") >= 0
                            || io.module.ID == "7002" || io.module.ID == "2002"
                            || io.module.ID.IndexOf("DL30") >= 0 || io.module.ID == "tAD4P2C2"
                            || io.module.ID == "XV308" || io.module.ID == "XV310"
                            || io.module.ID.IndexOf("CL21") >= 0 || io.module.ID.IndexOf("CL203") >= 0)
                        {
                            addr = (ushort)(chIndex);
                        }
                        else
                        {
                            addr = (ushort)(0x20 + chIndex);
                        }

                        // The coil address is split into high and low bytes; FF 00 turns the coil
                        // on and 00 00 turns it off. Example: address 1, channel 2, on a module
                        // not listed gives "01 05 00 22 FF 00".
                        if (DOut > 0)
                            p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} FF 00",
                                io.netAddress, code, addr / 256, addr % 256);
                        else
                            p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 00",
                                io.netAddress, code, addr / 256, addr % 256);

                        byte[] sCmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] rBuf = new byte[1024];
                        ret = IOAPI.doModbusCmd(io, p, (short)sCmd.Length, sCmd, ref dlen, rBuf, ref dTime);

                        if (ret == (short)ErrorCode.NoError)
                        {
                            p.responseTime = dTime;
                            p.rec = Protocol.ModbusByteToStr(rBuf, dlen);
                            // The watchdog event is raised whenever io.wdtTimeout is set, whether
                            // or not the write succeeded.
                            if (io.wdtTimeout)
                                EventCenter.OnIOConfigEvent(io, (int)ConfigGrade.normalConfigError,
                                    "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                            ret = (short)ErrorCode.NoError;
                        }
                        else
                        {
                            p.responseTime = dTime;
                            p.rec = Protocol.ModbusByteToStr(rBuf, dlen);
                            if (io.wdtTimeout)
                                EventCenter.OnIOConfigEvent(io, (int)ConfigGrade.normalConfigError,
                                    "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                        }
                    }
                    else
                    {
                        // With a mapping, any positive DOut turns the coil on, and zero or a
                        // negative value turns it off.
                        if (DOut > 0)
                            ret = ModFun.modWriteSingleCoil(io, ref p, addr, true);
                        else
                            ret = ModFun.modWriteSingleCoil(io, ref p, addr, false);
                        if (ret == (short)ErrorCode.NoError)
                        {
                            ret = (short)ErrorCode.NoError;
                        }
                    }
                    break;
                default:
                    ret = (short)ErrorCode.CmdError;
                    break;
            }
            return ret;
        }
        /// <summary>
        /// 设置7016的通道:
        /// </summary>
        /// <param name="io">待操作的模块对象CIO,例如io</param>
        /// <param name="p">指令结构,用于保存其它状态属性,例如p</param>
        /// <param name="SelCh">选择的通道号</param>
        /// <returns>返回码:0成功</returns>
        public static short Set7016ChannelSelect(CIO io, ref CmdDebug p, short SelCh)
        {
            short dlen = 0, dTime = 0, ret = (short)ErrorCode.NoError;
            p.cmdType = (int)CmdType.SET;
            p.cmdName = "7016_CHANNEL_SELECT";
            switch (io.useProtocol)
            {
                case Protocol.DCON:
                case Protocol.Invalid:
                    // On DCON only normalIO modules are handled; other module types send nothing
                    // and return NoError.
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        string cmd = string.Empty, reStr = string.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // SelCh is written as one hex digit. Example: address 1, channel 5
                            // gives "$0135".
                            cmd = string.Format("${0:X2}3{1:X1}", io.netAddress, SelCh);
                        }

                        p.cmd = cmd;
                        #region Offline IO
                        // Slot or offline modules store the body after "$AA" under
                        // "CHANNEL_SELECTED", the key that Set7016DualChannel also writes and
                        // Get7016ChannelSelect reads; a negative index means TimeOut.
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K) //If Offline IO
                        {
                            int index = -1;
                            string cdStr = cmd.Substring(3);
                            reStr = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate,
                                ref index, string.Format("{0:X2}", Convert.ToByte(cmd[0])), "CHANNEL_SELECTED", cdStr);
                            if (index < 0)
                                ret = (short)ErrorCode.TimeOut;
                            else
                                ret = (short)ErrorCode.NoError;
                        }
                        #endregion
                        #region Online IO
                        if (!io.isOffline)
                        {
                            ret = IOAPI.doDCONCmd(io, p, ref dlen, p.cmd, ref reStr, ref dTime);
                        }
                        // Success needs a '!' reply. After any failed exchange the thread sleeps
                        // 300 ms before returning, which delays the caller by that time.
                        if (ret == (short)ErrorCode.NoError)
                        {
                            p.responseTime = dTime;
                            p.rec = reStr;
                            if (reStr.Length > 0 && reStr[0] == '!')
                            {
                            }
                            else
                                ret = (short)ErrorCode.ResultStrCheckError;
                        }
                        else System.Threading.Thread.Sleep(300);
                        #endregion
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    ushort modLoc;
                    ushort modReg; string TagName = string.Empty;
                    // The defaults are function 6 and register 489, which is 0x01E9, the same
                    // address the raw frame below uses.
                    modLoc = 6; modReg = 489;
                    if (!ModbusTool.GetModbusCmd(io, ref p, SelCh,
                        1/*0-write,1-read*/, ref modLoc, ref modReg))
                    {//Use Special
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // Example with function 6: address 1, channel 5 gives "01 06 01 E9 00 05".
                        p.cmd = string.Format("{0:X2} {1:X2} 01 E9 00 {2:X2}",
                            io.netAddress, modLoc, SelCh);
                        byte[] sCmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] rBuf = new byte[1024];
                        ret = IOAPI.doModbusCmd(io, p, (short)sCmd.Length, sCmd, ref dlen, rBuf, ref dTime);

                        if (ret == (short)ErrorCode.NoError)
                        {
                            p.responseTime = dTime;
                            p.rec = Protocol.ModbusByteToStr(rBuf, dlen);
                            ret = (short)ErrorCode.NoError;
                        }
                        else
                        {
                            p.responseTime = dTime;
                            p.rec = Protocol.ModbusByteToStr(rBuf, dlen);
                        }
                    }
                    else//Use Normal
                    {
                        // With a mapping, SelCh is written to the mapped register unchanged.
                        ret = ModFun.modWriteInt(io, ref p, modReg, SelCh);
                        if (ret == (short)ErrorCode.NoError)
                        {
                            ret = (short)ErrorCode.NoError;
                        }
                    }
                    break;
                default:
                    ret = (short)ErrorCode.CmdError;
                    break;
            }
            return ret;
        }
        /// <summary>
        /// 获取7016通道:
        /// </summary>
        /// <param name="io">待操作的模块对象CIO,例如io</param>
        /// <param name="p">指令结构,用于保存其它状态属性,例如p</param>
        /// <param name="SelCh">通道号,例如0-7</param>
        /// <returns>返回码:0成功</returns>
        public static short Get7016ChannelSelect(CIO io, ref CmdDebug p, ref short SelCh)
        {
            short dlen = 0, dTime = 0, ret = (short)ErrorCode.NoError;
            p.cmdType = (int)CmdType.GET;
            p.cmdName = "7016_CHANNEL_SELECT";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    string cmd = string.Empty, reStr = string.Empty;
                    // Only normalIO modules get a command; for other types cmd stays empty, and it
                    // is still passed to the bus for a live module.
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        cmd = string.Format("${0:X2}3", io.netAddress);
                    }

                    p.cmd = cmd;
                    #region Offline IO
                    // Slot or offline modules rebuild a reply from the shared "CHANNEL_SELECTED"
                    // entry.
                    if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K) //If Offline IO
                    {
                        int index = -1; string xml = "CHANNEL_SELECTED";
                        string RpCmd = OffLineIO.GetCmd(io.slotLocate, xml, ref index);
                        if (RpCmd == string.Empty || index < 0)
                            ret = (short)ErrorCode.TimeOut;
                        else
                        {
                            string addr = string.Empty, data = string.Empty;
                            // A 7-character entry keeps the channel digit at index 3, and any
                            // other length keeps it at index 4. Both cases produce a reply with
                            // the digit at index 3.
                            if (RpCmd.Length == 7)
                            {
                                addr = Convert.ToChar(
                                Convert.ToByte(RpCmd.Substring(RpCmd.Length - 3, 2), 16)).ToString();
                                data = RpCmd.Substring(3, 1);
                                reStr = string.Format("{0}{1:X2}{2}", addr, io.netAddress, data);
                            }
                            else
                            {
                                addr = Convert.ToChar(
                                Convert.ToByte(RpCmd.Substring(RpCmd.Length - 3, 2), 16)).ToString();
                                data = RpCmd.Substring(4, 1);
                                reStr = string.Format("{0}{1:X2}{2}", addr, io.netAddress, data);
                            }

                            ret = (short)ErrorCode.NoError;
                        }
                    }
                    #endregion
                    #region Online IO
                    if (!io.isOffline)
                    {
                        ret = IOAPI.doDCONCmd(io, p, ref dlen, p.cmd, ref reStr, ref dTime);
                    }

                    if (ret == (short)ErrorCode.NoError)
                    {
                        p.responseTime = dTime;
                        p.rec = reStr;
                        if (reStr.Length > 0 && reStr[0] == '!')
                        {
                            // A single hex digit at index 3 is the channel, so "!015" gives 5.
                            // Unlike the other getters here, a good reply does not refresh the
                            // cache.
                            SelCh = Convert.ToInt16(reStr.Substring(3, 1), 16);
                            ret = (short)ErrorCode.NoError;
                        }
                        else
                            ret = (short)ErrorCode.ResultStrCheckError;
                    }
                    #endregion
                    break;
                default:
                    ushort modLoc;
                    ushort modReg; string TagName = string.Empty;
                    // The defaults are function 3 and register 489 (0x01E9); SelCh's incoming
                    // value is passed to GetModbusCmd as the channel.
                    modLoc = 3; modReg = 489;
                    if (!ModbusTool.GetModbusCmd(io, ref p, SelCh,
                        1/*0-write,1-read*/, ref modLoc, ref modReg))
                    {//Use Special
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        p.cmd = string.Format("{0:X2} {1:X2} 01 E9 00 01",
                            io.netAddress, modLoc);
                        byte[] sCmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] rBuf = new byte[1024];
                        ret = IOAPI.doModbusCmd(io, p, (short)sCmd.Length, sCmd, ref dlen, rBuf, ref dTime);

                        if (ret == (short)ErrorCode.NoError)
                        {
                            // SelCh takes only the register's low byte, from rBuf[4].
                            SelCh = rBuf[4];
                            p.responseTime = dTime;
                            p.rec = Protocol.ModbusByteToStr(rBuf, dlen);
                            ret = (short)ErrorCode.NoError;
                        }
                        else
                        {
                            p.responseTime = dTime;
                            p.rec = Protocol.ModbusByteToStr(rBuf, dlen);
                        }
                    }
                    else//Use Normal
                    {
                        ushort regV = 0;
                        ret = ModFun.modReadInt(io, ref p, modLoc, modReg, ref regV);
                        if (ret == (short)ErrorCode.NoError)
                        {
                            // With a mapping, the whole 16-bit register is cast to short.
                            SelCh = (short)regV;
                        }
                    }
                    break;
            }
            return ret;
        }
        /// <summary>
        /// 设置7016双端模式下的采集通道
        /// </summary>
        /// <param name="io">待操作的模块对象CIO,例如io</param>
        /// <param name="p">指令结构,用于保存其它状态属性,例如p</param>
        /// <returns>返回码:0成功</returns>
        public static short Set7016DualChannel(CIO io, ref CmdDebug p)
        {
            short dlen = 0, dTime = 0, ret = (short)ErrorCode.NoError;
            p.cmdType = (int)CmdType.SET;
            p.cmdName = "7016_DUAL_CHANNEL";
            switch (io.useProtocol)
            {
                case Protocol.DCON:
                case Protocol.Invalid:
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        string cmd = string.Empty, reStr = string.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // The command is always "$AA332": the "3" that Set7016ChannelSelect
                            // follows with a channel digit, followed here by a fixed "32".
                            // Example: address 1 gives "$01332".
                            cmd = string.Format("${0:X2}332", io.netAddress);
                        }

                        p.cmd = cmd;
                        #region Offline IO
                        // The body "332" is stored under the same "CHANNEL_SELECTED" key as a
                        // channel selection, so it replaces that selection for later offline
                        // reads.
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K) //If Offline IO
                        {
                            int index = -1;
                            string cdStr = cmd.Substring(3);
                            reStr = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref index,
                                string.Format("{0:X2}", Convert.ToByte(cmd[0])), "CHANNEL_SELECTED", cdStr);
                            if (index < 0)
                                ret = (short)ErrorCode.TimeOut;
                            else
                                ret = (short)ErrorCode.NoError;
                        }
                        #endregion
                        #region Online IO
                        if (!io.isOffline)
                        {
                            ret = IOAPI.doDCONCmd(io, p, ref dlen, p.cmd, ref reStr, ref dTime);
                        }
                        if (ret == (short)ErrorCode.NoError)
                        {
                            p.responseTime = dTime;
                            p.rec = reStr;
                            if (reStr.Length > 0 && reStr[0] == '!')
                            {
                            }
                            else
                                ret = (short)ErrorCode.ResultStrCheckError;
                        }
                        #endregion
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    ushort modLoc;
                    ushort modReg; string TagName = string.Empty;
                    // The defaults are function 6 and register 489. Both paths write the value 2
                    // to the register that Set7016ChannelSelect writes a channel to.
                    modLoc = 6; modReg = 489;
                    if (!ModbusTool.GetModbusCmd(io, ref p, -1,
                        1/*0-write,1-read*/, ref modLoc, ref modReg))
                    {//Use Special
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        p.cmd = string.Format("{0:X2} {1:X2} 1 E9 00 02",
                            io.netAddress, modLoc);
                        byte[] sCmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] rBuf = new byte[1024];
                        ret = IOAPI.doModbusCmd(io, p, (short)sCmd.Length, sCmd, ref dlen, rBuf, ref dTime);

                        if (ret == (short)ErrorCode.NoError)
                        {
                            p.responseTime = dTime;
                            p.rec = Protocol.ModbusByteToStr(rBuf, dlen);
                            ret = (short)ErrorCode.NoError;
                        }
                        else
                        {
                            p.responseTime = dTime;
                            p.rec = Protocol.ModbusByteToStr(rBuf, dlen);
                        }
                    }
                    else//Use Normal
                    {
                        ret = ModFun.modWriteInt(io, ref p, modReg, 2);
                        if (ret == (short)ErrorCode.NoError)
                        {
                            ret = (short)ErrorCode.NoError;
                        }
                    }
                    break;
                default:
                    ret = (short)ErrorCode.CmdError;
                    break;
            }
            return ret;
        }
        /// <summary>
        /// 获取AI4065Bridge偏差值:
        /// </summary>
        /// <param name="io">待操作的模块对象CIO,例如io</param>
        /// <param name="p">指令结构,用于保存其它状态属性,例如p</param>
        /// <param name="BridgeVal">Bridge值</param>
        /// <returns>返回码:0成功</returns>
        public static short GetAI_Bridge(CIO io, ref CmdDebug p, ref short BridgeVal)
        {
            short dlen = 0, dTime = 0, ret = (short)ErrorCode.NoError;
            // p.cmdName is not assigned in this method, so p keeps whatever name it already held.
            p.cmdType = (int)CmdType.GET;
            switch (io.useProtocol)
            {
                case Protocol.DCON:
                case Protocol.Invalid:
                    string cmd = string.Empty, reStr = string.Empty;
                    // Example: address 1 gives "~01HB", and in slot 3 it gives "~01S3HB".
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        cmd = string.Format("~{0:X2}HB", io.netAddress);
                    }
                    else
                        cmd = string.Format("~{0:X2}S{1}HB",
                            io.netAddress, io.slotLocate);

                    p.cmd = cmd;
                    #region Offline IO
                    // Slot or offline modules rebuild a reply from the "HALF_BRIGDE" entry, taking
                    // two characters after its four-character "7EHB" prefix.
                    if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                    {
                        int index = -1; string xml = "HALF_BRIGDE";
                        string RpCmd = OffLineIO.GetCmd(io.slotLocate, xml, ref index);
                        if (RpCmd == string.Empty || index < 0)
                            ret = (short)ErrorCode.TimeOut;
                        else
                        {
                            string addr = Convert.ToChar(
                                Convert.ToByte(RpCmd.Substring(RpCmd.Length - 3, 2), 16)).ToString();
                            string data =
                                RpCmd.Substring(4, 2);
                            reStr = string.Format("{0}{1:X2}{2}", addr, io.netAddress, data);
                            ret = (short)ErrorCode.NoError;
                        }
                    }
                    #endregion
                    #region Online IO
                    if (!io.isOffline)
                    {
                        ret = IOAPI.doDCONCmd(io, p, ref dlen, p.cmd, ref reStr, ref dTime);
                    }

                    if (ret == (short)ErrorCode.NoError)
                    {
                        p.responseTime = dTime;
                        p.rec = reStr;
                        if (reStr.Length > 0 && reStr[0] == '!')
                        {
                            // The two hex digits at index 3 give the value, so "!0105" gives 5.
                            BridgeVal = Convert.ToInt16(reStr.Substring(3, 2), 16);
                            #region offline IO
                            // A good reply rewrites the cache as "7EHB", the reply data after
                            // index 3, then "21F", so the offline read above finds its digits at
                            // index 4.
                            if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                            {
                                int index = -1; string xml = "HALF_BRIGDE";
                                string RpCmd = OffLineIO.GetCmd(io.slotLocate, xml, ref index);
                                string data =
                                  reStr.Substring(3, reStr.Length - 3);
                                RpCmd = "7EHB" + data + "21F";
                                string reCmd = OffLineIO.UpdateCmd(io,
                                    io.netAddress, io.slotLocate, ref index, "HALF_BRIGDE", RpCmd);
                            }
                            #endregion
                            ret = (short)ErrorCode.NoError;
                        }
                        else
                            ret = (short)ErrorCode.ResultStrCheckError;
                    }
                    #endregion
                    break;
                // The bridge setting exists only on the DCON path; Modbus and every other protocol
                // return CmdError.
                default:
                    ret = (short)ErrorCode.CmdError;
                    break;
            }
            return ret;
        }
        /// <summary>
        /// 设置AI4065Bridge终端电阻:
        /// </summary>
        /// <param name="io">待操作的模块对象CIO,例如io</param>
        /// <param name="p">指令结构,用于保存其它状态属性,例如p</param>
        /// <param name="BridgeVal">Bridge的属性</param>
        /// <returns>返回码:0成功</returns>
        public static short SetAI_Bridge(CIO io, ref CmdDebug p, short BridgeVal)
        {
            short dlen = 0, dTime = 0, ret = (short)ErrorCode.NoError;
            // p.cmdName is left as the caller set it.
            p.cmdType = (int)CmdType.SET;
            switch (io.useProtocol)
            {
                case Protocol.DCON:
                case Protocol.Invalid:
                    string cmd = string.Empty, reStr = string.Empty;
                    // Only normalIO modules are handled; any other module type skips everything
                    // and returns NoError without sending.
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // Example: address 1 with BridgeVal 5 gives "~01HB05".
                            cmd = string.Format("~{0:X2}HB{1:X2}", io.netAddress, BridgeVal);
                        }
                        else
                        {
                            cmd = string.Format("@{0:X2}S{1}HB{2:X2}",
                                io.netAddress, io.slotLocate, BridgeVal);
                        }

                        p.cmd = cmd;
                        #region Offline IO
                        // Slot or offline modules store the body after "~AA", here "HB" and the
                        // value, under "HALF_BRIGDE" with the lead character's code in hex; a
                        // negative index is reported as TimeOut.
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int index = -1;
                            string cdStr = cmd.Substring(3);
                            reStr = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref index,
                                string.Format("{0:X2}", Convert.ToByte(cmd[0])), "HALF_BRIGDE", cdStr);
                            if (index < 0)
                                ret = (short)ErrorCode.TimeOut;
                            else
                                ret = (short)ErrorCode.NoError;
                        }
                        #endregion
                        #region Online IO
                        if (!io.isOffline)
                        {
                            ret = IOAPI.doDCONCmd(io, p, ref dlen, p.cmd, ref reStr, ref dTime);
                        }
                        if (ret == (short)ErrorCode.NoError)
                        {
                            p.responseTime = dTime;
                            p.rec = reStr;
                            if (reStr.Length > 0 && reStr[0] == '!')
                            {
                            }
                            else
                                ret = (short)ErrorCode.ResultStrCheckError;
                        }
                        #endregion
                        // The result is returned here, so the break below is reached on this path
                        // only by module types other than normalIO.
                        return ret;
                    }
                    break;
                // Modbus and other protocols have no bridge command and return CmdError.
                default:
                    ret = (short)ErrorCode.CmdError;
                    break;
            }
            return ret;
        }
    }
}
