using System;
using System.Windows.Forms;

namespace LANNOTRA
{
    public static partial class AIProtocol
    {
        /// <summary>
        /// Writes the linear-mode flag. On DCON, LinearMode is sent as one hex digit after the
        /// command letter A. On Modbus it becomes a single coil, turned on for any value above zero
        /// and off for zero. The result is NoError, TimeOut, ResultStrCheckError or CmdError from
        /// this method, or whatever code the IO layer returns.
        /// </summary>
        public static short SetLinearModeStatus(CIO io, ref CmdDebug p, Byte LinearMode)
        {
            short bufIdx = 0;
            short responseTime = 0;
            short ret = 0;
            p.cmdType = (short)CmdType.SET;
            p.cmdName = "LINEAR_MODE_ENABLE_STATUS";
            // Protocol.Invalid shares the DCON branch. Any protocol not listed returns CmdError
            // without building or sending anything.
            switch (io.useProtocol)//20121003
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        // For other module types this case builds nothing and sends nothing, so
                        // ret keeps its initial 0.
                        if (io.module.moduleType == (int)ModuleType.normalIO)//21120308 + SPD
                        {
                            string cmd = string.Empty, response = string.Empty;
                            if (io.module.moduleType == (int)ModuleType.normalIO)//21120308 + SPD
                            {
                                // The ID must have at least four characters, since Substring(0, 4)
                                // throws otherwise. IDs starting with 7014 use a leading '$' and
                                // all others use '@'. Both carry the address as two hex digits, so
                                // netAddress 1 with LinearMode 1 gives "$01A1" or "@01A1".
                                if (io.module.ID.Substring(0, 4) == "7014")//20140211
                                {
                                    // X1 on a byte prints two digits for values above 15, so a
                                    // single-digit mode of 0 to 15 is expected.
                                    cmd = string.Format("${0:X2}A{1:X1}", io.netAddress, LinearMode);
                                }
                                else
                                {
                                    cmd = string.Format("@{0:X2}A{1:X1}", io.netAddress, LinearMode);
                                }
                            }
                            else//For SPD
                            {
                            }
                            // p.cmd is filled before the cache and link steps because doDCONCmd
                            // below is given p.cmd rather than cmd.
                            p.cmd = cmd;
                            // The cache step runs for a slotted or offline module, never for a
                            // remote8K one. Online, the live call below overwrites both ret and
                            // response, so the cached outcome becomes the final result only when
                            // io.isOffline is set.
                            if ((io.slotLocate >= 0 || io.isOffline)
                                && !io.module.remote8K)//20120308
                            {
                                int index = -1;
                                // Value drops the leading character and the two address digits, so
                                // "@01A1" becomes "A1". The leading character is passed separately
                                // as the two-digit hex of its character code: '@' becomes "40" and
                                // '$' becomes "24".
                                string Value = cmd.Substring(3);
                                // 7014 modules are stored under a key of their own, so their
                                // record stays separate from the LINEAR_MAPPING_STATUS entry used
                                // by every other module.
                                if (io.module.ID.Substring(0, 4) == "7014")//20140211
                                    response = OffLineIO.SetCmd(
                                        io,
                                        io.netAddress,
                                        io.slotLocate,
                                        ref index,
                                        string.Format("{0:X2}", Convert.ToByte(cmd[0])),
                                        "7014_LINEAR_MAPPING_STATUS",
                                        Value
                                        );
                                else
                                    response = OffLineIO.SetCmd(
                                        io,
                                        io.netAddress,
                                        io.slotLocate,
                                        ref index,
                                        string.Format("{0:X2}", Convert.ToByte(cmd[0])),
                                        "LINEAR_MAPPING_STATUS",
                                        Value
                                        );
                                // A negative index means SetCmd found or wrote no entry, and that
                                // is reported as TimeOut. Whatever string SetCmd returned is kept
                                // as the response and goes through the '!' check below.
                                if (index < 0) ret = (short)ErrorCode.TimeOut; else ret = (short)ErrorCode.NoError;
                            }
                            // Online, the module's real reply and return code replace whatever the
                            // cache step produced.
                            if (!io.isOffline)
                            {
                                ret = IOAPI.doDCONCmd(io, p, ref bufIdx, p.cmd, ref response, ref responseTime);//20121003
                            }
                            // Only a reply whose first character is '!' counts as success; an
                            // empty reply or any other first character becomes
                            // ResultStrCheckError. Offline, responseTime stays 0.
                            if (ret == (int)ErrorCode.NoError)
                            {
                                p.responseTime = responseTime;
                                p.rec = response;
                                if (response.Length > 0 && response[0] == '!')
                                {
                                }
                                else
                                {
                                    ret = (int)ErrorCode.ResultStrCheckError;
                                }
                            }
                        }
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    {
                        // The defaults are Modbus function 0x05 (Write Single Coil) and address
                        // 0x20. Both are passed by ref so GetModbusCmd can supply module-specific
                        // values.
                        ushort Add = 0x05;
                        ushort Address = 0x20;
                        string tmp = string.Empty;
                        // With no table entry, the name is logged and a raw Write Single Coil
                        // frame is built: station address, function code, coil 0x0108, then FF 00
                        // for on or 00 00 for off. For example, netAddress 1 with LinearMode 1
                        // gives "01 05 01 08 FF 00".
                        if (ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref Add, ref Address) == false)
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");
                            if (LinearMode > 0) p.cmd = string.Format("{0:X2} {1:X2} 01 08 FF 00", io.netAddress, Add);
                            else p.cmd = string.Format("{0:X2} {1:X2} 01 08 00 00", io.netAddress, Add);
                            // The text frame is turned into bytes. bufIdx, which doModbusCmd
                            // fills, limits how much of the 1024-byte reply buffer ModbusByteToStr
                            // renders.
                            byte[] command = Protocol.ModbusStrToByte(p.cmd);
                            byte[] responseBytes = new byte[1024];
                            ret = IOAPI.doModbusCmd(io, p, (short)command.Length, command, ref bufIdx, responseBytes, ref responseTime);//20121003
                            // Both branches record the time and the raw reply, so the debug record
                            // also shows failed exchanges. Only doModbusCmd's return code is
                            // checked here; the reply content is not inspected.
                            if (ret == (int)ErrorCode.NoError)
                            {
                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(responseBytes, bufIdx);
                                ret = (int)ErrorCode.NoError;
                            }
                            else
                            {
                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(responseBytes, bufIdx);
                            }
                        }
                        else
                        {
                            // With a table entry, the coil at the looked-up Address is written
                            // through ModFun, and p is passed on by ref.
                            if (LinearMode > 0) ret = ModFun.modWriteSingleCoil(io, ref p, Address, true);
                            else ret = ModFun.modWriteSingleCoil(io, ref p, Address, false);
                        }
                    }
                    break;
                // Reached for any protocol value other than Invalid, DCON or the three Modbus
                // variants.
                default:
                    ret = (int)ErrorCode.CmdError;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Reads the linear-mode flag into LinearMode, which is assigned only on success. On DCON
        /// the value is the fourth reply character read as a hex digit; on Modbus it is the first
        /// data byte of a Read Coils reply.
        /// </summary>
        public static short GetLinearModeStatus(CIO io, ref CmdDebug p, ref short LinearMode)
        {
            short bufIdx = 0;
            short responseTime = 0;
            short ret = 0;
            p.cmdType = (short)CmdType.GET;
            p.cmdName = "LINEAR_MODE_ENABLE_STATUS";
            // Any protocol ordered before Protocol.Modbus takes the DCON path and everything else
            // is treated as Modbus, so unlike the setter there is no CmdError branch.
            if (io.useProtocol < Protocol.Modbus)//20121003
            {
                string cmd = string.Empty, response = string.Empty;
                // For other module types cmd stays empty, yet the cache lookup and live call still
                // run with that empty command.
                if (io.module.moduleType == (int)ModuleType.normalIO)//21120308 + SPD
                {
                    // Query form without a value: netAddress 1 gives "$01A" or "@01A".
                    if (io.module.ID.Substring(0, 4) == "7014")//20140211
                    {
                        cmd = string.Format("${0:X2}A", io.netAddress);
                    }
                    else
                    {
                        cmd = string.Format("@{0:X2}A", io.netAddress);
                    }
                }
                else//For SPD
                {
                }
                p.cmd = cmd;

                // The offline lookup rebuilds a reply shaped like a live one, so the single
                // parsing step below serves both cases.
                if ((io.slotLocate >= 0 || io.isOffline)
                    && !io.module.remote8K)//20120308
                {
                    int index = -1;
                    string offlineRetStr = string.Empty;
                    // Unlike the setter's prefix test, this matches "7014" anywhere in the ID.
                    if (io.module.ID.IndexOf("7014") >= 0)//20140211
                    {
                        offlineRetStr = OffLineIO.GetCmd(io.slotLocate, "7014_LINEAR_MAPPING_STATUS", ref index);
                    }
                    else
                    {
                        offlineRetStr = OffLineIO.GetCmd(io.slotLocate, "LINEAR_MAPPING_STATUS", ref index);
                    }
                    // A missing record or a negative index gives TimeOut. When the module is
                    // online, the live call replaces it.
                    if (offlineRetStr == string.Empty || index < 0) ret = (short)ErrorCode.TimeOut;
                    else
                    {
                        // Stored records end in "21F". The hex pair "21" just before the last
                        // character decodes to '!', which becomes the reply's first character.
                        // second is the character at index 3, just after the two prefix digits and
                        // the command letter. For example, "40A121F" with netAddress 1 yields
                        // "!011".
                        string first = Convert.ToChar(Convert.ToByte(offlineRetStr.Substring(
                            offlineRetStr.Length - 3, 2), 16)).ToString();
                        string second = string.Empty;
                        second = offlineRetStr.Substring(3, 1);
                        response = string.Format("{0}{1:X2}{2}", first, io.netAddress, second);
                        ret = (int)ErrorCode.NoError;
                    }
                }
                // Online, the cached reply built above is discarded in favour of the module's
                // answer.
                if (!io.isOffline)
                {
                    ret = IOAPI.doDCONCmd(io, p, ref bufIdx, p.cmd, ref response, ref responseTime);//20121003
                }
                if (ret == (int)ErrorCode.NoError)
                {
                    p.responseTime = responseTime;
                    p.rec = response;
                    // Character 3 is parsed as a hex digit, so "!011" gives LinearMode 1. The
                    // reply needs at least four characters for this step.
                    if (response.Length > 0 && response[0] == '!')
                    {
                        LinearMode = Convert.ToInt16(response.Substring(3, 1), 16);
                        // After a good read, the cache record is rewritten so later offline reads
                        // return this value. The GetCmd call only locates index; its string is
                        // overwritten.
                        if ((io.slotLocate >= 0 || io.isOffline)
                            && !io.module.remote8K)//20120308
                        {
                            int index = -1;
                            string offlineRetStr = string.Empty;
                            string cmdNameStr = string.Empty;
                            if (io.module.ID.IndexOf("7014") >= 0)//20140211
                            {
                                cmdNameStr = "7014_LINEAR_MAPPING_STATUS";
                            }
                            else
                            {
                                cmdNameStr = "LINEAR_MAPPING_STATUS";
                            }
                            offlineRetStr = OffLineIO.GetCmd(io.slotLocate, cmdNameStr, ref index);
                            string tmp;
                            tmp = response.Substring(3);
                            // The record is rebuilt as "40A" + everything after the address +
                            // "21F". For example, "!011" gives "40A121F", which is the layout the
                            // offline read above decodes.
                            offlineRetStr = "40A" + tmp + "21F";
                            string ok = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref index,
                                cmdNameStr, offlineRetStr);
                        }
                        ret = (int)ErrorCode.NoError;
                    }
                    else ret = (int)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                // The defaults are function 0x01 (Read Coils) and coil 0x108.
                ushort Add = 0x01;
                ushort Address = 0x108;
                string tmp = string.Empty;
                // The fallback frame reads one coil at 0x0108: netAddress 1 gives "01 01 01 08 00
                // 01".
                if (ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref Add, ref Address) == false)
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    p.cmd = string.Format("{0:X2} {1:X2} 01 08 00 01", io.netAddress, Add);
                    byte[] command = Protocol.ModbusStrToByte(p.cmd);
                    byte[] responseBytes = new byte[1024];
                    ret = IOAPI.doModbusCmd(io, p, (short)command.Length, command, ref bufIdx, responseBytes, ref responseTime);//20121003
                    if (ret == (int)ErrorCode.NoError)
                    {
                        // Byte 3 is the first data byte after station address, function code and
                        // byte count. LinearMode therefore receives the whole status byte, whose
                        // lowest bit is the requested coil.
                        LinearMode = responseBytes[3];
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(responseBytes, bufIdx);
                        ret = (int)ErrorCode.NoError;
                    }
                    else
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(responseBytes, bufIdx);
                    }

                }
                else
                {
                    // The one-byte buffer receives the coil state. LinearMode is assigned only
                    // when the read returns NoError.
                    byte[] data = new byte[1];
                    ret = ModFun.modReadCoils(
                        io
                        , ref p
                        , Add
                        , Address
                        , 1
                        , 1
                        , data
                        );
                    if (ret == (int)ErrorCode.NoError)
                    {
                        LinearMode = data[0];
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Sends ledStr to the module's LED display. DCON appends the text unchanged, while Modbus
        /// turns it into a number and writes one holding register. Nothing is cached offline for
        /// this command.
        /// </summary>
        public static short SetLEDData(CIO io, ref CmdDebug p, string ledStr)
        {
            short bufIdx = 0;
            short responseTime = 0;
            short ret = 0;
            p.cmdType = (short)CmdType.SET;
            p.cmdName = "LED_DATA";
            switch (io.useProtocol)//20121003
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        // Other module types return ret as 0 without sending.
                        if (io.module.moduleType == (int)ModuleType.normalIO)//21120308 + SPD
                        {
                            string cmd = string.Empty, response = string.Empty;
                            if (io.module.moduleType == (int)ModuleType.normalIO)//21120308 + SPD
                            {
                                // An exact match on "7011", unlike the prefix tests elsewhere,
                                // selects command letter Z; other modules use 9. For example,
                                // netAddress 2 with "12.5" gives "$02Z12.5" or "$02912.5".
                                if (io.module.ID == "7011")
                                {
                                    cmd = string.Format("${0:X2}Z{1}", io.netAddress, ledStr);
                                }
                                else
                                {
                                    cmd = string.Format("${0:X2}9{1}", io.netAddress, ledStr);
                                }
                            }
                            else//For SPD
                            {
                            }
                            p.cmd = cmd;
                            // Offline there is no cache step. A fixed "!01" stands in for the
                            // reply, so the '!' check passes and the call reports success.
                            if (io.isOffline)
                            {
                                response = "!01";
                                ret = (int)ErrorCode.NoError;
                            }
                            else
                            {
                                ret = IOAPI.doDCONCmd(io, p, ref bufIdx, cmd, ref response, ref responseTime);//20121003
                            }
                            // Success needs '!' as the first reply character; otherwise the result
                            // is ResultStrCheckError.
                            if (ret == (int)ErrorCode.NoError)
                            {
                                p.responseTime = responseTime;
                                p.rec = response;
                                if (response[0] == '!')
                                {
                                }
                                else
                                {
                                    ret = (int)ErrorCode.ResultStrCheckError;
                                }
                            }
                        }
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    {
                        // The defaults are function 0x06 (Write Single Register) and register
                        // 0x1EF.
                        ushort Add = 0x06;
                        ushort Address = 0x1EF;
                        string tmp = string.Empty;
                        string[] val;
                        //20190116 Add for check string with "." in ledStr
                        //Eg: ledStr = "1.0"
                        val = ledStr.Split(new Char[] { '.' });
                        // Joining the first two pieces removes the first dot: "1.0" becomes "10"
                        // and "12.34" becomes "1234". Text without a dot is left unchanged.
                        if(val.Length>1) ledStr = val[0] + val[1];
                        // The text is parsed as a float with Var.provider and then cast to ushort,
                        // dropping any fraction. Non-numeric text makes Convert.ToSingle throw
                        // before anything is sent or logged.
                        ushort value = (ushort)Convert.ToSingle(ledStr, Var.provider);
                        if (ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref Add, ref Address) == false)
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");
                            // The value is split into a high byte (value / 0x100) and a low byte
                            // (value % 0x100). For example, 1234 = 0x04D2 with netAddress 1 gives
                            // "01 06 01 EF 04 D2".
                            p.cmd = string.Format("{0:X2} {1:X2} 01 EF {2:X2} {3:X2}", io.netAddress, Add, value / 0x100, value % 0x100);
                            byte[] command = Protocol.ModbusStrToByte(p.cmd);
                            byte[] responseBytes = new byte[1024];
                            ret = IOAPI.doModbusCmd(io, p, (short)command.Length, command, ref bufIdx, responseBytes, ref responseTime);//20121003
                            if (ret == (int)ErrorCode.NoError)
                            {
                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(responseBytes, bufIdx);
                                ret = (int)ErrorCode.NoError;
                            }
                            else
                            {
                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(responseBytes, bufIdx);
                            }

                        }
                        else
                        {
                            // The table path writes the value cast to short; values above 32767
                            // become negative shorts but keep the same 16 bits.
                            ret = ModFun.modWriteInt(io, ref p, Address, (short)value);
                        }
                    }
                    break;
                default:
                    ret = (int)ErrorCode.CmdError;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Writes the LED mode. ledFormat is sent only in the frames that use function code 0x46;
        /// every other path ignores it.
        /// </summary>
        public static short SetLEDMode(CIO io, ref CmdDebug p, Int16 ledMode, Int16 ledFormat)
        {
            short bufIdx = 0;
            short responseTime = 0;
            short ret = 0;
            // cmd and response are declared outside the switch, so the Modbus cases can see them
            // even though they do not use them.
            string cmd = string.Empty, response = string.Empty; ;
            p.cmdType = (short)CmdType.SET;
            p.cmdName = "LED_MODE";
            switch (io.useProtocol)//20121003
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        if (io.module.moduleType == (int)ModuleType.normalIO)//21120308 + SPD
                        {
                            if (io.module.moduleType == (int)ModuleType.normalIO)//21120308 + SPD
                            {
                                // The mode is sent as one hex digit: netAddress 1 with ledMode 2
                                // gives "$0182".
                                cmd = string.Format("${0:X2}8{1:X1}", io.netAddress, ledMode);
                            }
                            else//For SPD
                            {
                            }
                            p.cmd = cmd;
                            // The cache key is SET_LED_MODE, which GetLEDMode reads back. Value is
                            // the text after the address, so "$0182" stores "82" with prefix "24".
                            if ((io.slotLocate >= 0 || io.isOffline)
                                && !io.module.remote8K)//20120308
                            {
                                int index = -1;
                                string Value = cmd.Substring(3);
                                response = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref index,
                                    string.Format("{0:X2}", Convert.ToByte(cmd[0])), "SET_LED_MODE", Value);
                                // A negative index is reported as TimeOut. When the module is
                                // online, the live call below replaces it.
                                if (index < 0) ret = (short)ErrorCode.TimeOut;
                                else ret = (int)ErrorCode.NoError;
                            }
                            if (!io.isOffline)
                            {
                                ret = IOAPI.doDCONCmd(io, p, ref bufIdx, p.cmd, ref response, ref responseTime);//20121003
                            }
                            if (ret == (int)ErrorCode.NoError)
                            {
                                p.responseTime = responseTime;
                                p.rec = response;
                                if (response.Length > 0 && response[0] == '!')
                                {
                                }
                                else
                                {
                                    ret = (int)ErrorCode.ResultStrCheckError;
                                }
                            }
                        }
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    {
                        // The defaults are Write Single Register (0x06) to register 0x1EE.
                        ushort Add = 0x06;
                        ushort Address = 0x1EE;
                        string tmp = string.Empty;
                        if (ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref Add, ref Address) == false)
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");
                            // If the ID contains 7033, the function becomes 0x46 and the frame
                            // carries 32, then mode, then format: "01 46 32 02 01" for netAddress
                            // 1, mode 2, format 1. Other modules write register 0x01EE with the
                            // mode as the low byte, as in "01 06 01 EE 00 02". X2 expects both
                            // values to fit in one byte.
                            if (io.module.ID.IndexOf("7033") >= 0)//7033 modified from 7053 ;20140212
                            {
                                Add = 0x46; //20140211
                                p.cmd = string.Format("{0:X2} {1:X2} 32 {2:X2} {3:X2}", io.netAddress, Add, ledMode, ledFormat);
                            }
                            else
                            {
                                Add = 0x06; 
                                p.cmd = string.Format("{0:X2} {1:X2} 01 EE 00 {2:X2}", io.netAddress, Add, ledMode);
                            }
                            byte[] command = Protocol.ModbusStrToByte(p.cmd);
                            byte[] responseBytes = new byte[1024];
                            ret = IOAPI.doModbusCmd(io, p, (short)command.Length, command, ref bufIdx, responseBytes, ref responseTime);//20121003
                            if (ret == (int)ErrorCode.NoError)
                            {
                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(responseBytes, bufIdx);
                                ret = (int)ErrorCode.NoError;
                            }
                            else
                            {
                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(responseBytes, bufIdx);
                            }

                        }
                        else
                        {
                            // When the lookup itself supplies 0x46, the same 32 frame is built by
                            // hand. Any other function leaves the write to modWriteInt at the
                            // looked-up Address.
                            if (Add == 0x46)
                            {
                                p.cmd = string.Format("{0:X2} {1:X2} 32 {2:X2} {3:X2}", io.netAddress, Add, ledMode, ledFormat);
                                byte[] command = Protocol.ModbusStrToByte(p.cmd);
                                byte[] responseBytes = new byte[1024];
                                ret = IOAPI.doModbusCmd(io, p, (short)command.Length, command, ref bufIdx, responseBytes, ref responseTime);//20121003
                                if (ret == (int)ErrorCode.NoError)
                                {
                                    p.responseTime = responseTime;
                                    p.rec = Protocol.ModbusByteToStr(responseBytes, bufIdx);
                                    ret = (int)ErrorCode.NoError;
                                }
                                else
                                {
                                    p.responseTime = responseTime;
                                    p.rec = Protocol.ModbusByteToStr(responseBytes, bufIdx);
                                }
                            }
                            else
                            {
                                // Only ledMode is written here; ledFormat is not sent on this
                                // path.
                                ret = ModFun.modWriteInt(io, ref p, Address, (short)ledMode);
                            }
                        }
                    }
                    break;
                default:
                    ret = (int)ErrorCode.CmdError;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Reads the LED mode into ledMode. ledFormat is filled only on the paths using function
        /// 0x46, and both are left unchanged on failure.
        /// </summary>
        public static short GetLEDMode(CIO io, ref CmdDebug p, ref Int16 ledMode, ref Int16 ledFormat)
        {
            short bufIdx = 0;
            short responseTime = 0;
            short ret = 0;
            p.cmdType = (short)CmdType.GET;
            p.cmdName = "LED_MODE";
            if (io.useProtocol < Protocol.Modbus)//20121003
            {
                string cmd = string.Empty, response = string.Empty;
                if (io.module.moduleType == (int)ModuleType.normalIO)//21120308 + SPD
                {
                    // Query form: netAddress 1 gives "$018". For other module types cmd stays
                    // empty.
                    cmd = string.Format("${0:X2}8", io.netAddress);
                }
                else//For SPD
                {
                }
                p.cmd = cmd;

                if ((io.slotLocate >= 0 || io.isOffline)
                    && !io.module.remote8K)//20120308
                {
                    int index = -1;
                    // The record shares the SET_LED_MODE key with the setter and is decoded the
                    // same way as the linear-mode record: the "21" pair gives '!' and index 3
                    // gives the mode digit.
                    string offlineRetStr = OffLineIO.GetCmd(io.slotLocate, "SET_LED_MODE", ref index);
                    if (offlineRetStr == string.Empty || index < 0) ret = (short)ErrorCode.TimeOut;
                    else
                    {
                        // For example, "248221F" with netAddress 1 becomes the reply "!012".
                        string first = Convert.ToChar(Convert.ToByte(offlineRetStr.Substring(
                            offlineRetStr.Length - 3, 2), 16)).ToString();
                        string second = string.Empty;
                        second = offlineRetStr.Substring(3, 1);
                        response = string.Format("{0}{1:X2}{2}", first, io.netAddress, second);
                        ret = (int)ErrorCode.NoError;
                    }
                }
                if (!io.isOffline)
                {
                    ret = IOAPI.doDCONCmd(io, p, ref bufIdx, p.cmd, ref response, ref responseTime);//20121003
                }
                if (ret == (int)ErrorCode.NoError)
                {
                    p.responseTime = responseTime;
                    p.rec = response;
                    if (response.Length > 0 && response[0] == '!')
                    {
                        // Character 3 is parsed as a hex digit, so "!012" gives ledMode 2.
                        ledMode = Convert.ToInt16(response.Substring(3, 1), 16);
                        if ((io.slotLocate >= 0 || io.isOffline)
                            && !io.module.remote8K)//20120308
                        {
                            int index = -1;
                            string offlineRetStr = OffLineIO.GetCmd(io.slotLocate, "SET_LED_MODE", ref index);
                            string tmp = response.Substring(3);
                            // The "248" prefix is '$' as hex "24" followed by command letter 8, so
                            // the reply "!012" is stored as "248221F".
                            offlineRetStr = "248" + tmp + "21F";
                            string ok = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref index, "SET_LED_MODE", offlineRetStr);
                        }
                        ret = (int)ErrorCode.NoError;
                    }
                    else ret = (int)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                // The defaults are function 0x03 (Read Holding Registers) at register 0x1EE.
                ushort Add = 0x03;
                ushort Address = 0x1EE;
                string tmp = string.Empty;
                if (ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref Add, ref Address) == false)
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    // For IDs containing 7033 the request is "01 46 31" (netAddress 1). Other
                    // modules read one register with "01 03 01 EE 00 01".
                    if (io.module.ID.IndexOf("7033") >= 0)//7033 modified from 7053 ;20140212
                    {
                        Add = 0x46;
                        p.cmd = string.Format("{0:X2} {1:X2} 31", io.netAddress, Add);
                    }
                    else
                    {
                        Add = 0x03;
                        p.cmd = string.Format("{0:X2} {1:X2} 01 EE 00 01", io.netAddress, Add);
                    }
                    byte[] command = Protocol.ModbusStrToByte(p.cmd);
                    byte[] responseBytes = new byte[1024];
                    ret = IOAPI.doModbusCmd(io, p, (short)command.Length, command, ref bufIdx, responseBytes, ref responseTime);//20121003
                    if (ret == (int)ErrorCode.NoError)
                    {
                        // The 7033 reply carries the mode at byte 3 and the format at byte 4. In a
                        // standard register reply, byte 4 is the low byte that follows station
                        // address, function code, byte count and high byte, so the high byte is
                        // ignored.
                        if (io.module.ID.IndexOf("7033") >= 0)//7033 modified from 7053 ;20140212
                        {
                            ledMode = responseBytes[3];
                            ledFormat = responseBytes[4];
                        }
                        else
                            ledMode = responseBytes[4];
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(responseBytes, bufIdx);
                        ret = (int)ErrorCode.NoError;
                    }
                    else
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(responseBytes, bufIdx);
                    }
                }
                else
                {
                    // A lookup that yields function 0x46 gets the same 31 request and reads mode
                    // and format from bytes 3 and 4.
                    if (Add == 0x46)//7033 modified from 7053 ;20140212
                    {
                        p.cmd = string.Format("{0:X2} {1:X2} 31", io.netAddress, Add);
                        byte[] command = Protocol.ModbusStrToByte(p.cmd);
                        byte[] responseBytes = new byte[1024];
                        ret = IOAPI.doModbusCmd(io, p, (short)command.Length, command, ref bufIdx, responseBytes, ref responseTime);//20121003
                        if (ret == (int)ErrorCode.NoError)
                        {
                            ledMode = responseBytes[3];
                            ledFormat = responseBytes[4];
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(responseBytes, bufIdx);
                            ret = (int)ErrorCode.NoError;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(responseBytes, bufIdx);
                        }
                    }
                    else
                    {
                        // Otherwise one register is read through ModFun, and its value becomes
                        // ledMode only on NoError.
                        ushort value = 0;
                        ret = ModFun.modReadInt(io, ref p, Add, Address, ref value);
                        if (ret == (int)ErrorCode.NoError)
                        {
                            ledMode = (Int16)value;
                            ret = (int)ErrorCode.NoError;
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Writes the temperature display format. DCON appends CF to the D command. On Modbus only
        /// the exact, case-sensitive "F" turns the coil on; any other text, "f" included, turns it
        /// off.
        /// </summary>
        public static short SetDisplayFormat(CIO io, ref CmdDebug p, string CF)
        {
            short bufIdx = 0;
            short responseTime = 0;
            short ret = 0;
            p.cmdType = (short)CmdType.SET;
            p.cmdName = "TEMPERATURE_DISPLAY_FORMAT";
            switch (io.useProtocol)//20121003
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        if (io.module.moduleType == (int)ModuleType.normalIO)//21120308 + SPD
                        {
                            string cmd = string.Empty, response = string.Empty;
                            if (io.module.moduleType == (int)ModuleType.normalIO)//21120308 + SPD
                            {
                                // netAddress 1 with "F" gives "~01DF".
                                cmd = string.Format("~{0:X2}D{1}", io.netAddress, CF);
                            }
                            else//For SPD
                            {
                            }
                            p.cmd = cmd;
                            if ((io.slotLocate >= 0 || io.isOffline)
                                && !io.module.remote8K)//20120308
                            {
                                int index = -1;
                                // Value is "DF" or "DC". '~' is passed as hex "7E", which matches
                                // the "7ED…" records that GetDisplayFormat writes back.
                                string Value = cmd.Substring(3);
                                response = OffLineIO.SetCmd(
                                    io
                                    , io.netAddress
                                    , io.slotLocate
                                    , ref index
                                    , string.Format("{0:X2}", Convert.ToByte(cmd[0]))
                                    , "TEMPERATURE_FORMAT"
                                    , Value
                                    );
                                // A negative index from SetCmd is reported as TimeOut; otherwise
                                // the cached write counts as NoError until a live call replaces
                                // it.
                                if (index < 0) ret = (short)ErrorCode.TimeOut;
                                else ret = (short)ErrorCode.NoError;
                            }
                            if (!io.isOffline)
                            {
                                ret = IOAPI.doDCONCmd(io, p, ref bufIdx, p.cmd, ref response, ref responseTime);//20121003
                            }
                            if (ret == (int)ErrorCode.NoError)
                            {
                                p.responseTime = responseTime;
                                p.rec = response;
                                if (response.Length > 0 && response[0] == '!')
                                {
                                }
                                else
                                {
                                    ret = (int)ErrorCode.ResultStrCheckError;
                                }
                            }
                        }
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    {
                        // The defaults are Write Single Coil (0x05) at coil 0x10A.
                        ushort Add = 0x05;
                        ushort Address = 0x10A;
                        byte[] data = new byte[1];
                        string tmp = string.Empty;
                        // Unlike the other Modbus paths, a failed lookup is only logged and no
                        // hand-built frame is sent. The coil is still written through ModFun at
                        // Address.
                        if (ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref Add, ref Address) == false)
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");
                        }
                        // ModFun is given p by ref, so the debug record comes from that call
                        // rather than from this method.
                        if (CF == "F") ret = ModFun.modWriteSingleCoil(io, ref p, Address, true);
                        else ret = ModFun.modWriteSingleCoil(io, ref p, Address, false);
                        if (ret == (int)ErrorCode.NoError)
                        {
                            ret = (int)ErrorCode.NoError;
                        }
                    }
                    break;
                default:
                    ret = (int)ErrorCode.CmdError;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Reads the display format as a number into CF, which is assigned only on success. Cached
        /// C becomes 0 and any other letter becomes 1; live DCON replies give the hex digit at
        /// index 3, and Modbus gives the first coil data byte.
        /// </summary>
        public static short GetDisplayFormat(CIO io, ref CmdDebug p, ref Int16 CF)
        {
            short bufIdx = 0;
            short responseTime = 0;
            short ret = 0;
            p.cmdType = (short)CmdType.GET;
            p.cmdName = "TEMPERATURE_DISPLAY_FORMAT";
            if (io.useProtocol < Protocol.Modbus)//20121003
            {
                string cmd = string.Empty, response = string.Empty;
                if (io.module.moduleType == (int)ModuleType.normalIO)//21120308 + SPD
                {
                    // Query form: netAddress 1 gives "~01D".
                    cmd = string.Format("~{0:X2}D", io.netAddress);
                }
                else//For SPD
                {
                }
                p.cmd = cmd;

                if ((io.slotLocate >= 0 || io.isOffline)
                    && !io.module.remote8K)//20120308
                {
                    int index = -1;
                    string offlineRetStr = OffLineIO.GetCmd(
                        io.slotLocate
                        , "TEMPERATURE_FORMAT"
                        , ref index
                        );
                    if (offlineRetStr == string.Empty || index < 0) ret = (short)ErrorCode.TimeOut;
                    else
                    {
                        string first = Convert.ToChar(Convert.ToByte(offlineRetStr.Substring(
                            offlineRetStr.Length - 3, 2), 16)).ToString();
                        string second = string.Empty;
                        // Stored records hold a letter at index 3 (as in "7EDC21F"), which becomes
                        // a digit: C gives "0" and anything else gives "1". So "7EDC21F" with
                        // netAddress 1 becomes "!010".
                        if (offlineRetStr.Substring(3, 1) == "C") second = "0";
                        else second = "1";
                        response = string.Format("{0}{1:X2}{2}", first, io.netAddress, second);
                        ret = (int)ErrorCode.NoError;
                    }
                }
                if (!io.isOffline)
                {
                    ret = IOAPI.doDCONCmd(io, p, ref bufIdx, p.cmd, ref response, ref responseTime);//20121003
                }
                if (ret == (int)ErrorCode.NoError)
                {
                    p.responseTime = responseTime;
                    p.rec = response;
                    if (response.Length > 0 && response[0] == '!')
                    {
                        // Character 3 is parsed as a hex digit, so "!010" gives CF 0 and "!011"
                        // gives CF 1.
                        CF = Convert.ToInt16(response.Substring(3, 1), 16);
                        if ((io.slotLocate >= 0 || io.isOffline)
                            && !io.module.remote8K)//20120308
                        {
                            int index = -1;
                            string offlineRetStr = OffLineIO.GetCmd(
                                io.slotLocate
                                , "TEMPERATURE_FORMAT"
                                , ref index
                                );
                            string tmp;
                            tmp = response.Substring(3);
                            // The whole text after the address must be exactly "0" to store C. Any
                            // other text, including a longer reply, stores F.
                            if (tmp == "0") offlineRetStr = "7EDC21F";
                            else offlineRetStr = "7EDF21F";
                            string ok = OffLineIO.UpdateCmd(
                                io
                                , io.netAddress
                                , io.slotLocate
                                , ref index
                                , "TEMPERATURE_FORMAT"
                                , offlineRetStr
                                );
                        }
                        ret = (int)ErrorCode.NoError;
                    }
                    else ret = (int)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                // The defaults are Read Coils (0x01) at coil 0x10A.
                ushort Add = 0x01;
                byte[] data = new byte[1];
                ushort Address = 0x10A;
                string tmp = string.Empty;
                if (ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref Add, ref Address) == false)
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    // The fallback reads one coil at 0x010A: netAddress 1 gives "01 01 01 0A 00
                    // 01".
                    p.cmd = string.Format("{0:X2} {1:X2} 01 0A 00 01", io.netAddress, Add);
                    byte[] command = Protocol.ModbusStrToByte(p.cmd);
                    byte[] responseBytes = new byte[1024];
                    ret = IOAPI.doModbusCmd(io, p, (short)command.Length, command, ref bufIdx, responseBytes, ref responseTime);//20121003
                    if (ret == (int)ErrorCode.NoError)
                    {
                        // Byte 3 is the first data byte of the coil reply, so CF receives the
                        // whole status byte with the coil in bit 0.
                        CF = responseBytes[3];
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(responseBytes, bufIdx);
                        ret = (int)ErrorCode.NoError;
                    }
                    else
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(responseBytes, bufIdx);
                    }
                }
                else
                {
                    // data receives the coil state, and CF is set only on NoError.
                    ret = ModFun.modReadCoils(
                        io
                        , ref p
                        , Add
                        , Address
                        , 1
                        , 1, data
                        );
                    if (ret == (int)ErrorCode.NoError)
                        CF = data[0];
                }
            }
            return ret;
        }

        /// <summary>
        /// Reads the AI sample-rate setting into hz. The method has no protocol switch, so it
        /// always sends the DCON query. hz becomes 1 when the setting byte is 0x10 and 0 for any
        /// other value, and is left unchanged on failure.
        /// </summary>
        public static short GetSampleConfig_AI(CIO io, ref CmdDebug p, ref byte hz)
        {
            short bufIdx = 0;
            short responseTime = 0;
            short ret = 0;
            string cmd = string.Empty, response = string.Empty;
            p.cmdType = (short)CmdType.GET;
            p.cmdName = "AI_SAMPLE_RATE";
            // This is the same query string that GetDisplayFormat sends, but it uses cmdName
            // AI_SAMPLE_RATE and cache key MODULE_SAMPLERATE.
            cmd = string.Format("~{0:X2}D", io.netAddress);
            p.cmd = cmd;
            if ((io.slotLocate >= 0 || io.isOffline)
                    && !io.module.remote8K)//20120308
            {
                int index = -1;
                string offlineRetStr = OffLineIO.GetCmd(
                    io.slotLocate
                    , "MODULE_SAMPLERATE"
                    , ref index
                    );
                if (offlineRetStr == string.Empty || index < 0) ret = (short)ErrorCode.TimeOut;
                else
                {
                    string first = Convert.ToChar(Convert.ToByte(offlineRetStr.Substring(
                        offlineRetStr.Length - 3, 2), 16)).ToString();
                    // Two characters are taken from index 3, so "7ED1021F" with netAddress 1
                    // becomes "!0110".
                    string second = offlineRetStr.Substring(3, 2);
                    response = string.Format("{0}{1:X2}{2}", first, io.netAddress, second);
                    ret = (int)ErrorCode.NoError;
                }
            }
            if (!io.isOffline)
            {
                ret = IOAPI.doDCONCmd(io, p, ref bufIdx, p.cmd, ref response, ref responseTime);//20121003
            }
            if (ret == (int)ErrorCode.NoError)
            {
                p.responseTime = responseTime;
                p.rec = response;
                if (response.Length > 0 && response.Substring(0, 1) == "!")
                {
                    // Characters 3 and 4 are parsed as a hex byte: "!0110" gives 0x10 and hz 1,
                    // while "!0100" gives hz 0.
                    if (Convert.ToByte(response.Substring(3, 2), 16) == 0x10) hz = 1;
                    else hz = 0;
                    if ((io.slotLocate >= 0 || io.isOffline)
                            && !io.module.remote8K)//20120308
                    {
                        int index = -1;
                        string offlineRetStr = OffLineIO.GetCmd(
                            io.slotLocate
                            , "MODULE_SAMPLERATE"
                            , ref index
                            );
                        string tmp;
                        tmp = response.Substring(3);
                        // The record is rebuilt as "7ED" + the text after the address + "21F". For
                        // example, "!0110" gives "7ED1021F", the layout decoded above.
                        offlineRetStr = "7ED" + tmp + "21F";
                        string ok = OffLineIO.UpdateCmd(
                            io
                            , io.netAddress
                            , io.slotLocate
                            , ref index
                            , "MODULE_SAMPLERATE"
                            , offlineRetStr
                            );
                    }
                    return (int)ErrorCode.NoError;
                }
                else
                {
                    return (int)ErrorCode.ResultStrCheckError;
                }
            }//end if
            else return ret;
        }

        /// <summary>
        /// Writes the AI sample-rate setting over DCON whatever io.useProtocol is. hz 1 sends 0x10
        /// and any other value sends 0x00. The value is cached under MODULE_SAMPLERATE, which
        /// GetSampleConfig_AI reads back.
        /// </summary>
        public static short SetSampleConfig_AI(CIO io, ref CmdDebug p, byte hz)
        {
            short bufIdx = 0;
            short responseTime = 0;
            short ret = 0;
            string cmd = string.Empty, response = string.Empty;
            p.cmdType = (short)CmdType.SET;
            p.cmdName = "AI_SAMPLE_RATE";
            // For other module types cmd stays empty.
            if (io.module.moduleType == (int)ModuleType.normalIO)//21120308 + SPD
            {
                // netAddress 1 gives "~01D10" for hz 1 and "~01D00" otherwise.
                if (hz == 1) cmd = string.Format("~{0:X2}D{1:X2}", io.netAddress, 0x10);//50
                else cmd = string.Format("~{0:X2}D{1:X2}", io.netAddress, 0x00);//60
            }
            else//For SPD
            {
            }
            p.cmd = cmd;
            if ((io.slotLocate >= 0 || io.isOffline)
                               && !io.module.remote8K)//20120308
            {
                int index = -1;
                // Value is the text after the address, such as "D10", and '~' is passed as "7E".
                string Value = cmd.Substring(3);
                response = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref index,
                    string.Format("{0:X2}", Convert.ToByte(cmd[0])), "MODULE_SAMPLERATE", Value);
                if (index < 0) ret = (short)ErrorCode.TimeOut;
                else ret = (int)ErrorCode.NoError;
            }
            // Online, the live reply replaces the cached result, and its ErrorCode becomes ret.
            if (!io.isOffline)
            {
                ret = IOAPI.doDCONCmd(io, p, ref bufIdx, p.cmd, ref response, ref responseTime);//20121003
            }
            // Success needs a non-empty reply starting with '!'; anything else becomes
            // ResultStrCheckError.
            if (ret == (int)ErrorCode.NoError)
            {
                p.responseTime = responseTime;
                p.rec = response;
                if (response.Length > 0 && response.Substring(0, 1) == "!")
                {
                }
                else
                {
                    ret = (int)ErrorCode.ResultStrCheckError;
                }
            }
            return ret;
        }
    }//end class
}
