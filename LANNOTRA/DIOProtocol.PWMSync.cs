/*
 * Reads and writes PWM synchronisation, PWM and DI status, DI enable masks, the DI-to-DO
 * connection, the power-on delay and PIR luminance on an I/O module. Each public method fills the
 * caller's CmdDebug with the command type, name, sent text, reply and response time, and returns a
 * short error code. Protocol values ordered before Modbus, or the DCON and Invalid cases, get
 * ASCII command strings sent through IOAPI.doDCONCmd; the Modbus variants ask
 * ModbusTool.GetModbusCmd for a function and address and fall back to fixed frames or addresses,
 * with a log entry, when it returns false. For slot or offline modules that are not remote8K,
 * several ASCII paths also go through OffLineIO. Setters record their command with SetCmd, getters
 * build a reply from the stored entry with GetCmd when offline, and after a good reply they
 * rewrite that entry with UpdateCmd.
 */
using System;
using System.Text;

namespace LANNOTRA
{
    /// <summary>
    ///  mixed I/O and peripheral
    /// </summary>
    public static partial class DIOProtocol
    {
        /// <summary>
        /// Get Sync PWM Start Channel
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="chIndex"> index of the start channel to be sychronous</param>
        /// <param name="enStatus"> 0 -- disable sync channel. 1 -- enable sync channel</param>
        /// <returns></returns>
        public static short GetPWMSynChannel(CIO io, ref CmdDebug p, short chIndex, ref short enStatus)
        {
            // cmdLen and responseTime are filled by reference by the IO calls; responseTime is
            // copied into p only on paths that reach the success branches.
            short cmdLen = 0, responseTime = 0;
            short errCode = (short)ErrorCode.NoError;
            p.cmdType = (short)CmdType.GET;
            // The command name is the channel prefix from Var.CHStr joined to "SYNC_PWM", so each
            // channel gets its own name in p.
            p.cmdName = Var.CHStr(chIndex) + "SYNC_PWM";
            // Protocol values ordered before Modbus use the ASCII command path; every other value,
            // not only the three Modbus variants, takes the Modbus branch below.
            if (io.useProtocol < Protocol.Modbus)
            {
                string cmdStr = string.Empty, result = string.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    // "$", two hex address digits, "C", the channel in hex and "N": address 1 and
                    // channel 3 give "$01C3N". X1 is a minimum width, so channel 16 or above would
                    // produce two digits.
                    cmdStr = string.Format("${0:X2}C{1:X1}N", io.netAddress, chIndex);
                }
                else
                {
                    // The slot form inserts "S" and the slot digit before the channel: address 2,
                    // slot 1, channel 0 give "$02S1C0N".
                    cmdStr = string.Format("${0:X2}S{1:X1}C{2:X1}N", io.netAddress, io.slotLocate, chIndex);
                }
                p.cmd = cmdStr;
                // Stored state is consulted for slot modules or any offline module, but never for
                // a remote8K module; an online module reaching this block will still be queried
                // live below.
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    int index = -1;
                    string cmdPart = string.Empty;
                    cmdPart = string.Format("CH{0}_PWM_SYNCSTATE", chIndex);
                    // GetCmd returns the stored command text for this slot and name and sets index
                    // to its position; an empty string or a negative index is reported as TimeOut.
                    string readback = OffLineIO.GetCmd(io.slotLocate, cmdPart, ref  index);

                    if (readback == string.Empty || index < 0)
                        errCode = (short)ErrorCode.TimeOut;
                    else
                    {
                        // The two characters that start three from the end are parsed as hex and
                        // turned back into a character that leads the rebuilt reply. A stored
                        // "...21F" gives 0x21, which is '!'.
                        string temp = Convert.ToChar(Convert.ToByte(readback.Substring(readback.Length - 3, 2), 16)).ToString();
                        // Index 5 is the single status digit in the layout written below: for
                        // channel 3 the stored "24C3N121F" has '1' at index 5.
                        string response = readback.Substring(5, 1);
                        // Builds a reply shaped like a live one, lead character, two hex address
                        // digits, status digit: address 1 gives "!011", so the parse below reads
                        // the status from index 3.
                        result = string.Format("{0}{1:X2}{2}", temp, io.netAddress, response);
                        errCode = (short)ErrorCode.NoError;
                    }
                }
                // When online the live reply replaces whatever the stored lookup produced,
                // including a TimeOut from a missing entry.
                if (!io.isOffline)
                {
                    errCode = IOAPI.doDCONCmd(io, p, ref cmdLen, p.cmd, ref result, ref responseTime);
                }
                if (errCode == (short)ErrorCode.NoError)
                {
                    p.responseTime = responseTime;
                    p.rec = result;
                    // Only a reply whose first character equals RspChar.RSP_COMMAND is parsed; any
                    // other first character ends as ResultStrCheckError.
                    if (result[0] == (byte)RspChar.RSP_COMMAND)
                    {
                        // The character after the lead character and two address digits is parsed
                        // as a decimal digit, so "!011" gives 1; a non-digit there makes
                        // Convert.ToInt16 throw a FormatException.
                        enStatus = Convert.ToInt16(result.Substring(3, 1));

                        // Unlike the lookup above, this refresh ignores isOffline and runs only
                        // for slot modules that are not remote8K.
                        if (io.slotLocate >= 0 && !io.module.remote8K)
                        {
                            int index = -1;
                            string cmdPart = string.Empty;
                            cmdPart = string.Format("CH{0}_PWM_SYNCSTATE", chIndex);

                            // GetCmd is called here only to find the index of the existing entry;
                            // its returned text is replaced on the next lines.
                            string readback = OffLineIO.GetCmd(io.slotLocate, cmdPart, ref  index);

                            string payload = result.Substring(3);
                            // Rebuilds the stored entry as "24C" + channel + "N" + everything
                            // after the address, then "21F": channel 3 with reply "!011" stores
                            // "24C3N121F", which the parsing above reads back as status 1.
                            readback = "24C" + chIndex + "N" + payload + "21F";
                          
                            // UpdateCmd writes the rebuilt text at the found index; its return
                            // value is not used.
                            string response = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref  index, cmdPart, readback);
                        }
                        errCode = (short)ErrorCode.NoError;
                    }
                    else
                        errCode = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                ushort baseAddr = 0;
                ushort addr = 0;
                string response = string.Empty;

                // GetModbusCmd is given the channel and a count of 1 and fills the function code
                // and coil address; false means no mapping, which triggers the fixed frame below.
                if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref baseAddr, ref addr))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    // The fallback reads coils with the readDOCoils function code, so the reply
                    // carries packed coil bits.
                    baseAddr = (ushort)ModFun.readDOCoils;

                    // In standard Modbus order the bytes after address and function are start
                    // address 0x03C0 and count 0x0008, so eight coils are read in one request.
                    p.cmd = string.Format("{0:X2} {1:X2} 03 C0 00 08", io.netAddress, baseAddr);
                    // ModbusStrToByte turns the space-separated hex text in p.cmd into the raw
                    // frame, so p.cmd both records and drives the request.
                    byte[] dataValue = Protocol.ModbusStrToByte(p.cmd);
                    // The reply buffer is a fixed 1024 bytes; doModbusCmd reports the number of
                    // bytes actually received through cmdLen.
                    byte[] byteRes = new byte[1024];
                    errCode = IOAPI.doModbusCmd(io, p, (short)dataValue.Length, dataValue, ref cmdLen, byteRes, ref responseTime);
                    if (errCode == (short)ErrorCode.NoError)
                    {
                        byte[] binaryData = new byte[8];
                        // byteRes[3] is the first data byte after address, function code and byte
                        // count in a read-coils reply. toBinary spreads its 8 bits into
                        // binaryData, and the entry at chIndex becomes the status; chIndex above 7
                        // would throw IndexOutOfRangeException.
                        Utility.toBinary(byteRes[3], 8, binaryData);
                        enStatus = binaryData[chIndex];
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(byteRes, cmdLen);
                        errCode = (short)ErrorCode.NoError;
                    }
                    else
                    {
                        // A failed request still records the response time and whatever bytes
                        // arrived, so p shows the raw exchange.
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(byteRes, cmdLen);
                    }
                }
                else
                {
                    //Read SYNC PWM Channel Status
                    byte[] syncPWMArray = new byte[1];
                    // Exactly one coil is read at the mapped address into a one-byte buffer.
                    short pwmChNo = 1;
                    errCode = ModFun.modReadCoils(io, ref p, baseAddr, addr, pwmChNo, 1, syncPWMArray);
                    if (errCode == (short)ErrorCode.NoError)
                    {
                        // enStatus takes the whole first returned byte, which is the bit of the
                        // single coil read.
                        enStatus = syncPWMArray[0];
                    }
                }
            }
            return errCode;
        }

        /// <summary>
        /// Start sync PWM Channel
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="enStatus"> enable sync pwm status</param>
        /// <returns></returns>
        public static short SyncPWMStart(CIO io, ref CmdDebug p, short enStatus)
        {
            short cmdLen = 0, responseTime = 0;
            short errCode = (short)ErrorCode.NoError;
            p.cmdType = (short)CmdType.OUTPUT;
            // Unlike GetPWMSynChannel, the name carries no channel prefix and the command takes no
            // channel index.
            p.cmdName = "SYNC_PWM";
            // DCON and Invalid share the ASCII path, the three Modbus variants share the coil
            // path, and any other protocol returns CmdError without sending anything.
            switch (io.useProtocol)
            {
                case Protocol.DCON:
                case Protocol.Invalid:
                    {
                        string cmdStr = string.Empty, result = string.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // "$", two hex address digits, "Y" and enStatus in hex: address 1 with
                            // enStatus 1 gives "$01Y1".
                            cmdStr = string.Format("${0:X2}Y{1:X1}", io.netAddress, enStatus);
                        }
                        else
                        {
                            // The slot form formats enStatus without a hex specifier; for 0 or 1
                            // the text is the same as X1 would give.
                            cmdStr = string.Format("${0:X2}S{1:X1}Y{2}", io.netAddress, io.slotLocate, enStatus);
                        }
                        p.cmd = cmdStr;

                        //fot test do not remove
                        if (io.isOffline)
                        {
                            // Offline, nothing is sent and a fixed "!01" stands in as the reply;
                            // p.rec and p.responseTime are left unchanged.
                            errCode = (short)ErrorCode.NoError;
                            result = "!01";
                        }
                        else
                        {
                            errCode = IOAPI.doDCONCmd(io, p, ref cmdLen, cmdStr, ref result, ref responseTime);
                            // A successful send stores the reply without checking its first
                            // character.
                            if (errCode == (short)ErrorCode.NoError)
                            {
                                p.responseTime = responseTime;
                                p.rec = result;
                            }
                            else
                            {
                                // On failure only a reply starting with the illegal-command marker
                                // becomes ResultStrCheckError; other failures keep the error code
                                // returned by doDCONCmd.
                                if (result[0] == (byte)RspChar.RSP_ILLEGAL_COMMAND)
                                {
                                    // When the module's wdtTimeout flag is set, an illegal-command
                                    // reply also raises a config event telling the user to clear
                                    // the watchdog status before output.
                                    if (io.wdtTimeout)
                                    {
                                        EventCenter.OnIOConfigEvent(io, 1, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                                    }
                                    errCode = (short)ErrorCode.ResultStrCheckError;
                                }
                            }
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    {
                        ushort baseAddr = 0, addr = 0;
                        string result = string.Empty;
                        if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref baseAddr, ref addr))
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");
                            // The fallback uses the writeSingleDO function code at coil 0x0121; in
                            // standard Modbus a value of FF00 turns the coil on and 0000 turns it
                            // off.
                            baseAddr = (ushort)ModFun.writeSingleDO;
                            // Only enStatus equal to 1 sends FF00; any other value, 2 included,
                            // sends 0000.
                            if (enStatus == 1)
                                p.cmd = string.Format("{0:X2} {1:X2} 01 21 ff 00", io.netAddress, baseAddr);
                            else
                                p.cmd = string.Format("{0:X2} {1:X2} 01 21 00 00", io.netAddress, baseAddr);
                            byte[] dataValue = Protocol.ModbusStrToByte(p.cmd);
                            byte[] byteRes = new byte[1024];
                            errCode = IOAPI.doModbusCmd(io, p, (short)dataValue.Length, dataValue, ref cmdLen, byteRes, ref responseTime);
                            if (errCode == (short)ErrorCode.NoError)
                            {
                                // The watchdog event is raised on both the success and the failure
                                // branch whenever wdtTimeout is set.
                                if (io.wdtTimeout)
                                {
                                    EventCenter.OnIOConfigEvent(io, 1, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                                }
                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(byteRes, cmdLen);
                                errCode = (short)ErrorCode.NoError;
                            }
                            else
                            {
                                if (io.wdtTimeout)
                                {
                                    EventCenter.OnIOConfigEvent(io, 1, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                                }
                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(byteRes, cmdLen);
                            }
                        }
                        else
                        {
                            // As in the fallback, only enStatus 1 writes true; every other value
                            // writes false to the mapped coil.
                            if (enStatus == 1)
                                errCode = ModFun.modWriteSingleCoil(io, ref p, addr, true);
                            else
                                errCode = ModFun.modWriteSingleCoil(io, ref p, addr, false);
                        }
                        break;
                    }
                default:
                    {
                        errCode = (short)ErrorCode.CmdError;
                        break;
                    }
            }
            return errCode;
        }

        /// <summary>
        /// Store the PWM config to EEPROM
        /// </summary>
        /// <param name="io"></param>
        public static short SavePWMConfig(CIO io, ref CmdDebug p)
        {
            short cmdLen = 0, responseTime = 0;
            short errCode = (short)ErrorCode.NoError;
            p.cmdType = (short)CmdType.SET;
            // Saving has no channel or value argument; the same command name is used for both
            // protocol families.
            p.cmdName = "SAVE_PWM_CONFIG";
            // The caller's timeout is kept in tmp and raised to 500 for this command; the single
            // return at the end restores it on every path, so earlier restores are repeats.
            short tmp = io.useTimeout;
            io.useTimeout = 500;

            switch (io.useProtocol)
            {
                case Protocol.DCON:
                case Protocol.Invalid:
                    {
                        string cmdStr = string.Empty, result = string.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // Address 1 gives "$01W"; for module types other than normalIO no
                            // command text is built.
                            cmdStr = string.Format("${0:X2}W", io.netAddress);
                        }

                        p.cmd = cmdStr;

                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int index = -1;
                            // partCmd is the text after "$" and the two address digits: "$01W"
                            // gives "W".
                            string partCmd = cmdStr.Substring(3);
                            string cmdName = string.Empty;
                            cmdName = "SAVE_PWM";
                            // The fourth argument is the hex code of the first command character:
                            // '$' is 0x24, giving "24". SetCmd records the command under
                            // "SAVE_PWM" and returns the reply text that is used when offline.
                            result = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref  index, string.Format("{0:X2}", Convert.ToByte(cmdStr[0])), cmdName, partCmd);
                            // A negative index from SetCmd is reported as TimeOut; otherwise the
                            // stored reply counts as success until a live send replaces it.
                            if (index < 0)
                                errCode = (short)ErrorCode.TimeOut;
                            else
                                errCode = (short)ErrorCode.NoError;
                        }

                        if (!io.isOffline)
                        {
                            // Online, the live reply and error code override the stored-state
                            // result, and the timeout is restored right after the send.
                            errCode = IOAPI.doDCONCmd(io, p, ref cmdLen, p.cmd, ref result, ref responseTime);
                            io.useTimeout = tmp;
                        }

                        if (errCode == (short)ErrorCode.NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = result;
                            // Any reply whose first character is not RSP_COMMAND becomes
                            // ResultStrCheckError, even after a successful send.
                            if (result[0] != (byte)RspChar.RSP_COMMAND)
                            {
                                errCode = (short)ErrorCode.ResultStrCheckError;
                            }
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    {
                        ushort baseAddr = 0, addr = 0;
                        string result = string.Empty;

                        if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref baseAddr, ref addr))
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");
                            baseAddr = (ushort)ModFun.writeSingleDO;

                            // The fallback writes FF00, which turns coil 0x0120 on under standard
                            // Modbus; no off value is ever sent for a save.
                            p.cmd = string.Format("{0:X2} {1:X2} 01 20 ff 00", io.netAddress, baseAddr);
                            byte[] dataValue = Protocol.ModbusStrToByte(p.cmd);
                            byte[] byteRes = new byte[1024];
                            errCode = IOAPI.doModbusCmd(io, p, (short)dataValue.Length, dataValue, ref cmdLen, byteRes, ref responseTime);
                            io.useTimeout = tmp;

                            if (errCode == (short)ErrorCode.NoError)
                            {
                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(byteRes, cmdLen);
                                errCode = (short)ErrorCode.NoError;
                            }
                            else
                            {
                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(byteRes, cmdLen);
                            }
                        }
                        else
                        {
                            // With a mapping, the save is a single coil write of true at the
                            // mapped address.
                            errCode = ModFun.modWriteSingleCoil(io, ref p, addr, true);
                        }
                        break;
                    }
                default:
                    {
                        errCode = (short)ErrorCode.CmdError;
                        break;
                    }
            }
            io.useTimeout = tmp;
            return errCode;
        }

        /// <summary>
        /// Get PWM and DI channel status
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="pwmBitArr"> PWM channel status</param>
        /// <param name="diBitArr"> DI channel status</param>
        /// <returns></returns>
        public static short GetPWMDIOStatus(CIO io, ref CmdDebug p, byte[] pwmBitArr, byte[] diBitArr)
        {
            short cmdLen = 0, responseTime = 0;
            short errCode = (short)ErrorCode.NoError;
            // Both protocol families read the PWM state and the DI state, but only the ASCII path
            // does it with one command.
            p.cmdType = (short)CmdType.READ;
            p.cmdName = "PWM_DIO_STATUS";
            if (io.useProtocol < Protocol.Modbus)
            {
                string strCmd = string.Empty, strResult = string.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    // "@" plus two hex address digits and "DI": address 1 gives "@01DI"; slot
                    // modules add "S" and the slot digit.
                    strCmd = string.Format("@{0:X2}DI", io.netAddress);
                }
                else
                {
                    strCmd = string.Format("@{0:X2}S{1}DI", io.netAddress, io.slotLocate);
                }
                p.cmd = strCmd;

                //fo test do not remove
                if (io.isOffline)
                {
                    // Offline, the canned reply "!010000" decodes to every PWM and DI bit being 0.
                    strResult = "!010000";
                    errCode = (short)ErrorCode.NoError;
                }
                else
                    errCode = IOAPI.doDCONCmd(io, p, ref cmdLen, strCmd, ref strResult, ref responseTime);

                if (errCode == (short)ErrorCode.NoError)
                {
                    p.responseTime = responseTime;
                    p.rec = strResult;
                    if (strResult[0] == (byte)RspChar.RSP_COMMAND)
                    {
                        //High: PWM status Low: DI Status
                        ushort i = Convert.ToUInt16(strResult.Substring(3, 2), 16);
                        // Hex digits at index 3-4 hold the PWM bits and 5-6 the DI bits: "!010305"
                        // gives PWM 0x03 and DI 0x05. toBinary spreads each into pwmCh or diCh
                        // entries of the caller's arrays, which must be at least that long.
                        Utility.toBinary(i, io.module.pwmCh, pwmBitArr);
                        i = Convert.ToUInt16(strResult.Substring(5, 2), 16);
                        Utility.toBinary(i, io.module.diCh, diBitArr);
                        errCode = (short)ErrorCode.NoError;
                    }
                    else
                        errCode = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                // The Modbus path replaces the caller's CmdDebug through ref, twice, so after
                // return p describes only the DI read, not the PWM read.
                p = new CmdDebug("");
                p.cmdType = (short)CmdType.READ;
                p.cmdName = "PWM_ON_STATUS";

                ushort baseAddr = 0, addr = 0;
                string response = string.Empty;
                // GetModbusCmd receives channel -1 and count 1 for both reads; the only differing
                // input between the two lookups is p, whose cmdName changes.
                if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref baseAddr, ref addr))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    baseAddr = (ushort)ModFun.readDOCoils;

                    // The fallback reads pwmCh coils from address 0x0000: address 1 with 4 PWM
                    // channels sends "01", the function code, then "00 00 00 04".
                    p.cmd = string.Format("{0:X2} {1:X2} 00 00 00 {2:X2}", io.netAddress, baseAddr, io.module.pwmCh);
                    byte[] dataValue = Protocol.ModbusStrToByte(p.cmd);
                    byte[] byteRes = new byte[1024];
                    errCode = IOAPI.doModbusCmd(io, p, (short)dataValue.Length, dataValue, ref cmdLen, byteRes, ref responseTime);
                    if (errCode == (short)ErrorCode.NoError)
                    {
                        // Only byteRes[3], the first data byte, is decoded, so at most eight PWM
                        // channels are filled from a fallback read.
                        Utility.toBinary(byteRes[3], io.module.pwmCh, pwmBitArr);
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(byteRes, cmdLen);
                        errCode = (short)ErrorCode.NoError;
                    }
                    else
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(byteRes, cmdLen);
                    }
                }
                else
                {
                    byte[] pwmArr = new byte[1];
                    short pwmChNo = io.module.pwmCh;
                    // A mapped read asks for pwmCh coils into a one-byte buffer, so the decoded
                    // bits fit in that single byte.
                    errCode = ModFun.modReadCoils(io, ref p, baseAddr, addr, pwmChNo, 1, pwmArr);
                    if (errCode == (short)ErrorCode.NoError)
                    {
                        Utility.toBinary(pwmArr[0], io.module.pwmCh, pwmBitArr);
                    }
                }
                // The second read starts from a fresh CmdDebug; the PWM read's command and reply
                // are no longer reachable through p.
                p = new CmdDebug("");
                p.cmdType = (short)CmdType.READ;
                p.cmdName = "PWM_DI_STATUS";

                if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref baseAddr, ref addr))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    baseAddr = (ushort)ModFun.readDOCoils;

                    // The DI fallback reads diCh coils starting at address 0x0020, after the PWM
                    // coils that start at 0x0000.
                    p.cmd = string.Format("{0:X2} {1:X2} 00 20 00 {2:X2}", io.netAddress, baseAddr, io.module.diCh);
                    byte[] dataValue = Protocol.ModbusStrToByte(p.cmd);
                    byte[] byteRes = new byte[1024];
                    errCode = IOAPI.doModbusCmd(io, p, (short)dataValue.Length, dataValue, ref cmdLen, byteRes, ref responseTime);
                    if (errCode == (short)ErrorCode.NoError)
                    {
                        // As with PWM, only the first data byte is spread into diBitArr, covering
                        // at most eight DI channels.
                        Utility.toBinary(byteRes[3], io.module.diCh, diBitArr);
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(byteRes, cmdLen);
                        errCode = (short)ErrorCode.NoError;
                    }
                    else
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(byteRes, cmdLen);
                    }
                }
                else
                {
                    byte[] diArr = new byte[1];
                    short diChNo = io.module.diCh;
                    // errCode is reassigned by this read, so on the Modbus path the returned code
                    // reflects the DI read even when the PWM read failed.
                    errCode = ModFun.modReadCoils(io, ref p, baseAddr, addr, diChNo, 1, diArr);
                    if (errCode == (short)ErrorCode.NoError)
                    {
                        Utility.toBinary(diArr[0], io.module.diCh, diBitArr);
                    }
                }
            }
            return errCode;
        }

        /// <summary>
        /// Enable DI channel or not 
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="ChStatus"> 1: enable DI channel CH4----CH0</param>
        /// <returns></returns>
        public static short EnableDICh(CIO io, ref CmdDebug p, uint ChStatus)
        {
            short cmdLen = 0, responseTime = 0;
            short errCode = (short)ErrorCode.NoError;
            // Neither p.cmdType nor p.cmdName is set here, so p keeps whatever the caller left in
            // them.
            switch (io.useProtocol)
            {
                case Protocol.DCON:
                case Protocol.Invalid:
                    {
                        // Only normalIO modules send a command; other module types reach the break
                        // and return the initial NoError with nothing sent.
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            string cmdStr = string.Empty, result = string.Empty;
                            if (io.module.moduleType == (short)ModuleType.normalIO)
                            {
                                // ChStatus is a bit mask in two hex digits, bit 0 for CH0:
                                // enabling CH0-CH4 is 0x1F, giving "$01D1F" for address 1. X2 is a
                                // minimum width, so values above 0xFF add digits.
                                cmdStr = string.Format("${0:X2}D{1:X2}", io.netAddress, ChStatus);
                            }
                            p.cmd = cmdStr;
                            errCode = IOAPI.doDCONCmd(io, p, ref cmdLen, cmdStr, ref result, ref responseTime);
                            if (errCode == (short)ErrorCode.NoError)
                            {
                                p.responseTime = responseTime;
                                p.rec = result;
                                // A reply not starting with RSP_COMMAND is reported as
                                // ResultStrCheckError; the caller's mask is not read back.
                                if (result[0] != (byte)RspChar.RSP_COMMAND)
                                {
                                    errCode = (short)ErrorCode.ResultStrCheckError;
                                }
                            }
                            // Returning here skips the switch's shared return; the break below is
                            // reached only by non-normalIO modules.
                            return errCode;
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    {
                        // None of the Modbus variants supports this setting, so they report
                        // CmdError without sending.
                        errCode = (short)ErrorCode.CmdError;
                        break;
                    }
                default:
                    {
                        errCode = (short)ErrorCode.CmdError;
                        break;
                    }
            }
            return errCode;
        }

        /// <summary>
        /// Get the status that enable DI channel or not
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="ChStatus"> DI enable status, CH4--- CH0</param>
        /// <param name="ChBitArr"></param>
        /// <returns></returns>
        public static short GetEnableDICh(CIO io, ref CmdDebug p, ref uint ChStatus, byte[] ChBitArr)
        {
            short cmdLen = 0, responseTime = 0;
            short errCode = (short)ErrorCode.NoError;
            // Only cmdType is set; cmdName keeps the caller's value, as in EnableDICh.
            p.cmdType = (short)CmdType.GET;
            if (io.useProtocol < Protocol.Modbus)
            {
                string strCmd = string.Empty, strResult = string.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    // Address 1 gives "$01D"; the query has no slot form.
                    strCmd = string.Format("${0:X2}D", io.netAddress);
                }
                p.cmd = strCmd;
                errCode = IOAPI.doDCONCmd(io, p, ref cmdLen, strCmd, ref strResult, ref responseTime);
                if (errCode == (short)ErrorCode.NoError)
                {
                    p.responseTime = responseTime;
                    p.rec = strResult;
                    if (strResult[0] == (byte)RspChar.RSP_COMMAND)
                    {
                        // The two hex digits after the address are the enable mask: "!011F" gives
                        // 31, and toBinary spreads it into diCh entries of ChBitArr.
                        ChStatus = Convert.ToUInt32(strResult.Substring(3, 2), 16);
                        Utility.toBinary(ChStatus, io.module.diCh, ChBitArr);
                        errCode = (short)ErrorCode.NoError;
                    }
                    else
                        errCode = (short)ErrorCode.ResultStrCheckError;
                }
                return errCode;
            }
            else
            {
                // The Modbus family, and any other protocol ordered at or after Modbus, returns
                // CmdError without sending.
                errCode = (short)ErrorCode.CmdError;
                return errCode;
            }
        }


        /// <summary>
        /// Set the Connection between DI channel and DO Channel
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="enableFlag">  1: enable DI channel connect to DO channel</param>
        /// <returns></returns>
        public static short SetDIConnection(CIO io, ref CmdDebug p, short enableFlag)
        {
            short cmdLen = 0, responseTime = 0;
            short errCode = (short)ErrorCode.NoError;
            p.cmdType = (short)CmdType.SET;
            p.cmdName = "DI_CONNECTION";
            switch (io.useProtocol)
            {
                case Protocol.DCON:
                case Protocol.Invalid:
                    {
                        string cmdStr = string.Empty, result = string.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // "LC0" followed by the flag as one hex digit: address 1 with flag 1
                            // gives "$01LC01".
                            cmdStr = string.Format("${0:X2}LC0{1:X1}", io.netAddress, enableFlag);
                        }
                        p.cmd = cmdStr;

                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int index = -1;
                            // For "$01LC01", partCmd is "LC01" and temp is "24", the hex code of
                            // '$'.
                            string partCmd = cmdStr.Substring(3);
                            string temp = string.Format("{0:X2}", Convert.ToByte(cmdStr[0]));
                            string cmdName = string.Empty;
                            cmdName = "ENABLE_DI_CONNECTION";
                            // The entry is recorded under "ENABLE_DI_CONNECTION", the same name
                            // GetDIConnection reads back.
                            result = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref  index, temp, cmdName, partCmd);
                            if (index < 0)
                                errCode = (short)ErrorCode.TimeOut;
                            else
                                errCode = (short)ErrorCode.NoError;
                        }

                        // Online, the live send replaces the stored-state result, so a TimeOut
                        // from SetCmd is discarded.
                        if (!io.isOffline)
                        {
                            errCode = IOAPI.doDCONCmd(io, p, ref cmdLen, cmdStr, ref result, ref responseTime);
                        }
                        if (errCode == (short)ErrorCode.NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = result;
                            if (result[0] != (byte)RspChar.RSP_COMMAND)
                            {
                                errCode = (short)ErrorCode.ResultStrCheckError;
                            }
                        }
                        return errCode;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    {
                        // 0x111 is the default coil or register address; GetModbusCmd may replace
                        // it, and a false return resets it to 0x111.
                        ushort addr = 0x111;
                        ushort[] dataValue = new ushort[14];
                        ushort SetRegAddr = 0;
                        string response = string.Empty;

                        if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref SetRegAddr, ref addr))
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");
                            addr = 0x111;
                        }

                        // Any positive flag writes true; zero or a negative flag writes false.
                        if (enableFlag > 0)
                            errCode = ModFun.modWriteSingleCoil(io, ref p, addr, true);
                        else
                            errCode = ModFun.modWriteSingleCoil(io, ref p, addr, false);

                        // For these three module IDs the flag is also written as a register at the
                        // same address, and that write's error code replaces the coil write's.
                        if (io.module.ID == "LC104" || io.module.ID == "SC4104" || io.module.ID == "SC6104")
                            errCode = ModFun.modWriteInt(io, ref p, addr, enableFlag);
                        
                        return errCode;
                    }
                default:
                    {
                        errCode = (short)ErrorCode.CmdError;
                        return errCode;
                    }
            }
        }

        /// <summary>
        /// Read DI Send To DO Setting
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="enableFlag"> Read Enable or Disable</param>
        /// <returns></returns>
        public static short GetDIConnection(CIO io, ref CmdDebug p, ref short enableFlag)
        {
            short cmdLen = 0, responseTime = 0;
            short errCode = (short)ErrorCode.NoError;
            p.cmdType = (short)CmdType.GET;
            p.cmdName = "DI_CONNECTION";
            switch (io.useProtocol)
            {
                case Protocol.DCON:
                case Protocol.Invalid:
                    {
                        string cmdStr = string.Empty, result = string.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // Address 1 gives "$01LC1"; unlike the setter, no flag digit is sent.
                            cmdStr = string.Format("${0:X2}LC1", io.netAddress);
                        }
                        p.cmd = cmdStr;

                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int index = -1;
                            string cmdName = string.Empty;
                            cmdName = "ENABLE_DI_CONNECTION";
                            // Reads back the entry that SetDIConnection stores under the same
                            // name.
                            string readBack = OffLineIO.GetCmd(io.slotLocate, cmdName, ref  index);

                            if (readBack == string.Empty || index < 0)
                                errCode = (short)ErrorCode.TimeOut;
                            else
                            {
                                // Same decoding as the other getters: the two characters three
                                // from the end give the lead character ("21" becomes '!'), and
                                // index 5 holds the flag. The stored "24LC0121F" gives flag '1'.
                                string temp = Convert.ToChar(Convert.ToByte(readBack.Substring(readBack.Length - 3, 2), 16)).ToString();
                                string response = readBack.Substring(5, 1);
                                result = string.Format("{0}{1:X2}{2}", temp, io.netAddress, response);
                                errCode = (short)ErrorCode.NoError;
                            }
                        }

                        if (!io.isOffline)
                        {
                            errCode = IOAPI.doDCONCmd(io, p, ref cmdLen, cmdStr, ref result, ref responseTime);
                        }
                        // An IO error keeps its own code and leaves p untouched; a successful
                        // exchange whose reply does not start with RSP_COMMAND becomes
                        // ResultStrCheckError below.
                        if (errCode == (short)ErrorCode.NoError && result[0] == (byte)RspChar.RSP_COMMAND)
                        {
                            p.responseTime = responseTime;
                            p.rec = result;
                            // The flag is the single decimal digit after the lead character and
                            // address digits: "!011" gives 1.
                            enableFlag = Convert.ToInt16(result.Substring(3, 1));

                            if (io.slotLocate >= 0 && !io.module.remote8K)
                            {
                                int index = -1;
                                string cmdName = string.Empty;
                                cmdName = "ENABLE_DI_CONNECTION";
                                string readBack = OffLineIO.GetCmd(io.slotLocate, cmdName, ref  index);

                                string payload = result.Substring(3);
                                // The entry is rewritten in the setter's "LC0" form, so reply
                                // "!011" stores "24LC0121F", which the offline branch above
                                // decodes back to 1.
                                readBack = "24LC0" + payload + "21F";

                                string response = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref  index, cmdName, readBack);
                            }
                        }
                        else if (errCode == (short)ErrorCode.NoError)
                        {
                            errCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        return errCode;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    {
                        // Defaults are function 0x03, Read Holding Registers in standard Modbus,
                        // and address 0x111; a false mapping restores both.
                        ushort baseAddr = 0x03, addr = 0x111;
                        string response = string.Empty;

                        if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref baseAddr, ref addr))
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");
                            baseAddr = 0x03;
                            addr = 0x111;
                        }

                        ushort repValue = 0;
                        short readNumber = 1;

                        short tempLen = 1;
                        byte[] dataValue = new byte[1];

                        // The three listed modules keep the flag in a register. Other modules read
                        // one coil with function 0x01, Read Coils, which overrides any function
                        // code the mapping supplied.
                        if (io.module.ID == "LC104" || io.module.ID == "SC4104" || io.module.ID == "SC6104")
                            errCode = ModFun.modReadInt(io, ref p, baseAddr, addr, ref repValue);
                        else
                        {
                            baseAddr = 0x1;
                            errCode = ModFun.modReadCoils(io, ref p, baseAddr, addr, readNumber, tempLen, dataValue);
                        }

                        if (errCode == (short)ErrorCode.NoError)
                        {
                            // The same module test picks the source of the result: the register
                            // value for the three IDs, otherwise the first byte of the coil read.
                            if (io.module.ID == "LC104" || io.module.ID == "SC4104" || io.module.ID == "SC6104")
                                enableFlag = (short)repValue;
                            else
                                enableFlag = dataValue[0];
                        }
                        return errCode;
                    }
                default:
                    {
                        errCode = (short)ErrorCode.CmdError;
                        return errCode;
                    }
            }
        }

        /// <summary>
        /// convert Hex to Ascii
        /// </summary>
        /// <param name="hex"></param>
        /// <returns></returns>
        static byte hex2ascii(int hex)
        {
            byte encodeValue = 0;
            // Values 0-9 map to '0'-'9' and 10-15 to 'A'-'F': 12 gives 12 - 10 = 2, then 2 + 'A'
            // (65) = 67, which is 'C'. Larger values continue past 'F'.
            if (hex < 10)
                return (byte)('0' + hex);
            else
            {
                encodeValue = (byte)(hex - 0x0A);
                encodeValue += (byte)'A';
                return encodeValue;
            }
        }

        /// <summary>
        /// Set PowerOn Delay Time
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="delayTime"> uint: Sec the retangle of the char is 0,1,2,3</param>
        /// <returns></returns>
        public static short SetONDelayTime(CIO io, ref CmdDebug p, short delayTime)
        {
            short cmdLen = 0, responseTime = 0;
            short errCode = (short)ErrorCode.NoError;
            byte[] hex = new byte[13];
            byte ch0 = 0, ch1 = 0, ch2 = 0, ch3 = 0;
            p.cmdType = (short)CmdType.SET;
            p.cmdName = "ON_DELAY_TIME";
            // Anything from 3000 up is clamped to 3000; negative values are not clamped.
            if (!(delayTime < 3000))
                delayTime = 3000;

            // Splits the delay into four 4-bit nibbles, lowest first: 3000 is 0x0BB8, giving ch0 =
            // 8, ch1 = 11, ch2 = 11, ch3 = 0.
            ch0 = (byte)(delayTime & 0xF);
            ch1 = (byte)((delayTime >> 4) & 0xF);
            ch2 = (byte)((delayTime >> 8) & 0xF);
            ch3 = (byte)((delayTime >> 12) & 0xF);

            switch (io.useProtocol)
            {
                case Protocol.DCON:
                case Protocol.Invalid:
                    {
                        string cmdStr = string.Empty, result = string.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // PIR130 modules get a different command form and are gated by
                            // firmware; all other normalIO modules use the plain form below.
                            if (io.module.ID == "PIR130")
                            {
                                if (io.module.ID == "PIR130" && Utility.ToFirmware(io.module.Firmware) <= 305)
                                {
                                    // A PIR130 whose firmware, as converted by Utility.ToFirmware,
                                    // is 305 or lower returns CmdError before p.cmd is set or
                                    // anything is sent.
                                    return (short)ErrorCode.CmdError;
                                }
                                else
                                     cmdStr = string.Format("${0:X2}LC2C{1:X4}", io.netAddress, delayTime);
                                    
                            }
                            else
                                cmdStr = string.Format("${0:X2}LC2{1:X4}", io.netAddress, delayTime);
                        }
                        p.cmd = cmdStr;

                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int index = -1;
                            // partCmd drops "$" and the address: "$01LC20BB8" gives "LC20BB8".
                            string partCmd = cmdStr.Substring(3);
                            string cmdName = string.Empty;
                            string temp = string.Format("{0:X2}", Convert.ToByte(cmdStr[0]));
                            cmdName = "SET_POWERON_DELAY";
                            // Stored under "SET_POWERON_DELAY", the name GetONDelayTime reads
                            // back.
                            result = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref  index, temp, cmdName, partCmd);
                            if (index < 0)
                                errCode = (short)ErrorCode.TimeOut;
                            else
                                errCode = (short)ErrorCode.NoError;
                        }

                        if (!io.isOffline)
                        {
                            errCode = IOAPI.doDCONCmd(io, p, ref cmdLen, p.cmd, ref result, ref responseTime);
                        }

                        if (errCode == (short)ErrorCode.NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = result;
                            if (result[0] != (byte)RspChar.RSP_COMMAND)
                            {
                                errCode = (short)ErrorCode.ResultStrCheckError;
                            }
                        }
                        return errCode;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    {
                        // 0x203 is the default register; a false mapping keeps it, and the clamped
                        // delay is written there as one integer.
                        ushort addr = 0x203;
                        ushort[] dataValue = new ushort[14];
                        ushort SetRegAddr = 0;
                        string response = string.Empty;

                        if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref SetRegAddr, ref addr))
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");
                            addr = 0x203;
                        }

                        errCode = ModFun.modWriteInt(io, ref p, addr, delayTime);

                        return errCode;
                    }
                default:
                    {
                        errCode = (short)ErrorCode.CmdError;
                        return errCode;
                    }
            }
        }

        /// <summary>
        ///  读取PowerOn延时时间
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="delayTime"> PowerOn Delay 时间</param>
        /// <returns></returns>
        public static short GetONDelayTime(CIO io, ref CmdDebug p, ref short delayTime)
        {
            short cmdLen = 0, responseTime = 0;
            short errCode = (short)ErrorCode.NoError;

            p.cmdType = (short)CmdType.GET;
            p.cmdName = "ON_DELAY_TIME";
            switch (io.useProtocol)
            {
                case Protocol.DCON:
                case Protocol.Invalid:
                    {
                        string cmdStr = string.Empty, result = string.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // Address 1 gives "$01LC3"; the read command is the same for PIR130
                            // and other modules.
                            cmdStr = string.Format("${0:X2}LC3", io.netAddress);
                        }
                        p.cmd = cmdStr;

                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int index = -1;
                            string cmdName = string.Empty;
                            cmdName = "SET_POWERON_DELAY";
                            string readBack = OffLineIO.GetCmd(io.slotLocate, cmdName, ref  index);

                            if (readBack == string.Empty || index < 0)
                                errCode = (short)ErrorCode.TimeOut;
                            else
                            {
                                // As in the other getters, the two characters three from the end
                                // give the reply's lead character, e.g. "21" becomes '!'.
                                string temp = Convert.ToChar(Convert.ToByte(readBack.Substring(readBack.Length - 3, 2), 16)).ToString();
                                string response = string.Empty;
                                // The four delay digits start one character later for PIR130,
                                // matching the extra "C" in its LC2C setter: in "24LC2C0BB8" index
                                // 6 starts "0BB8", and in "24LC20BB8" index 5 does.
                                if (io.module.ID == "PIR130")
                                    response = readBack.Substring(6, 4);
                                else
                                    response = readBack.Substring(5, 4);
                                result = string.Format("{0}{1:X2}{2}", temp, io.netAddress, response);
                                errCode = (short)ErrorCode.NoError;
                            }
                        }

                        if (!io.isOffline)
                        {
                            errCode = IOAPI.doDCONCmd(io, p, ref cmdLen, cmdStr, ref result, ref responseTime);
                        }

                        // An IO error keeps its own code; a successful exchange whose reply does
                        // not start with RSP_COMMAND becomes ResultStrCheckError below.
                        if (errCode == (short)ErrorCode.NoError && result[0] == (byte)RspChar.RSP_COMMAND)
                        {
                            p.responseTime = responseTime;
                            p.rec = result;
                            // Four hex digits after the address: "!010BB8" gives 0x0BB8 = 3000.
                            // "FFFF" would give -1, because the hex parse wraps into a short.
                            delayTime = Convert.ToInt16(result.Substring(3, 4), 16);

                            if (io.slotLocate >= 0 && !io.module.remote8K)
                            {
                                int index = -1;
                                string cmdName = string.Empty;
                                cmdName = "SET_POWERON_DELAY";
                                string readBack = OffLineIO.GetCmd(io.slotLocate, cmdName, ref  index);

                                string payload = result.Substring(3);
                                // The reply tail is stored after "24LC2" with "21F" appended, e.g.
                                // "24LC20BB821F" for 3000.
                                readBack = "24LC2" + payload + "21F";

                                string response = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref  index, cmdName, readBack);
                            }
                        }
                        else if (errCode == (short)ErrorCode.NoError)
                        {
                            errCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        return errCode;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    {
                        // Defaults are function 0x03, Read Holding Registers in standard Modbus,
                        // and register 0x203, matching the setter's default address.
                        ushort baseAddr = 0x03, addr = 0x203;
                        string response = string.Empty;

                        if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref baseAddr, ref addr))
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");
                            baseAddr = 0x03;
                            addr = 0x203;
                        }

                        ushort repValue = 0;
                        errCode = ModFun.modReadInt(io, ref p, baseAddr, addr, ref repValue);
                        if (errCode == (short)ErrorCode.NoError)
                        {
                            // The unsigned register value is cast to short, so values above 32767
                            // come back negative.
                            delayTime = (short)repValue;
                        }
                        return errCode;
                    }
                default:
                    {
                        errCode = (short)ErrorCode.CmdError;
                        return errCode;
                    }
            }
        }

        /// <summary>
        /// Set PIR luminance
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="value">0-255</param>
        /// <returns></returns>
        public static short SetPIR_Luminance(CIO io, ref CmdDebug p, short value)
        {
            short cmdLen = 0, responseTime = 0;
            short errCode = (short)ErrorCode.NoError;
            p.cmdType = (short)CmdType.SET;
            p.cmdName = "PIR_LUMINANCE";
            switch (io.useProtocol)
            {
                case Protocol.DCON:
                case Protocol.Invalid:
                    {
                        string cmdStr = string.Empty, result = string.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // "LC5C0" and the value in two hex digits: 200 gives "$01LC5C0C8" for
                            // address 1. Values above 255 add digits because X2 is only a minimum
                            // width.
                            cmdStr = string.Format("${0:X2}LC5C0{1:X2}", io.netAddress, value);
                        }
                        p.cmd = cmdStr;

                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int index = -1;
                            string partCmd = cmdStr.Substring(3);
                            string cmdName = string.Empty;
                            string temp = string.Format("{0:X2}", Convert.ToByte(cmdStr[0]));
                            cmdName = "SET_PIR_LUMINANCE";
                            // Stored under "SET_PIR_LUMINANCE", the name GetPIR_Luminance reads
                            // back; temp is "24", the hex code of '$'.
                            result = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref  index, temp, cmdName, partCmd);
                            if (index < 0)
                                errCode = (short)ErrorCode.TimeOut;
                            else
                                errCode = (short)ErrorCode.NoError;
                        }

                        // Online, the live reply and error code replace the stored-state result.
                        if (!io.isOffline)
                        {
                            errCode = IOAPI.doDCONCmd(io, p, ref cmdLen, p.cmd, ref result, ref responseTime);
                        }

                        if (errCode == (short)ErrorCode.NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = result;
                            if (result[0] != (byte)RspChar.RSP_COMMAND)
                            {
                                errCode = (short)ErrorCode.ResultStrCheckError;
                            }
                        }
                        return errCode;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    {
                        // 0x1F1 is the default register; GetModbusCmd may replace it, and a false
                        // return restores it.
                        ushort addr = 0x1F1;
                        ushort[] dataValue = new ushort[14];
                        ushort SetRegAddr = 0;
                        string response = string.Empty;

                        if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref SetRegAddr, ref addr))
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");
                            addr = 0x1F1;
                        }

                        // The value is written unchanged as one integer; nothing here limits it to
                        // 0-255.
                        errCode = ModFun.modWriteInt(io, ref p, addr, value);

                        return errCode;
                    }
                default:
                    {
                        errCode = (short)ErrorCode.CmdError;
                        return errCode;
                    }
            }
        }
        /// <summary>
        /// 得到 PIR 光照的值
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="value"></param>
        public static short GetPIR_Luminance(CIO io, ref CmdDebug p, ref short value)
        {
            short cmdLen = 0, responseTime = 0;
            short errCode = (short)ErrorCode.NoError;
            p.cmdType = (short)CmdType.GET;
            p.cmdName = "PIR_LUMINANCE";
            switch (io.useProtocol)
            {
                case Protocol.DCON:
                case Protocol.Invalid:
                    {
                        string cmdStr = string.Empty, result = string.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // Address 1 gives "$01LC6C0"; there is no slot form.
                            cmdStr = string.Format("${0:X2}LC6C0", io.netAddress);
                        }
                        p.cmd = cmdStr;

                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int index = -1;
                            string cmdName = string.Empty;
                            cmdName = "SET_PIR_LUMINANCE";
                            string readBack = OffLineIO.GetCmd(io.slotLocate, cmdName, ref  index);

                            if (readBack == string.Empty || index < 0)
                                errCode = (short)ErrorCode.TimeOut;
                            else
                            {
                                string temp = Convert.ToChar(Convert.ToByte(readBack.Substring(readBack.Length - 3, 2), 16)).ToString();
                                // In the stored "24LC5C0" form the two value digits start at index
                                // 7: "24LC5C0C821F" yields "C8".
                                string response = readBack.Substring(7, 2);
                                result = string.Format("{0}{1:X2}{2}", temp, io.netAddress, response);
                                errCode = (short)ErrorCode.NoError;
                            }
                        }

                        if (!io.isOffline)
                        {
                            errCode = IOAPI.doDCONCmd(io, p, ref cmdLen, cmdStr, ref result, ref responseTime);
                        }

                        // A failed exchange keeps its error code; a good exchange without the
                        // RSP_COMMAND lead character becomes ResultStrCheckError below.
                        if (errCode == (short)ErrorCode.NoError && result[0] == (byte)RspChar.RSP_COMMAND)
                        {
                            p.responseTime = responseTime;
                            p.rec = result;
                            // Two hex digits after the address: "!01C8" gives 200, so the result
                            // is always 0-255.
                            value = Convert.ToInt16(result.Substring(3, 2), 16);

                            if (io.slotLocate >= 0 && !io.module.remote8K)
                            {
                                int index = -1;
                                string cmdName = string.Empty;
                                cmdName = "SET_PIR_LUMINANCE";
                                string readBack = OffLineIO.GetCmd(io.slotLocate, cmdName, ref  index);

                                string payload = result.Substring(3);
                                // Rebuilt in the setter's "LC5C0" form with "21F" appended, so the
                                // offline branch above can read it back.
                                readBack = "24LC5C0" + payload + "21F";

                                string response = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref  index, cmdName, readBack);
                            }
                        }
                        else if (errCode == (short)ErrorCode.NoError)
                        {
                            errCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        return errCode;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    {
                        // Defaults are function 0x03, Read Holding Registers in standard Modbus,
                        // and register 0x1F1, matching the setter's default address.
                        ushort baseAddr = 0x03, addr = 0x1F1;
                        string response = string.Empty;

                        if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref baseAddr, ref addr))
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");
                            baseAddr = 0x03;
                            addr = 0x1F1;
                        }

                        ushort repValue = 0;
                        errCode = ModFun.modReadInt(io, ref p, baseAddr, addr, ref repValue);
                        if (errCode == (short)ErrorCode.NoError)
                        {
                            // The unsigned register value is cast to short; values above 32767
                            // would turn negative.
                            value = (short)repValue;
                        }
                        return errCode;
                    }
                default:
                    {
                        errCode = (short)ErrorCode.CmdError;
                        return errCode;
                    }
            }
        }
    }
}
