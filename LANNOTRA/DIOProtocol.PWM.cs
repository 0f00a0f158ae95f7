/*
 * Reads and writes per-channel PWM settings (continuous pulse mode, pulse count, DI trigger
 * configuration and sync flag) and starts PWM output on an I/O module. Each method picks an ASCII
 * DCON command string or a Modbus request by io.useProtocol. Every method fills the caller's
 * CmdDebug with the command type, a name, the sent command, the reply and the response time, and
 * returns an ErrorCode value as a short. On the DCON path, modules in a slot or in offline mode
 * also read or write a local command table through OffLineIO; an online module then sends the real
 * command, and that result replaces the local one. On the Modbus path, ModbusTool.GetModbusCmd
 * supplies the function and register for p.cmdName; when it returns false the name is logged and a
 * raw frame with fixed addresses is built and sent through IOAPI.doModbusCmd.
 */
using System;
using System.Net.Sockets;
using System.Windows.Forms;
using System.Threading;

namespace LANNOTRA
{
    public static partial class DIOProtocol
    {
            #region Dido
        /// <summary>
        /// Writes the continuous pulse mode of one channel. Returns NoError, TimeOut when the local
        /// table step leaves no entry, ResultStrCheckError when the reply does not start with '!',
        /// the error from the send call, or CmdError for an unhandled protocol. On Modbus only mode
        /// 1 turns the coil on, while DCON sends the value as given.
        /// </summary>
        public static short SetPWMContinueMode(CIO io, ref CmdDebug p, short chIndex, short mode)
        {
            short retryTimes = 0, responseTime = 0;       //數據傳輸響應時間 0：非常好  >     
            short iRet = 0;
            // GetModbusCmd receives p after these are set, and the trigger methods below change
            // cmdName between lookups to reach a different register, so the name must be set
            // before any lookup.
            p.cmdType = (short)CmdType.SET;
            p.cmdName = Var.CHStr(chIndex) + "PWM_PULSE_MODE";
            switch (io.useProtocol)
            {
                // Invalid shares the DCON ASCII path.
                case Protocol.Invalid:
                case Protocol.DCON:
                    string cmd = string.Empty, rec = string.Empty;
                    // normalIO modules are addressed without a slot; other types insert "S" and
                    // the slot. Example: address 0x01, slot 2, channel 3, mode 1 gives
                    // "$01S2C3M1", and a normalIO module gives "$01C3M1".
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        cmd = string.Format("${0:X2}C{1:X1}M{2}", io.netAddress, chIndex, mode);
                    }
                    else
                    {
                        cmd = string.Format("${0:X2}S{1:X1}C{2:X1}M{3}", io.netAddress, io.slotLocate, chIndex, mode);
                    }
                    p.cmd = cmd;
                    // The local command table is touched for modules in a slot or when offline,
                    // except remote8K modules, which skip it.
                    if (io.slotLocate >= 0 || io.isOffline)   //本地图形模块
                    {
                        if(!io.module.remote8K)
                        {
                            int iLocate = -1;
                            string cmdName = string.Empty;
                            // Substring(3) drops the first three characters (the '$' and the two
                            // address digits), so "$01C3M1" is stored as "C3M1" under
                            // CH3_PWM_PULSEMODE. The first character is passed separately as its
                            // byte value in two hex digits.
                            cmdName = cmd.Substring(3);
                            string varName=string.Empty;
                            varName=string.Format("CH{0}_PWM_PULSEMODE",chIndex);
                            rec = OffLineIO.SetCmd(io,io.netAddress, io.slotLocate,ref iLocate, string.Format("{0:X2}",System.Convert.ToByte(cmd[0])), varName, cmdName);
                            // If SetCmd leaves iLocate negative, the result is TimeOut; otherwise
                            // NoError with SetCmd's return as the reply.
                            if (iLocate < 0) iRet = (short)ErrorCode.TimeOut;
                            else iRet = (short)ErrorCode.NoError;
                        }
                        
                    }
                    // For an online module the real command is sent, and its result and reply
                    // overwrite what the local table step produced; offline modules keep the local
                    // result.
                    if (!io.isOffline)
                    {
                        iRet = IOAPI.doDCONCmd(io, p, ref retryTimes, p.cmd, ref rec, ref responseTime);
                    }
                    if (iRet == (short)ErrorCode.NoError)
                    {
                        p.responseTime = responseTime;
                        p.rec = rec;
                        // A good reply must begin with '!'; anything else, such as a '?' reply,
                        // turns NoError into ResultStrCheckError.
                        if (rec[0] != '!')
                        {
                            iRet = (short)ErrorCode.ResultStrCheckError;
                        }
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort function = 0, reg = 0;
                    string stx = string.Empty;
                    // When no mapping is found, the fallback writes a single coil whose address
                    // has high byte 03 and low byte 96 + chIndex.
                    if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref function, ref reg))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        function = (ushort)ModFun.writeSingleDO;         //write to coil                        
                        // Frame order is slave address, function, address high byte, address low
                        // byte, then value FF 00 for on or 00 00 for off. Example: netAddress 1,
                        // chIndex 2, mode 1 gives "01 <function> 03 62 ff 00".
                        if (mode == 1) p.cmd = string.Format("{0:X2} {1:X2} {2} {3:X2} ff 00", io.netAddress, function, "03", (96 + chIndex));
                        else p.cmd = string.Format("{0:X2} {1:X2} {2} {3:X2} 00 00", io.netAddress, function, "03", (96 + chIndex));
                        byte[] command = Protocol.ModbusStrToByte(p.cmd);
                        // reply is a fixed 1024-byte buffer. The early returns in both branches
                        // give the same iRet the final return would.
                        byte[] reply = new byte[1024];
                        iRet = IOAPI.doModbusCmd(io, p, (short)command.Length, command, ref retryTimes, reply, ref responseTime);
                        if (iRet == (short)ErrorCode.NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(reply, retryTimes);
                            iRet = (short)ErrorCode.NoError;
                            return iRet;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(reply, retryTimes);
                            return iRet;
                        }
                    }
                    else
                    {
                        // Only mode 1 writes the coil true; any other value writes it false.
                        if (mode == 1) iRet = ModFun.modWriteSingleCoil(io, ref p, reg, true);
                        else iRet = ModFun.modWriteSingleCoil(io, ref p, reg, false);
                    }
                    break;
                // Protocols not listed above are rejected without sending anything.
                default:
                    iRet = (short)ErrorCode.CmdError;
                    break;
            }
            return iRet;
        }

        /// <summary>
        /// Reads the continuous pulse mode of one channel into mode. Any protocol value below
        /// Protocol.Modbus takes the DCON path and every other value takes the Modbus path, so
        /// unlike the setter there is no CmdError case. mode changes only when a read succeeds.
        /// </summary>
        public static short GetPWMContinueMode(CIO io, ref CmdDebug p, short chIndex, ref short mode)
        {
            short retryTimes = 0, responseTime = 0;
            short iRet = 0;
            p.cmdType = (short)CmdType.GET;
            p.cmdName = Var.CHStr(chIndex) + "PWM_PULSE_MODE";
            if (io.useProtocol < Protocol.Modbus)
            {
                string cmd = string.Empty, rec = string.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    // Same addressing as the setter without the value, e.g. "$01C3M" or
                    // "$01S2C3M".
                    cmd = string.Format("${0:X2}C{1:X1}M", io.netAddress, chIndex);
                }
                else
                {
                    cmd = string.Format("${0:X2}S{1:X1}C{2:X1}M", io.netAddress, io.slotLocate, chIndex);
                }
                p.cmd = cmd;
                if (io.slotLocate >= 0 || io.isOffline)   //本地圖形模塊
                {
                    if (!io.module.remote8K)
                    {
                       int iLocate = -1;
                        string varName = string.Empty;
                        varName = string.Format("CH{0}_PWM_PULSEMODE", chIndex);
                        string str = OffLineIO.GetCmd(io.slotLocate, varName, ref iLocate);
                        // GetCmd returns the stored entry for the variable; an empty string or a
                        // negative iLocate gives TimeOut.
                        if (str == string.Empty || iLocate < 0) iRet = (short)ErrorCode.TimeOut;
                        else//更新cmd
                        {
                            // Builds a reply in the device's own shape so the parsing below serves
                            // both sources. The two hex digits ending one character before the end
                            // of the stored entry are parsed as a byte and turned into the first
                            // character. The module address follows as two hex digits, then the
                            // single character at index 5 of the entry. The result must still
                            // begin with '!' to pass the check below.
                            string moduleAddr = System.Convert.ToChar(System.Convert.ToByte(str.Substring(str.Length - 3, 2), 16)).ToString();
                            string chStr = str.Substring(5, 1);
                            rec = string.Format("{0}{1:X2}{2}", moduleAddr, io.netAddress, chStr);
                            iRet = (short)ErrorCode.NoError;
                        }
                    }                    
                }
                if (!io.isOffline)
                {
                    // Online, the device reply replaces the locally built one.
                    iRet = IOAPI.doDCONCmd(io, p, ref retryTimes, p.cmd, ref rec, ref responseTime);
                }
                if (iRet == (short)ErrorCode.NoError)
                {
                    p.responseTime = responseTime;
                    p.rec = rec;
                    // The reply is one status character, two address characters, then the value,
                    // so Substring(3, 1) is the mode: "!011" gives mode 1. A non-digit there makes
                    // Convert.ToInt16 throw.
                    if (rec[0] == '!')
                    {
                        mode = System.Convert.ToInt16(rec.Substring(3, 1));
                        // After a good read, a slotted or offline module (not remote8K) writes the
                        // value back into its local table entry.
                        if (io.slotLocate >= 0 || io.isOffline)   //本地圖形模塊
                        {
                            if (!io.module.remote8K)
                            {
                                int iLocate = -1;
                                string varName = string.Empty;
                                varName = string.Format("CH{0}_PWM_PULSEMODE", chIndex);
                                // GetCmd is called here only to set iLocate; its returned string
                                // is replaced two lines below.
                                string str = OffLineIO.GetCmd(io.slotLocate, varName, ref iLocate);
                                string cmdHex = rec.Substring(3);
                                // The new entry is a fixed prefix, the channel number, 'M',
                                // everything after the first three reply characters, and a fixed
                                // suffix. UpdateCmd's return is not used.
                                str = "24C" + chIndex.ToString() + "M" + cmdHex + "21F";
                                string info = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref iLocate, varName, str);
                            }
                        }
                        iRet = (short)ErrorCode.NoError;
                    }
                    else iRet = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                ushort function = 0, reg = 0;
                string stx = string.Empty;
                // The fallback reads one coil at address high byte 03 and low byte 96 + chIndex,
                // the same coil the setter's fallback writes.
                if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref function, ref reg))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    function = (ushort)ModFun.readDOCoils;         //read coils
                    p.cmd = string.Format("{0:X2} {1:X2} {2} {3:X2} 00 01", io.netAddress, function, "03", (96 + chIndex));
                    byte[] command = Protocol.ModbusStrToByte(p.cmd);
                    byte[] reply = new byte[1024];
                    iRet = IOAPI.doModbusCmd(io, p, (short)command.Length, command, ref retryTimes, reply, ref responseTime);
                    if (iRet == (short)ErrorCode.NoError)
                    {
                        // reply[3] is taken as the coil status byte; with one coil requested only
                        // its low bit can be set, so mode becomes 0 or 1.
                        mode = reply[3];
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(reply, retryTimes);
                        iRet = (short)ErrorCode.NoError;
                        return iRet;
                    }
                    else
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(reply, retryTimes);
                        return iRet;
                    }
                }
                else
                {
                    // Reads one coil into d, and d[0] becomes the mode only on success.
                    byte[] d = new byte[1];
                    short length = 1;
                    iRet = ModFun.modReadCoils(io, ref p, function, reg, length, 1, d);
                    if (iRet == (short)ErrorCode.NoError)
                    {
                        mode = d[0];
                    }
                }
            }
            return iRet;
        }

        /// <summary>
        /// Writes the pulse count of one channel. DCON sends cnt in hex; Modbus writes it to one
        /// holding register.
        /// </summary>
        public static short SetPWMPulseCount(CIO io, ref CmdDebug p, short chIndex, int cnt)
        {
            short retryTimes = 0, responseTime = 0;       //數據傳輸響應時間 0：非常好  >     
            short iRet = 0;
            p.cmdType = (short)CmdType.SET;
            p.cmdName = Var.CHStr(chIndex) + "PULSE_COUNT";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    string cmd = string.Empty, rec = string.Empty;
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        // X4 pads cnt to at least four upper-case hex digits: cnt 1000 on channel
                        // 3 at address 1 gives "$01C3P03E8".
                        cmd = string.Format("${0:X2}C{1:X1}P{2:X4}", io.netAddress, chIndex, cnt);
                    }
                    else
                    {
                        cmd = string.Format("${0:X2}S{1:X1}C{2:X1}P{3:X4}", io.netAddress, io.slotLocate, chIndex, cnt);
                    }
                    p.cmd = cmd;
                    if (io.slotLocate >= 0 || io.isOffline)   //本地图形模块
                    {
                        if (!io.module.remote8K)
                        {
                            int iLocate = -1;
                            string cmdName = string.Empty;
                            cmdName = cmd.Substring(3);
                            string varName = string.Empty;
                            // Stored under CH{n}_PWM_PULSECNT with the command minus its first
                            // three characters, e.g. "C3P03E8".
                            varName = string.Format("CH{0}_PWM_PULSECNT", chIndex);
                            rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref iLocate, string.Format("{0:X2}", System.Convert.ToByte(cmd[0])), varName, cmdName);
                            if (iLocate < 0) iRet = (short)ErrorCode.TimeOut;
                            else iRet = (short)ErrorCode.NoError;
                        }                        
                    }
                    if (!io.isOffline)
                    {
                        iRet = IOAPI.doDCONCmd(io, p, ref retryTimes, p.cmd, ref rec, ref responseTime);
                    }
                    if (iRet == (short)ErrorCode.NoError)
                    {
                        p.responseTime = responseTime;
                        p.rec = rec;
                        if (rec[0] != '!')
                        {
                            iRet = (short)ErrorCode.ResultStrCheckError;
                        }
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort function = 0, reg = 0;
                    string stx = string.Empty;
                    if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref function, ref reg))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        function = 6;         //write single register
                        ushort b1 = (ushort)(cnt / 256);
                        ushort b2 = (ushort)(cnt % 256);
                        // Register address high byte 03, low byte 32 + chIndex, then cnt split
                        // into high byte cnt / 256 and low byte cnt % 256. Example: netAddress 1,
                        // chIndex 3, cnt 1000 gives "01 06 03 23 03 E8".
                        p.cmd = string.Format("{0:X2} {1:X2} {2} {3:X2} {4:X2} {5:X2}", io.netAddress, function, "03", 32 + chIndex, (ushort)(cnt / 256), ((ushort)cnt % 256));
                        byte[] command = Protocol.ModbusStrToByte(p.cmd);
                        byte[] reply = new byte[1024];
                        iRet = IOAPI.doModbusCmd(io, p, (short)command.Length, command, ref retryTimes, reply, ref responseTime);
                        if (iRet == (short)ErrorCode.NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(reply, retryTimes);
                            iRet = (short)ErrorCode.NoError;
                            return iRet;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(reply, retryTimes);
                            return iRet;
                        }
                    }
                    else
                    {
                        // modWriteInt receives cnt cast to short, so only its low 16 bits are
                        // passed.
                        iRet = ModFun.modWriteInt(io, ref p, reg, (short)cnt);
                    }
                    break;
                default:
                    iRet = (short)ErrorCode.CmdError;
                    break;
            }
            return iRet;
        }

        /// <summary>
        /// Reads the pulse count of one channel into cnt. The DCON/Modbus split matches
        /// GetPWMContinueMode, and cnt changes only on success.
        /// </summary>
        public static short GetPWMPulseCount(CIO io, ref CmdDebug p, short chIndex, ref int cnt)
        {
            short retryTimes = 0, responseTime = 0;
            short iRet = 0;
            p.cmdType = (short)CmdType.GET;
            p.cmdName = Var.CHStr(chIndex) + "PULSE_COUNT";
            if (io.useProtocol < Protocol.Modbus)
            {
                string cmd = string.Empty, rec = string.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    cmd = string.Format("${0:X2}C{1:X1}P", io.netAddress, chIndex);
                }
                else
                {
                    cmd = string.Format("${0:X2}S{1:X1}C{2:X1}P", io.netAddress, io.slotLocate, chIndex);
                }
                p.cmd = cmd;
                if (io.slotLocate >= 0 || io.isOffline)   //本地图形模块
                {
                    if (!io.module.remote8K)
                    {
                        int iLocate = -1;
                        string varName = string.Empty;
                        varName = string.Format("CH{0}_PWM_PULSECNT", chIndex);
                        string str = OffLineIO.GetCmd(io.slotLocate, varName, ref iLocate);
                        if (str == string.Empty || iLocate < 0) iRet = (short)ErrorCode.TimeOut;
                        else//更新cmd
                        {
                            string moduleAddr = System.Convert.ToChar(System.Convert.ToByte(str.Substring(str.Length - 3, 2), 16)).ToString();
                            // The four characters from index 5 of the stored entry become the
                            // count field of the synthesized reply, behind the rebuilt first
                            // character and the address.
                            string previous4byte = str.Substring(5, 4);
                            rec = string.Format("{0}{1:X2}{2}", moduleAddr, io.netAddress, previous4byte);
                            iRet = (short)ErrorCode.NoError;
                        }
                    }
                    
                }
                if (!io.isOffline)
                {
                    iRet = IOAPI.doDCONCmd(io, p, ref retryTimes, p.cmd, ref rec, ref responseTime);
                }
                if (iRet == (short)ErrorCode.NoError)
                {
                    p.responseTime = responseTime;
                    p.rec = rec;
                    if (rec[0] == '!')
                    {
                        // Four hex digits follow the status and address: "!0103E8" gives cnt 1000.
                        cnt = System.Convert.ToInt32(rec.Substring(3, 4), 16);
                        if (io.slotLocate >= 0 || io.isOffline)   //本地图形模块
                        {
                            if (!io.module.remote8K)
                            {
                                int iLocate = -1;
                                string varName = string.Empty;
                                varName = string.Format("CH{0}_PWM_PULSECNT", chIndex);
                                string str = OffLineIO.GetCmd(io.slotLocate,varName, ref iLocate);
                                string cmdHex = rec.Substring(3);
                                // Same write-back as the mode read, using 'P' and the count
                                // digits.
                                str = "24C" + chIndex.ToString() + "P" + cmdHex + "21F";
                                string info = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref iLocate, varName, str);
                            }
                        }
                        iRet = (short)ErrorCode.NoError;
                    }
                    else iRet = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                ushort function = 0, reg = 0;
                string stx = string.Empty;
                if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref function, ref reg))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    function = (ushort)ModFun.readAORegisters;          //read holding register
                    // The fallback reads one holding register at address high byte 03 and low byte
                    // 32 + chIndex, the register the setter's fallback writes.
                    p.cmd = string.Format("{0:X2} {1:X2} {2} {3:X2} 00 01", io.netAddress, function, "03", (32 + chIndex));
                    byte[] command = Protocol.ModbusStrToByte(p.cmd);
                    byte[] reply = new byte[1024];
                    iRet = IOAPI.doModbusCmd(io, p, (short)command.Length, command, ref retryTimes, reply, ref responseTime);
                    if (iRet == (short)ErrorCode.NoError)
                    {
                        // reply[3] and reply[4] are the high and low bytes: 03 E8 gives 3 * 256 +
                        // 232 = 1000.
                        cnt = reply[3] * 256 + reply[4];
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(reply, retryTimes);
                        iRet = (short)ErrorCode.NoError;
                        return iRet;
                    }
                    else
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(reply, retryTimes);
                        return iRet;
                    }
                }
                else
                {
                    // modReadInt fills an unsigned 16-bit value, so cnt ends in 0..65535.
                    ushort pulseCount = 0;
                    iRet = ModFun.modReadInt(io, ref p, function, reg, ref pulseCount);
                    if (iRet == (short)ErrorCode.NoError)
                    {
                        cnt = pulseCount;
                    }
                }
            }
            return iRet;
        }

        /// <summary>
        /// Writes the DI trigger configuration of one channel; on DCON config goes out as one hex
        /// digit. On Modbus it becomes two coils. Config 0 turns the enable coil off and stops.
        /// Config 1 turns enable on and the state coil on; config 2 turns enable on and the state
        /// coil off. Other positive values act like 1.
        /// </summary>
        public static short SetPWMDITriggerConfig(CIO io, ref CmdDebug p, short chIndex, short config)
        {
            short retryTimes = 0, responseTime = 0;       //數據傳輸響應時間 0：非常好  >     
            short iRet = 0;
            p.cmdType = (short)CmdType.SET;
            p.cmdName = Var.CHStr(chIndex) + "DI_TRIGGER_CONFIG";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    string cmd = string.Empty, rec = string.Empty;
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        cmd = string.Format("${0:X2}C{1:X1}T{2:X1}", io.netAddress, chIndex, config);
                    }
                    else
                    {
                        cmd = string.Format("${0:X2}S{1:X1}C{2:X1}T{3:X1}", io.netAddress, io.slotLocate, chIndex, config);
                    }
                    p.cmd = cmd;
                    if (io.slotLocate >= 0 || io.isOffline)   //本地图形模块
                    {
                        if (!io.module.remote8K)
                        {
                            int iLocate = -1;
                            string cmdName = string.Empty;
                            cmdName = cmd.Substring(3);
                            string varName = string.Empty;
                            // Stored under CH{n}_PWM_TRIGSTATE.
                            varName = string.Format("CH{0}_PWM_TRIGSTATE", chIndex);
                            rec = OffLineIO.SetCmd(io,io.netAddress, io.slotLocate,ref iLocate, string.Format("{0:X2}", System.Convert.ToByte(cmd[0])), varName, cmdName);
                            if (iLocate < 0) iRet = (short)ErrorCode.TimeOut;
                            else iRet = (short)ErrorCode.NoError;
                        }                        
                    }
                    if (!io.isOffline)
                    {
                        iRet = IOAPI.doDCONCmd(io, p, ref retryTimes, p.cmd, ref rec, ref responseTime);
                    }
                    if (iRet == (short)ErrorCode.NoError)
                    {
                        p.responseTime = responseTime;
                        p.rec = rec;
                        if (rec[0] != '!')
                        {
                            iRet = (short)ErrorCode.ResultStrCheckError;
                        }
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort function = 0, reg = 0;
                    string stx = string.Empty;
                    // p is replaced so the enable-coil lookup runs under the name
                    // ENABLE_DI_TRIGGER. The caller's ref then holds this object and later the
                    // state-step object, so it sees only the last step's debug data.
                    p = new CmdDebug("");
                    p.cmdType = (short)CmdType.SET;
                    p.cmdName = Var.CHStr(chIndex) + "ENABLE_DI_TRIGGER";
                    if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref function, ref reg))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        function = (ushort)ModFun.writeSingleDO;         //write to coil
                        // The fallback enable coil has address high byte 03 and low byte 128 +
                        // chIndex: config 0 writes 00 00, any other value ff 00.
                        if (config == 0) p.cmd = string.Format("{0:X2} {1:X2} {2} {3:X2} 00 00", io.netAddress, function, "03", (128 + chIndex));
                        else p.cmd = string.Format("{0:X2} {1:X2} {2} {3:X2} ff 00", io.netAddress, function, "03", (128 + chIndex));
                        byte[] command = Protocol.ModbusStrToByte(p.cmd);
                        byte[] reply = new byte[1024];
                        iRet = IOAPI.doModbusCmd(io, p, (short)command.Length, command, ref retryTimes, reply, ref responseTime);
                        if (iRet == (short)ErrorCode.NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(reply, retryTimes);
                            iRet = (short)ErrorCode.NoError;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(reply, retryTimes);
                        }
                    }
                    else
                    {
                        if (config == 0) iRet = ModFun.modWriteSingleCoil(io, ref p, reg, false);
                        else iRet = ModFun.modWriteSingleCoil(io, ref p, reg, true);
                    }
                    // A fresh CmdDebug named DI_TRIGGER_STATE is set up even when config is 0 or
                    // the first write failed; in those cases it reaches the caller without being
                    // sent.
                    p = new CmdDebug("");
                    p.cmdType = (short)CmdType.SET;
                    p.cmdName = Var.CHStr(chIndex) + "DI_TRIGGER_STATE";

                    // The state coil is written only when the trigger is being enabled and the
                    // enable write succeeded; its result then becomes the method's result.
                    if (config > 0 && iRet == (short)ErrorCode.NoError)
                    {
                        if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref function, ref reg))
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");
                            // The fallback state coil uses low byte 160 + chIndex; config 2 writes
                            // off, any other value on.
                            if (config == 2) p.cmd = string.Format("{0:X2} {1:X2} {2} {3:X2} 00 00", io.netAddress, function, "03", (160 + chIndex));
                            else p.cmd = string.Format("{0:X2} {1:X2} {2} {3:X2} ff 00", io.netAddress, function, "03", (160 + chIndex));
                            byte[] command = Protocol.ModbusStrToByte(p.cmd);
                            byte[] reply = new byte[1024];
                            iRet = IOAPI.doModbusCmd(io, p, (short)command.Length, command, ref retryTimes, reply, ref responseTime);
                            if (iRet == (short)ErrorCode.NoError)
                            {
                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(reply, retryTimes);
                                iRet = (short)ErrorCode.NoError;
                            }
                            else
                            {
                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(reply, retryTimes);
                            }
                        }
                        else
                        {
                            if (config == 2) iRet = ModFun.modWriteSingleCoil(io, ref p, reg, false);
                            else iRet = ModFun.modWriteSingleCoil(io, ref p, reg, true);
                        }
                    }
                    break;
                default:
                    iRet = (short)ErrorCode.CmdError;
                    break;
            }
            return iRet;
        }

        /// <summary>
        /// Reads the DI trigger configuration of one channel into config. The DCON path reads one
        /// digit, as the mode read does. The Modbus path reverses the setter's two-coil mapping:
        /// enable off gives 0, enable on with state on gives 1, enable on with state off gives 2.
        /// </summary>
        public static short GetPWMDITriggerConfig(CIO io, ref CmdDebug p, short chIndex, ref short config)
        {
            short retryTimes = 0, responseTime = 0;
            short iRet = 0;
            p.cmdType = (short)CmdType.GET;
            p.cmdName = Var.CHStr(chIndex) + "DI_TRIGGER_CONFIG";
            if (io.useProtocol < Protocol.Modbus)
            {
                string cmd = string.Empty, rec = string.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    cmd = string.Format("${0:X2}C{1:X1}T", io.netAddress, chIndex);
                }
                else
                {
                    cmd = string.Format("${0:X2}S{1:X1}C{2:X1}T", io.netAddress, io.slotLocate, chIndex);
                }
                p.cmd = cmd;
                if (io.slotLocate >= 0 || io.isOffline)   //本地图形模块
                {
                    if (!io.module.remote8K)
                    {
                        int iLocate = -1;
                        string varName = string.Empty;
                        varName = string.Format("CH{0}_PWM_TRIGSTATE", chIndex);
                        string str = OffLineIO.GetCmd(io.slotLocate, varName, ref iLocate);
                        if (str == string.Empty || iLocate < 0) iRet = (short)ErrorCode.TimeOut;
                        else//更新cmd
                        {
                            string moduleAddr = System.Convert.ToChar(System.Convert.ToByte(str.Substring(str.Length - 3, 2), 16)).ToString();
                            // The single character at index 5 of the stored entry is the config
                            // digit placed in the synthesized reply.
                            string chStr = str.Substring(5, 1);
                            rec = string.Format("{0}{1:X2}{2}", moduleAddr, io.netAddress, chStr);
                            iRet = (short)ErrorCode.NoError;
                        }
                    }                    
                }
                if (!io.isOffline)
                {
                    iRet = IOAPI.doDCONCmd(io, p, ref retryTimes, p.cmd, ref rec, ref responseTime);
                }
                if (iRet == (short)ErrorCode.NoError)
                {
                    p.responseTime = responseTime;
                    p.rec = rec;
                    if (rec[0] == '!')
                    {
                        // One digit follows status and address, e.g. "!012" gives config 2.
                        config = System.Convert.ToInt16(rec.Substring(3, 1));
                        if (io.slotLocate >= 0 || io.isOffline)   //本地图形模块
                        {
                            if (!io.module.remote8K)
                            {
                                int iLocate = -1;
                                string varName = string.Empty;
                                varName = string.Format("CH{0}_PWM_TRIGSTATE", chIndex);
                                string str = OffLineIO.GetCmd(io.slotLocate, varName, ref iLocate);
                                string cmdHex = rec.Substring(3);
                                // The write-back uses 'T' for this setting.
                                str = "24C" + chIndex.ToString() + "T" + cmdHex + "21F";
                                string info = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref iLocate, varName, str);
                            }
                        }
                        iRet = (short)ErrorCode.NoError;
                    }
                    else iRet = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                ushort function = 0, reg = 0;
                string stx = string.Empty;
                // p is replaced so the first lookup runs under ENABLE_DI_TRIGGER.
                p = new CmdDebug("");
                p.cmdType = (short)CmdType.GET;
                p.cmdName = Var.CHStr(chIndex) + "ENABLE_DI_TRIGGER";

                if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref function, ref reg))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    function = (ushort)ModFun.readDOCoils;         //read coils
                    // The fallback reads eight enable coils starting at address high byte 03, low
                    // byte 128, one request covering channels 0 to 7.
                    p.cmd = string.Format("{0:X2} {1:X2} {2} {3:X2} 00 08", io.netAddress, function, "03", 128);
                    byte[] command = Protocol.ModbusStrToByte(p.cmd);
                    byte[] reply = new byte[1024];
                    iRet = IOAPI.doModbusCmd(io, p, (short)command.Length, command, ref retryTimes, reply, ref responseTime);
                    if (iRet == (short)ErrorCode.NoError)
                    {
                        byte[] ch = new byte[8];
                        // toBinary expands reply[3] into eight entries and config takes the entry
                        // for chIndex, so chIndex must be 0..7 or the array access throws. This
                        // fallback reads only the enable coils, not the state coil.
                        Utility.toBinary(reply[3], 8, ch);
                        config = ch[chIndex];
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(reply, retryTimes);
                        iRet = (short)ErrorCode.NoError;
                    }
                    else
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(reply, retryTimes);
                    }
                }
                else
                {
                    byte[] d = new byte[1];
                    short length = 1;
                    ushort msg;
                    ushort state = 0;
                    // Reads the enable coil first; the state coil is read only if this returns 1.
                    iRet = ModFun.modReadCoils(io, ref p, function, reg, length, 1, d);
                    if (iRet == (short)ErrorCode.NoError)
                    {
                        msg = d[0];
                        if (msg == 1)
                        {
                            // For an enabled trigger, a second lookup under DI_TRIGGER_STATE
                            // supplies function and reg for the state coil, and d is reused for
                            // that read.
                            p = new CmdDebug("");
                            p.cmdType = (short)CmdType.GET;
                            p.cmdName = Var.CHStr(chIndex) + "DI_TRIGGER_STATE";
                            ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref function, ref reg);
                            iRet = ModFun.modReadCoils(io, ref p, function, reg, length, 1, d);
                            state = d[0];
                            if (iRet == (short)ErrorCode.NoError)
                            {
                                // State 1 maps to config 1 and anything else to 2, matching the
                                // setter, where config 2 writes the state coil off.
                                if (state == 1) config = 1;
                                else config = 2;
                            }
                        }
                        else config = 0;
                    }
                }
            }
            return iRet;
        }

        /// <summary>
        /// Starts or stops PWM output for the whole module with one bit pattern in enStatus rather
        /// than per channel. Offline modules get a faked success reply without sending anything.
        /// </summary>
        public static short SetPWMStart(CIO io, ref CmdDebug p, short enStatus)
        {
            short retryTimes = 0, responseTime = 0;
            short iRet = 0;
            p.cmdType = (short)CmdType.OUTPUT;
            p.cmdName = "PWM";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    string cmd = string.Empty, rec = string.Empty;
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        // enStatus goes out as two hex digits after "DO": address 1 with enStatus
                        // 5 gives "@01DO05", and a slotted module gives "@01S2DO05" with the slot
                        // in default number format.
                        cmd = string.Format("@{0:X2}DO{1:X2}", io.netAddress, enStatus);
                    }
                    else
                    {
                        cmd = string.Format("@{0:X2}S{1}DO{2:X2}", io.netAddress, io.slotLocate, enStatus);
                    }
                    p.cmd = cmd;
                    // Offline returns NoError with rec "!01", but p.rec and p.responseTime are
                    // left unchanged on this branch.
                    if (io.isOffline)
                    {
                        iRet = (short)ErrorCode.NoError;
                        rec = "!01";
                    }
                    else
                    {
                        iRet = IOAPI.doDCONCmd(io, p, ref retryTimes, cmd, ref rec, ref responseTime);
                        if (iRet == (short)ErrorCode.NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = rec;
                        }
                        else
                        {
                            // A reply starting with '?' means the module refused the command. If
                            // wdtTimeout is set, a config event tells the user the module is
                            // holding its safe value and the WDT status must be cleared before
                            // output. Either way the result becomes ResultStrCheckError. Other
                            // failures keep the error from doDCONCmd.
                            if (rec.Length > 0 && rec[0] == '?')
                            {
                                if (io.wdtTimeout)
                                {
                                    EventCenter.OnIOConfigEvent(io, 1, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                                }
                                iRet = (short)ErrorCode.ResultStrCheckError;
                            }
                        }
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort function = 0, reg = 0;
                    string stx = string.Empty;
                    // Channel -1 asks GetModbusCmd for a module-wide mapping rather than a
                    // channel's.
                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref function, ref reg))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        function = (ushort)ModFun.writeCoils;         //write to mutli coils
                        short length = 1;
                        // The fallback write-multiple-coils frame is slave, function, start
                        // address 00 00, coil count 00 then pwmCh, byte count 1, and the low byte
                        // of enStatus. Example: address 1, pwmCh 8, enStatus 5 gives "01
                        // <function> 00 00 00 08 01 05".
                        p.cmd = string.Format("{0:X2} {1:X2} {2} {3:X2} {4:X2} {5:X2} {6:X2}", io.netAddress, function, "00 00", "00", io.module.pwmCh, length, enStatus & 0xFF);
                        byte[] command = Protocol.ModbusStrToByte(p.cmd);
                        byte[] reply = new byte[1024];
                        iRet = IOAPI.doModbusCmd(io, p, (short)command.Length, command, ref retryTimes, reply, ref responseTime);
                        if (iRet == (short)ErrorCode.NoError)
                        {
                            // The watchdog event is raised whenever wdtTimeout is set, whether the
                            // write succeeded or failed, on both Modbus branches.
                            if (io.wdtTimeout)
                            {
                                EventCenter.OnIOConfigEvent(io, 1, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                            }                            
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(reply, retryTimes);
                            iRet = (short)ErrorCode.NoError;
                        }
                        else
                        {
                            if (io.wdtTimeout)
                            {
                                EventCenter.OnIOConfigEvent(io, 1, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                            }                            
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(reply, retryTimes);
                        }
                    }
                    else
                    {
                        byte[] d = new byte[1];
                        // One data byte carries the pattern, so the cast keeps only the low eight
                        // bits of enStatus; pwmCh is passed as the coil count.
                        d[0] = (byte)enStatus;
                        short pwmCH = io.module.pwmCh;
                        iRet = ModFun.modWriteCoils(io, ref p, reg, pwmCH, 1, d);
                        if (iRet == (short)ErrorCode.NoError)
                        {
                            if (io.wdtTimeout)
                            {
                                EventCenter.OnIOConfigEvent(io, 1, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                            }
                        }
                        else
                        {
                            if (io.wdtTimeout)
                            {
                                EventCenter.OnIOConfigEvent(io, 1, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                            }
                        }
                    }
                    break;
                default:
                    iRet = (short)ErrorCode.CmdError;
                    break;
            }
            return iRet;
        }

        /// <summary>
        /// Sets whether one channel takes part in synchronized PWM.
        /// </summary>
        public static short SetPWMSynChannel(CIO io, ref CmdDebug p, short chIndex, short enStatus)
        {
            short retryTimes = 0, responseTime = 0;       //數據傳輸響應時間 0：非常好  >     
            short iRet = 0;
            p.cmdType = (short)CmdType.SET;
            p.cmdName = Var.CHStr(chIndex) + "SYNC_PWM";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    string cmd = string.Empty, rec = string.Empty;
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        // enStatus & 0x01 sends only the low bit: 3 goes out as "N1" and 2 as
                        // "N0".
                        cmd = string.Format("${0:X2}C{1:X1}N{2}", io.netAddress, chIndex, (enStatus & 0x01));
                    }
                    else
                    {
                        cmd = string.Format("${0:X2}S{1:X1}C{2:X1}N{3}", io.netAddress, io.slotLocate, chIndex, (enStatus & 0x01));
                    }
                    p.cmd = cmd;
                    if (io.slotLocate >= 0 || io.isOffline)   //本地图形模块
                    {
                        if (!io.module.remote8K)
                        {
                            int iLocate = -1;
                            string cmdName = string.Empty;
                            cmdName = cmd.Substring(3);
                            string varName = string.Empty;
                            // Stored under CH{n}_PWM_SYNCSTATE with the command minus its first
                            // three characters.
                            varName = string.Format("CH{0}_PWM_SYNCSTATE", chIndex);
                            rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref iLocate, string.Format("{0:X2}", System.Convert.ToByte(cmd[0])), varName, cmdName);
                            if (iLocate < 0) iRet = (short)ErrorCode.TimeOut;
                            else iRet = (short)ErrorCode.NoError;
                        }                        
                    }
                    if (!io.isOffline)
                    {
                        iRet = IOAPI.doDCONCmd(io, p, ref retryTimes, p.cmd, ref rec, ref responseTime);
                    }
                    if (iRet == (short)ErrorCode.NoError)
                    {
                        p.responseTime = responseTime;
                        p.rec = rec;
                        if (rec[0] != '!')
                        {
                            iRet = (short)ErrorCode.ResultStrCheckError;
                        }
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort function = 0, reg = 0;
                    string stx = string.Empty;
                    if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref function, ref reg))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        function = (ushort)ModFun.writeSingleDO;         //write to coil
                        // The fallback coil has address high byte 03 and low byte 192 + chIndex.
                        // Only enStatus exactly 1 writes ff 00, so 3 writes off here although DCON
                        // would send N1.
                        if (enStatus == 1) p.cmd = string.Format("{0:X2} {1:X2} {2} {3:X2} ff 00", io.netAddress, function, "03", 192 + chIndex);
                        else p.cmd = string.Format("{0:X2} {1:X2} {2} {3:X2} 00 00", io.netAddress, function, "03", 192 + chIndex);
                        byte[] command = Protocol.ModbusStrToByte(p.cmd);
                        byte[] reply = new byte[1024];
                        iRet = IOAPI.doModbusCmd(io, p, (short)command.Length, command, ref retryTimes, reply, ref responseTime);
                        if (iRet == (short)ErrorCode.NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(reply, retryTimes);
                            iRet = (short)ErrorCode.NoError;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(reply, retryTimes);
                        }
                    }
                    else
                    {
                        // The mapped write follows the same rule: only 1 sets the coil true.
                        if (enStatus == 1) iRet = ModFun.modWriteSingleCoil(io, ref p, reg, true);
                        else iRet = ModFun.modWriteSingleCoil(io, ref p, reg, false);
                    }
                    break;
                default:
                    iRet = (short)ErrorCode.CmdError;
                    break;
            }
            return iRet;
        }
        #endregion
    }
}
