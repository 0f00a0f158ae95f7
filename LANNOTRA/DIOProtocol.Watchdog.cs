/*
 * Builds and sends the watchdog, DI latch, DIO configuration and DI dimming commands for I/O
 * modules. Each method returns a short status where 0 means success, and records the command,
 * reply and response time in the CmdDebug passed by ref. Most methods branch on io.useProtocol.
 * Below Protocol.Modbus they send DCON-style ASCII strings through IOAPI.doDCONCmd. Otherwise they
 * ask ModbusTool.GetModbusCmd for an address keyed by p.cmdName, and where that lookup fails
 * several send a hand-built frame through IOAPI.doModbusCmd. Some DCON paths read or write the
 * OffLineIO store instead of, or besides, the device. Many Modbus paths replace p with a fresh
 * CmdDebug, so the caller ends up holding only the last command's record.
 */
using System;
using System.Threading;

using System.Runtime.CompilerServices;

namespace LANNOTRA
{
    public static partial class DIOProtocol
    {        
        /// <summary>
        /// Clear the DIO latch data
        /// <para><see cref="ClearDILatch(CIO io, ref CmdDebug p)"/></para>
        /// </summary>
        /// <param name="io">CIO object</param>
        /// <param name="p">CMD string</param>
        public static short ClearDILatch(CIO io, ref CmdDebug p)
        {
            // Clears the DI latch. On DCON it sends "$AAC", or "$AASnC" for a module in a slot. On
            // Modbus it writes a single coil ON, either at the address that GetModbusCmd finds for
            // "DI_LATCH" or through a raw frame when the lookup fails. The method returns 0 on
            // success, the transport status, or ResultStrCheckError when the DCON reply is not
            // accepted.
            short ToGet = 0;
            short TimeCost = 0;
            short Errstate = 0;
            #region DCON Format
            p.cmdType = (short)CmdType.CLEAR;
            p.cmdName = "DI_LATCH";
            // Every protocol value ordered below Protocol.Modbus is treated as DCON ASCII here,
            // and the same comparison picks the branch in the other methods of this class.
            if (io.useProtocol < Protocol.Modbus)
            {
                string cmd = string.Empty;
                string Response = string.Empty;
                //不可以全域搜尋,每個字串會有不一樣
                if (io.module.moduleType == (int)ModuleType.normalIO)//如果是遠端模組則送出的封包要有位置
                {
                    // With netAddress 1 this gives "$01C". The slot form with slotLocate 3 gives
                    // "$01S3C".
                    cmd = string.Format("${0:X2}C", io.netAddress);
                }
                else
                {
                    cmd = string.Format("${0:X2}S{1}C", io.netAddress, io.slotLocate);
                }
                p.cmd = cmd;//這個Function 要。

                // An offline module sends nothing and reports success. p.rec and p.responseTime
                // are left as they were.
                if (io.isOffline)
                {
                    Errstate = 0;
                    //do nothing
                }
                if (!io.isOffline)
                {
                    Errstate = IOAPI.doDCONCmd(io, p, ref ToGet, cmd, ref Response, ref TimeCost);
                    if (Errstate == 0)
                    {
                        p.responseTime = TimeCost;
                        p.rec = Response;
                        // The DCON reply is accepted only when its first character is '!'.
                        // Response must be non-empty at this point, because indexing an empty
                        // string throws.
                        if (Response[0] != '!')
                        {
                            Errstate = (short)ErrorCode.ResultStrCheckError;
                        }
                    }
                }
                return Errstate;

            }
            #endregion
            else
            {
                #region Modbus Network format
                ushort slot = 0;
                ushort RegAddr = 0;
                string datastr = string.Empty;
                byte[] data;
                // The lookup is keyed by p.cmdName, so cmdName has to be set before this call. On
                // success only RegAddr is used, and one coil is written ON through
                // modWriteSingleCoil.
                if (!ModbusTool.GetModbusCmd(io, ref p, (short)ModbusTool.ADDRESS_TYPE.ZERO_BASE, 1, ref slot, ref RegAddr))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    // Modules whose ID starts with "XV", equals "7065", contains "LC" or "SC", or
                    // has any AI or AO channels get the frame with 0x0107 as its third and fourth
                    // bytes; all others get 0x0100. Modbus function 05 with FF 00 writes a single
                    // coil ON. For netAddress 1 the first case sends "01 05 01 07 FF 00". The ID
                    // needs at least two characters, or Substring throws.
                    if (io.module.ID.Substring(0, 2) == "XV" || io.module.ID == "7065" || io.module.ID.IndexOf("LC") >= 0 || io.module.ID.IndexOf("SC") >= 0 || io.module.aiCh > 0 || io.module.aoCh > 0)
                        p.cmd = string.Format("{0:X2}", io.netAddress) + " 05 01 07 FF 00";
                    else
                        p.cmd = string.Format("{0:X2}", io.netAddress) + " 05 01 00 FF 00";
                    data = Protocol.ModbusStrToByte(p.cmd);
                    byte[] retdata = new byte[1024];
                    // ToGet receives the reply length, and retdata (1024 bytes) holds the reply.
                    // Both outcomes copy the reply bytes into p.rec, so even a failed exchange
                    // shows what came back, and Errstate is returned unchanged.
                    Errstate = IOAPI.doModbusCmd(io, p, (short)data.Length, data, ref ToGet, retdata, ref TimeCost);
                    if (Errstate == 0)
                    {
                        p.responseTime = TimeCost;
                        p.rec = Protocol.ModbusByteToStr(retdata, ToGet);
                    }
                    else
                    {
                        p.responseTime = TimeCost;
                        p.rec = Protocol.ModbusByteToStr(retdata, ToGet);
                    }
                }
                else
                {
                    Errstate = ModFun.modWriteSingleCoil(io, ref p, RegAddr, true);
                }
                return Errstate;
                #endregion
            }//end of else
        }

        #region WDT PWM and Analog input
        public static short GetWDT03Data(CIO io, ref CmdDebug p, ref float[] fArray)
        {
            // Reads 14 values from a WDT03 with "~AA8" into fArray. The caller must supply an
            // array of at least 14 elements. The command is built and sent even for offline
            // modules, and p.cmdType is set to -1.
            short ToGet = 0;
            short TimeCost = 0;
            short Errstate = 0;
            Single fdata;

            string cmd = string.Empty;
            string Response = string.Empty;
            p.cmdType = -1;
            cmd = string.Format("~{0:X2}8", io.netAddress);

            p.cmd = cmd;
            // The arguments are in different positions from the other callers in this file. The
            // call's return value lands in TimeCost and is tested as the status, the value from
            // the last ref argument (ToGet) is what goes into p.responseTime, and Errstate
            // receives the first ref value.
            TimeCost = IOAPI.doDCONCmd(io, p, ref Errstate, p.cmd, ref Response, ref ToGet);
            if (TimeCost == 0)
            {
                p.responseTime = ToGet;
                p.rec = Response;
                if (Response[0] == '!')
                {
                    //Each channel data len = 2;
                    fdata = Convert.ToInt16(Response.Substring((3 + (0 * 3)), 2), 16);
                    // Field i starts at index 3 + 3*i and is two hex characters wide, so one
                    // character separates each field from the next. For example, field 2 is read
                    // from index 9. Channels 0 to 4 use fixed linear scales: raw 0x64 (100) on
                    // channel 0 gives 100 * 0.0161 = 1.61.
                    fArray[0] = (float)(fdata * 0.0161);
                    fdata = Convert.ToInt16(Response.Substring((3 + (1 * 3)), 2), 16);
                    fArray[1] = (float)(fdata * 0.0268);
                    fdata = Convert.ToInt16(Response.Substring((3 + (2 * 3)), 2), 16);
                    fArray[2] = (float)(fdata * 0.072);
                    fdata = Convert.ToInt16(Response.Substring((3 + (3 * 3)), 2), 16);
                    fArray[3] = (float)(fdata * 0.1199 - 23.266);
                    fdata = Convert.ToInt16(Response.Substring((3 + (4 * 3)), 2), 16);
                    fArray[4] = (float)(fdata * 0.0466 - 6.853);
                    fdata = Convert.ToInt16(Response.Substring((3 + (5 * 3)), 2), 16);
                    // Channels 5 to 7 and 11 to 13 are stored as the raw byte value with no
                    // scaling.
                    fArray[5] = (float)fdata;
                    fdata = Convert.ToInt16(Response.Substring((3 + (6 * 3)), 2), 16);
                    fArray[6] = (float)fdata;
                    fdata = Convert.ToInt16(Response.Substring((3 + (7 * 3)), 2), 16);
                    fArray[7] = (float)fdata;
                    fdata = Convert.ToInt16(Response.Substring((3 + (8 * 3)), 2), 16);
                    // For channels 8 to 10, a raw 255 is stored as 0 and any other raw value
                    // becomes 67550 / raw. Raw 0x0A (10) gives 6755. A raw 0 divides in float
                    // arithmetic and yields infinity rather than throwing.
                    if (fdata == 255) fArray[8] = 0;
                    else fArray[8] = (Single)(67550f / fdata);
                    fdata = Convert.ToInt16(Response.Substring((3 + (9 * 3)), 2), 16);
                    if (fdata == 255) fArray[9] = 0;
                    else fArray[9] = (Single)(67550f / fdata);
                    fdata = Convert.ToInt16(Response.Substring((3 + (10 * 3)), 2), 16);
                    if (fdata == 255) fArray[10] = 0;
                    else fArray[10] = (Single)(67550f / fdata);
                    fdata = Convert.ToInt16(Response.Substring((3 + (11 * 3)), 2), 16);
                    fArray[11] = (float)fdata;
                    fdata = Convert.ToInt16(Response.Substring((3 + (12 * 3)), 2), 16);
                    fArray[12] = (float)fdata;
                    fdata = Convert.ToInt16(Response.Substring((3 + (13 * 3)), 2), 16);
                    fArray[13] = (float)fdata;
                    TimeCost = 0;
                }
                else
                    return (short)ErrorCode.ResultStrCheckError;
            }
            // Returns 0 after a parsed reply, the transport status held in TimeCost when the
            // exchange failed, or ResultStrCheckError when the reply lacks '!'.
            return TimeCost;
        }
        public static short SetWDT03PWMCycle(CIO io, ref CmdDebug p, short chIndex, short cycle)
        {
            // Sets a WDT03 PWM cycle with "~AAPcdd". The channel is sent 1-based as a single hex
            // digit, and the cycle is sent as its low byte.
            short ToGet = 0;
            short TimeCost = 0;
            short Errstate = 0;
            Single fdata;

            string cmd = string.Empty;
            string Response = string.Empty;
            p.cmdType = (short)CmdType.SET;
            // With netAddress 1, chIndex 2 and cycle 0x150, the command is "~01P350". X1 is a
            // minimum width, so chIndex 15 and above produce two digits.
            cmd = string.Format("~{0:X2}P{1:X1}{2:X2}", io.netAddress, chIndex + 1, cycle & 0xFF);

            p.cmd = cmd;
            // As in GetWDT03Data, the return value goes to TimeCost and serves as the status, and
            // the value from the last ref argument (ToGet) becomes the response time.
            TimeCost = IOAPI.doDCONCmd(io, p, ref Errstate, p.cmd, ref Response, ref ToGet);
            if (TimeCost == 0)
            {
                p.responseTime = ToGet;
                p.rec = Response;
                if (Response[0] == '!')
                {
                    TimeCost = 0;
                }
                else
                    return (short)ErrorCode.ResultStrCheckError;
            }
            return TimeCost;
        }

        #endregion

        #region WDT Config
        public static short SetWDT03EEP(CIO io, ref CmdDebug p, short addr, short data)
        {
            // Writes one byte of WDT03 EEPROM with "~AAE1aadd" and checks only that the reply
            // starts with '!'.
            short ToGet = 0;
            short TimeCost = 0;
            short Errstate = 0;
            Single fdata;

            string cmd = string.Empty;
            string Response = string.Empty;
            p.cmdType = (short)CmdType.SET;
            // The address is reduced modulo 32 and the data is masked to its low byte. For
            // netAddress 1, addr 33 and data 0x1234, the command is "~01E10134".
            cmd = string.Format("~{0:X2}E1{1:X2}{2:X2}", io.netAddress, addr % 32, data & 0xFF);

            p.cmd = cmd;
            TimeCost = IOAPI.doDCONCmd(io, p, ref Errstate, p.cmd, ref Response, ref ToGet);
            if (TimeCost == 0)
            {
                p.responseTime = ToGet;
                p.rec = Response;
                if (Response[0] == '!')
                {
                    TimeCost = 0;
                }
                else
                    return (short)ErrorCode.ResultStrCheckError;
            }
            return TimeCost;
        }
        public static short EnableWDT03EEP(CIO io, ref CmdDebug p, bool status)
        {
            // Enables EEPROM writes with "~AAE2" when status is true, or disables them with
            // "~AAE3". This method does not set p.cmdType or p.cmdName, so p keeps whatever values
            // the caller left in them.
            short ToGet = 0;
            short TimeCost = 0;
            short Errstate = 0;
            Single fdata;

            string cmd = string.Empty;
            string Response = string.Empty;
            if (status)
                cmd = string.Format("~{0:X2}E2", io.netAddress);
            else
                cmd = string.Format("~{0:X2}E3", io.netAddress);
            p.cmd = cmd;
            TimeCost = IOAPI.doDCONCmd(io, p, ref Errstate, p.cmd, ref Response, ref ToGet);
            if (TimeCost == 0)
            {
                p.responseTime = ToGet;
                p.rec = Response;
                if (Response[0] == '!')
                {
                    TimeCost = 0;
                }
                else
                    return (short)ErrorCode.ResultStrCheckError;
            }
            return TimeCost;
        }

        public static short GetWDT03EEP(CIO io, ref CmdDebug p, short addr, ref short data)
        {
            // Reads one WDT03 EEPROM byte with "~AAE0aa". The address is reduced modulo 32, as in
            // SetWDT03EEP.
            short ToGet = 0;
            short TimeCost = 0;
            short Errstate = 0;

            string cmd = string.Empty;
            string Response = string.Empty;
            p.cmdType = (short)CmdType.GET;
            cmd = string.Format("~{0:X2}E0{1:X2}", io.netAddress, addr % 32);

            p.cmd = cmd;
            TimeCost = IOAPI.doDCONCmd(io, p, ref Errstate, p.cmd, ref Response, ref ToGet);
            if (TimeCost == 0)
            {
                p.responseTime = ToGet;
                p.rec = Response;
                if (Response[0] == '!')
                {
                    // The value is two hex characters after "!AA". A reply of "!017F" sets data to
                    // 127. data is left unchanged on any failure.
                    data = Convert.ToInt16(Response.Substring(3, 2), 16);
                    TimeCost = 0;
                }
                else
                    return (short)ErrorCode.ResultStrCheckError;
            }
            return TimeCost;
        }
        public static short SetWDTTimer(CIO io, ref CmdDebug p, short wdtTime, short wdtEnable)
        {
            // Sets the watchdog time and enable. On DCON it sends "~AA3" followed by the enable
            // value and the time, and may also store the command offline. On Modbus TCP it writes
            // only register 557. Other Modbus variants write the time and then the enable coil as
            // two separate commands.
            short ToGet = 0;
            short TimeCost = 0;
            short Errstate = 0;
            p.cmdType = (short)CmdType.SET;
            if (io.useProtocol < Protocol.Modbus)
            {
                p.cmdName = "WDT_TIMER_ENABLE";

                string cmd = string.Empty;
                string Response = string.Empty;
                //不可以全域搜尋,每個字串會有不一樣
                if (io.module.moduleType == (int)ModuleType.normalIO)//如果是遠端模組則送出的封包要有位置
                {
                    // The hex width of the time depends on the module ID. WDT03 uses four digits,
                    // IDs starting with 88, 84, iP or 8K use three, and all others use two.
                    // GetWDTTimer parses the reply with the same widths. For WDT03 with netAddress
                    // 1, enable 1 and time 500, the command is "~013101F4".
                    if (io.module.ID == "WDT03")
                        cmd = string.Format("~{0:X2}3{1}{2:X4}", io.netAddress, wdtEnable, wdtTime);
                    else if( io.module.ID.Substring(0,2)== "88" || io.module.ID.Substring(0, 2) == "84" || io.module.ID.Substring(0, 2) == "iP" || io.module.ID.Substring(0, 2) == "8K")
                        cmd = string.Format("~{0:X2}3{1}{2:X3}", io.netAddress, wdtEnable, wdtTime);
                    else
                        cmd = string.Format("~{0:X2}3{1}{2:X2}", io.netAddress, wdtEnable, wdtTime);
                }
                else
                    return (short)ErrorCode.CmdError;   // no command is formed for a slot module
                p.cmd = cmd;//這個Function 要。



                //如果不是offline也不須走modbus的驅動
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    // A module with a slot position, or any offline module, has its command
                    // written to the OffLineIO store under "SET_WDT_STATUS_TIMER", except when it
                    // is remote8K. A negative index from the store is reported as TimeOut.
                    int index = -1;
                    string cmdstr = cmd.Substring(3);
                    // The store receives the first character as two hex digits ("7E" for '~') and
                    // the command text after "~AA". For "~013101F4" that text is "3101F4".
                    Response = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref index, string.Format("{0:X2}", Convert.ToByte(cmd[0])), "SET_WDT_STATUS_TIMER", cmdstr);
                    if (index < 0)
                        Errstate = (short)ErrorCode.TimeOut;
                    else
                        Errstate = 0;
                }

                // An online module is also sent the command, and that result replaces any status
                // set by the offline store above. A slotted, online module therefore ends with the
                // device's answer.
                if (!io.isOffline)
                {
                    Errstate = IOAPI.doDCONCmd(io, p, ref ToGet, p.cmd, ref Response, ref TimeCost);
                }
                if (Errstate == 0)
                {
                    p.responseTime = TimeCost;
                    p.rec = Response;
                    if (Response[0] != '!')
                    {
                        Errstate = (short)ErrorCode.ResultStrCheckError;
                    }
                }
                return Errstate;

            }
            else//如果是Modbus TCP 用Modbus驅動
            {

                // The Modbus branch discards the caller's CmdDebug and starts a new record, so the
                // values the caller put into p before the call are not kept.
                p = new CmdDebug("");
                p.cmdType = (short)CmdType.SET;
                p.cmdName = "WDT_TIMER";

                ushort slot = 0;
                ushort RegAddr = 0;
                string datastr = string.Empty;
                //寫入WDT值
                if (io.useProtocol == Protocol.ModbusTCP)
                {
                    // On Modbus TCP only the time is written, to register 557, and wdtEnable is
                    // ignored; no enable coil is written on this path.
                    RegAddr = 557;
                    Errstate = ModFun.modWriteInt(io, ref p, RegAddr, wdtTime);
                }
                else
                {
                    if (!ModbusTool.GetModbusCmd(io, ref p, (short)ModbusTool.ADDRESS_TYPE.ZERO_BASE, 1, ref slot, ref RegAddr))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // This is Modbus function 06, write single register, with the time split
                        // into high and low bytes. For netAddress 1 and time 300 (0x012C), the
                        // frame is "01 06 01 E8 01 2C".
                        p.cmd = string.Format("{0:X2}", io.netAddress) + " 06 01 E8 " + string.Format("{0:X2} {1:X2}", (wdtTime >> 8) & 0xFF, wdtTime & 0xFF);
                        byte[] data = Protocol.ModbusStrToByte(p.cmd);
                        byte[] retdata = new byte[1024];
                        Errstate = IOAPI.doModbusCmd(io, p, (short)data.Length, data, ref ToGet, retdata, ref TimeCost);
                        if (Errstate == 0)
                        {
                            p.responseTime = TimeCost;
                            p.rec = Protocol.ModbusByteToStr(retdata, ToGet);
                        }
                        else
                        {
                            p.responseTime = TimeCost;
                            p.rec = Protocol.ModbusByteToStr(retdata, ToGet);
                        }
                    }
                    else
                    {
                        Errstate = ModFun.modWriteInt(io, ref p, RegAddr, wdtTime);
                    }



                    //設定WDT Enable
                    p = new CmdDebug("");
                    // The second step starts another new record, so the timer step's record is
                    // lost. Errstate from the timer write is overwritten by the enable write, so
                    // the value returned reflects only the enable step.
                    p.cmdType = (short)CmdType.SET;
                    p.cmdName = "WDT_ENABLE";

                    if (!ModbusTool.GetModbusCmd(io, ref p, (short)ModbusTool.ADDRESS_TYPE.ZERO_BASE, 1, ref slot, ref RegAddr))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // Modbus function 0F writes multiple coils: here one coil with one data
                        // byte, 01 when wdtEnable is positive and 00 otherwise.
                        if (wdtEnable > 0)
                            p.cmd = string.Format("{0:X2}", io.netAddress) + " 0F 01 03 00 01 01 01";
                        else
                            p.cmd = string.Format("{0:X2}", io.netAddress) + " 0F 01 03 00 01 01 00";
                        byte[] data = Protocol.ModbusStrToByte(p.cmd);
                        byte[] retdata = new byte[1024];
                        Errstate = IOAPI.doModbusCmd(io, p, (short)data.Length, data, ref ToGet, retdata, ref TimeCost);
                        if (Errstate == 0)
                        {
                            p.responseTime = TimeCost;
                            p.rec = Protocol.ModbusByteToStr(retdata, ToGet);
                            // The fallback path returns from here directly, with 0 or the
                            // transport status of the enable write.
                            return 0;
                        }
                        else
                        {
                            p.responseTime = TimeCost;
                            p.rec = Protocol.ModbusByteToStr(retdata, ToGet);
                            return Errstate;
                        }
                    }
                    else
                    {
                        // Any positive wdtEnable is written as coil value 1; zero or a negative
                        // value is written as 0.
                        byte[] dataToWrite = new byte[1];

                        if (wdtEnable > 0)
                            dataToWrite[0] = 0x01;
                        else dataToWrite[0] = 0;
                        Errstate = ModFun.modWriteCoils(io, ref p, RegAddr, 1, 1, dataToWrite);
                    }
                }
                return Errstate;
            }//end of else
        }
        public static short GetWDTTimer(CIO io, ref CmdDebug p, ref short wdtTime, ref short wdtEnable)
        {
            // Reads the watchdog time and enable. On DCON it sends "~AA2", or rebuilds a reply
            // from the offline store. On Modbus it reads register 557 over TCP, or reads the time
            // and enable as two separate commands on other variants.
            short ToGet = 0;
            short TimeCost = 0;
            short Errstate = 0;
            p.cmdType = (short)CmdType.GET;
            if (io.useProtocol < Protocol.Modbus)
            {
                #region Dcon Format
                string cmd = string.Empty;
                string Response = string.Empty;
                cmd = string.Format("~{0:X2}2", io.netAddress);
                p.cmd = cmd;
                // An offline module gets a reply rebuilt from the stored "SET_WDT_STATUS_TIMER"
                // entry. An empty entry or a negative index is reported as TimeOut.
                if (io.isOffline)
                {
                    int index = -1;
                    string icpCmd = OffLineIO.GetCmd(io.slotLocate, "SET_WDT_STATUS_TIMER", ref index);
                    if (icpCmd == string.Empty || index < 0)
                        Errstate = (short)ErrorCode.TimeOut;
                    else
                    {
                        // The two hex digits just before the stored string's last character are
                        // turned into the reply's leading character. The data is taken from index
                        // 3 up to six characters before the end, and the module's address is put
                        // back in front of it.
                        string tStr = Convert.ToChar(Convert.ToByte(icpCmd.Substring(icpCmd.Length - 3, 2), 16)).ToString();
                        string retDataStr = icpCmd.Substring(3, icpCmd.Length - 6);
                        Response = string.Format("{0}{1:X2}{2}", tStr, io.netAddress, retDataStr);
                        Errstate = 0;
                    }
                }
                // An online module asks the device itself. Unlike SetWDTTimer, the offline store
                // is consulted here only when the module is offline.
                if (!io.isOffline)
                {
                    Errstate = IOAPI.doDCONCmd(io, p, ref ToGet, p.cmd, ref Response, ref TimeCost);
                }
                #endregion

                if (Errstate == 0)
                {
                    p.responseTime = TimeCost;
                    p.rec = Response;
                    if (Response[0] == '!')
                    {
                        // The enable value is one decimal character at index 3, and the time
                        // follows at index 4 in hex. For WDT03, the reply "!0111F4" gives enable 1
                        // and time 0x11F4 = 4596. A non-digit enable character makes Convert
                        // throw.
                        wdtEnable = Convert.ToInt16(Response.Substring(3, 1));

                        // The time width follows the same ID rules as SetWDTTimer for normal
                        // modules. Any module that is not a normal I/O module is always read with
                        // three digits.
                        if (io.module.moduleType == (int)ModuleType.normalIO)
                        {
                            if (io.module.ID == "WDT03")
                            {
                                wdtTime = Convert.ToInt16(Response.Substring(4, 4), 16);
                            }
                            else if (io.module.ID.Substring(0, 2) == "88" || io.module.ID.Substring(0, 2) == "84" || io.module.ID.Substring(0, 2) == "iP" || io.module.ID.Substring(0, 2) == "8K")
                            {
                                wdtTime = Convert.ToInt16(Response.Substring(4, 3), 16);
                            }
                            else
                            {
                                wdtTime = Convert.ToInt16(Response.Substring(4, 2), 16);
                            }
                        }
                        else//其他組態中
                            wdtTime = Convert.ToInt16(Response.Substring(4, 3), 16);

                        Errstate = 0;
                    }
                    else
                        return (short)ErrorCode.ResultStrCheckError;
                }
                return Errstate;
            }
            else//如果是Modbus TCP 用Modbus驅動
            {
                // As in SetWDTTimer, the Modbus branch starts a new CmdDebug and discards the
                // caller's record.
                p = new CmdDebug("");
                p.cmdType = (short)CmdType.GET;
                p.cmdName = "WDT_TIMER";

                ushort slot = 3;
                ushort RegAddr = 0;
                string datastr = string.Empty;
                //讀取WDT值
                if (io.useProtocol == Protocol.ModbusTCP)
                {
                    // On Modbus TCP the time is read from register 557 with slot 3. wdtEnable is
                    // always forced to 0 here, and wdtTime is kept as it was when the read fails.
                    ushort tval = 0;
                    RegAddr = 557;
                    Errstate = ModFun.modReadInt(io, ref p, slot, RegAddr, ref tval);
                    if (Errstate == 0)
                    {
                        wdtTime = (short)tval;
                    }
                    wdtEnable = 0;
                }
                else
                {
                    if (!ModbusTool.GetModbusCmd(io, ref p, (short)ModbusTool.ADDRESS_TYPE.ZERO_BASE, 1, ref slot, ref RegAddr))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // Modbus function 03 reads one holding register, starting at 0x01E8, the
                        // same address the fallback write in SetWDTTimer uses.
                        p.cmd = string.Format("{0:X2}", io.netAddress) + " 03 01 E8 00 01";
                        byte[] data = Protocol.ModbusStrToByte(p.cmd);
                        byte[] retdata = new byte[1024];
                        Errstate = IOAPI.doModbusCmd(io, p, (short)data.Length, data, ref ToGet, retdata, ref TimeCost);
                        if (Errstate == 0)
                        {
                            // In a Modbus RTU read reply, byte 2 is the byte count and bytes 3 and
                            // 4 hold the register, high byte first. For example 0x01 and 0x2C give
                            // 300.
                            wdtTime = (short)((short)(retdata[3] << 8) + retdata[4]);
                            p.responseTime = TimeCost;
                            p.rec = Protocol.ModbusByteToStr(retdata, ToGet);
                        }
                        else
                        {
                            p.responseTime = TimeCost;
                            p.rec = Protocol.ModbusByteToStr(retdata, ToGet);
                        }
                    }
                    else
                    {
                        ushort tval = 0;
                        Errstate = ModFun.modReadInt(io, ref p, slot, RegAddr, ref tval);
                        if (Errstate == 0)
                        {
                            wdtTime = (short)tval;
                        }
                    }

                    //讀取WDT Enable
                    p = new CmdDebug("");
                    // The enable read starts another new record. slot and RegAddr still hold what
                    // the time step left, and they are passed by ref into the next lookup.
                    p.cmdType = (short)CmdType.GET;
                    p.cmdName = "WDT_ENABLE";

                    if (!ModbusTool.GetModbusCmd(io, ref p, (short)ModbusTool.ADDRESS_TYPE.ZERO_BASE, 1, ref slot, ref RegAddr))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // Modbus function 01 reads one coil. retdata[3] is the first data byte of
                        // the reply, and the whole byte is stored as wdtEnable.
                        p.cmd = string.Format("{0:X2}", io.netAddress) + " 01 01 04 00 01";
                        byte[] data = Protocol.ModbusStrToByte(p.cmd);
                        byte[] retdata = new byte[1024];
                        Errstate = IOAPI.doModbusCmd(io, p, (short)data.Length, data, ref ToGet, retdata, ref TimeCost);
                        if (Errstate == 0)
                        {
                            wdtEnable = retdata[3];
                            p.responseTime = TimeCost;
                            p.rec = Protocol.ModbusByteToStr(retdata, ToGet);
                        }
                        else
                        {
                            p.responseTime = TimeCost;
                            p.rec = Protocol.ModbusByteToStr(retdata, ToGet);
                        }
                    }
                    else
                    {
                        byte[] bval = new byte[1];
                        short byteLen = 1;
                        // One coil is read into bval, and its byte becomes wdtEnable only on
                        // success.
                        Errstate = ModFun.modReadCoils(io, ref p, slot, RegAddr, byteLen, 1, bval);
                        if (Errstate == 0)
                        {
                            wdtEnable = bval[0];
                        }
                    }
                }
                // On the non-TCP Modbus path, the status returned comes from the enable read, so a
                // failed time read can still return 0.
                return Errstate;
            }//end of else
        }

        /******************************************/
        /* wdt time count                 */
        /******************************************/
        public static short GetWDTCount(CIO io, ref CmdDebug p, ref ushort timeoutCount)
        {
            // Reads a count from register 558 with slot 3, but only on Modbus TCP. Every other
            // protocol returns 0 with timeoutCount unchanged. The caller's CmdDebug is replaced by
            // a new record named "WDT_TIMER".
            short ToGet = 0;
            short TimeCost = 0;
            short Errstate = 0;
            p.cmdType = (short)CmdType.GET;//WDT狀態查詢

            p = new CmdDebug("");
            p.cmdType = (short)CmdType.GET;
            p.cmdName = "WDT_TIMER";
            ushort slot = 3;
            ushort RegAddr = 558;
            string datastr = string.Empty;
            if (io.useProtocol == Protocol.ModbusTCP)
            {
                ushort noWdtCount = 0;
                RegAddr = 558;
                Errstate = ModFun.modReadInt(io, ref p, slot, RegAddr, ref noWdtCount);
                if (Errstate == 0)
                {
                    timeoutCount = noWdtCount;
                }
            }
            return Errstate;
        }

        public static short SetWDTOverWrite(CIO io, ref CmdDebug p, short wdtOverwrite)
        {
            // Writes the watchdog overwrite coil. DCON protocols get the fixed status 13 without
            // sending anything. Modbus requires a successful lookup for "WDT_OVERWRITE"; it has no
            // fallback frame and returns CmdError when the lookup fails.
            short ToGet = 0;
            short TimeCost = 0;
            short Errstate = 0;
            p.cmdType = (short)CmdType.SET;
            if (io.useProtocol < Protocol.Modbus)
            {
                Errstate = 13;
                return Errstate;
            }
            else//如果是Modbus TCP 用Modbus驅動
            {
                p = new CmdDebug("");
                p.cmdType = (short)CmdType.SET;
                p.cmdName = "WDT_OVERWRITE";

                ushort slot = 0;
                ushort RegAddr = 0;
                string datastr = string.Empty;
                byte[] dataToWrite = new byte[1];

                // Any positive wdtOverwrite becomes coil value 1, and zero or a negative value
                // becomes 0.
                if (wdtOverwrite > 0)
                    dataToWrite[0] = 0x01;
                else dataToWrite[0] = 0;

                if (!ModbusTool.GetModbusCmd(io, ref p, (short)ModbusTool.ADDRESS_TYPE.ZERO_BASE, 1, ref slot, ref RegAddr))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    return (short)ErrorCode.CmdError;
                }
                Errstate = ModFun.modWriteCoils(io, ref p, RegAddr, 1, 1, dataToWrite);
            }//end of else
            return Errstate;
        }

        public static short GetWDTOverwrite(CIO io, ref CmdDebug p, ref short wdtOverwrite)
        {
            // Reads the watchdog overwrite coil. It has the same protocol rules as
            // SetWDTOverWrite: 13 on DCON, and CmdError when the Modbus lookup fails.
            short ToGet = 0;
            short TimeCost = 0;
            short Errstate = 0;
            p.cmdType = (short)CmdType.GET;
            if (io.useProtocol < Protocol.Modbus)
            {
                return 13;
            }
            else//如果是Modbus TCP 用Modbus驅動
            {
                p = new CmdDebug("");
                p.cmdType = (short)CmdType.GET;
                p.cmdName = "WDT_OVERWRITE";

                ushort slot = 0;
                ushort RegAddr = 0;
                string datastr = string.Empty;
                byte[] dataToRead = new byte[1];
                short byteLen = 1;
                if (!ModbusTool.GetModbusCmd(io, ref p, (short)ModbusTool.ADDRESS_TYPE.ZERO_BASE, 1, ref slot, ref RegAddr))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    return (short)ErrorCode.CmdError;
                }
                // One coil is read, and its byte is copied to wdtOverwrite only when the read
                // succeeds.
                Errstate = ModFun.modReadCoils(io, ref p, slot, RegAddr, byteLen, 1, dataToRead);
                if (Errstate == 0)
                {
                    wdtOverwrite = dataToRead[0];
                }
            }//end of else
            return Errstate;
        }
        #endregion

        #region       WDT Status and Reset

        public static short GetWDTStatus(CIO io, ref CmdDebug p, ref bool wdtStatus)
        {
            // Reads whether the watchdog status bit is set. On DCON it sends "~AA0", or uses a
            // fixed reply when offline. On Modbus it reads one coil.
            short ToGet = 0;
            short TimeCost = 0;
            short Errstate = 0;
            p.cmdType = (short)CmdType.READ;
            p.cmdName = "WDT_STATUS";
            if (io.useProtocol < Protocol.Modbus)
            {
                string cmd = string.Empty;
                string Response = string.Empty;
                cmd = string.Format("~{0:X2}0", io.netAddress);
                p.cmd = cmd;

                if (io.isOffline)
                {
                    // Offline modules get the fixed reply "!0100". Its status byte 0x00 has bit 2
                    // clear, so wdtStatus comes out false.
                    Errstate = 0;
                    Response = "!0100";
                }
                if (!io.isOffline)
                {
                    Errstate = IOAPI.doDCONCmd(io, p, ref ToGet, cmd, ref Response, ref TimeCost);
                }
                if (Errstate == 0)
                {
                    p.responseTime = TimeCost;
                    p.rec = Response;
                    if (Response[0] == '!')
                    {
                        // Bit 2 of the two hex characters at index 3 decides the result. "!0104"
                        // gives 0x04 and sets true, while "!0103" gives 0x03 and sets false.
                        if ((Convert.ToInt16(Response.Substring(3, 2), 16) & (1 << 2)) == 1 << 2)
                            wdtStatus = true;
                        else
                            wdtStatus = false;
                        Errstate = 0;
                    }
                    else
                        return (short)ErrorCode.ResultStrCheckError;
                }
                return Errstate;
            }//end of else
            else
            {
                // slot starts at 1 and goes into the fallback frame as its second byte, the
                // function code. GetModbusCmd receives it by ref and may change it.
                ushort slot = 1;
                ushort RegAddr = 0;
                string datastr = string.Empty;
                if (!ModbusTool.GetModbusCmd(io, ref p, (short)ModbusTool.ADDRESS_TYPE.ZERO_BASE, 1, ref slot, ref RegAddr))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    // With netAddress 1 and slot still 1, the frame is "01 01 01 0D 00 01".
                    // wdtStatus is true when the first data byte of the reply, retdata[3], is
                    // nonzero.
                    p.cmd = string.Format("{0:X2} {1:X2} 01 0D 00 01", io.netAddress, slot);
                    byte[] data = Protocol.ModbusStrToByte(p.cmd);
                    byte[] retdata = new byte[1024];
                    Errstate = IOAPI.doModbusCmd(io, p, (short)data.Length, data, ref ToGet, retdata, ref TimeCost);
                    if (Errstate == 0)
                    {
                        if (retdata[3] > 0)
                            wdtStatus = true;
                        else
                            wdtStatus = false;
                        p.responseTime = TimeCost;
                        p.rec = Protocol.ModbusByteToStr(retdata, ToGet);
                    }
                    else
                    {
                        p.responseTime = TimeCost;
                        p.rec = Protocol.ModbusByteToStr(retdata, ToGet);
                    }
                }
                else
                {
                    byte[] bval = new byte[1];
                    short byteLen = 1;
                    Errstate = ModFun.modReadCoils(io, ref p, slot, RegAddr, byteLen, 1, bval);
                    if (Errstate == 0)
                    {
                        // Any nonzero coil byte counts as a set status.
                        if (bval[0] > 0)
                            wdtStatus = true;
                        else
                            wdtStatus = false;
                    }
                }
                return Errstate;
            }//end of else
        }

        public static short ResetWDT(CIO io, ref CmdDebug p)
        {
            // Resets the watchdog. On DCON it sends "~AA1", and offline modules get the fixed
            // reply "!01". On Modbus it writes a single coil ON. The record is marked GET_QUIET
            // under the name "WDT_ALARM".
            short ToGet = 0;
            short TimeCost = 0;
            short Errstate = 0;
            p.cmdType = (short)CmdType.GET_QUIET;
            p.cmdName = "WDT_ALARM";
            if (io.useProtocol < Protocol.Modbus)
            {
                string cmd = string.Empty;
                string Response = string.Empty;
                //送Reset Watch Dog Timer 指令
                cmd = string.Format("~{0:X2}1", io.netAddress);
                p.cmd = cmd;

                if (io.isOffline)
                {
                    Errstate = 0;
                    Response = "!01";
                }
                if (!io.isOffline)
                {
                    Errstate = IOAPI.doDCONCmd(io, p, ref ToGet, cmd, ref Response, ref TimeCost);
                }
                if (Errstate == 0)
                {
                    p.responseTime = TimeCost;
                    p.rec = Response;
                    if (Response[0] != '!')
                    {
                        Errstate = (short)ErrorCode.ResultStrCheckError;
                    }
                }
                return Errstate;
            }//end of else
            else
            {
                #region Modbus Network format

                // slot and RegAddr are preset before the lookup. If the lookup fails, the raw
                // frame uses function 05 with FF 00 (single coil ON); for netAddress 1 this is "01
                // 05 01 0D FF 00".
                ushort slot = 5;
                ushort RegAddr = 270;
                string datastr = string.Empty;
                byte[] data;
                if (!ModbusTool.GetModbusCmd(io, ref p, (short)ModbusTool.ADDRESS_TYPE.ZERO_BASE, 1, ref slot, ref RegAddr))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    p.cmd = string.Format("{0:X2}", io.netAddress) + " 05 01 0D FF 00";
                    data = Protocol.ModbusStrToByte(p.cmd);
                    byte[] retdata = new byte[1024];
                    Errstate = IOAPI.doModbusCmd(io, p, (short)data.Length, data, ref ToGet, retdata, ref TimeCost);
                    if (Errstate == 0)
                    {
                        p.responseTime = TimeCost;
                        p.rec = Protocol.ModbusByteToStr(retdata, ToGet);
                    }
                    else
                    {
                        p.responseTime = TimeCost;
                        p.rec = Protocol.ModbusByteToStr(retdata, ToGet);
                    }
                }
                else
                {
                    Errstate = ModFun.modWriteSingleCoil(io, ref p, RegAddr, true);
                }
                return Errstate;
                #endregion
            }//end of else
        }
        #endregion
        #region For DO 7026 and DIO pin Config
        //DIO signal & Config
        /// <summary>
        /// 設定模块DIO參數設定。
        /// </summary>
        /// <param name="io">io</param>
        /// <param name="p">debug tress結構</param>
        /// <returns>返回錯誤碼</returns>
        private static short SetDIOConfig(CIO io, ref CmdDebug p)
        {
            // Sends the packed DIO configuration with "~AADcc" and keeps a copy in the OffLineIO
            // store. The only caller in view is SetDIReverseFlag, which calls it for normal I/O
            // modules only; that is the only case in which a command string is built here.
            short ToGet = 0;
            short TimeCost = 0;
            short Errstate = 0;

            short Config = 0;
            p.cmdType = (short)CmdType.SET_INIT;//1;
            string cmd = string.Empty;
            string Response = string.Empty;
            // Entries 0 to 7 of dioConfig are shifted into their bit positions and added. For
            // example {1,0,1,0,0,0,0,0} gives 5, and with netAddress 1 the command becomes
            // "~01D05".
            for (int i = 0; i < 8; i++) Config += (short)(io.module.dioConfig[i] << i);

            if (io.module.moduleType == (int)ModuleType.normalIO)
            {
                cmd = string.Format("~{0:X2}D{1:X2}", io.netAddress, Config);
            }
            p.cmd = cmd;
            // As in SetWDTTimer, a slotted or offline module that is not remote8K has the command
            // stored under "DIO_CONFIG". An online module is then also sent the command, and the
            // device's result replaces the stored-command status.
            if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
            {
                int index = -1;
                string cmdstr = cmd.Substring(3);
                Response = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref index, string.Format("{0:X2}", Convert.ToByte(cmd[0])), "DIO_CONFIG", cmdstr);
                if (index < 0)
                    Errstate = (short)ErrorCode.TimeOut;
                else
                    Errstate = 0;
            }


            if (!io.isOffline)
            {
                Errstate = IOAPI.doDCONCmd(io, p, ref ToGet, p.cmd, ref Response, ref TimeCost);
            }
            if (Errstate == 0)
            {
                p.responseTime = TimeCost;
                p.rec = Response;
                if (Response[0] != '!')
                {
                    Errstate = (short)ErrorCode.ResultStrCheckError;
                }
            }
            return Errstate;
        }

        public static short SetDIReverseFlag(CIO io, ref CmdDebug p, short Flag)
        {
            // Sets the DI reverse flag. The new value is first written into dioConfig[0] so that
            // SetDIOConfig packs it. On Modbus it writes a coil, or sends a raw frame chosen by
            // module ID. The old value is put back whenever the result is nonzero.
            short ToGet = 0;
            short TimeCost = 0;
            short Errstate = 0;
            byte Save = 0;
            p.cmdName = "DI_REVERSE";

            #region Save the old data
            // The previous entry is kept so that a failed write leaves dioConfig as it was.
            Save = io.module.dioConfig[0];

            io.module.dioConfig[0] = (byte)Flag;
            #endregion
            switch (io.useProtocol)
            {
                case Protocol.DCON:
                case Protocol.Invalid:
                    // A DCON module that is not a normal I/O module sends nothing and returns 0,
                    // so the new Flag stays in dioConfig[0].
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        p.cmdType = (short)CmdType.SET_INIT;
                        Errstate = SetDIOConfig(io, ref p);

                    }
                    break;

                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    p.cmdType = (short)CmdType.SET;

                    ushort slot = 0;
                    ushort RegAddr = 0;
                    string datastr = string.Empty;
                    byte[] data;
                    // When the lookup fails, slot is set to 5 and used as the frame's function
                    // code. For 7088 or IDs containing "2026", netAddress 1 and Flag 1, the frame
                    // is "01 05 01 15 FF 00". Any Flag other than 1 sends 00 00.
                    if (!ModbusTool.GetModbusCmd(io, ref p, (short)ModbusTool.ADDRESS_TYPE.ZERO_BASE, 1, ref slot, ref RegAddr))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        slot = 5;
                        if (io.module.ID == "7088" || io.module.ID.IndexOf("2026") >= 0)
                        {
                            slot = 5;
                            if (Flag == 1)
                                p.cmd = string.Format("{0:X2} {1:X2} 01 15 FF 00", io.netAddress, slot);
                            else
                                p.cmd = string.Format("{0:X2} {1:X2} 01 15 00 00", io.netAddress, slot);
                        }
                        else if (io.module.ID == "7024U" || io.module.ID == "7024UD" || io.module.ID == "LC103" || io.module.ID == "7026" || io.module.ID == "7002")
                        {
                            slot = 5;
                            if (Flag == 1)
                                p.cmd = string.Format("{0:X2} {1:X2} 01 08 FF 00", io.netAddress, slot);
                            else
                                p.cmd = string.Format("{0:X2} {1:X2} 01 08 00 00", io.netAddress, slot);
                        }
                        else
                        {
                            // Modules with no fallback coil use function 46, with 2A as the next
                            // byte when the module has AI or AO channels and 29 otherwise. Flag is
                            // formatted in decimal, so 1 appears as "1".
                            if (io.module.aiCh > 0 || io.module.aoCh > 0)
                            {
                                p.cmd = string.Format("{0:X2} 46 2A {1}", io.netAddress, Flag);
                            }
                            else
                            {
                                p.cmd = string.Format("{0:X2} 46 29 {1}", io.netAddress, Flag);
                            }
                        }
                        data = Protocol.ModbusStrToByte(p.cmd);
                        byte[] retdata = new byte[1024];
                        Errstate = IOAPI.doModbusCmd(io, p, (short)data.Length, data, ref ToGet, retdata, ref TimeCost);
                        if (Errstate == 0)
                        {
                            p.responseTime = TimeCost;
                            p.rec = Protocol.ModbusByteToStr(retdata, ToGet);
                            Errstate = 0;
                        }
                        else
                        {
                            p.responseTime = TimeCost;
                            p.rec = Protocol.ModbusByteToStr(retdata, ToGet);
                        }

                    }
                    else
                    {
                        // A looked-up slot of 70, which is 0x46, sends the same function 46 frame
                        // as the fallback. Any other slot writes a single coil at RegAddr.
                        if (slot == 70)
                        {
                            if (io.module.aiCh > 0 || io.module.aoCh > 0)
                            {
                                p.cmd = string.Format("{0:X2} 46 2A {1}", io.netAddress, Flag);
                            }
                            else
                            {
                                p.cmd = string.Format("{0:X2} 46 29 {1}", io.netAddress, Flag);
                            }
                            

                            data = Protocol.ModbusStrToByte(p.cmd);
                            byte[] retdata = new byte[1024];
                            Errstate = IOAPI.doModbusCmd(io, p, (short)data.Length, data, ref ToGet, retdata, ref TimeCost);
                            if (Errstate == 0)
                            {
                                p.responseTime = TimeCost;
                                p.rec = Protocol.ModbusByteToStr(retdata, ToGet);
                                Errstate = 0;
                            }
                            else
                            {
                                p.responseTime = TimeCost;
                                p.rec = Protocol.ModbusByteToStr(retdata, ToGet);
                            }
                        }
                        else
                        {
                            // Only Flag 1 writes the coil ON. Zero, 2 or any other value writes it
                            // OFF.
                            if (Flag == 1) Errstate = ModFun.modWriteSingleCoil(io, ref p, RegAddr, true);
                            else Errstate = ModFun.modWriteSingleCoil(io, ref p, RegAddr, false);
                        }
                    }
                    break;
                default:
                    // A protocol outside the listed cases gets status 13, and the restore below
                    // then puts the old dioConfig[0] back.
                    Errstate = 13;
                    break;
            }
            #region while EEProm lock
            // Any nonzero status, whether a transport error, ResultStrCheckError or 13, restores
            // the saved entry.
            if (Errstate != 0) io.module.dioConfig[0] = Save;
            #endregion
            return Errstate;
        }

        /// <summary>
        /// 讀取模块DIO參數設定
        /// </summary>
        /// <param name="io">io</param>
        /// <param name="p">debug tress結構</param>
        /// <param name="Flag">DIO參數</param>
        /// <returns>返回錯誤碼</returns>
        public static short GetDIOConfig(CIO io, ref CmdDebug p, ref short Flag)
        {
            short ToGet = 0;
            short TimeCost = 0;
            short Errstate = 0;
            // Reads the DIO configuration byte with "~AAD" and copies it into dioConfig. This is
            // only done on DCON: on Modbus protocols the method returns 0 without sending anything
            // and leaves Flag unchanged.
            p.cmdType = (short)CmdType.GET;
            if (io.useProtocol < Protocol.Modbus)
            {
                string cmd = string.Empty;
                string Response = string.Empty;
                if (io.module.moduleType == (int)ModuleType.normalIO)//如果是遠端模組則送出的封包要有位置
                {
                    cmd = string.Format("~{0:X2}D", io.netAddress);
                }
                p.cmd = cmd;
                // A stored "DIO_CONFIG" entry is turned back into a reply. Using the layout
                // written below, "7ED0521F" gives the leading character 0x21 ('!'), the data "05",
                // and the reply "!" + address + "05". An empty entry or a negative index is
                // reported as TimeOut.
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    int index = -1;
                    string icpCmd = OffLineIO.GetCmd(io.slotLocate, "DIO_CONFIG", ref index);
                    if (icpCmd == string.Empty || index < 0)
                        Errstate = (short)ErrorCode.TimeOut;
                    else
                    {
                        string tStr = Convert.ToChar(Convert.ToByte(icpCmd.Substring(icpCmd.Length - 3, 2), 16)).ToString();
                        string retDataStr = icpCmd.Substring(3, 2);
                        Response = string.Format("{0}{1:X2}{2}", tStr, io.netAddress, retDataStr);
                        Errstate = 0;
                    }
                }

                // An online module is always asked directly, and the device's reply replaces any
                // reply rebuilt from the store.
                if (!io.isOffline)
                {
                    Errstate = IOAPI.doDCONCmd(io, p, ref ToGet, p.cmd, ref Response, ref TimeCost);
                }
                if (Errstate == 0)
                {
                    p.responseTime = TimeCost;
                    p.rec = Response;
                    if (Response[0] == '!')
                    {
                        // The configuration is two hex characters after "!AA". The value is passed
                        // with a width of 8 to Utility.toBinary, which writes into dioConfig, the
                        // array SetDIOConfig packs from.
                        Flag = Convert.ToInt16(Response.Substring(3, 2), 16);
                        Utility.toBinary((ushort)Flag, 8, io.module.dioConfig);
                        //if online then write the cmd to EEProm
                        if (io.slotLocate >= 0 && !io.module.remote8K)
                        {
                            // A slotted module that is not remote8K has its stored entry
                            // refreshed. GetCmd is called only to obtain the entry's index, and
                            // its string is overwritten at once. A reply of "!0105" is stored as
                            // "7ED0521F".
                            int index = -1;
                            //先拿ICPDAS命令字串
                            string cmdstr = OffLineIO.GetCmd(io.slotLocate, "DIO_CONFIG", ref index);
                            string retDataStr = Response.Substring(3);
                            cmdstr = "7ED" + retDataStr + "21F";
                            string retstr = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref index, "DIO_CONFIG", cmdstr);
                        }
                        Errstate = 0;
                    }
                    else
                        return (short)ErrorCode.ResultStrCheckError;
                }
            }
            return Errstate;
        }

        #endregion

        #region for DI, DIDimming function
        public static short Set_DI_Dimming(CIO io, ref CmdDebug p, short dimCh)
        {
            // Sets DI dimming. ToGet carries the status here. DCON normal I/O modules get 13;
            // other DCON modules, and protocols not listed, return 0 without sending anything.
            short ToGet = 0;
            p.cmdName = "DI_DIMMING";
            p.cmdType = (short)CmdType.SET;

            switch (io.useProtocol)
            {
                case Protocol.DCON:
                case Protocol.Invalid:
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        ToGet = 13;
                    }
                    break;

                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    ushort slot = 0;
                    ushort RegAddr = 0;
                    string datastr = string.Empty;
                    // A failed lookup only writes a log entry, and the method still returns 0.
                    if (!ModbusTool.GetModbusCmd(io, ref p, (short)ModbusTool.ADDRESS_TYPE.ZERO_BASE, 1, ref slot, ref RegAddr))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                    }
                    else
                    {
                        // dimCh 0 writes the coil OFF, and any other value writes it ON.
                        if (dimCh == 0) ToGet = ModFun.modWriteSingleCoil(io, ref p, RegAddr, false);
                        else ToGet = ModFun.modWriteSingleCoil(io, ref p, RegAddr, true);

                    }
                    break;
            }
            return ToGet;
        }

        /// <summary>
        /// DI dimming 查詢命令
        /// </summary>
        /// <param name="io">io</param>
        /// <param name="p">結構</param>
        /// <param name="dimCh">dimming 狀態</param>
        /// <returns>回傳執行是否有錯誤發生</returns>
        public static short Get_DI_Dimming(CIO io, ref CmdDebug p, ref short dimCh)
        {
            // Reads DI dimming. It follows the same protocol rules as Set_DI_Dimming, including a
            // status of 0 when the Modbus lookup fails, in which case dimCh is left unchanged.
            short ToGet = 0;
            p.cmdName = "DI_DIMMING";
            p.cmdType = (short)CmdType.GET;

            switch (io.useProtocol)
            {
                case Protocol.DCON:
                case Protocol.Invalid:
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        ToGet = 13;
                    }
                    break;

                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    ushort slot = 0;
                    ushort RegAddr = 0;
                    string datastr = string.Empty;
                    if (!ModbusTool.GetModbusCmd(io, ref p, (short)ModbusTool.ADDRESS_TYPE.ZERO_BASE, 1, ref slot, ref RegAddr))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                    }
                    else
                    {
                        byte[] bval=new byte[1];
                        short protocol = 1;
                        // The local named protocol holds 1 and is passed in the position where the
                        // other modReadCoils calls pass the byte length. One coil is read into
                        // bval, and its byte becomes dimCh only on success.
                        ToGet = ModFun.modReadCoils(io, ref p, slot, RegAddr,protocol, 1, bval);
                        if (ToGet == 0)
                        {
                            dimCh = bval[0];
                        }
                    }
                   break;
            }
            return ToGet;
        }

        #endregion

    }//end of class DIOProtocol
}//end of namespace
