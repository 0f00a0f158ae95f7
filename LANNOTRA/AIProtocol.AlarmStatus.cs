/*
 * Reads analog-input alarm state from I/O modules by choosing a path from io.useProtocol. Values
 * -1 and 0 send an ASCII command and decode fixed-position hex fields from a reply that starts
 * with '!'. Values 1 to 3 issue Modbus reads. Every method records its request in the CmdDebug
 * passed by ref and returns an Int16 status, which is 0 on success. On the Modbus side,
 * ModbusTool.GetModbusCmd is asked first for module-specific addresses; when it returns false, the
 * code logs through Document.TLog and sends a fixed frame chosen by module ID. Offline or
 * slot-located modules that are not remote8K get a locally prepared reply, and two methods write
 * the decoded state back through OffLineIO.UpdateCmd so that a later offline call reports it
 * again.
 */
using System;

namespace LANNOTRA
{
    public static partial class AIProtocol
    {
        /*
        ' *************************************************************************
        '  SUB : GetAI_AlarmON_HiLo(p_pDebug, bHiCh, bLoCh)
        '
        '  ut : 取AI高/低警報 ON bit status
        '
        '  Version : 1.0
        ' ******************************************************** */

        public static Int16 GetAIAlarmON_HiLo(CIO io, ref CmdDebug p, Int16 chIndex, ref Int16 HiCh, ref Int16 LoCh, byte[] HiBitArr, byte[] LoBitArr)
        {
            // Reads the masks of AI channels whose high and low alarm outputs are on. It returns
            // the raw masks in HiCh and LoCh and passes each one, with a channel count, to
            // Utility.toBinary to fill HiBitArr and LoBitArr. On the text path one reply carries
            // both masks. On the Modbus path the 7005 reads both at once, while every other module
            // uses two separate reads, low first and then high.
            short sCmdLen = 0;
            short sResponseTime = 0;
            Int16 Status = 0;

            // The command name gets a channel prefix from Var.CHStr so that the recorded request
            // identifies the channel that was asked about.
            p.cmdType = -1;
            p.cmdName = Var.CHStr(chIndex) + "ALARM_DO_ON";

            // Protocol -1 and 0 share the text-command path, and 1, 2 and 3 share the Modbus path.
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        string s = string.Empty;
                        string sResponse = string.Empty;
                        if (io.module.moduleType == -1)
                        {
                            // With chIndex -1 no channel digit is appended; otherwise one hex
                            // digit is added, so netAddress 0x05 with chIndex 3 gives "@05RAO3".
                            if (chIndex == -1)
                                s = string.Format("@{0:X2}RAO", io.netAddress);
                            else
                                s = string.Format("@{0:X2}RAO{1:X1}", io.netAddress, chIndex);
                        }
                        // s is built only when moduleType is -1, so for any other module type
                        // p.cmd becomes the empty string.
                        p.cmd = s;

                        //offline-AlarmStatus--------------------------------------------------------------
                        if (io.isOffline)
                        {
                            // This fixed offline reply has "00" in both mask fields, so the
                            // decoding below yields HiCh = LoCh = 0 without contacting the device.
                            sResponse = "!010000";
                            Status = 0;
                        }
                        else
                            Status = IOAPI.doDCONCmd(io, p, ref sCmdLen, p.cmd, ref sResponse, ref sResponseTime);
                        //---------------------------------------------------------------------------------

                        if (Status == 0)
                        {
                            p.responseTime = sResponseTime;
                            p.rec = sResponse;

                            // The layout is '!', two address characters, two hex characters for
                            // the high mask at index 3 and two for the low mask at index 5. For
                            // "!010305" this gives HiCh = 3 and LoCh = 5. Any reply that does not
                            // start with '!' leaves the outputs untouched and returns 12.
                            if (sResponse[0] == '!')
                            {
                                // For 7026 and tAD4P2C2 both masks are expanded over the module's
                                // DO channel count; every other module uses its AI channel count.
                                if (io.module.ID == "7026" || io.module.ID == "tAD4P2C2")
                                {
                                    HiCh = Convert.ToInt16(sResponse.Substring(3, 2), 16);
                                    Utility.toBinary((uint)HiCh, io.module.doCh, HiBitArr);
                                    LoCh = Convert.ToInt16(sResponse.Substring(5, 2), 16);
                                    Utility.toBinary((uint)LoCh, io.module.doCh, LoBitArr);
                                }
                                else//7006 7012...
                                {
                                    HiCh = Convert.ToInt16(sResponse.Substring(3, 2), 16);
                                    Utility.toBinary((uint)HiCh, io.module.aiCh, HiBitArr);
                                    LoCh = Convert.ToInt16(sResponse.Substring(5, 2), 16);
                                    Utility.toBinary((uint)LoCh, io.module.aiCh, LoBitArr);
                                }
                                Status = 0;
                            }
                            else
                                Status = 12;
                        }
                    }
                    break;

                case 1://modbus--------------------------------------
                case 2:
                case 3:
                    {
                        //some 7000 series are different,support case AI DI /DO=1CH
                        //1.-7005
                        //2.-7012 net address 0x17 1x Low alarm,2x High alarms
                        //3.-7005T 需用別的:20 07 也可以查得.
                        UInt16 m_Adr = 0x01;
                        // These are the starting values for the lookup. Both are passed by ref to
                        // ModbusTool.GetModbusCmd, which can replace them with module-specific
                        // values before they are used in a read.
                        UInt16 m_Len = 0x0120;

                        if (io.module.ID == "7005")//
                        {
                            // Every Modbus step creates a fresh CmdDebug. Because p is a ref
                            // parameter, the caller ends up holding the CmdDebug of the last
                            // request made.
                            p = new CmdDebug(""); //1.AlarmON 
                            p.cmdType = -1;
                            p.cmdName = Var.CHStr(chIndex) + "ALARM_DO_ON";

                            if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref m_Adr, ref m_Len))
                            {
                                Document.TLog(io.module.ID, p.cmdName + " not supported");

                                // In Modbus RTU order the fallback frame is slave address,
                                // function 0x03 (read holding registers), start register 0x02C0 +
                                // chIndex, and a quantity of one. For example, netAddress 1 with
                                // chIndex 2 gives "01 03 02 C2 00 01".
                                m_Adr = 0x03; //just read 1 Reg
                                p = new CmdDebug(""); //1.AlarmON 
                                p.cmdType = -1;
                                p.cmdName = Var.CHStr(chIndex) + "ALARM_DO_ON";

                                //local
                                p.cmd = string.Format("{0:X2} {1:X2} 02 {2:X2} 00 01", io.netAddress, m_Adr, 0xC0 + chIndex);

                                byte[] byteArr = Protocol.ModbusStrToByte(p.cmd);
                                byte[] responseArr = new byte[1024];

                                // send Modbus command
                                Status = IOAPI.doModbusCmd(io, p, (short)byteArr.Length, byteArr, ref sCmdLen, responseArr, ref sResponseTime);

                                if (Status == 0)
                                {
                                    // In a Modbus read reply, byte 3 is the first data byte after
                                    // the address, function and byte count. So the register's high
                                    // byte becomes HiCh and its low byte becomes LoCh.
                                    HiCh = responseArr[3];
                                    Utility.toBinary((uint)HiCh, io.module.aiCh, HiBitArr);
                                    LoCh = responseArr[4];
                                    Utility.toBinary((uint)LoCh, io.module.aiCh, LoBitArr);

                                    p.responseTime = sResponseTime;
                                    // sCmdLen, filled in by doModbusCmd, sets how many reply bytes
                                    // are rendered into p.rec. The error branch does the same, so
                                    // a failed exchange still shows its raw reply.
                                    p.rec = Protocol.ModbusByteToStr(responseArr, (int)sCmdLen);
                                    Status = 0;
                                }
                                //-----------------------
                                else
                                {
                                    p.responseTime = sResponseTime;
                                    p.rec = Protocol.ModbusByteToStr(responseArr, (int)sCmdLen);//err resp
                                }
                            }
                            else
                            {
                                p = new CmdDebug(""); //1.AlarmON
                                p.cmdType = -1;
                                p.cmdName = Var.CHStr(chIndex) + "ALARM_DO_ON";

                                UInt16 l_UIval = 0;

                                // One 16-bit value carries both masks, high alarm in the upper
                                // byte and low alarm in the lower byte. For example, 0x0302 splits
                                // into HiCh = 3 and LoCh = 2.
                                Status = ModFun.modReadInt(io, ref p, m_Adr, m_Len, ref l_UIval);//read HighLowN

                                HiCh = (Int16)(l_UIval >> 8);
                                Utility.toBinary((uint)HiCh, io.module.aiCh, HiBitArr);
                                LoCh = (Int16)(l_UIval & 0x00FF);
                                Utility.toBinary((uint)LoCh, io.module.aiCh, LoBitArr);
                            }
                        }
                        else
                        {
                            // For modules other than 7005, the low and high masks each get their
                            // own lookup and read under separate names. With chIndex -1 the names
                            // have no channel prefix.
                            p = new CmdDebug(""); //1.AlarmON 
                            p.cmdType = -1;

                            if (chIndex == -1)
                                p.cmdName = "LOW_ALARM_DO_ON";
                            else
                                p.cmdName = Var.CHStr(chIndex) + "LOW_ALARM_DO_ON";

                            // The lookup uses the name just set, so the module's table can give
                            // different addresses for the low and the high request.
                            if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref m_Adr, ref m_Len))
                            {
                                Document.TLog(io.module.ID, p.cmdName + " not supported");

                                // The groups are tested top to bottom and the first match wins; an
                                // ID containing "002" takes the first branch whatever else it
                                // contains. Every frame uses function 0x01 (read coils). The start
                                // address is 0x0120 for the first group and for DL30/CL203, 0x0122
                                // for CL21, and 0x02E0 otherwise, with doCh or aiCh as the
                                // quantity. For example, a CL21 at netAddress 2 with aiCh 4 gives
                                // "02 01 01 22 00 04".
                                m_Adr = 0x01;
                                if (io.module.ID.IndexOf("002") >= 0 ||
                                     io.module.ID.IndexOf("7026") >= 0 ||
                                     io.module.ID == "tAD4P2C2" ||
                                     io.module.ID == "XV308" ||
                                     io.module.ID == "XV310")
                                    p.cmd = string.Format("{0:X2} {1:X2} 01 20 00 {2:X2}", io.netAddress, m_Adr, io.module.doCh);//tAD4 is AI no DO
                                else if (io.module.ID.IndexOf("DL30") >= 0 ||
                                            io.module.ID.IndexOf("CL203") >= 0)//
                                    p.cmd = string.Format("{0:X2} {1:X2} 01 20 00 {2:X2}", io.netAddress, m_Adr, io.module.aiCh);
                                else if (io.module.ID.IndexOf("CL21") >= 0)//
                                    p.cmd = string.Format("{0:X2} {1:X2} 01 22 00 {2:X2}", io.netAddress, m_Adr, io.module.aiCh);
                                else//
                                    p.cmd = string.Format("{0:X2} {1:X2} 02 E0 00 {2:X2}", io.netAddress, m_Adr, io.module.doCh);

                                byte[] byteArr = Protocol.ModbusStrToByte(p.cmd);
                                byte[] responseArr = new byte[1024];
                                Status = IOAPI.doModbusCmd(io, p, (short)byteArr.Length, byteArr, ref sCmdLen, responseArr, ref sResponseTime);

                                if (Status == 0)
                                {
                                    // Only the first coil data byte is kept as LoCh. It is
                                    // expanded over aiCh for the DL30, CL21, CL203 and iSN301
                                    // family and over doCh for every other module.
                                    if (io.module.ID.IndexOf("DL30") >= 0 ||
                                        io.module.ID.IndexOf("CL21") >= 0 ||
                                        io.module.ID.IndexOf("CL203") >= 0 ||
                                        io.module.ID.IndexOf("iSN301") >= 0)
                                    {
                                        LoCh = responseArr[3];
                                        Utility.toBinary((uint)LoCh, io.module.aiCh, LoBitArr);
                                    }
                                    else
                                    {
                                        LoCh = responseArr[3];
                                        Utility.toBinary((uint)LoCh, io.module.doCh, LoBitArr);
                                    }
                                    p.responseTime = sResponseTime;
                                    p.rec = Protocol.ModbusByteToStr(responseArr, (int)sCmdLen);
                                    Status = 0;
                                }
                                //-----------------------
                                else
                                {
                                    p.responseTime = sResponseTime;
                                    p.rec = Protocol.ModbusByteToStr(responseArr, (int)sCmdLen);//err resp
                                }
                            }
                            else
                            {//for 7012,7011,7005 Alarm DO ON ,error if it is DO

                                // modReadCoils packs the coil states into this single byte. It is
                                // passed aiCh for the DI-style family and doCh for the rest, the
                                // same count later given to toBinary.
                                byte[] l_DIStrLow = new byte[1];//a byte per value for Coils num

                                if (io.module.ID.IndexOf("DL30") >= 0 ||
                                     io.module.ID.IndexOf("CL21") >= 0 || io.module.ID.IndexOf("CL203") >= 0 ||
                                     io.module.ID.IndexOf("iSN301") >= 0)//DI read
                                {
                                    Status = ModFun.modReadCoils(io, ref p, m_Adr, m_Len, io.module.aiCh, 1, l_DIStrLow);

                                    LoCh = l_DIStrLow[0];
                                    Utility.toBinary((uint)LoCh, io.module.aiCh, LoBitArr);
                                }
                                else//DO read
                                {
                                    Status = ModFun.modReadCoils(io, ref p, m_Adr, m_Len, io.module.doCh, 1, l_DIStrLow);

                                    LoCh = l_DIStrLow[0];
                                    Utility.toBinary((uint)LoCh, io.module.doCh, LoBitArr);
                                }
                            }

                            //-------------------------------------------------------------------------
                            p = new CmdDebug(""); //1.AlarmON 
                            // The high-mask request starts here with a new CmdDebug. Because
                            // Status is reassigned by this request, the value the method returns
                            // comes from it.
                            p.cmdType = -1;
                            if (chIndex == -1)
                                p.cmdName = "HIGH_ALARM_DO_ON";
                            else
                                p.cmdName = Var.CHStr(chIndex) + "HIGH_ALARM_DO_ON";

                            if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref m_Adr, ref m_Len))
                            {
                                Document.TLog(io.module.ID, p.cmdName + " not supported");

                                // The module grouping matches the low read, with start 0x0130 in
                                // place of 0x0120 and 0x02C0 in place of 0x02E0. Here CL21 shares
                                // the 0x0130 frame with DL30 and CL203 instead of having its own
                                // address.
                                m_Adr = 0x01;
                                if (io.module.ID.IndexOf("002") >= 0 ||
                                    io.module.ID.IndexOf("7026") >= 0 ||
                                    io.module.ID == "tAD4P2C2" ||
                                    io.module.ID == "XV308" ||
                                    io.module.ID == "XV310")
                                    p.cmd = string.Format("{0:X2} {1:X2} 01 30 00 {2:X2}", io.netAddress, m_Adr, io.module.doCh);//tAD4 is AI no DO
                                else if (io.module.ID.IndexOf("DL30") >= 0 ||
                                            io.module.ID.IndexOf("CL21") >= 0 ||
                                            io.module.ID.IndexOf("CL203") >= 0)//
                                    p.cmd = string.Format("{0:X2} {1:X2} 01 30 00 {2:X2}", io.netAddress, m_Adr, io.module.aiCh);
                                else//
                                    p.cmd = string.Format("{0:X2} {1:X2} 02 C0 00 {2:X2}", io.netAddress, m_Adr, io.module.doCh);

                                byte[] byteArr = Protocol.ModbusStrToByte(p.cmd);
                                byte[] responseArr = new byte[1024];
                                Status = IOAPI.doModbusCmd(io, p, (short)byteArr.Length, byteArr, ref sCmdLen, responseArr, ref sResponseTime);

                                if (Status == 0)
                                {
                                    // As with the low mask, the first data byte is taken as HiCh
                                    // and expanded over aiCh for the DL30/CL21/CL203/iSN301 family
                                    // and over doCh for everything else.
                                    HiCh = responseArr[3];
                                    if (io.module.ID.IndexOf("DL30") >= 0 ||
                                        io.module.ID.IndexOf("CL21") >= 0 ||
                                        io.module.ID.IndexOf("CL203") >= 0 ||
                                        io.module.ID.IndexOf("iSN301") >= 0)
                                    {
                                        Utility.toBinary((uint)HiCh, io.module.aiCh, HiBitArr);
                                    }
                                    else
                                    {
                                        Utility.toBinary((uint)HiCh, io.module.doCh, HiBitArr);
                                    }
                                    p.responseTime = sResponseTime;
                                    p.rec = Protocol.ModbusByteToStr(responseArr, (int)sCmdLen);
                                    Status = 0;
                                }
                                //-----------------------
                                else
                                {
                                    p.responseTime = sResponseTime;
                                    p.rec = Protocol.ModbusByteToStr(responseArr, (int)sCmdLen);//err resp
                                }
                            }
                            else
                            {
                                // This is the same one-byte coil read as the low mask, now at the
                                // addresses GetModbusCmd returned for the high-alarm name.
                                byte[] l_DIStrHigh = new byte[1];//a byte per value for Coils num

                                if (io.module.ID.IndexOf("DL30") >= 0 ||
                                     io.module.ID.IndexOf("CL21") >= 0 ||
                                     io.module.ID.IndexOf("CL203") >= 0 ||
                                     io.module.ID.IndexOf("iSN301") >= 0)
                                {
                                    Status = ModFun.modReadCoils(io, ref p, m_Adr, m_Len, io.module.aiCh, 1, l_DIStrHigh);
                                    HiCh = l_DIStrHigh[0];
                                    Utility.toBinary((uint)HiCh, io.module.aiCh, HiBitArr);
                                }
                                else
                                {
                                    Status = ModFun.modReadCoils(io, ref p, m_Adr, m_Len, io.module.doCh, 1, l_DIStrHigh);
                                    HiCh = l_DIStrHigh[0];
                                    Utility.toBinary((uint)HiCh, io.module.doCh, HiBitArr);
                                }
                            }
                        }
                    }
                    break;
            }
            return Status;
        }

        /*
        ' *************************************************************************
        '  SUB : GetSimpleAIAlarmStatus_DIO(p_pDebug, bAlarmStatus, bDoVal, bDIVal)

        '  ut : 給AI查 Alarm status and Digital input / output status. only for simple AI.
        '

        '  Version : 1.0.1
        '  adding AlarmStatus 're_Clear
        ' ********************************************************/

        public static Int16 GetSimpleAI_AlarmStatus_DIO(CIO io, ref CmdDebug p, ref Int16 AlarmStatus, ref Int16 doVal, ref Int16 diVal)
        {
            // Reads a simple AI module's alarm status together with its DO and DI bytes. On the
            // text path all three come from one reply. On the Modbus path up to three separate
            // reads run, DI, then DO, then alarm status, each only when the module has that
            // feature. In offline or slot mode the alarm state is kept in OffLineIO under
            // SET_ALARM_STATUS, and a successful decode writes it back there.
            short sCmdLen = 0;
            short sResponseTime = 0;
            Int16 Status = 0;

            p.cmdType = -1;
            p.cmdName = "SIMPLE_AI_ALARM_DIO_STATUS";

            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        string s = string.Empty;
                        string sResponse = string.Empty;
                        // For example, netAddress 0x0A gives "@0ADI". When moduleType is not -1, s
                        // stays empty.
                        if (io.module.moduleType == -1)
                        {
                            s = string.Format("@{0:X2}DI", io.netAddress);
                        }
                        p.cmd = s;

                        //---------------------------------------------------------------------------
                        // tAD4P2C2 is special, offline has no Value from Platform layer
                        if ((io.slotLocate >= 0 || io.isOffline) && io.module.remote8K == false)
                        {
                            int m_Len = -1;
                            string cmdName = string.Empty;
                            // 87002 and tAD4P2C2 get a fixed reply whose alarm, DO and DI fields
                            // are all zero. Their alarm state is neither read from nor written to
                            // OffLineIO.
                            if (io.module.ID == "87002" || io.module.ID == "tAD4P2C2")
                            {
                                sResponse = "!0100000";// make off line value Alarm status off
                                Status = 0;
                            }
                            else
                            {
                                cmdName = "SET_ALARM_STATUS";
                                // The stored command is mapped to the alarm digit at index 3 of
                                // the reply. A 'D' as its third character means 0; otherwise an
                                // 'M' anywhere means 1, and then an 'L' means 2. If none of these
                                // match, sResponse stays empty.
                                string m_Cmd = OffLineIO.GetCmd(io.slotLocate, cmdName, ref m_Len);
                                if (m_Cmd == string.Empty || m_Len < 0)
                                    Status = 15;
                                else
                                {
                                    string s1 = Convert.ToChar(Convert.ToByte(m_Cmd.Substring(m_Cmd.Length - 3, 2), 16)).ToString();

                                    if (m_Cmd.Substring(2, 1) == "D")
                                        sResponse = "!0100000"; //make off line value Alarm status off
                                    else if (m_Cmd.IndexOf("M") >= 0)
                                        sResponse = "!0110000";
                                    else if (m_Cmd.IndexOf("L") >= 0)
                                        sResponse = "!0120000";
                                    Status = 0;
                                }
                            }
                            Status = 0;
                        }

                        // Only an online module exchanges the command with the device; an offline
                        // one goes straight to decoding the prepared reply.
                        if (!io.isOffline)
                            Status = IOAPI.doDCONCmd(io, p, ref sCmdLen, s, ref sResponse, ref sResponseTime);

                        if (Status == 0)
                        {
                            p.responseTime = sResponseTime;
                            p.rec = sResponse;

                            // Index 3 is one hex digit for AlarmStatus, indexes 4 and 5 are the DO
                            // byte, and indexes 6 and 7 are the DI byte. For example, "!0110301"
                            // gives AlarmStatus 1, doVal 3 and diVal 1. The length check turns an
                            // empty reply, such as the one left when no stored command matched,
                            // into status 12 instead of an index error.
                            if (sResponse.Length > 0 && sResponse[0] == '!')
                            {
                                AlarmStatus = Convert.ToInt16(sResponse.Substring(3, 1), 16);
                                doVal = Convert.ToInt16(sResponse.Substring(4, 2), 16);
                                diVal = Convert.ToInt16(sResponse.Substring(6, 2), 16);

                                // tAD4P2C2 is special
                                // there is no value from Platform layer, need update AlarmStatus manually

                                if ((io.slotLocate >= 0 || io.isOffline) && io.module.remote8K == false)
                                {
                                    int m_Len = -1;
                                    string m_Cmd;
                                    string cmdName;
                                    if (io.module.ID == "87002" || io.module.ID == "tAD4P2C2")
                                    {
                                        //Do nothing set from cmdName = "SET_ALARM_STATUS"
                                    }
                                    else
                                    {
                                        // The status is written back as one of three fixed strings
                                        // that the offline decoding above maps back to the same
                                        // value: 0 becomes "40DA21F", 1 becomes "40EAM21F", and
                                        // any other digit becomes "40EAL21F". Any status above 1
                                        // is therefore stored, and later reported offline, as 2.
                                        // The GetCmd call supplies the m_Len that is passed on to
                                        // UpdateCmd.
                                        cmdName = "SET_ALARM_STATUS";
                                        m_Cmd = OffLineIO.GetCmd(io.slotLocate, cmdName, ref m_Len);

                                        if (AlarmStatus == 0)//clear
                                            m_Cmd = "40DA21F";
                                        else if (AlarmStatus == 1)//HI
                                            m_Cmd = "40EAM21F";
                                        else//Lo
                                            m_Cmd = "40EAL21F";

                                        string m_Ret = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref m_Len, cmdName, m_Cmd);
                                    }
                                    Status = 0;
                                }
                                //---------------------------------------------------------

                                Status = 0;
                            }
                            else
                                Status = 12;
                        }
                    }
                    break;

                case 1://modbus--------------------------------------
                case 2:
                case 3:
                    {
                        // The DI, DO and alarm reads share m_Adr and m_Len, so each GetModbusCmd
                        // call starts from whatever the previous step left. p and Status on return
                        // reflect the last read that ran.
                        p = new CmdDebug(""); //1.AlarmON 
                        p.cmdType = -1;
                        p.cmdName = "SIMPLE_AI_DI_STATUS";

                        UInt16 m_Adr = 0x02;
                        UInt16 m_Len = 0x00A0;
                        string m_Str = string.Empty;

                        // DI is read only when the module has DI channels, and never for IDs
                        // containing "DL30".
                        if (io.module.diCh > 0)//--DI status
                        {//for 7017n7013 net addr = 0x01,others = 0x02
                            if (io.module.ID.IndexOf("DL30") < 0)//no DI for DL30x
                            {
                                if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref m_Adr, ref m_Len))
                                {
                                    Document.TLog(io.module.ID, p.cmdName + " not supported");

                                    // With m_Adr still 0x02 (read discrete inputs), the listed IDs
                                    // start at 0x0020 and the others at 0x0000, with diCh as the
                                    // quantity. For example, a 7002 at netAddress 3 with diCh 4
                                    // gives "03 02 00 20 00 04".
                                    if (io.module.ID == "7002" || io.module.ID == "2002" ||
                                        io.module.ID.IndexOf("026") >= 0 ||
                                        io.module.ID == "tAD4P2C2" ||
                                        io.module.ID == "XV308" ||
                                        io.module.ID == "XV310")
                                        p.cmd = string.Format("{0:X2} {1:X2} 00 20 00 {2:X2}", io.netAddress, m_Adr, io.module.diCh);//tAD4 is AI no DI
                                    else
                                        p.cmd = string.Format("{0:X2} {1:X2} 00 00 00 {2:X2}", io.netAddress, m_Adr, io.module.diCh);

                                    byte[] byteArr = Protocol.ModbusStrToByte(p.cmd);

                                    byte[] responseArr = new byte[1024];
                                    Status = IOAPI.doModbusCmd(io, p, (short)byteArr.Length, byteArr, ref sCmdLen, responseArr, ref sResponseTime);

                                    if (Status == 0)
                                    {
                                        // diVal takes only the first data byte of the reply.
                                        diVal = responseArr[3];

                                        p.responseTime = sResponseTime;
                                        p.rec = Protocol.ModbusByteToStr(responseArr, (int)sCmdLen);

                                        Status = 0;
                                    }
                                    else
                                    {
                                        p.responseTime = sResponseTime;
                                        p.rec = Protocol.ModbusByteToStr(responseArr, (int)sCmdLen);//err resp
                                    }
                                }
                                else
                                {
                                    byte[] l_DIStr = new byte[1];

                                    // If this read fails, diVal keeps the value the caller passed
                                    // in.
                                    Status = ModFun.modReadCoils(io, ref p, m_Adr, m_Len, io.module.diCh, 1, l_DIStr);
                                    if (Status == 0)
                                    {
                                        diVal = l_DIStr[0];
                                        Status = 0;
                                    }
                                }
                            }
                        }
                        //---------------------------
                        //DO read
                        //---------------------------
                        if (io.module.doCh > 0)//--DO status
                        {//for 7050 net addr = 0x01,others = 0x02
                            p = new CmdDebug(""); //1.AlarmON 
                            p.cmdType = -1;
                            p.cmdName = "SIMPLE_AI_DO_STATUS";

                            if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref m_Adr, ref m_Len))
                            {
                                Document.TLog(io.module.ID, p.cmdName + " not supported");

                                // The function is reset to 0x01 (read coils) because the DI step
                                // used 0x02. The start address choice is the reverse of the DI
                                // one: the listed IDs read from 0x0000 and the others from 0x0020,
                                // with doCh coils.
                                m_Adr = 0x01;
                                if (io.module.ID == "7002" || io.module.ID == "2002" ||
                                    io.module.ID.IndexOf("026") >= 0 || io.module.ID.IndexOf("DL30") >= 0 ||
                                    io.module.ID == "tAD4P2C2" ||
                                    io.module.ID == "XV308" ||
                                    io.module.ID == "XV310" ||
                                    io.module.ID.IndexOf("CL21") >= 0 ||
                                    io.module.ID.IndexOf("CL203") >= 0)
                                    p.cmd = string.Format("{0:X2} {1:X2} 00 00 00 {2:X2}", io.netAddress, m_Adr, io.module.doCh);
                                else
                                    p.cmd = string.Format("{0:X2} {1:X2} 00 20 00 {2:X2}", io.netAddress, m_Adr, io.module.doCh);//tAD4 is AI no DO

                                byte[] byteArr = Protocol.ModbusStrToByte(p.cmd);
                                byte[] responseArr = new byte[1024];
                                Status = IOAPI.doModbusCmd(io, p, (short)byteArr.Length, byteArr, ref sCmdLen, responseArr, ref sResponseTime);

                                if (Status == 0)
                                {
                                    doVal = responseArr[3];
                                    p.responseTime = sResponseTime;
                                    p.rec = Protocol.ModbusByteToStr(responseArr, (int)sCmdLen);
                                    Status = 0;
                                }
                                else
                                {
                                    p.responseTime = sResponseTime;
                                    p.rec = Protocol.ModbusByteToStr(responseArr, (int)sCmdLen);//err resp
                                }
                            }
                            else
                            {
                                byte[] l_DIStr = new byte[1];

                                Status = ModFun.modReadCoils(io, ref p, m_Adr, m_Len, io.module.doCh, 1, l_DIStr);
                                if (Status == 0)
                                {
                                    doVal = l_DIStr[0];
                                    Status = 0;
                                }
                            }
                        }

                        //-------------------------------------------------------------------
                        //AlarmStatus read
                        if (io.module.ID.IndexOf("DL") < 0 && io.module.ID.IndexOf("CL") < 0)
                        {
                            // Alarm status is read only for IDs that contain neither "DL" nor
                            // "CL".
                            p = new CmdDebug(""); //1.AlarmON 
                            p.cmdType = -1;
                            p.cmdName = "SIMPLE_AI_ALARM_STATUS";

                            if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref m_Adr, ref m_Len))
                            {
                                Document.TLog(io.module.ID, p.cmdName + " not supported");

                                // Both branches send function 0x01 for two coils starting at
                                // 0x0105. For example, netAddress 1 gives "01 01 01 05 00 02".
                                m_Adr = 0x01;
                                if (io.module.ID.IndexOf("DL302") >= 0 ||
                                    io.module.ID.IndexOf("DL301") >= 0 ||
                                    io.module.ID.IndexOf("DL303") >= 0 ||
                                    io.module.ID.IndexOf("CL203") >= 0)
                                {
                                    p.cmd = string.Format("{0:X2} {1:X2} 01 05 00 02", io.netAddress, m_Adr);
                                }
                                else
                                {
                                    p.cmd = string.Format("{0:X2} {1:X2} 01 05 00 02", io.netAddress, m_Adr);
                                }
                                byte[] byteArr = Protocol.ModbusStrToByte(p.cmd);
                                byte[] responseArr = new byte[1024];
                                Status = IOAPI.doModbusCmd(io, p, (short)byteArr.Length, byteArr, ref sCmdLen, responseArr, ref sResponseTime);

                                if (Status == 0)
                                {
                                    // The first data byte is decoded as follows: exactly 0x03
                                    // gives 2, bit 0 clear gives 0, and anything else gives 1. So
                                    // 0x00 and 0x02 give 0, 0x01 gives 1, and 0x03 gives 2.
                                    if (responseArr[3] == 0x03)
                                        AlarmStatus = 2;
                                    else
                                        if ((responseArr[3] & 0x01) == 0)
                                        AlarmStatus = 0;
                                    else
                                        AlarmStatus = 1;

                                    p.responseTime = sResponseTime;
                                    p.rec = Protocol.ModbusByteToStr(responseArr, (int)sCmdLen);
                                    Status = 0;
                                }
                                else
                                {
                                    p.responseTime = sResponseTime;
                                    p.rec = Protocol.ModbusByteToStr(responseArr, (int)sCmdLen);//err resp
                                }
                            }
                            else
                            {

                                byte[] l_DIStr = new byte[1];
                                byte[] l_DIBit = new byte[2];
                                // Two coils are read into one byte, which Utility.toBinary splits
                                // into two entries. A zero first entry gives 0; otherwise a zero
                                // second entry gives 1, and a nonzero second entry gives 2.
                                Status = ModFun.modReadCoils(io, ref p, m_Adr, m_Len, 2, 1, l_DIStr);
                                if (Status == 0)
                                {
                                    Utility.toBinary((uint)l_DIStr[0], 2, l_DIBit);
                                    if (l_DIBit[0] == 0) AlarmStatus = 0;
                                    else
                                    {
                                        if (l_DIBit[1] == 0) AlarmStatus = 1;
                                        else AlarmStatus = 2;
                                    }
                                    Status = 0;
                                }
                            }
                        }
                    }
                    break;
            }
            return Status;
        }

        /*
         ' *************************************************************************
         '  SUB : GetPIR_High_AlarmON(p_pDebug, alarmON)
         '
         '  ut : 給PIR 查 Alarm ON
         '
         '  Version : 1.0.1
         
         ' ********************************************************/


        public static Int16 GetPIR_High_AlarmON(CIO io, ref CmdDebug p, ref Int16 alarmON)
        {
            // Reads a single alarm-on value. The text path takes two hex characters from the
            // reply, and the Modbus path takes the byte from a one-coil read. Any other protocol
            // value returns 13.
            short sCmdLen = 0;
            short sResponseTime = 0;
            Int16 Status = 0;

            // p is replaced at once, so the CmdDebug the caller passed in is never used.
            p = new CmdDebug("");
            p.cmdType = -1;
            p.cmdName = "PIR_ALARM_ON";

            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        string s = string.Empty;
                        string sResponse = string.Empty;
                        if (io.module.moduleType == -1)
                        {
                            s = string.Format("@{0:X2}RAO", io.netAddress);
                        }
                        p.cmd = s;

                        //------------------------AlarmStatus-----------------
                        if ((io.slotLocate >= 0 || io.isOffline) && io.module.remote8K == false)
                        {
                            sResponse = "!010000";// make off line value Alarm status off
                            Status = 0;
                        }

                        if (!io.isOffline)
                        {
                            Status = IOAPI.doDCONCmd(io, p, ref sCmdLen, s, ref sResponse, ref sResponseTime);
                        }


                        if (Status == 0)
                        {
                            p.responseTime = sResponseTime;
                            p.rec = sResponse;

                            if (sResponse.Length > 0 && sResponse[0] == '!')
                            {
                                // The two hex characters at index 3 form the value; for example,
                                // "!0103" gives alarmON 3.
                                alarmON = Convert.ToInt16(sResponse.Substring(3, 2), 16);
                                Status = 0;
                            }
                            else
                                Status = 12;
                        }
                        //-----------------------------------------------------
                    }
                    break;

                case 1://modbus--------------------------------------
                case 2:
                case 3:
                    {
                        Int16 m_UIorBData = 0;//count for Coils ,value for Int

                        p = new CmdDebug(""); //1.AlarmON 
                        p.cmdType = -1;
                        p.cmdName = "PIR_ALARM_ON";

                        UInt16 m_Adr = 0x0001;//
                        UInt16 m_Len = 0x0130;//start 16 as Off ,17 as ON. net: 00000010 00010000
                        byte[] m_Str = new byte[2];//a byte per value for Coils num

                        // If the lookup fails, the only effect is a log entry; the read still runs
                        // with the default addresses above.
                        if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref m_Adr, ref m_Len))
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");

                        }

                        // One coil is read into the buffer, and alarmON takes its first byte. On a
                        // failed read alarmON keeps its incoming value.
                        Status = ModFun.modReadCoils(io, ref p, m_Adr, m_Len, 1, 1, m_Str);
                        if (Status == 0)
                        {
                            alarmON = m_Str[0];
                        }
                    }
                    break;
                default:
                    // Protocol values outside -1 to 3 return 13 and leave alarmON unchanged.
                    Status = 13;
                    break;
            }

            return Status;
        }

        /*
        ' *************************************************************************
        '  SUB : GetAIChAlarmMode(p_pDebug, chIndex, AlarmMode)

        '  ut : 給AI查 某一點的Alarm Mode
        '

        '  Version : 1.0.1 ' ******************************************************** */

        public static Int16 GetAI_ChAlarmMode(CIO io, ref CmdDebug p, Int16 chIndex, ref Int16 AlarmMode)
        {
            // Returns one channel's alarm mode. On the Modbus path it is 0 when the channel's
            // enable coil is clear, otherwise 1 or 2 from a second coil. The text path takes one
            // hex digit from the reply. Offline state is kept in OffLineIO under a per-channel
            // name such as "CH2_ALARM_MODE".
            short sCmdLen = 0;
            short sResponseTime = 0;
            Int16 Status = 0;

            p = new CmdDebug(""); //1.AlarmON 
            p.cmdType = -1;
            p.cmdName = Var.CHStr(chIndex) + "ALARM_MODE";

            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        string s = string.Empty;
                        string sResponse = string.Empty;
                        if (io.module.moduleType == -1)
                        {
                            // The channel is formatted in decimal here, unlike the hex digit in
                            // the RAO and ROO commands. For example, netAddress 1 with chIndex 2
                            // gives "@01RAC2".
                            s = string.Format("@{0:X2}RAC{1}", io.netAddress, chIndex);
                        }
                        p.cmd = s;

                        // The stored command is decoded the same way as SET_ALARM_STATUS, but the
                        // prepared reply is only four characters long with the mode at index 3:
                        // "!010", "!011" or "!012".
                        if ((io.slotLocate >= 0 || io.isOffline) && io.module.remote8K == false)
                        {
                            int m_Len = -1;
                            string cmdName = string.Empty;
                            cmdName = "CH" + chIndex.ToString() + "_ALARM_MODE";

                            string m_Cmd = OffLineIO.GetCmd(io.slotLocate, cmdName, ref m_Len);
                            if (m_Cmd == string.Empty || m_Len < 0)
                                Status = 15;
                            else
                            {
                                string s1 = Convert.ToChar(Convert.ToByte(m_Cmd.Substring(m_Cmd.Length - 3, 2), 16)).ToString();

                                if (m_Cmd.Substring(2, 1) == "D")
                                    sResponse = "!010"; //make off line value Alarm status off
                                else if (m_Cmd.IndexOf("M") >= 0)
                                    sResponse = "!011";
                                else if (m_Cmd.IndexOf("L") >= 0)
                                    sResponse = "!012";
                                Status = 0;
                            }
                            Status = 0;
                        }

                        if (!io.isOffline)
                            Status = IOAPI.doDCONCmd(io, p, ref sCmdLen, s, ref sResponse, ref sResponseTime);

                        if (Status == 0)
                        {
                            p.responseTime = sResponseTime;
                            p.rec = sResponse;

                            if (sResponse.Length > 0 && sResponse[0] == '!')
                            {
                                // A single hex digit is read, so "!012" gives AlarmMode 2.
                                AlarmMode = Convert.ToInt16(sResponse.Substring(3, 1), 16);

                                if ((io.slotLocate >= 0 || io.isOffline) && io.module.remote8K == false)
                                {
                                    int m_Len = -1;
                                    string m_Cmd;
                                    string cmdName;
                                    cmdName = "CH" + chIndex.ToString() + "_ALARM_MODE";
                                    m_Cmd = OffLineIO.GetCmd(io.slotLocate, cmdName, ref m_Len);

                                    // These strings decode back to the same mode offline. For
                                    // chIndex 3, mode 0 becomes "40DAC321F" ('D' third), mode 1
                                    // becomes "40EAMC321F" (contains 'M'), and any other mode
                                    // becomes "40EALC321F" (contains 'L').
                                    if (AlarmMode == 0)//clear
                                        m_Cmd = "40DAC" + chIndex.ToString() + "21F";
                                    else if (AlarmMode == 1)//HI
                                        m_Cmd = "40EAMC" + chIndex.ToString() + "21F";
                                    else//Lo
                                        m_Cmd = "40EALC" + chIndex.ToString() + "21F";

                                    string m_Ret = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref m_Len, cmdName, m_Cmd);

                                    Status = 0;
                                }
                                //---------------------------------------------------------


                                Status = 0;
                            }
                            else
                                Status = 12;
                        }
                    }
                    break;

                case 1://modbus--------------------------------------
                case 2:
                case 3:
                    {
                        // m_UIData stays 0 unless the enable read succeeds, so a failed first read
                        // reports mode 0 and skips the second read.
                        short m_UIData = 0;

                        //1.check alarm enabled---
                        p = new CmdDebug(""); //1.AlarmON 
                        p.cmdType = 10;// Modbus_WriteBits;
                        p.cmdName = Var.CHStr(chIndex) + "AI_ALARM_ENABLE_STATUS";

                        UInt16 m_Adr = 0x01;
                        // The default is offset by the channel, so chIndex 2 starts from 0x0142
                        // unless GetModbusCmd supplies another value.
                        UInt16 m_Len = (UInt16)(0x0140 + chIndex);
                        byte[] m_Str = new byte[2]; //one reg need 2 bytes

                        string m_Cmd = string.Empty;

                        if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref m_Adr, ref m_Len))
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");
                        }

                        Status = ModFun.modReadCoils(io, ref p, m_Adr, m_Len, 1, 1, m_Str);
                        if (Status == 0)
                        {
                            m_UIData = m_Str[0];
                        }

                        // A zero enable byte gives mode 0 directly; any nonzero byte leads to the
                        // high/low read.
                        if (m_UIData == 0)
                            AlarmMode = 0;
                        else
                        {
                            //2.check alarm high low---
                            p = new CmdDebug(""); //1.AlarmON 
                            p.cmdType = -1;//
                            p.cmdName = Var.CHStr(chIndex) + "AI_ALARM_MODE";

                            m_Adr = 0x01;
                            // m_Adr is reset because the first lookup may have changed it. The
                            // second default is 0x0150 + chIndex, for example 0x0152 for channel
                            // 2.
                            m_Len = (UInt16)(0x0150 + chIndex);

                            if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref m_Adr, ref m_Len))
                            {
                                Document.TLog(io.module.ID, p.cmdName + " not supported");
                            }

                            Status = ModFun.modReadCoils(io, ref p, m_Adr, m_Len, 1, 1, m_Str);
                            AlarmMode = (Int16)(m_Str[0] + 1); //1->2:high   0->1:low
                        }
                    }
                    break;
                default:
                    Status = 13;
                    break;
            }

            return Status;
        }

        /*
        ' *************************************************************************
        '  SUB : GetAIAlarmDOCh_HiLo(p_pDebug, chIndex, HiCh, LoCh, alarmON)
        '
        '  ut : 給AI查 某一點的Alarm DO CH medium, but reboot value change( medium)
        '  Version : 1.0.1
        ' ******************************************************** */

        public static Int16 GetAIAlarmDOCh_HiLo(CIO io, ref CmdDebug p, Int16 chIndex, ref Int16 HiCh, ref Int16 LoCh, byte[] HiBitArr, byte[] LoBitArr)
        {
            // Returns the high and low alarm-channel masks for chIndex, along with their bit
            // arrays. The text path sends ROO. The Modbus path reads one register, high byte for
            // HiCh and low byte for LoCh. Offline and slot modules compose the reply from each AI
            // channel's alarm settings.
            short sCmdLen = 0;
            short sResponseTime = 0;
            Int16 Status = 0;

            p = new CmdDebug(""); //1.AlarmON 
            p.cmdType = -1;
            p.cmdName = Var.CHStr(chIndex) + "ALARM_DO_CHANNELS";

            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    {
                        string s = string.Empty;
                        string sResponse = string.Empty;
                        if (io.module.moduleType == -1)
                        {
                            // For example, netAddress 1 with chIndex 2 gives "@01ROO2". This
                            // command is recorded in p.cmd only when it is actually sent.
                            s = string.Format("@{0:X2}ROO{1:X1}", io.netAddress, chIndex);
                        }

                        // Each AI channel i is queried with GetMultiAI_ChAlarmSetting_HiLo, first
                        // with argument 0 to build LoCh and then with 1 to build HiCh. A nonzero
                        // m_Set marks cell [m_Chn, i], and bit i of the mask is set when row
                        // chIndex holds that mark. For example, with aiCh 4 and chIndex 0,
                        // channels 0 and 2 routed to row 0 give LoCh = 1 + 4 = 5.
                        if ((io.slotLocate >= 0 || io.isOffline) && io.module.remote8K == false)
                        {
                            float m_UIData = 0;


                            byte[,] CH_ALARM_DO = new byte[io.module.doCh, io.module.aiCh];

                            Int16 m_Set = 0;
                            Int16 m_Chn = 0;

                            LoCh = 0;
                            for (Int16 i = 0; i < io.module.aiCh; i++)
                            {
                                GetMultiAI_ChAlarmSetting_HiLo(io, ref p, 0, i, ref m_UIData, ref m_Set, ref m_Chn);

                                if (m_Set != 0)
                                    CH_ALARM_DO[m_Chn, i] = 1;

                                LoCh = (Int16)(LoCh + (CH_ALARM_DO[chIndex, i] << i));

                                LoBitArr[i] = CH_ALARM_DO[m_Chn, i];
                            }

                            //CH_ALARM_DO
                            CH_ALARM_DO = new byte[io.module.doCh, io.module.aiCh];
                            // The matrix is reallocated so that marks from the low pass cannot
                            // leak into the high-pass mask.
                            HiCh = 0;
                            for (Int16 i = 0; i < io.module.aiCh; i++)
                            {
                                GetMultiAI_ChAlarmSetting_HiLo(io, ref p, 1, i, ref m_UIData, ref m_Set, ref m_Chn);

                                if (m_Set != 0)
                                    CH_ALARM_DO[m_Chn, i] = 1;
                                HiCh = (Int16)(HiCh + (CH_ALARM_DO[chIndex, i] << i));

                                HiBitArr[i] = CH_ALARM_DO[m_Chn, i];

                                // The masks are packed in the device's reply layout so that the
                                // shared decoding below handles both sources. For example,
                                // netAddress 1, HiCh 5 and LoCh 2 give "!010502". The string is
                                // rebuilt on every iteration, and only the final one, after all
                                // channels are summed, is decoded.
                                sResponse = string.Format("!{0:X2}{1:X2}{2:X2}", io.netAddress, HiCh, LoCh);
                            }
                            Status = 0;
                        }
                        if (!io.isOffline)
                        {
                            // For an online module the device's reply replaces any reply composed
                            // above, including for slot-located modules.
                            p.cmd = s;
                            Status = IOAPI.doDCONCmd(io, p, ref sCmdLen, p.cmd, ref sResponse, ref sResponseTime);
                        }

                        if (Status == 0)
                        {
                            p.responseTime = sResponseTime;
                            p.rec = sResponse;

                            // As with RAO, index 3 holds the high mask and index 5 the low mask.
                            // Both are expanded over aiCh, which also refills HiBitArr and
                            // LoBitArr through toBinary.
                            if (sResponse.Length > 0 && sResponse[0] == '!')
                            {
                                HiCh = Convert.ToInt16(sResponse.Substring(3, 2), 16);
                                Utility.toBinary((uint)HiCh, io.module.aiCh, HiBitArr);
                                LoCh = Convert.ToInt16(sResponse.Substring(5, 2), 16);
                                Utility.toBinary((uint)LoCh, io.module.aiCh, LoBitArr);
                                Status = 0;

                                if (io.slotLocate >= 0 && io.module.remote8K == false)
                                {
                                    int m_Len = -1;
                                    string m_Cmd;
                                    string cmdName;
                                    cmdName = "CH" + chIndex.ToString() + "_LOW_ALARM";
                                    m_Cmd = OffLineIO.GetCmd(io.slotLocate, cmdName, ref m_Len);

                                    cmdName = "CH" + chIndex.ToString() + "_HIGH_ALARM";
                                    m_Cmd = OffLineIO.GetCmd(io.slotLocate, cmdName, ref m_Len);

                                    Status = 0;
                                }
                            }
                            else
                                Status = 12;
                        }
                    }
                    break;

                case 1://modbus--------------------------------------
                case 2:
                case 3:
                    {
                        // m_Len starts at 0, so only GetModbusCmd supplies a register for the
                        // modReadInt path.
                        UInt16 m_Adr = 0x03;
                        UInt16 m_Len = 0;

                        if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref m_Adr, ref m_Len))
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");

                            // The fallback reads one holding register at 0x02E0 + chIndex. For
                            // example, netAddress 1 with chIndex 1 gives "01 03 02 E1 00 01".
                            p.cmd = string.Format("{0:X2} {1:X2} 02 {2:X2} 00 01", io.netAddress, m_Adr, 0xE0 + chIndex);

                            byte[] byteArr = Protocol.ModbusStrToByte(p.cmd);
                            byte[] responseArr = new byte[1024];

                            // send Modbus command
                            Status = IOAPI.doModbusCmd(io, p, (short)byteArr.Length, byteArr, ref sCmdLen, responseArr, ref sResponseTime);

                            if (Status == 0)
                            {
                                // The register's two data bytes at indexes 3 and 4 become HiCh and
                                // LoCh.
                                HiCh = responseArr[3];
                                Utility.toBinary((uint)HiCh, io.module.aiCh, HiBitArr);
                                LoCh = responseArr[4];
                                Utility.toBinary((uint)LoCh, io.module.aiCh, LoBitArr);

                                p.responseTime = sResponseTime;
                                p.rec = Protocol.ModbusByteToStr(responseArr, (int)sCmdLen);
                                Status = 0;
                            }
                            //-----------------------
                            else
                            {
                                p.responseTime = sResponseTime;
                                p.rec = Protocol.ModbusByteToStr(responseArr, (int)sCmdLen);//err resp
                            }
                        }
                        else
                        {
                            UInt16 l_UIval = 0;
                            // The register value is split into bytes, so 0x0104 gives HiCh 1 and
                            // LoCh 4. On failure the outputs keep the values passed in.
                            Status = ModFun.modReadInt(io, ref p, m_Adr, m_Len, ref l_UIval);
                            if (Status == 0)
                            {
                                HiCh = (Int16)(l_UIval >> 8);
                                Utility.toBinary((uint)HiCh, io.module.aiCh, HiBitArr);
                                LoCh = (Int16)(l_UIval & 0x00ff);
                                Utility.toBinary((uint)LoCh, io.module.aiCh, LoBitArr);
                                Status = 0;
                            }
                        }
                    }
                    break;
                // Unsupported protocol values return 13 without sending anything.
                default:
                    Status = 13;
                    break;
            }

            return Status;
        }

    }
}
