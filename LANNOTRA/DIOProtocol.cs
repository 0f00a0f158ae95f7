/*
 * Builds, sends and checks digital-output commands for one I/O module described by a CIO: writing
 * all outputs, writing one channel, reading the outputs back, and setting or reading power-on
 * output values. Each method records its command name, command text and reply in the CmdDebug it
 * is given, and returns 0 or an error code as a short. When io.useProtocol is below 1, the methods
 * format ASCII commands for IOAPI.doDCONCmd and check the reply's first character. Otherwise they
 * ask ModbusTool.GetModbusCmd for an address and quantity, then use the ModFun helpers if it
 * succeeds or hand-built Modbus frames if it fails. For slot modules and offline devices, power-on
 * values are also stored and read through OffLineIO records, which SetDOPowerON writes and ReadDO
 * and GetDOPowerON read back.
 */
using System;

namespace LANNOTRA
{
    public static partial class DIOProtocol
    {	
        /// <summary>
        /// DO Write and Read Command
        /// </summary>
        /// <param name="p"></param>
        /// <param name="doValue"></param>
        /// <returns></returns>
        public static short WriteDO(CIO io, ref CmdDebug p, UInt32 doValue)
        {
            // cmdLen and responseLen are filled by the IOAPI calls; responseLen is later copied
            // into p.responseTime.
            short cmdLen = 0, responseLen = 0, outChannel = 0;
            short err = 0;
            // outChannel comes from toByte on the DO channel count and sets how many bytes of
            // doValue the Modbus paths split out and send.
            outChannel = toByte(io.module.doCh);

            p.cmdType = 2; //cmd format
            p.cmdName = "DO";
            // A useProtocol below 1 selects the ASCII command path; any other value takes the
            // Modbus branch further down.
            if (io.useProtocol < 1)
            {       
                string cmd = string.Empty;
                string response = string.Empty;
                // A moduleType of -1 uses formats without a slot field; any other value is treated
                // as a slot module, and io.slotLocate is inserted after 'S'.
                if (io.module.moduleType == -1)
                {
                    if (io.module.ID == "WDT03")
                    {
                        // WDT03 takes a '#' prefix with "00" before the value: address 0x01 with
                        // doValue 0x0F gives "#01000F".
                        cmd = string.Format("#{0:X2}00{1:X2}", io.netAddress, doValue);
                    }
                    else if (io.module.ID == "7024U" || io.module.ID == "7024UD")
                    {
                        // The 7024U and 7024UD use the "DO" keyword: address 0x02 with doValue
                        // 0x03 gives "@02DO03". X2 is only a minimum width, so a larger value
                        // prints more digits.
                        cmd = string.Format("@{0:X2}DO{1:X2}", io.netAddress, doValue);
                    }
                    else
                    {
                        // The number of hex digits grows with the channel count: up to 4 channels
                        // gives 1 digit, up to 8 gives 2, up to 16 gives 4, up to 24 gives 6, and
                        // more gives 8. For example, doCh 8, address 0x01 and doValue 0x5A give
                        // "@015A". These widths are minimums, so a doValue wider than the channel
                        // count still prints in full.
                        if (io.module.doCh <= 4)
                            cmd = string.Format("@{0:X2}{1:X1}", io.netAddress, doValue);
                        else if (io.module.doCh > 4 && io.module.doCh <= 8)
                            cmd = string.Format("@{0:X2}{1:X2}", io.netAddress, doValue);
                        else if (io.module.doCh > 8 && io.module.doCh <= 16)
                            cmd = string.Format("@{0:X2}{1:X4}", io.netAddress, doValue);
                        else if (io.module.doCh > 16 && io.module.doCh <= 24)
                            cmd = string.Format("@{0:X2}{1:X6}", io.netAddress, doValue);
                        else
                            cmd = string.Format("@{0:X2}{1:X8}", io.netAddress, doValue);

                    }
                }
                else
                { //slot module
                    // Slot formats mask doValue to the byte or word that fits the channel count
                    // before formatting. With up to 8 channels the '#' form with "00" is used:
                    // address 1, slot 3 and doValue 0x15A mask to 0x5A and give "#01S3005A".
                    if (io.module.doCh <= 8)
                        cmd = string.Format("#{0:X2}S{1}00{2:X2}", io.netAddress, io.slotLocate, doValue & 0xFF);
                    else if (io.module.doCh > 8 && io.module.doCh <= 16)
                        cmd = string.Format("@{0:X2}S{1}{2:X4}", io.netAddress, io.slotLocate, doValue & 0xFFFF);
                    else
                        cmd = string.Format("@{0:X2}S{1}{2:X8}", io.netAddress, io.slotLocate, doValue);
                }

                // The command text is stored before sending, so the debug record shows it even if
                // the call fails.
                p.cmd = cmd;
                err = IOAPI.doDCONCmd(io, p, ref cmdLen, cmd, ref response, ref responseLen);

                // The reply is checked only after a successful call. Otherwise the error from
                // doDCONCmd is returned unchanged and p.rec is not set.
                if (err == 0)
                {
                    p.responseTime = responseLen;
                    p.rec = response;
                    // The 7024U family acknowledges with '!' and all other modules with '>'. Any
                    // other first character yields ResultStrCheckError, and if io.wdtTimeout is
                    // set, a config event also reports that the host watchdog timed out.
                    if (io.module.ID == "7024U" || io.module.ID == "7024UD")
                    {
                        if (response[0] != '!')
                        {
                            if (io.wdtTimeout)
                            {
                                EventCenter.OnIOConfigEvent(io, 1, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                            }
                            err = (short)ErrorCode.ResultStrCheckError;
                        }
                        else err = 0;
                    }
                    else
                    {
                        if (response[0] != '>')
                        {
                            if (io.wdtTimeout)
                            {
                                EventCenter.OnIOConfigEvent(io, 1, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                            }
                            err = (short)ErrorCode.ResultStrCheckError;
                        }
                        else err = 0;
                    }
                }
                return err;
            }
            else //Modbus Io
            {
                // addr and qty are filled by GetModbusCmd. This call passes -1 where WriteDOBit
                // passes the channel index.
                UInt16 addr = 0, qty = 0;
                string ss = string.Empty;
                // If GetModbusCmd returns false, the command is logged as not supported and a raw
                // frame is built by hand instead.
                if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref addr, ref qty))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    //construct value
                    string doV = string.Empty;
                    // Splits doValue into outChannel bytes, least significant first, each written
                    // as " XX". With outChannel 2, doValue 0x1234 becomes " 34 12".
                    for (int i = 0; i < outChannel; i++)
                    {
                        doV += string.Format(" {0:X2}", (doValue % 256) & 0xFF);
                        doValue /= 256;
                    }
                    // The frame is: address, function 0x0F (Write Multiple Coils in the Modbus
                    // standard), start coil 0000, quantity doCh after a fixed 00 high byte, byte
                    // count outChannel, then the data. Address 1 with doCh 16 gives "01 0F 00 00
                    // 00 10 02 34 12".
                    p.cmd = string.Format("{0:X2}", io.netAddress) + " 0F 00 00 00 " + string.Format("{0:X2} {1:X2}" + doV, io.module.doCh, outChannel);
                    // The hex text is converted to bytes and sent with a 1024-byte reply buffer.
                    // The reply is turned back into text using the cmdLen that doModbusCmd
                    // returns.
                    byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] response = new byte[1024];
                    err = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref cmdLen, response, ref responseLen);
                    if (err == 0)
                    {
                        p.responseTime = responseLen;
                        p.rec = Protocol.ModbusByteToStr(response, cmdLen);
                        // The watchdog event is raised on success and on failure whenever
                        // io.wdtTimeout is set. Success forces err to 0, while failure keeps the
                        // transport error but still records the reply text.
                        if (io.wdtTimeout)
                            EventCenter.OnIOConfigEvent(io, 1, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                        err = 0;
                    }
                    else //ch go to restore value first, then app request set DO to control value
                    {
                        if (io.wdtTimeout)
                            EventCenter.OnIOConfigEvent(io, 1, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                        p.responseTime = responseLen;
                        p.rec = Protocol.ModbusByteToStr(response, cmdLen);
                    }
                }
                else //std modbus function
                {
                    // The standard path splits doValue the same way, least significant byte first,
                    // into an 8-byte buffer. The value passed as startAddr is the channel count
                    // io.module.doCh, while qty comes from GetModbusCmd.
                    byte[] doV = new byte[8];
                    for (int i = 0; i < outChannel; i++)
                    {
                        doV[i] = (byte)(doValue % 256 & 0xFF);
                        doValue /= 256;
                    }      
                    short startAddr = (short)io.module.doCh;
                    err = ModFun.modWriteCoils(io, ref p, qty, startAddr, outChannel, doV);
                    if (err == 0)
                    {
                        if (io.wdtTimeout)
                            EventCenter.OnIOConfigEvent(io, 1, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                        err = 0;
                    }                   
                }
                // Both Modbus branches return the error from their last call, which is 0 when the
                // write succeeded.
                return err;
            }
        }

        /// <summary>
        /// DO Write and Read Bit Value
        /// </summary>
        /// <param name="p"></param>
        /// <param name="chIndex"></param>
        /// <param name="bitValue"></param>
        /// <returns></returns>
        public static short WriteDOBit(CIO io, ref CmdDebug p, int chIndex, int bitValue)
        {
            // Same locals as WriteDO; responseLen again ends up in p.responseTime.
            short cmdLen = 0, responseLen = 0, outChannel = 0;
            short err = 0;
            outChannel = toByte(io.module.doCh);
            
            p.cmdType = 2; //cmd format
            // The command name is prefixed with the channel text from Var.CHStr, so the debug
            // record shows which channel was written.
            p.cmdName = Var.CHStr(chIndex) + "DO_BIT";
            if (io.useProtocol < 1)
            {       
                string cmd = string.Empty;
                string response = string.Empty;
                if (io.module.moduleType == -1)
                {
                    // Standalone modules pick the letter A to D by 8-channel group and send the
                    // index within that group. chIndex 10 falls in group B as 10-8=2, so address 1
                    // with bitValue 1 gives "#01B201". Channels 32 and above use "SC" with a
                    // three-digit absolute index: chIndex 40 (0x28) gives "#01SC0281".
                    if (chIndex < 8)
                        cmd = string.Format("#{0:X2}A{1:X1}{2:X2}", io.netAddress, chIndex, bitValue);
                    else if (chIndex >= 8 && chIndex < 16)
                        cmd = string.Format("#{0:X2}B{1:X1}{2:X2}", io.netAddress, chIndex - 8, bitValue);
                    else if (chIndex >= 16 && chIndex < 24)
                        cmd = string.Format("#{0:X2}C{1:X1}{2:X2}", io.netAddress, chIndex - 16, bitValue);
                    else if (chIndex >= 24 && chIndex < 32)
                        cmd = string.Format("#{0:X2}D{1:X1}{2:X2}", io.netAddress, chIndex - 24, bitValue);
                    else if (chIndex >= 32)
                        cmd = string.Format("#{0:X2}SC{1:X3}{2:X1}", io.netAddress, chIndex, bitValue);
                }
                else
                { //slot module
                    // The slot format is chosen by the combined DI and DO channel count. Up to 16
                    // gives "#AAS<slot>1<ch>0<bit>", so address 1, slot 2, channel 5 and bit 1
                    // give "#01S21501". From 17 to 32 the "@AAS<slot>SC<two-digit ch>0<bit>" form
                    // is used. Above 32, cmd stays empty.
                    if (io.module.diCh + io.module.doCh <= 16)
                        cmd = string.Format("#{0:X2}S{1:X1}1{2:X1}0{3:X1}", io.netAddress, io.slotLocate, chIndex, bitValue);
                    else if (io.module.diCh + io.module.doCh > 16 && io.module.diCh + io.module.doCh <= 32)
                        cmd = string.Format("@{0:X2}S{1:X1}SC{2:X2}0{3:X1}", io.netAddress, io.slotLocate, chIndex, bitValue);

                }

                p.cmd = cmd;
                err = IOAPI.doDCONCmd(io, p, ref cmdLen, cmd, ref response, ref responseLen);

                if (err == 0)
                {
                    p.responseTime = responseLen;
                    p.rec = response;
                    // Here every module acknowledges with '>'. Any other reply gives
                    // ResultStrCheckError and, if io.wdtTimeout is set, the watchdog event.
                    if (response[0] != '>')
                    {
                        if (io.wdtTimeout)
                        {
                            EventCenter.OnIOConfigEvent(io, 1, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                        }
                        err = (short)ErrorCode.ResultStrCheckError;
                    }
                    else err = 0;
                }
                return err;
            }
            else //Modbus Io
            {
                UInt16 addr = 0, qty = 0;
                string ss = string.Empty;
                // The channel index goes to GetModbusCmd as a short, so the address and quantity
                // it returns can refer to this single coil.
                if (!ModbusTool.GetModbusCmd(io, ref p, (short)chIndex, 1, ref addr, ref qty))
                {
                    // The fallback frame uses function 0x05 (Write Single Coil in the Modbus
                    // standard): a 00 high byte, chIndex as the low byte, then FF 00 for on or 00
                    // 00 for off. Address 1, chIndex 3 and a nonzero bitValue give "01 05 00 03 FF
                    // 00".
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    //construct value
                    
                    if (bitValue == 0)
                        p.cmd = string.Format("{0:X2}", io.netAddress) + " 05 00 " + string.Format("{0:X2}", chIndex) + " 00 00";
                    else
                        p.cmd = string.Format("{0:X2}", io.netAddress) + " 05 00 " + string.Format("{0:X2}", chIndex) + " FF 00";

                    byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] response = new byte[1024];
                    err = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref cmdLen, response, ref responseLen);

                    // On success the method returns 0 directly after recording the reply. On
                    // failure it falls through and returns the transport error.
                    if (err == 0)
                    {
                        if (io.wdtTimeout)
                            EventCenter.OnIOConfigEvent(io, 1, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                        p.responseTime = responseLen;
                        p.rec = Protocol.ModbusByteToStr(response, cmdLen);
                        return 0;
                    }
                    else
                    {
                        if (io.wdtTimeout)
                            EventCenter.OnIOConfigEvent(io, 1, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                        p.responseTime = responseLen;
                        p.rec = Protocol.ModbusByteToStr(response, cmdLen);
                    }
                }
                else //std modbus function
                {
                    // Any nonzero bitValue switches the coil on. The qty from GetModbusCmd is
                    // passed as the coil argument.
                    if (bitValue == 0)
                        err = ModFun.modWriteSingleCoil(io, ref p, qty, false);
                    else
                        err = ModFun.modWriteSingleCoil(io, ref p, qty, true);
                }
                return err;
            }
        }

        /// <summary>
        /// Read DO Value
        /// </summary>
        /// <param name="p"></param>
        /// <param name="doValue"></param>
        /// <param name="doBitArr"></param>
        /// <returns></returns>
        public static short ReadDO(CIO io, ref CmdDebug p, ref UInt32 doValue, byte[] doBitArr)
        {
            short cmdLen = 0, responseLen = 0;
            short err = 0;
            // doCh here is the number of bytes to parse from the reply, not the channel count.
            short doCh=0;

            doCh = toByte(io.module.doCh);
            // Modules with fewer than 8 outputs are still read as one byte, that is, two hex
            // digits.
            if (io.module.doCh < 8) doCh = 1;

            p.cmdType = -1; //cmd format
            p.cmdName = "DO";
            // doValue is cleared first, so a failed read leaves 0 and the Modbus loops can add
            // bytes into it.
            doValue = 0;

            if (io.useProtocol < 1)
            {
                string cmd = string.Empty;
                string response = string.Empty;
                if (io.module.moduleType == -1)
                {
                    // The read commands are "$AA6" for WDT03, "@AA" for other standalone modules,
                    // and "$AAS<slot>6" for slot modules.
                    if (io.module.ID == "WDT03")
                        cmd = string.Format("${0:X2}6", io.netAddress);
                    else
                        cmd = string.Format("@{0:X2}", io.netAddress);
                }
                else
                {
                    cmd = string.Format("${0:X2}S{1}6", io.netAddress, io.slotLocate);
                }

                p.cmd = cmd;
                //read poweronvalue by offline
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    int cmdChecksum = -1;
                    string cmdPwValue = OffLineIO.GetCmd(io.slotLocate, "DO_POWER_ON_VALUE", ref cmdChecksum);
                    if (cmdPwValue == string.Empty || cmdChecksum < 0)
                        err = (short)ErrorCode.TimeOut;
                    else
                    {
                        // The two hex digits just before the last character become the reply's
                        // first character, and the value is the text between the first two and the
                        // last three characters. For a 9-character record, the value is characters
                        // 2 to 5 and the code is characters 6 and 7.
                        string era = Convert.ToChar(Convert.ToByte(cmdPwValue.Substring(cmdPwValue.Length - 3, 2), 16)).ToString();
                        string pwValue = cmdPwValue.Substring(2, cmdPwValue.Length - 5);

                        //D0-D7 channle, DA-DF reserved all 1
                        response = string.Format("{0}{1:X2}{2}", era, io.netAddress, pwValue);
                        err = 0;
                    }
                }
                // When the device is not offline, the real command runs next and replaces err and
                // response from the stored record, so the record only decides the result for
                // offline devices.
                if (!io.isOffline)
                {
                    err = IOAPI.doDCONCmd(io, p, ref cmdLen, p.cmd, ref response, ref responseLen);
                }
                if (err == 0)
                {
                    p.responseTime = responseLen;
                    p.rec = response;

                    // WDT03 replies must start with '!', with the value read as doCh*2 hex digits
                    // right after it. Other standalone modules need '>' and a length check. For a
                    // 1-byte read, ">5A" gives 0x5A.
                    if (io.module.moduleType == -1)
                    {
                        if (io.module.ID == "WDT03")
                        {
                            if (response[0] == '!')
                            {
                                doValue = Convert.ToUInt32(response.Substring(1, doCh * 2), 16);
                                err = 0;
                            }
                            else return (short)ErrorCode.ResultStrCheckError;
                        }
                        else
                        {
                            if (response[0] == '>')
                            {
                                // A reply too short for doCh*2 digits gives ResultStrCheckError
                                // without parsing, but still falls through to toBinary with
                                // doValue at 0.
                                if (response.Length < 1 + doCh * 2)
                                {
                                    err = (short)ErrorCode.ResultStrCheckError;
                                }
                                else
                                {
                                    doValue = Convert.ToUInt32(response.Substring(1, doCh * 2), 16);
                                }
                            }
                            else return (short)ErrorCode.ResultStrCheckError;
                        }
                    }
                    else
                    {
                        // Slot replies must start with '!', and the value starts at index 3, after
                        // the prefix and the two-digit address.
                        if (response[0] == '!')
                        {
                            doValue = Convert.ToUInt32(response.Substring(3, doCh * 2), 16);
                            err = 0;
                        }
                        else return (short)ErrorCode.ResultStrCheckError;

                    }
                    // Utility.toBinary spreads doValue over doBitArr for io.module.doCh channels.
                    // It runs only after a successful reply.
                    Utility.toBinary(doValue, io.module.doCh, doBitArr);
                }
            }
            else //Modbus Io
            {
                UInt16 addr = 0, qty = 0;
                string ss = string.Empty;
                if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref addr, ref qty))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    //construct value
                    p.cmd = string.Format("{0:X2}", io.netAddress) + " 01 00 00 00 " + string.Format("{0:X2}", io.module.doCh);
                    byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] response = new byte[1024];
                    err = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref cmdLen, response, ref responseLen);
                    if (err == 0)
                    {
                        // Data bytes start at index 3, after the address, function and byte count,
                        // and are combined least significant first: bytes 34 12 give 0x1234.
                        for (int i = 0; i < doCh; i++)
                            doValue = doValue + ((UInt32)response[3 + i] << i * 8);
                        Utility.toBinary(doValue, io.module.doCh, doBitArr);
                        p.responseTime = responseLen;
                        p.rec = Protocol.ModbusByteToStr(response, cmdLen);
                    }
                    else
                    {
                        p.responseTime = responseLen;
                        p.rec = Protocol.ModbusByteToStr(response, cmdLen);
                    }
                }
                else //std modbus function
                {
                    // The standard path reads into a buffer of doCh bytes and combines them the
                    // same way, least significant byte first.
                    byte[] diV = new byte[doCh];
                    short startAddr = (short)io.module.doCh;
                    err = ModFun.modReadCoils(io, ref p, addr, qty, startAddr, doCh, diV);
                    if (err == 0)
                    {
                        for (int i = 0; i < doCh; i++) doValue = doValue + ((UInt32)diV[i] << i * 8);
                        Utility.toBinary(doValue, io.module.doCh, doBitArr);
                    }
                    
                }
            }
            // Returns the last error. In the ASCII path, a bad first character returns early with
            // ResultStrCheckError instead.
            return err;
        }

        /// <summary>
        /// SET PowerON DO
        /// </summary>
        /// <param name="p"></param>
        /// <param name="poweron"></param>
        /// <returns></returns>
        public static short SetDOPowerON(CIO io, ref CmdDebug p, UInt32 poweron)
        {
            short cmdLen = 0, responseLen = 0, outChannel = 0;
            short err = 0;
            // outChannel here is the full toByte result, with no one-byte minimum as in the read
            // methods.
            outChannel = toByte(io.module.doCh);

            p.cmdType = 11;
            p.cmdName = "DO_POWER_ON";
            if (io.useProtocol < 1)
            {       
                string cmd = string.Empty;
                string response = string.Empty;
                if (io.module.moduleType == -1)
                {
                    // Sets the power-on value with "~AA5P", or "~AAS<slot>5P" for slot modules. A
                    // reply starting with '!' means success.
                    cmd = string.Format("~{0:X2}5P", io.netAddress);
                }
                else
                {
                    cmd = string.Format("~{0:X2}S{1}5P", io.netAddress, io.slotLocate);
                }

                p.cmd = cmd;
                //read poweronvalue by offline
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    int cmdChecksum = -1;
                    string pwValue = string.Empty;
                    string cmdPowerOn = string.Empty;
                    // Up to 8 channels, cmdPowerOn is two digits followed by "00" (0x5A gives
                    // "5A00"). pwValue has 1 digit up to 4 channels and 2 digits up to 8.
                    if (io.module.doCh <= 4)
                    {
                        pwValue = string.Format("{0:X1}", poweron);
                        cmdPowerOn = string.Format("{0:X2}00", poweron);
                    }
                    else if (io.module.doCh > 4 && io.module.doCh <= 8)
                    {
                        pwValue = string.Format("{0:X2}", poweron);
                        cmdPowerOn = string.Format("{0:X2}00", poweron);
                    }
                    else if (io.module.doCh > 8 && io.module.doCh <= 16)
                    {
                        // For 87057, 87061 and 87037, the compare form puts the low byte first:
                        // 0x1234 gives cmdPowerOn "3412", while pwValue stays "1234".
                        if (io.module.ID == "87057" || io.module.ID == "87061" || io.module.ID == "87037")
                            cmdPowerOn = string.Format("{0:X2}{1:X2}", poweron & 0xFF, (poweron >> 8) & 0xFF);
                        else cmdPowerOn = string.Format("{0:X4}", poweron);
                        pwValue = string.Format("{0:X4}", poweron);
                    }
                    else if (io.module.doCh > 16 && io.module.doCh <= 24)
                    {
                        cmdPowerOn = string.Format("{0:X6}", poweron);
                        pwValue = cmdPowerOn;
                    }
                    else if (io.module.doCh > 24)
                    {
                        cmdPowerOn = string.Format("{0:X8}", poweron);
                        pwValue = cmdPowerOn;
                    }
                    //compare relay on clean do value 
                    if (io.module.doCh <= 4)
                    {
                        if (io.module.ID == "87211" || io.module.ID == "GPS721")
                            response = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref cmdChecksum, string.Format("{0:X2}", Convert.ToByte('@')), "COMPARE_DO_POWER", cmdPowerOn);
                        else
                            response = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref cmdChecksum, string.Format("{0:X2}", Convert.ToByte('@')), "COMPARE_DO_POWER", cmdPowerOn);
                    }
                    else
                    {
                        response = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref cmdChecksum, string.Format("{0:X2}", Convert.ToByte('@')), "COMPARE_DO_POWER", cmdPowerOn);
                    }
                    //write to all module
                    response = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref cmdChecksum, string.Format("{0:X2}", Convert.ToByte('@')), "DO_POWER_ON_VALUE", pwValue);
                    // pwValue is stored under DO_POWER_ON_VALUE, which ReadDO reads. It is also
                    // stored with '~' and "6P" under SET_DO_POWER_ON_VALUE_EEP.
                    response = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref cmdChecksum, string.Format("{0:X2}", Convert.ToByte('~')), "SET_DO_POWER_ON_VALUE_EEP", "6P" + pwValue);
                    // Only the checksum left by the last SetCmd decides err. The response from
                    // these calls is replaced by the device reply when the module is online.
                    if (cmdChecksum < 0)
                        err = (short)ErrorCode.TimeOut;
                    else err = 0;
                }
                if (!io.isOffline)
                {
                    err = IOAPI.doDCONCmd(io, p, ref cmdLen, p.cmd, ref response, ref responseLen);
                }
                if (err == 0)
                {
                    p.responseTime = responseLen;
                    p.rec = response;
                    // Any reply not starting with '!' gives ResultStrCheckError. The transport
                    // error is returned only when the call itself failed.
                    if (response.Substring(0, 1) == "!")
                    {
                        return (short)ErrorCode.NoError;
                    }
                    return (short)ErrorCode.ResultStrCheckError;
                }
                else
                    return err;
            }
            else //Modbus Io
            {
                UInt16 addr = 0, qty = 0;
                string ss = string.Empty;
                if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref addr, ref qty))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    //construct value
                    if (io.module.ID.IndexOf("LC") >= 0 || io.module.ID.IndexOf("SC") >= 0
                        || io.module.ID == "7024U" || io.module.ID == "7024UD")
                    {
                        qty = 0xA0;
                        byte[] doV = new byte[outChannel];
                        for (int i = 0; i < outChannel; i++)
                        {
                            doV[i] = (byte)((poweron >> 8 * i) & 0xFF);
                        }
                        err = ModFun.modWriteCoils(io, ref p, qty, (short)(io.module.doCh), outChannel, doV);
                        if (err == 0)
                        {
                            err = 0;
                        }
                    }
                    else
                    {
                        // Other modules get a custom frame with function 0x46 and sub-byte 0x27,
                        // with data bytes least significant first and space separated. Address 1,
                        // outChannel 2 and value 0x1234 give "01 46 27 34 12".
                        string doV = string.Empty;
                        for (int i = 0; i < outChannel; i++)
                        {
                            if (i == outChannel - 1)
                                doV += string.Format("{0:X2}", (poweron >> 8 * i) & 0xFF);
                            else
                                doV += string.Format("{0:X2} ", (poweron >> 8 * i) & 0xFF);
                        }
                        p.cmd = string.Format("{0:X2}", io.netAddress) + " 46 27 " + doV;
                        byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] response = new byte[1024];
                        err = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref cmdLen, response, ref responseLen);
                        if (err == 0)
                        {
                            p.responseTime = responseLen;
                            p.rec = Protocol.ModbusByteToStr(response, cmdLen);
                            err = 0;
                        }
                        else
                        {
                            p.responseTime = responseLen;
                            p.rec = Protocol.ModbusByteToStr(response, cmdLen);
                        }
                    }
                    
                }
                else //std modbus function
                {
                    // When GetModbusCmd returns address 0x46, the same 0x46 0x27 frame is sent.
                    // For 7045 the high byte goes first, so 0x1234 gives "12 34". Any other
                    // address writes coils with GetModbusCmd's qty.
                    if (addr == 0x46)
                    {
                        string doV = string.Empty;
                        if (io.module.ID == "7045")
                        {
                            doV = string.Format("{0:X2} ", (poweron >> 8) & 0xFF) +
                                string.Format("{0:X2}", (poweron & 0xFF));
                        }
                        else
                        {
                            for (int i = 0; i < outChannel; i++)
                            {
                                if (i == outChannel - 1)
                                    doV += string.Format("{0:X2}", (poweron >> 8 * i) & 0xFF);
                                else
                                    doV += string.Format("{0:X2} ", (poweron >> 8 * i) & 0xFF);
                            }
                        }
                        p.cmd = string.Format("{0:X2}", io.netAddress) + " 46 27 " + doV;
                        byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] response = new byte[1024];
                        err = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref cmdLen, response, ref responseLen);
                        if (err == 0)
                        {
                            p.responseTime = responseLen;
                            p.rec = Protocol.ModbusByteToStr(response, cmdLen);
                            err = 0;
                        }
                        else
                        {
                            p.responseTime = responseLen;
                            p.rec = Protocol.ModbusByteToStr(response, cmdLen);
                        }
                    }
                    else
                    {
                        byte[] doV = new byte[outChannel];
                        for (int i = 0; i < outChannel; i++)
                        {
                            doV[i] = (byte)((poweron >> 8 * i) & 0xFF);
                        }
                        err = ModFun.modWriteCoils(io, ref p, qty, (short)(io.module.doCh), outChannel, doV);
                    }
                }

                return err;
            }
        }

        /// <summary>
        /// GET PowerON DO
        /// </summary>
        /// <param name="p"></param>
        /// <param name="poweron"></param>
        /// <returns></returns>
        public static short GetDOPowerON(CIO io, ref CmdDebug p, ref UInt32 poweron, byte[] bitArr)
        {
            short cmdLen = 0, responseLen = 0;
            short err = 0;
            string fw = string.Empty;
            // dir receives flags from GetDIReverseFlag, and only the firmware-dependent branch
            // below reads it.
            short dir = 0;
            short outChannel = 0;
            outChannel = toByte(io.module.doCh);
            // As in ReadDO, fewer than 8 outputs are still parsed as one byte.
            if (io.module.doCh < 8) outChannel = 1;
            poweron = 0;
            p.cmdType = -1; //cmd format
            p.cmdName = "DO_POWER_ON";
            if (io.useProtocol < 1)
            {      
                string cmd = string.Empty;
                string response = string.Empty;
                if (io.module.moduleType == -1)
                {
                    // Queries the power-on value with "~AA4P", or "~AAS<slot>4P" for slot modules.
                    cmd = string.Format("~{0:X2}4P", io.netAddress);
                }
                else
                {
                    cmd = string.Format("~{0:X2}S{1}4P", io.netAddress, io.slotLocate);
                }

                p.cmd = cmd;
                //read poweronvalue by offline
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    int cmdChecksum = -1;
                    string cmdSafeValue = OffLineIO.GetCmd(io.slotLocate, "COMPARE_DO_POWER", ref cmdChecksum);
                    if (cmdSafeValue == string.Empty || cmdChecksum < 0)
                        err = (short)ErrorCode.TimeOut;
                    else
                    {
                        string era = Convert.ToChar(Convert.ToByte(cmdSafeValue.Substring(cmdSafeValue.Length - 3, 2), 16)).ToString();
                        string pwValue = cmdSafeValue.Substring(2, cmdSafeValue.Length - 5);

                        //D0-D7 channle, DA-DF reserved all 1
                        if (io.module.ID == "tDA1P1R1" || io.module.ID == "LC221")
                            response = string.Format("{0}{1:X2}0{2}00", "!", io.netAddress, pwValue);
                        else
                            response = string.Format("{0}{1:X2}{2}", "!", io.netAddress, pwValue);
                        err = 0;
                    }
                }
                // Online devices replace this stored reply with the real one, so the record only
                // decides the result for offline devices.
                if (!io.isOffline)
                {
                    err = IOAPI.doDCONCmd(io, p, ref cmdLen, p.cmd, ref response, ref responseLen);
                }
                if (err == 0)
                {
                    p.responseTime = responseLen;
                    p.rec = response;

                    if (response.Substring(0, 1) == "!")
                    {
                        // For 87211 and GPS721, the value is the single hex digit at index 3 of
                        // the reply.
                        if (io.module.ID == "87211" || io.module.ID == "GPS721")
                        {//poweronvalue byte1|bit0~7 reserved, byte2 xxxxD2D1D0
                            poweron = Convert.ToUInt16(response.Substring(3, 1), 16);
                        }
                        else if (io.module.doCh > 8 && io.module.doCh <= 16)
                        {
                            // For these three IDs with 9 to 16 channels, the byte order of the
                            // 4-digit value depends on the firmware version and on a reverse flag.
                            if (io.module.ID.ToUpper() == "87057" || io.module.ID.ToUpper() == "87061" || io.module.ID.ToUpper() == "87037")
                            {
                                // Firmware "A2.05" splits into two hex parts: (0xA2 << 8) + 0x05 =
                                // 0xA205. A single part is parsed whole. Offline devices use 0,
                                // which selects the swapped order.
                                uint currentfw = 0;
                                if (io.isOffline)
                                    currentfw = 0;
                                else
                                {
                                    Protocol.GetFirmware(io, ref fw);
                                    string[] tmp = fw.Split('.');
                                    currentfw = 0;
                                    if (tmp.Length == 2)
                                        currentfw = (Convert.ToUInt32(tmp[0], 16) << 8) + Convert.ToUInt32(tmp[1], 16);
                                    else if (tmp.Length == 1)
                                        currentfw = Convert.ToUInt32(fw, 16);
                                }
                                // From 0xA200 upward, bit value 4 in dir selects the swapped
                                // order; older firmware always swaps. For the reply "!013412", the
                                // swapped order gives "12"+"34" = 0x1234 and the direct order
                                // gives 0x3412.
                                if (currentfw >= 0xA200)
                                {
                                    CmdDebug c = new CmdDebug("GetDIReverseFlag");
                                    GetDIReverseFlag(io, ref c, ref dir);
                                    if ((dir & 4) == 4)
                                        poweron = Convert.ToUInt32(response.Substring(5, 2) + response.Substring(3, 2), 16);
                                    else
                                        poweron = Convert.ToUInt32(response.Substring(3, 4), 16);
                                }
                                else
                                    poweron = Convert.ToUInt32(response.Substring(5, 2) + response.Substring(3, 2), 16);
                            }
                            else
                                poweron = Convert.ToUInt32(response.Substring(3, 4), 16);
                        }
                        else
                            poweron = Convert.ToUInt32(response.Substring(3, outChannel * 2), 16);
                        Utility.toBinary(poweron, io.module.doCh, bitArr);
                        err = 0;
                    }
                    else return (short)ErrorCode.ResultStrCheckError;
                }
            }
            else //Modbus Io
            {
                // addr 1 and qty 160 are defaults that GetModbusCmd may overwrite.
                UInt16 addr = 1, qty = 160;
                string ss = string.Empty;
                if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref addr, ref qty))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    //construct value
                    if (io.module.ID.IndexOf("LC") >= 0 || io.module.ID.IndexOf("SC") >= 0
                        || io.module.ID == "7024U" || io.module.ID == "7024UD")
                    {
                        //read
                        addr = 1;
                        qty = 160;
                        byte[] diV = new byte[4];
                        err = ModFun.modReadCoils(io, ref p, addr, qty, (short)(io.module.doCh), outChannel, diV);
                        if (err == 0)
                        {
                            for (int i = 0; i < outChannel; i++) poweron = poweron + ((UInt32)diV[i] << i * 8);
                            Utility.toBinary(poweron, io.module.doCh, bitArr);
                            err = 0;
                        }
                    }
                    else
                    {
                        // Other modules send the custom "AA 46 28" request and read data bytes
                        // from index 3, least significant first.
                        p.cmd = string.Format("{0:X2}", io.netAddress) + " 46 28";
                        byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] response = new byte[1024];
                        err = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref cmdLen, response, ref responseLen);
                        if (err == 0)
                        {
                            for (int i = 0; i < outChannel; i++) poweron = poweron + ((UInt32)response[3 + i] << i * 8);
                            Utility.toBinary(poweron, io.module.doCh, bitArr);
                            p.responseTime = responseLen;
                            p.rec = Protocol.ModbusByteToStr(response, cmdLen);
                            err = 0;
                        }
                        else
                        {
                            p.responseTime = responseLen;
                            p.rec = Protocol.ModbusByteToStr(response, cmdLen);
                        }
                    }
                    
                }
                else //std modbus function
                {
                    // When GetModbusCmd returns address 70 (0x46), the same 0x46 0x28 request is
                    // sent. For 7045 two bytes are read high byte first: 12 34 gives 0x1234.
                    if (addr == 70)
                    {
                        p.cmd = string.Format("{0:X2}", io.netAddress) + " 46 28";
                        byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] response = new byte[1024];
                        err = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref cmdLen, response, ref responseLen);
                        if (err == 0)
                        {
                            if (io.module.ID == "7045")
                                poweron = ((UInt32)response[3] << 8) + response[4];
                            else
                            {
                                for (int i = 0; i < outChannel; i++) poweron = poweron + ((UInt32)response[3 + i] << i * 8);
                            }
                            Utility.toBinary(poweron, io.module.doCh, bitArr);
                            p.responseTime = responseLen;
                            p.rec = Protocol.ModbusByteToStr(response, cmdLen);
                            err = 0;
                        }
                        else
                        {
                            p.responseTime = responseLen;
                            p.rec = Protocol.ModbusByteToStr(response, cmdLen);
                        }
                    }
                    else
                    {
                        // Any other address reads coils with GetModbusCmd's addr and qty, then
                        // combines the bytes least significant first.
                        byte[] diV = new byte[4];
                        err = ModFun.modReadCoils(io, ref p, addr, qty, (short)(io.module.doCh), outChannel, diV);
                        if (err == 0)
                        {
                            for (int i = 0; i < outChannel; i++) poweron = poweron + ((UInt32)diV[i] << i * 8);
                            Utility.toBinary(poweron, io.module.doCh, bitArr);
                            err = 0;
                        }
                    }
                }

                // Returns the last Modbus error, or 0 after a successful decode.
                return err;
            }
            return err;
        }
    }
}
