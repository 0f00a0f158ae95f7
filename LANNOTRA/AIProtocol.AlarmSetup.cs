/*
 * Sends alarm-latch clears, alarm enable and mode settings, simple alarm limits and power-on/safe
 * output patterns to a module, and reads the output patterns back. Protocol values below 1 use an
 * ASCII DCON command built from the hex network address; 1 to 3 use Modbus. Most DCON setters
 * record the command's parameter part through OffLineIO.SetCmd when the module is in a slot or
 * offline and not remote8K, and send it only when online; a reply must start with '!' or
 * ResultStrCheckError is returned. Modbus paths fall back to module-ID-specific addresses or raw
 * frames, with a log entry, when ModbusTool.GetModbusCmd has no mapping. SetSimpleAI_AlarmLimit
 * depends on io.module.alarmWPoint, set by GetSimpleAI_AlarmLimit.
 */
using System;

namespace LANNOTRA
{
    public static partial class AIProtocol
    {
        public static short ClearAI_AlarmLatch(CIO io,ref CmdDebug p, short hilo, short chIndex)
        {
            short aa = 0; short b = 0; short s = 0;

            p.cmdType = 20;
            if (chIndex == -1)
                p.cmdName = "ALARM_LATCH";
            else
                p.cmdName = Var.CHStr(chIndex) + Var.HiLoStr[hilo] + "ALARM_LATCH";

            switch (io.useProtocol)
            {
                case -1:
                case 0://DCON
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        string sCmd = string.Empty;
                        string newCmd = string.Empty;

                        if (io.module.ID == "PIR130" || io.module.ID == "PIR230E" || io.module.ID == "PIR131" || io.module.ID == "PIR231E")
                            chIndex = 0;

                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            if (chIndex == -1)
                            {
                                sCmd = string.Format("@{0:X2}CA", io.netAddress);
                            }
                            else
                            {
                                if (hilo == (int)Var.enAlarm.LOW)
                                {
                                    // X1 writes the channel as a single hex digit.
                                    sCmd = string.Format("@{0:X2}CLC{1:X1}", io.netAddress, chIndex);
                                }
                                else
                                {
                                    sCmd = string.Format("@{0:X2}CHC{1:X1}", io.netAddress, chIndex);
                                }
                            }
                        }
                        else
                        {
                        }

                        p.cmd = sCmd;

                        //Off line
                        if (io.isOffline )
                        {
                            newCmd = "!01";
                            aa = 0; 
                        }
                        else
                        {//Online
                            // Online, a reply not starting with '!' returns ResultStrCheckError at
                            // once.
                            aa = IOAPI.doDCONCmd(io,p, ref b, sCmd, ref newCmd, ref s);
                            if (aa == 0)
                            {
                                p.responseTime = s;
                                p.rec = newCmd;
                                if (newCmd[0] != '!') 
                                {
                                    aa = (short)ErrorCode.ResultStrCheckError;
                                    return aa;
                                }
                            }
                        }
                    }
                    break;
                case 1:
                case 2:
                case 3://Modbus
                    // offset starts at 5 and len receives the coil address. The fallback adds the
                    // channel to a per-module base: the 7026 low latch of channel 2 is 0x01A2.
                    // Unlisted modules use coil 263 (565 - 302) whatever the channel and side.
                    ushort offset = 5;
                    ushort len = (ushort)(0);
                    string res = string.Empty;

                    if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref offset, ref len))
                    {
                        Document.TLog(io.module.ID, p.cmdName  + " not supported");

                        if (io.module.ID == "7026")
                        {
                            if (hilo == (int)Var.enAlarm.LOW)
                                len = (ushort)(chIndex + 0x01A0);
                            else
                                len = (ushort)(chIndex + 0x180);
                        }
                        else if (io.module.ID == "Z2026" || io.module.ID == "ZT-2026")
                        {
                            if (hilo == (int)Var.enAlarm.LOW)
                                len = (ushort)(chIndex + 0x2E0);
                            else
                                len = (ushort)(chIndex + 0x2C0);
                        }
                        else if (io.module.ID == "tAD4P2C2" || io.module.ID == "7002" || io.module.ID == "7005" || io.module.ID.IndexOf("DL303") >= 0 || io.module.ID.IndexOf("DL302") >= 0 || io.module.ID.IndexOf("DL301") >= 0 || io.module.ID =="XV308"|| io.module.ID=="XV310" || io.module.ID.IndexOf("CL203")>=0)
                        {
                            if (hilo == (int)Var.enAlarm.LOW)
                                len = (ushort)(chIndex + 0x0120);
                            else
                                len = (ushort)(chIndex + 0x0130);
                        }
                        else if (io.module.ID == "CL212")
                        {
                            if (hilo == (int)Var.enAlarm.LOW)
                                len = (ushort)(chIndex + 0x122);
                            else
                                len = (ushort)(chIndex + 0x130);
                        }
                        else
                        {
                            len = (565 - 302);
                        }
                    }

                    // The chosen coil is written ON, and that write's status is returned.
                    aa = ModFun.modWriteSingleCoil(io, ref p, len, true);
                    break;
                default:
                    aa = (short)ErrorCode.CmdError;
                    break;
            }

            return aa;
        }

        /// <summary>
        /// Writes the power-on (PO) and safe (SA) output patterns. DCON sends both in one command,
        /// '~AA5' plus each as two hex digits: address 1, PO 3, SA 0 gives '~0150300'. The part
        /// after '~AA' is stored under DO_POWER_ON_SAFE_VALUE. Modbus writes two coil blocks, safe
        /// value first, and returns only the power-on write's status.
        /// </summary>
        public static short SetPower_Safe_AI(CIO io,ref CmdDebug p, ushort PO, ushort SA)
        {
            short aa = 0; short b = 0; short s = 0;
            byte[] outBuf=new byte[1024];

            p.cmdType = 11;
            p.cmdName = "MF_DO_POWERON_SAFEVALUE";

            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        string sCmd = string.Empty;
                        string newCmd = string.Empty;
                        if (io.module.moduleType == -1)
                        {
                            sCmd = string.Format("~{0:X2}5{1:X2}{2:X2}", io.netAddress,PO,SA);
                        }
                        else
                        {
                        }

                        p.cmd = sCmd;

                        //Off line
                        if (io.slotLocate >= 0 || io.isOffline )
                        {
                            if (!io.module.remote8K)
                            {
                                // stopBits receives the store's error flag, as err does elsewhere.
                                // A negative value gives TimeOut, which an online exchange then
                                // overwrites.
                                int stopBits = -1;
                                string cmdStr = sCmd.Substring(3);
                                newCmd = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref stopBits, string.Format("{0:X2}", Convert.ToByte(sCmd[0])), "DO_POWER_ON_SAFE_VALUE", cmdStr);
                                if (stopBits < 0)
                                    aa = (short)ErrorCode.TimeOut;
                                else
                                    aa = 0;
                            }
                        }

                        if (!io.isOffline)
                        {
                            aa = IOAPI.doDCONCmd(io, p, ref b, p.cmd, ref newCmd, ref s);
                        }


                        if (aa == 0)
                        {
                            p.responseTime = s;
                            p.rec = newCmd;
                            if (newCmd.Length == 0 || newCmd[0] != '!')
                            {
                                aa = (short)ErrorCode.ResultStrCheckError;
                                return aa;
                            }
                        }

                        return aa;
                    }
                    break;
                case 1:
                case 2:
                case 3:
                    // offset starts at 15 and is the function code in the fallback frame; len is
                    // the first coil. Safe values start at 128 for the listed IDs and at 96
                    // otherwise, and doCh coils are written from one data byte. For example,
                    // address 1, start 96, 4 outputs and SA 5 give '01 0F 00 60 00 04 01 05'.
                    ushort offset = 15;
                    ushort len = (ushort)(0);

                    p = new CmdDebug("");
                    p.cmdType = 11;
                    p.cmdName = "MF_DO_SAFE_VALUE";

                    if (!ModbusTool.GetModbusCmd(io, ref p, (short)-1, 1, ref offset, ref len))
                    {//No modbus cmd support, use default cmd
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        offset = 15;

                        if(io.module.ID == "Z2026" || io.module.ID == "2002" || io.module.ID == "7002" || io.module.ID.IndexOf("DL30") >= 0
                            || io.module.ID == "XV308" || io.module.ID == "XV310" || io.module.ID.IndexOf("CL203")>=0)
                            len = 128;
                        else
                            len = 96;                       
                        p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 {4:X2} 01 {5:X2}", io.netAddress, offset, len / 256, len % 256,io.module.doCh, SA);

                        byte[] buf = Protocol.ModbusStrToByte(p.cmd);
                        outBuf = new byte[1024];

                        aa = IOAPI.doModbusCmd(io, p, (short)buf.Length, buf, ref b, outBuf, ref s);
                        if (aa == 0)
                        {
                            p.responseTime = s;
                            p.rec = Protocol.ModbusByteToStr(outBuf, b);
                            aa = 0;
                        }
                        else
                        {
                            p.responseTime = s;
                            p.rec = Protocol.ModbusByteToStr(outBuf,b);
                        }
                    }
                    else
                    {//Default modbus cmd available
                        byte[] buf = new byte[1];
                        short dLen = (short)(io.module.doCh);

                        // With a mapping, SA's low byte is written as doCh coils starting at len.
                        buf[0] = (byte)SA;
                        aa = ModFun.modWriteCoils(io, ref p, len, dLen, 1, buf);                        
                    }

                    //Power On value

                    p = new CmdDebug("");
                    // A fresh CmdDebug again replaces the caller's object, so p ends up describing
                    // the power-on write. offset and len still hold whatever the safe-value step
                    // left. Power-on coils start at 160 for Z2026 and for IDs containing DL30 or
                    // CL203, and at 192 otherwise.
                    p.cmdType = 11;
                    p.cmdName = "MF_DO_POWER_ON";

                    if (!ModbusTool.GetModbusCmd(io, ref p, (short)-1, 1, ref offset, ref len))
                    {//No modbus cmd support, use default cmd
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        offset = 15;

                        if (io.module.ID == "Z2026" || io.module.ID.IndexOf("DL30") >= 0
                            || io.module.ID.IndexOf("CL203")>=0)
                            len = 160;
                        else
                            len = 192;
                        
                        p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 {4:X2} 01 {5:X2}", io.netAddress, offset, len / 256, len % 256, io.module.doCh, PO);

                        byte[] buf = Protocol.ModbusStrToByte(p.cmd);
                        outBuf = new byte[1024];

                        aa = IOAPI.doModbusCmd(io, p, (short)buf.Length, buf, ref b, outBuf, ref s);
                        if (aa == 0)
                        {
                            p.responseTime = s;
                            p.rec = Protocol.ModbusByteToStr(outBuf, b);
                            aa = 0;
                        }
                        else
                        {
                            p.responseTime = s;
                            p.rec = Protocol.ModbusByteToStr(outBuf, b);
                        }
                    }
                    else
                    {//Default modbus cmd available
                        byte[] buf = new byte[1];
                        short dLen = (short)(io.module.doCh);

                        buf[0] = (byte)PO;
                        aa = ModFun.modWriteCoils(io, ref p, len, dLen, 1, buf);
                    }
                    break;
                default:
                    aa = (short)ErrorCode.CmdError;
                    break;
            }

            return aa;
        }

        /// <summary>
        /// Reads the power-on and safe patterns into PO and SA. DCON sends '~AA4' and parses two
        /// hex bytes after '!' and the address, so '!010305' gives PO 3 and SA 5. Offline, the
        /// reply is rebuilt from the DO_POWER_ON_SAFE_VALUE entry, and a good read writes that
        /// entry back. Modbus reads two coil blocks and returns the power-on read's status.
        /// </summary>
        public static short GetPower_Safe_AI(CIO io,ref CmdDebug p, ref ushort PO, ref ushort SA)
        {
            short aa = 0, b = 0, s = 0;

            p.cmdType = (short)CmdType.READ;

            if (io.useProtocol < 1)
            {
                string sCmd = string.Empty;
                string newCmd = string.Empty;

                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    sCmd = string.Format("~{0:X2}4", io.netAddress);
                }
                else
                {
                }

                p.cmd = sCmd;

                //Off line
                if (io.slotLocate >= 0 || io.isOffline)
                {
                    if (!io.module.remote8K)
                    {
                        int stopBits = -1;
                        string cmdStr = OffLineIO.GetCmd(io.slotLocate, "DO_POWER_ON_SAFE_VALUE", ref stopBits);
                        if (cmdStr == string.Empty || stopBits < 0)
                            aa = (short)ErrorCode.TimeOut;
                        else
                        {
                            // The stored entry is three leading characters, the four PO/SA hex
                            // digits, then three trailing characters. The two hex digits before
                            // the last character become the reply's first character, followed by
                            // the reinserted address and the four digits.
                            string newHeader = Convert.ToChar(Convert.ToByte(cmdStr.Substring(cmdStr.Length - 3, 2), 16)).ToString();
                            string cmd = cmdStr.Substring(3, 4);
                            newCmd = string.Format("{0}{1:X2}{2}", newHeader, io.netAddress, cmd);
                            aa = 0;
                        }
                    }
                }

                if (!io.isOffline)
                {
                    aa = IOAPI.doDCONCmd(io, p, ref b, p.cmd, ref newCmd, ref s);
                }

                if (aa == 0)
                {
                    p.responseTime = s;
                    p.rec = newCmd;
                    if (newCmd.Length > 0 && newCmd[0] == '!')
                    {
                        PO = Convert.ToUInt16(newCmd.Substring(3, 2), 16);
                        SA = Convert.ToUInt16(newCmd.Substring(5, 2), 16);


                        //Update offline cmd
                        if (io.slotLocate >= 0)
                        {
                            if (!io.module.remote8K)
                            {
                                int stopBits = -1;
                                string cmdStr = OffLineIO.GetCmd(io.slotLocate, "DO_POWER_ON_SAFE_VALUE", ref stopBits);
                                newCmd = newCmd.Substring(3);
                                cmdStr = String.Format("7E5{0}21F", newCmd);
                                //Update offline cmd file
                                string newCmdStr = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref stopBits, "DO_POWER_ON_SAFE_VALUE", cmdStr);
                            }
                        }

                        aa = 0;
                    }
                    else
                    {
                        aa = (short)ErrorCode.ResultStrCheckError;
                        return aa;
                    }
                }
            }
            else
            {//Modbus

                p = new CmdDebug("");
                p.cmdType = (short)CmdType.READ;
                p.cmdName = "MF_DO_SAFE_VALUE";

                //Safe value
                ushort offset = 1;
                ushort len = (ushort)(0);
                string val = string.Empty;

                // IDs containing XV skip the safe-value read. SA stays unchanged, and offset and
                // len keep their starting values 1 and 0 for the power-on lookup.
                if (io.module.ID.IndexOf("XV") < 0)
                {
                    if (!ModbusTool.GetModbusCmd(io, ref p, (short)-1, 1, ref offset, ref len))
                    {//No modbus cmd support, use default cmd
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // The fallback reads doCh coils with function 1 from 128 for the listed
                        // IDs or from 96 otherwise, e.g. '01 01 00 60 00 04'. The fourth reply
                        // byte becomes SA.
                        offset = 1;

                        if (io.module.ID == "Z2026" || io.module.ID == "2002" || io.module.ID == "7002" || io.module.ID.IndexOf("DL30") >= 0
                            || io.module.ID== "XV308" || io.module.ID=="XV310" || io.module.ID.IndexOf("CL203")>=0)
                            len = 128;
                        else
                            len = 96;

                        p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 {4:X2}", io.netAddress, offset, len / 256, len % 256, io.module.doCh);

                        byte[] buf = Protocol.ModbusStrToByte(p.cmd);
                        byte[] outBuf = new byte[1024];

                        aa = IOAPI.doModbusCmd(io, p, (short)buf.Length, buf, ref b, outBuf, ref s);
                        if (aa == 0)
                        {
                            SA = outBuf[3];
                            p.responseTime = s;
                            p.rec = Protocol.ModbusByteToStr(outBuf, b);
                            aa = 0;
                        }
                        else
                        {
                            p.responseTime = s;
                            p.rec = Protocol.ModbusByteToStr(outBuf, b);
                        }


                    }
                    else
                    {//Default modbus cmd available
                        byte[] buf = new byte[1];
                        short dLen = (short)io.module.doCh;
                        aa = ModFun.modReadCoils(io, ref p, offset, (ushort)len, dLen, 1, buf);
                        if (aa == 0)
                        {
                            SA = buf[0];

                            aa = 0;
                        }
                    }
                }

                //Power On value
                p = new CmdDebug("");
                p.cmdType = (short)CmdType.READ;
                p.cmdName = "MF_DO_POWER_ON";

                if (!ModbusTool.GetModbusCmd(io, ref p, (short)-1, 1, ref offset, ref len))
                {//No modbus cmd support, use default cmd
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    // The power-on fallback starts at 160 for Z2026 and for IDs containing DL30 or
                    // CL203, and at 192 otherwise. This read's status is the one returned.
                    offset = 1;

                    if (io.module.ID == "Z2026" || io.module.ID.IndexOf("DL30") >= 0 || io.module.ID.IndexOf("CL203")>=0)
                        len = 160;
                    else
                        len = 192;

                    p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 {4:X2}", io.netAddress, offset, len / 256, len % 256, io.module.doCh);

                    byte[] buf = Protocol.ModbusStrToByte(p.cmd);
                    byte[] outBuf = new byte[1024];

                    aa = IOAPI.doModbusCmd(io, p, (short)buf.Length, buf, ref b, outBuf, ref s);
                    if (aa == 0)
                    {
                        PO = outBuf[3];
                        p.responseTime = s;
                        p.rec = Protocol.ModbusByteToStr(outBuf, b);
                        aa = 0;
                    }
                    else
                    {
                        p.responseTime = s;
                        p.rec = Protocol.ModbusByteToStr(outBuf, b);
                    }


                }
                else
                {//Default modbus cmd available
                    byte[] buf = new byte[1];
                    short dLen = (short)io.module.doCh;
                    aa = ModFun.modReadCoils(io, ref p, offset, (ushort)len, dLen, 1, buf);
                    if (aa == 0)
                    {
                        PO = buf[0];
                        aa = 0;
                    }
                }

            }

            return aa;
        }


        /// <summary>
        /// Writes a low or high simple alarm limit for the module (chIndex -1) or one channel. The
        /// caller's CmdDebug is replaced at entry.
        /// </summary>
        public static short SetSimpleAI_AlarmLimit(CIO io,ref CmdDebug p, short chIndex, short rangeCode, short HiLo, float limit)
        {
            short aa = 0, b = 0, s = 0;
            short pPos = 0;
            string outBuf = string.Empty;

            p = new CmdDebug("");
            p.cmdType = 11;

            if (chIndex == -1)
                p.cmdName = "SIMPLE_AI_" + Var.HiLoStr[HiLo] + "ALARM_LIMIT";
            else
                p.cmdName = Var.CHStr(chIndex) + "SIMPLE_AI_" + Var.HiLoStr[HiLo] + "ALARM_LIMIT";

            // The DCON decimal count comes from the last GetSimpleAI_AlarmLimit read. A count
            // outside 1–4 returns DataError before anything is sent or stored.
            pPos = io.module.alarmWPoint;

            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    if(io.module.moduleType==(short) ModuleType.normalIO)
                    {
                        string sCmd = string.Empty;
                        string newCmd = string.Empty;
                        if (io.module.moduleType == (short) ModuleType.normalIO)
                        {
                            // The sign is printed explicitly and the magnitude padded for that
                            // count: pPos 2 and -3.5 give '-003.50'. For channel 1, low, address 1
                            // the command becomes '@01LO-003.50C1'.
                            switch (pPos)
                            {
                                case 1:
                                    if (limit >= 0)
                                        outBuf = string.Format("+{0:0000.0}", limit);
                                    else
                                        outBuf = string.Format("-{0:0000.0}", Math.Abs(limit));
                                    break;
                                case 2:
                                    if (limit >= 0)
                                        outBuf = string.Format("+{0:000.00}", limit);
                                    else
                                        outBuf = string.Format("-{0:000.00}", Math.Abs(limit));
                                    break;
                                case 3:
                                    if (limit >= 0)
                                        outBuf = string.Format("+{0:00.000}", limit);
                                    else
                                        outBuf = string.Format("-{0:00.000}", Math.Abs(limit));
                                    break;
                                case 4:
                                    if (limit >= 0)
                                        outBuf = string.Format("+{0:0.0000}", limit);
                                    else
                                        outBuf = string.Format("-{0:0.0000}", Math.Abs(limit));
                                    break;
                                default:
                                    return (short)ErrorCode.DataError;
                            }

                            if (chIndex == -1)
                            {
                                if (HiLo == (int)Var.enAlarm.LOW)
                                {
                                    sCmd = string.Format("@{0:X2}LO{1}", io.netAddress, outBuf);
                                }
                                else
                                {
                                    sCmd = string.Format("@{0:X2}HI{1}", io.netAddress, outBuf);
                                }
                            }
                            else
                            {
                                if (HiLo == (int)Var.enAlarm.LOW)
                                {
                                    // The channel is masked to 0–15 and written in decimal.
                                    sCmd = string.Format("@{0:X2}LO{1}C{2}", io.netAddress, outBuf, chIndex & 0x0F);
                                }
                                else
                                {
                                    sCmd = string.Format("@{0:X2}HI{1}C{2}", io.netAddress, outBuf, chIndex & 0x0F);
                                }
                            }


                        }
                        else
                        {
                        }



                        p.cmd = sCmd;

                        //Off line
                        if (io.slotLocate >= 0 || io.isOffline)
                        {
                            if (!io.module.remote8K)
                            {
                                int stopBits = -1;
                                string cmdStr = sCmd.Substring(3);
                                string offlineCmd = string.Empty;
                                // These are the keys GetSimpleAI_AlarmLimit reads back. The stored
                                // parameter is the command without '@' and the address.
                                if (chIndex == -1)
                                {
                                    if (HiLo == (int)Var.enAlarm.LOW)
                                        offlineCmd = "SET_LOW_ALARM_LIMIT";
                                    else
                                        offlineCmd = "SET_HIGH_ALARM_LIMIT";
                                }
                                else
                                {
                                    if (HiLo == (int)Var.enAlarm.LOW)
                                        offlineCmd = string.Format("CH{0}_LOW_ALARM_LIMIT", chIndex);
                                    else
                                        offlineCmd = string.Format("CH{0}_HIGH_ALARM_LIMIT", chIndex);
                                }
                                newCmd = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref stopBits, string.Format("{0:X2}", Convert.ToByte(sCmd[0])), offlineCmd, cmdStr);
                                if (stopBits < 0)
                                    aa = (short)ErrorCode.TimeOut;
                                else
                                    aa = 0;
                            }
                        }

                        if(!io.isOffline )
                        {
                            aa = IOAPI.doDCONCmd(io,p, ref b, sCmd, ref newCmd, ref s);
                        }

                        if (aa == 0)
                        {
                            p.responseTime = s;
                            p.rec = newCmd;
                            if (newCmd.Length == 0 || newCmd[0] != '!')
                            {
                                aa = (short)ErrorCode.ResultStrCheckError;
                                return aa;
                            }
                        }
                    }
                    break;
                case 1:
                case 2:
                case 3:
                    ushort offset = 0x00;
                    ushort len = 0x00;
                    string val = string.Empty;

                    // The lookup fills len first and offset second. The fallback registers match
                    // the Modbus read in GetSimpleAI_AlarmLimit: 0xE0/0xE1 module-wide, 0xE8 +
                    // channel for low and 0xE0 + channel for high.
                    if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref len, ref offset))
                    {
                        Document.TLog (io.module.ID, p.cmdName + " not supported");

                        if (chIndex == -1)
                        {
                            if (HiLo == (short)Var.enAlarm.LOW)
                                offset = 0xE0;
                            else
                                offset = 0xE1;
                        }
                        else
                        {
                            if (HiLo == (short)Var.enAlarm.LOW)
                                offset = (ushort)(chIndex + 0xE8);
                            else
                                offset = (ushort)(chIndex + 0xE0);
                        }
                    }

                    // The limit is truncated to a 16-bit integer, so 12.9 writes 12 and -3.5
                    // writes -3.
                    aa = ModFun.modWriteInt(io, ref p, offset, (short)limit);
                    break;
                default:
                    aa = (short)ErrorCode.CmdError;
                    break;
            }

            return aa;
        }

        public static short DisableAI_ChAlarm(CIO io,ref CmdDebug p, short chIndex)
        {
            short aa = 0, b = 0, s = 0;
            
            p.cmdType = 11;
            p.cmdName = Var.CHStr(chIndex) + "DISABLE_AI_ALARM";

            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        string sCmd = string.Empty;
                        string newCmd = string.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            sCmd = string.Format("@{0:X2}DAC{1}", io.netAddress, chIndex);
                        }

                        p.cmd = sCmd;

                        //Off line
                        if (io.slotLocate >= 0 || io.isOffline)
                        {
                            if (!io.module.remote8K)
                            {
                                int stopBits = -1;
                                string cmdStr = sCmd.Substring(3);

                                newCmd = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref stopBits, string.Format("{0:X2}", Convert.ToByte(sCmd[0])), "CH" + chIndex.ToString() + "_ALARM_MODE", cmdStr);
                                if (stopBits < 0)
                                    aa = (short)ErrorCode.TimeOut;
                                else
                                    aa = 0;
                            }
                        }

                        if (!io.isOffline )
                        {
                            aa = IOAPI.doDCONCmd(io,p, ref b, sCmd, ref newCmd, ref s);
                        }

                        if (aa == 0)
                        {
                            p.responseTime = s;
                            p.rec = newCmd;

                            if (newCmd.Length == 0 || newCmd[0] != '!')
                            {
                                aa = (short)ErrorCode.ResultStrCheckError;
                                return aa;
                            }
                        }
                    }
                    break;
                case 1:
                case 2:
                case 3:
                    // 320 is 0x140, the base GetMultiAI_ChAlarmSetting_HiLo falls back to for a
                    // channel's high-alarm enable coil.
                    ushort offset = (ushort)(320 + chIndex);
                    ushort len = 0x00;
                    string val = string.Empty;

                    if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref len, ref offset))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                    }

                    aa = ModFun.modWriteSingleCoil(io, ref p, (ushort)offset, false);
                    break;
                default:
                    aa = (short)ErrorCode.CmdError;
                    break;
            }

            return aa;
        }

        public static short EnableAI_ChAlarmMode(CIO io, ref CmdDebug p, short chIndex, string alarmType)
        {
            short aa = 0, b = 0, s = 0;
            p = new CmdDebug("");
            p.cmdType = 11;
            p.cmdName = Var.CHStr(chIndex) + "ENABLE_AI_ALARM_MODE";

            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        string sCmd = string.Empty;
                        string newCmd = string.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            sCmd = string.Format("@{0:X2}EA{1}C{2}", io.netAddress, alarmType, chIndex);
                        }

                        p.cmd = sCmd;

                        //Off line
                        if (io.slotLocate >= 0 || io.isOffline)
                        {
                            if (!io.module.remote8K)
                            {
                                int stopBits = -1;
                                string cmdStr = sCmd.Substring(3);
                                newCmd = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref stopBits, string.Format("{0:X2}", Convert.ToByte(sCmd[0])), "CH" + chIndex.ToString() + "_ALARM_MODE", cmdStr);
                                if (stopBits < 0)
                                    aa = (short)ErrorCode.TimeOut;
                                else
                                    aa = 0;
                            }
                        }

                        if (!io.isOffline )
                        {
                            aa = IOAPI.doDCONCmd(io,p, ref b, sCmd, ref newCmd, ref s);
                        }


                        if (aa == 0)
                        {
                            p.responseTime = s;
                            p.rec = newCmd;

                            if (newCmd.Length == 0 || newCmd[0] != '!')
                            {
                                aa = (short)ErrorCode.ResultStrCheckError;
                                return aa;
                            }
                        }
                    }
                    break;
                case 1:
                case 2:
                case 3:

                    ushort offset = (ushort)(320 + chIndex);
                    ushort len = 0x00;
                    string val = string.Empty;

                    p = new CmdDebug("");
                    p.cmdType = 11;
                    p.cmdName = Var.CHStr(chIndex) + "ENABLE_AI_ALARM";
                    if (!ModbusTool.GetModbusCmd(io, ref p, (short)chIndex, 1, ref len, ref offset))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        offset = (ushort)(320 + chIndex);
                    }

                    aa = ModFun.modWriteSingleCoil(io, ref p, (ushort)offset, true);

                    p = new CmdDebug("");
                    p.cmdType = 11;
                    p.cmdName = Var.CHStr(chIndex) + "AI_ALARM_MODE";
                    if (!ModbusTool.GetModbusCmd(io, ref p, (short)chIndex, 1, ref len, ref offset))
                    {
                        Document.TLog (io.module.ID, p.cmdName + " not supported");
                        // 336 is 0x150, the high-alarm mode base that
                        // GetMultiAI_ChAlarmSetting_HiLo reads and adds 1 to. So 'L' (coil ON)
                        // reads back as mode 2 and any other type (coil OFF) as mode 1.
                        offset = (ushort)(336 + chIndex);
                    }

                    if (alarmType == "L")
                        aa = ModFun.modWriteSingleCoil(io, ref p, (ushort)offset, true);
                    else
                        aa = ModFun.modWriteSingleCoil(io, ref p, (ushort)offset, false);

                    break;
            }

            return aa;
        }

        public static short EnableSimpleAI_Alarm(CIO io,ref CmdDebug p, string alarmType)
        {
            short aa = 0, b = 0, s = 0;
            p.cmdType = 11;

            p.cmdName = "ENABLE_AI_ALARM_MODE";

            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        string sCmd = string.Empty;
                        string newCmd = string.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            sCmd = string.Format("@{0:X2}EA{1}", io.netAddress, alarmType);
                        }
                        else
                        {
                        }

                        p.cmd = sCmd;

                        //Off line
                        if (io.slotLocate >= 0 || io.isOffline)
                        {
                            if (!io.module.remote8K)
                            {
                                int stopBits = -1;
                                string cmdStr = sCmd.Substring(3);
                                newCmd = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref stopBits, string.Format("{0:X2}", Convert.ToByte(sCmd[0])), "SET_ALARM_STATUS", cmdStr);
                                if (stopBits < 0)
                                    aa = (short)ErrorCode.TimeOut;
                                else
                                    aa = 0;
                            }
                        }
                        if (!io.isOffline)
                        {
                            aa = IOAPI.doDCONCmd(io,
p, ref b, sCmd, ref newCmd, ref s);
                        }


                        if (aa == 0)
                        {
                            p.responseTime = s;
                            p.rec = newCmd;

                            if (newCmd.Length == 0 || newCmd[0] != '!')
                            {
                                aa = (short)ErrorCode.ResultStrCheckError;
                                return aa;
                            }
                        }

                        return aa;
                    }
                    break;
                case 1:
                case 2:
                case 3:
                    ushort offset = 15;
                    ushort len = 261;

                    if (!ModbusTool.GetModbusCmd(io, ref p, (short)-1, 1, ref offset, ref len))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // The fallback sends this as a raw frame with offset 15 in the function
                        // position, e.g. '01 0F 01 05 00 02 01 03' for address 1 and type 'L'.
                        if (alarmType == "L")
                            p.cmd = string.Format("{0:X2} {1:X2} 01 05 00 02 01 03", io.netAddress, offset);
                        else
                            p.cmd = string.Format("{0:X2} {1:X2} 01 05 00 02 01 01", io.netAddress, offset);

                        byte[] buf = Protocol.ModbusStrToByte(p.cmd);
                        byte[] outBuf = new byte[1024];

                        aa = IOAPI.doModbusCmd(io, p, (short)buf.Length, buf, ref b, outBuf, ref s);
                        if (aa == 0)
                        {
                            p.responseTime = s;
                            p.rec = Protocol.ModbusByteToStr(outBuf, b);
                            aa = 0;
                        }
                        else
                        {
                            p.responseTime = s;
                            p.rec = Protocol.ModbusByteToStr(outBuf, b);
                        }
                    }
                    else
                    {
                        byte[] buf = new byte[1];
                        if (alarmType == "L")
                            buf[0] = 0x03;
                        else
                            buf[0] = 0x01;

                        // With a mapping, the start address comes from len and two coils are
                        // written from the one data byte.
                        aa = ModFun.modWriteCoils(io, ref p, len, 2, 1, buf);
                        if (aa == 0)
                        {
                            aa = 0;
                        }
                    }
                    break;
                default:
                    aa = (short)ErrorCode.CmdError;
                    break;
            }

            return aa;
        }
    }
}
