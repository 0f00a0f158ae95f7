/*
 * Builds alarm and buzzer settings for analog input modules as either a DCON ASCII command or a
 * Modbus frame, picking the form from io.useProtocol; any other protocol yields CmdError. Each
 * method labels the shared CmdDebug record p with a command type and name, fills p.cmd, p.rec and
 * p.responseTime as it goes, and returns a short ErrorCode value. On DCON, modules that sit in a
 * slot or are offline, and are not remote8K, are handled in a separate branch; the two alarm
 * methods store their setting through OffLineIO.SetCmd there. A live device is always asked
 * through IOAPI.doDCONCmd unless io.isOffline, and its answer must start with RSP_COMMAND. On
 * Modbus, some paths first ask ModbusTool.GetModbusCmd for a function code and address, and when
 * it declines they send a hand-built frame to fixed per-module addresses without inspecting the
 * reply.
 */
using System;

namespace LANNOTRA
{
	/// <summary>
	/// This static class provide ai commands.
	/// </summary>
    public static partial class AIProtocol
    {
		/// <summary>
		/// Disable high, low or all alarm of an analog input (including temperature) module.
		/// </summary>
		/// <param name="io">The IO object.</param>
		/// <param name="p">The CmdDebug object.</param>
		/// <param name="hilo">Set to 0 to disable low alarm; 1 to disable high alarm; -1 to disable both alarm.</param>
		/// <param name="chIndex">Set to -1 to all channels; otherwise the channel.</param>
		/// <returns></returns>
        public static short DisableAI_Alarm(CIO io,ref CmdDebug p,short hilo,short chIndex)
        {
            // i receives the number of reply characters or bytes from the IOAPI calls and elapse
            // the response time; both are passed by ref and copied into p on success.
            short i = 0;
            short elapse = 0;
            short err = 0;
            // A request for both alarms on one channel is split into two recursive calls, low (0)
            // then high (1). The high call runs only when the low one returns NoError, so the
            // first failing code is the one returned. Each call rewrites p, so afterwards p
            // describes the last call made.
            if (hilo == -1 && chIndex != -1)
            {
                // both alarms of one channel: the low one, then the high one
                err = DisableAI_Alarm(io, ref p, 0, chIndex);
                return err == (short)ErrorCode.NoError ? DisableAI_Alarm(io, ref p, 1, chIndex) : err;
            }
            // For hilo 1 on channel 3 the name is CHStr(3) + HiLoStr[1] + "DISABLE_AI_ALARM".
            // HiLoStr is indexed directly with hilo, so outside the -1 branch hilo must be 0 or 1.
            // This name is what the "not supported" log line reports.
            p.cmdType = (short)CmdType.SET;
            if (hilo == -1)
            {
                // disable both
                if (chIndex != -1)
                {
                    p.cmdName = Var.CHStr(chIndex) + "DISABLE_AI_ALARM";
                }
                else
                {
                    p.cmdName = "DISABLE_AI_ALARM";
                }
            }
            else
            {
                // disable high or low
                if (chIndex != -1)
                {
                    p.cmdName = Var.CHStr(chIndex) + Var.HiLoStr[hilo] + "DISABLE_AI_ALARM";
                }
                else
                {
                    p.cmdName = Var.HiLoStr[hilo] + "DISABLE_AI_ALARM";
                }
            }
            // Invalid is handled exactly like DCON; all three Modbus variants share one branch.
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    // Only normalIO modules get a DCON command. For any other module type this
                    // case sends nothing and returns err still at 0.
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        string Cmd = string.Empty;
                        string receBuf = string.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // chIndex -1 gives "@AADA" whatever hilo is. Otherwise DL (low) or DH
                            // (high) is followed by C and one hex digit of the channel. Example:
                            // address 0x1F, channel 10, low gives "@1FDLCA".
                            if (chIndex == -1) // all alarm
                            {
                                Cmd = string.Format("@{0:X2}DA", io.netAddress);
                            }
                            else 
                            {
                                if (hilo == 0)
                                {
                                    // low alarm 
                                    Cmd = string.Format("@{0:X2}DLC{1:X1}", io.netAddress, chIndex);
                                }
                                else
                                {
                                    // high alarm
                                    Cmd = string.Format("@{0:X2}DHC{1:X1}", io.netAddress, chIndex);
                                }
                            }
                        }
                        p.cmd = Cmd;
                        // Slot or offline path. Substring(3) drops "@" and the two address digits,
                        // so "@1FDLCA" passes "DLCA" as the value, and the lead character is
                        // passed as its two-digit hex code. The setting name is SET_ALARM_STATUS
                        // for all channels, otherwise CH{n}_LOW_ALARM or CH{n}_HIGH_ALARM with n
                        // in decimal. A negative offset after SetCmd is reported as TimeOut.
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int offset = -1;
                            string offsetStr = string.Empty;
                            string value = Cmd.Substring(3);
                            if (chIndex == -1)
                                receBuf = OffLineIO.SetCmd(io , io.netAddress, io.slotLocate, ref offset, string.Format("{0:X2}", (byte)(Cmd[0])), "SET_ALARM_STATUS", value);
                            else
                            {
                                if (hilo == 0)
                                {
                                    // low alarm offset
                                    offsetStr = string.Format("CH{0}_LOW_ALARM",chIndex);
                                }
                                else
                                {
                                    // high alarm offset
                                    offsetStr = string.Format("CH{0}_HIGH_ALARM",chIndex);
                                }
                                receBuf = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref offset, string.Format("{0:X2}", (byte)(Cmd[0])), offsetStr, value);
                            }
                            if (offset < 0)
                                err = (short)ErrorCode.TimeOut;
                            else
                                err = (short)ErrorCode.NoError;
                        }
                        // For a module that is online, the live exchange overwrites both err and
                        // receBuf from the offline step. The offline result is returned only when
                        // io.isOffline is set.
                        if (!(io.isOffline))
                        {
                            err=IOAPI.doDCONCmd(io , p, ref i, p.cmd, ref receBuf, ref elapse);
                        }
                        // p.responseTime and p.rec are filled before the first-character check, so
                        // a rejected reply is still visible to the caller in p.
                        if (err == (short)ErrorCode.NoError)
                        {
                            p.responseTime = elapse;
                            p.rec = receBuf;
                            if (receBuf[0] != (char)RspChar.RSP_COMMAND)
                            {
                                err = (short)ErrorCode.ResultStrCheckError;
                            }
                        }
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    
                    // MODBUS DISABLE_AI_ALARM command                     
                    ushort FunCode = 0x05;
                    ushort Offset = 0;
                    
                    string tmp = string.Empty;
                    if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref FunCode, ref Offset))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // On these three module IDs the alarm coils are per channel. A chIndex of
                        // -1 is therefore expanded into one recursive call per AI channel from 0
                        // to aiCh-1, with the same hilo. The loop continues only while err equals
                        // NoError. With hilo -1, each call takes the split at the top, so each
                        // channel gets low then high. The break skips the single frame below.
                        if (chIndex == -1 && (io.module.ID == "7005" || io.module.ID == "Z2026" || io.module.ID == "ZT-2026"))
                        {
                            // all channels: their coils are per channel, so one channel at a time
                            for (short ch = 0; ch < io.module.aiCh && err == (short)ErrorCode.NoError; ch++)
                                err = DisableAI_Alarm(io, ref p, hilo, ch);
                            break;
                        }
                        // The fallback coil address is a per-module base plus the channel.
                        // Example: 7005, channel 2, low gives 0x0148 + 2 = 0x014A. Modules not
                        // listed use the single address 0x0105 for any channel and either alarm.
                        if (io.module.ID == "7005")
                        {
                            if (hilo == 0)
                                Offset = (ushort)(0x0148 + chIndex); // low alarm
                            else
                                Offset = (ushort)(0x0140 + chIndex); // high alarm
                        }
                        else if (io.module.ID == "Z2026" || io.module.ID == "ZT-2026")
                        {
                            if (hilo == 0)
                                Offset = (ushort)(0x0260 + chIndex); // low alarm
                            else
                                Offset = (ushort)(0x0240 + chIndex); // high alarm
                        }
                        else
                        {
                            Offset = 0x0105;
                        }
                        // Frame text: address, function code, address high byte (Offset/256), low
                        // byte (Offset%256), then value 00 00, which for a function 5 coil write
                        // means OFF. Example: address 1 and 0x014A give "01 05 01 4A 00 00".
                        // ModbusStrToByte turns this hex text into the bytes sent.
                        p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 00", io.netAddress, FunCode, Offset / 256, Offset % 256);
                        byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                        // rec is a 1024-byte receive buffer. i comes back as the count received,
                        // and ModbusByteToStr(rec, i) renders that many bytes for p.rec.
                        byte[] rec = new byte[1024];
                        err = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref i, rec, ref elapse);
                        // The reply bytes are not inspected. Only err from doModbusCmd decides the
                        // result, and p.rec and p.responseTime are recorded on both outcomes.
                        if (err == (short)ErrorCode.NoError) // success
                        {
                            p.responseTime = elapse;
                            p.rec = Protocol.ModbusByteToStr(rec, i);
                            err = (short)ErrorCode.NoError; // no check
                        }
                        else
                        {
                            p.responseTime = elapse;
                            p.rec = Protocol.ModbusByteToStr(rec, i);
                        }
                    }
                    else
                    {
                        // disable
                        err = ModFun.modWriteSingleCoil(io, ref p, Offset, false);
                        // Writing false clears the coil at the address GetModbusCmd resolved, and
                        // the code from modWriteSingleCoil is returned unchanged.
                        if (err == (short)ErrorCode.NoError)
                        {
                            err = (short)ErrorCode.NoError;
                        }
                    }
                    break;
                // Any other protocol returns CmdError without contacting the device, but p keeps
                // the type and name set above.
                default:
                    err = (short)ErrorCode.CmdError;
                    break;
            }
            return err;

        }

		/// <summary>
		/// Set the limit of multiple AI channels.
		/// </summary>
		/// <param name="io">The IO object.</param>
		/// <param name="p">The CmdDebug object.</param>
		/// <param name="HiLo">Sets to 0 to low alarm;otherwise high alarm.</param>
		/// <param name="limit">The limit.</param>
		/// <param name="AIChIndex">The AI channel.</param>
		/// <param name="ModeStr">alarm mode string.</param>
		/// <param name="DOChIndex">The DO channel.</param>
		/// <param name="typeCode">The type code.</param>
		/// <returns></returns>
        public static short SetMultiAI_ChAlarmSetting_HiLo(CIO io, ref CmdDebug p, short HiLo , float limit , short AIChIndex ,string ModeStr , short DOChIndex,short typeCode)
        {
            // i and elapse play the same roles as in DisableAI_Alarm: reply length and response
            // time from the IOAPI calls.
            short i = 0;
            short elapse = 0;
            short err = 0;
            p.cmdType = (short)CmdType.SET;
            // Example: channel 2, HiLo 0 gives "CH2_MULTI_AI_" + HiLoStr[0] + "ALARM_CONFIG". HiLo
            // indexes HiLoStr directly, so it must be a valid index even though the rest of the
            // method treats any nonzero HiLo as high.
            p.cmdName = "CH" + AIChIndex.ToString() + "_MULTI_AI_" + Var.HiLoStr[HiLo] + "ALARM_CONFIG";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        string Cmd = string.Empty;
                        string receBuf = string.Empty;
                        string tmp = string.Empty;
                        string offsetStr = string.Empty;
                        string value = string.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // On these three module IDs the digit layout of the limit depends on
                            // typeCode. Only codes 7, 8, 13, 26, then 9, 10, then 11, 12 produce a
                            // command; any other code leaves Cmd empty.
                            if (io.module.ID == "87026P" || io.module.ID == "Z2026" || io.module.ID == "ZT-2026")
                            {
                                if (HiLo == 0)
                                {
                                    switch (typeCode)
                                    {
                                        case 7:
                                        case 8:
                                        case 13:
                                        case 26:
                                            // Nonnegative limits get an explicit "+"; negative
                                            // ones get "-" from the format itself. Example: 1.5
                                            // gives "+01.500" and -1.5 gives "-01.500". A custom
                                            // format pads the integer part but never cuts it, so
                                            // 123.4 gives "+123.400".
                                            if (limit >= 0.0f)
                                                tmp = string.Format("+{0:00.000}", limit);
                                            else
                                                tmp = string.Format("{0:00.000}", limit);
                                            // Layout is @, address, LO, limit, C, channel digit,
                                            // mode string, O, DO channel digit. Example: address
                                            // 2, channel 3, limit 1.5, ModeStr "M", DO 1 gives
                                            // "@02LO+01.500C3MO1".
                                            Cmd = string.Format("@{0:X2}LO{1}C{2:X1}{3}O{4:X1}", io.netAddress, tmp, AIChIndex, ModeStr, DOChIndex);
                                            break;
                                        case 9:
                                        case 10:
                                            // Four decimal places with one integer digit: 0.25
                                            // gives "+0.2500".
                                            if (limit >= 0.0f)
                                                tmp = string.Format("+{0:0.0000}", limit);
                                            else
                                                tmp = string.Format("{0:0.0000}", limit);
                                            Cmd = string.Format("@{0:X2}LO{1}C{2:X1}{3}O{4:X1}", io.netAddress, tmp, AIChIndex, ModeStr, DOChIndex);
                                            break;
                                        case 11:
                                        case 12:
                                            // Three integer digits and two decimal places: 12.3
                                            // gives "+012.30".
                                            if (limit >= 0.0f)
                                                tmp = string.Format("+{0:000.00}", limit);
                                            else
                                                tmp = string.Format("{0:000.00}", limit);
                                            Cmd = string.Format("@{0:X2}LO{1}C{2:X1}{3}O{4:X1}", io.netAddress, tmp, AIChIndex, ModeStr, DOChIndex );
                                            break;
                                    }
                                   

                                }
                                else
                                {
                                    // Same three type-code groups and formats as the low branch,
                                    // but with HI in place of LO.
                                    switch (typeCode)
                                    {
                                        case 7:
                                        case 8:
                                        case 13:
                                        case 26:
                                            if (limit >= 0.0f)
                                                tmp = string.Format("+{0:00.000}", limit);
                                            else
                                                tmp = string.Format("{0:00.000}", limit);
                                            Cmd = string.Format("@{0:X2}HI{1}C{2:X1}{3}O{4:X1}", io.netAddress, tmp, AIChIndex, ModeStr, DOChIndex);
                                            break;
                                        case 9:
                                        case 10:
                                            if (limit >= 0.0f)
                                                tmp = string.Format("+{0:0.0000}", limit);
                                            else
                                                tmp = string.Format("{0:0.0000}", limit);
                                            Cmd = string.Format("@{0:X2}HI{1}C{2:X1}{3}O{4:X1}", io.netAddress, tmp, AIChIndex, ModeStr, DOChIndex);
                                            break;
                                        case 11:
                                        case 12:
                                            if (limit >= 0.0f)
                                                tmp = string.Format("+{0:000.00}", limit);
                                            else
                                                tmp = string.Format("{0:000.00}", limit);
                                            Cmd = string.Format("@{0:X2}HI{1}C{2:X1}{3}O{4:X1}", io.netAddress, tmp, AIChIndex, ModeStr, DOChIndex);
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                // Other modules ignore typeCode and always use three integer
                                // digits and two decimals. Example: -5 gives "-005.00".
                                if (limit >= 0.0f)
                                    tmp = string.Format("+{0:000.00}", limit);
                                else
                                    tmp = string.Format("{0:000.00}", limit);
                                // Here any nonzero HiLo selects HI, so only 0 means the low alarm.
                                if (HiLo != 0)
                                {
                                    Cmd = string.Format("@{0:X2}HI{1}C{2:X1}{3}O{4:X1}", io.netAddress, tmp, AIChIndex, ModeStr, DOChIndex);
                                }
                                else
                                {
                                    Cmd = string.Format("@{0:X2}LO{1}C{2:X1}{3}O{4:X1}", io.netAddress, tmp, AIChIndex, ModeStr, DOChIndex);
                                }
                            }
                        }
                        p.cmd = Cmd;
                        // Slot or offline path. The value is Cmd without "@" and the address, for
                        // example "LO+01.500C3MO1". It is stored under CH{n}_LOW_ALARM or
                        // CH{n}_HIGH_ALARM, and a negative offset is reported as TimeOut.
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int offset = -1;
                            offsetStr = string.Empty;
                            value = Cmd.Substring(3);
                            if (HiLo == 0)

                            {
                                offsetStr = string.Format("CH{0}_LOW_ALARM", AIChIndex);
                        
                            }
                            else
                            {
                                offsetStr = string.Format("CH{0}_HIGH_ALARM", AIChIndex);
                            }
                            receBuf = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref offset, string.Format("{0:X2}", (byte)(Cmd[0])), offsetStr, value);
                            if (offset < 0)
                                err = (short)ErrorCode.TimeOut;
                            else
                                err = (short)ErrorCode.NoError;
                        }
                        // For a module that is online, the live result replaces both the offline
                        // err and receBuf.
                        if (!(io.isOffline))
                        {
                           err= IOAPI.doDCONCmd(io, p, ref i, p.cmd, ref receBuf, ref elapse);
                        }
                        // As in the other DCON paths, the reply is kept in p first and accepted
                        // only if it starts with RSP_COMMAND.
                        if (err == (short)ErrorCode.NoError)
                        {
                             p.responseTime = elapse;
                             p.rec = receBuf;
                             if (receBuf[0] != (char)RspChar.RSP_COMMAND)
                             {
                                 err = (short)ErrorCode.ResultStrCheckError;
                             }
                        }
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    // MODBUS ENABLE_MULTI_AI_HI/LO_ALARM command                     
                    ushort FunCode = 0x05;
                    ushort Offset = 0;
                    p = new CmdDebug("");
                    p.cmdType = (short)CmdType.SET;
                    p.cmdName = "CH" + AIChIndex.ToString() + "_ENABLE_MULTI_AI_" + Var.HiLoStr[HiLo] + "ALARM";
                    string cmdStr = string.Empty;
                    // Every step asks GetModbusCmd with channel -1. FunCode and Offset are shared
                    // across the steps, so the values left by one step go into the next lookup.
                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref FunCode, ref Offset))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // Fallback enable frames write ON (FF 00). On 7005 the high byte is 01 and
                        // the low byte is 0x48+ch (low) or 0x40+ch (high); on Z2026/ZT-2026 they
                        // are 02 and 0x60+ch or 0x40+ch. Example: 7005, address 1, channel 2, low
                        // gives "01 05 01 4A FF 00". Other modules write a fixed 01 05 for any
                        // channel.
                        if (io.module.ID == "7005")
                        {
                            if (HiLo == 0)
                                p.cmd = string.Format("{0:X2} {1:X2} 01 {2:X2} FF 00", io.netAddress, FunCode, (0x48 + (byte)AIChIndex));
                            else
                                p.cmd = string.Format("{0:X2} {1:X2} 01 {2:X2} FF 00", io.netAddress, FunCode, (0x40 + (byte)AIChIndex));
                        }
                        else if (io.module.ID == "Z2026" || io.module.ID == "ZT-2026")
                        {
                            if (HiLo == 0)
                                p.cmd = string.Format("{0:X2} {1:X2} 02 {2:X2} FF 00", io.netAddress, FunCode, (0x60 + (byte)AIChIndex));
                            else
                                p.cmd = string.Format("{0:X2} {1:X2} 02 {2:X2} FF 00", io.netAddress, FunCode, (0x40 + (byte)AIChIndex));
                        }
                        else
                        {
                            p.cmd = string.Format("{0:X2} {1:X2} 01 05 FF 00", io.netAddress, FunCode);
                        }
                        byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] rec = new byte[1024];
                        err = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref i, rec, ref elapse);
                        if (err == (short)ErrorCode.NoError) // success
                        {
                            p.responseTime = elapse;
                            p.rec = Protocol.ModbusByteToStr(rec, i);
                            err = (short)ErrorCode.NoError; // no check
                        }
                        else
                        {
                            p.responseTime = elapse;
                            p.rec = Protocol.ModbusByteToStr(rec, i);
                        }

                    }
                    else
                    {
                        // enable
                        byte[] buf = new byte[1];
                        // Writing true sets the coil resolved by GetModbusCmd, enabling the alarm
                        // for this channel.
                        err = ModFun.modWriteSingleCoil(io, ref p, Offset, true);
                        if (err == (short)ErrorCode.NoError)
                        {
                            err = (short)ErrorCode.NoError;
                        }
                    }

                    // config
                    p = new CmdDebug("");
                    p.cmdType = (short)CmdType.SET;
                    p.cmdName = "CH" + AIChIndex.ToString() + "_MULTI_AI_" + Var.HiLoStr[HiLo] + "ALARM_MODE";
                    // Mode step. ModeStr "M" clears the mode coil (00 00); any other string sets
                    // it (FF 00).
                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref FunCode, ref Offset))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // Only this branch resets FunCode to 5. The branch for other modules sends
                        // whatever FunCode the previous step left. The channel is added to the low
                        // address byte: Z2026, high, channel 1, not "M", address 1 gives 0x80 + 1
                        // and "01 05 02 81 FF 00".
                        if (io.module.ID == "Z2026" || io.module.ID == "ZT-2026")
                        {
                            FunCode = 0x05;
                            if (HiLo == 0)
                            {
                                Offset = 0x02A0; // LOW
                                if (ModeStr == "M")
                                {
                                    p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 00", io.netAddress, FunCode, Offset / 256, (Offset % 256) + (byte)AIChIndex);
                                }
                                else // da
                                {
                                    p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} FF 00", io.netAddress, FunCode, Offset / 256, (Offset % 256) + (byte)AIChIndex);
                                }
                            }
                            else // HIGH
                            {
                                Offset = 0x0280;
                                if (ModeStr == "M")
                                {
                                    p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 00", io.netAddress, FunCode, Offset / 256, (Offset % 256 + (byte)AIChIndex));
                                }
                                else
                                {
                                    p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} FF 00", io.netAddress, FunCode, Offset / 256, (Offset % 256 + (byte)AIChIndex));
                                }
                            }
                        }
                        else
                        {
                            // Other modules use a low base of 0x0158 and a high base of 0x0150.
                            // Example: low, channel 3, "M" gives low byte 0x58 + 3 = 0x5B and
                            // value 00 00.
                            if (HiLo == 0)
                            {
                                Offset = 0x0158; // LOW
                                if (ModeStr == "M")
                                {
                                    p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 00", io.netAddress, FunCode, Offset / 256, (Offset % 256 + (byte)AIChIndex));
                                }
                                else // da
                                {
                                    p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} FF 00", io.netAddress, FunCode, Offset / 256, (Offset % 256 + (byte)AIChIndex));
                                }
                            }
                            else // HIGH
                            {
                                Offset = 0x0150;
                                if (ModeStr == "M")
                                {
                                    p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 00", io.netAddress, FunCode, Offset / 256, (Offset % 256 + (byte)AIChIndex));
                                }
                                else
                                {
                                    p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} FF 00", io.netAddress, FunCode, Offset / 256, (Offset % 256 + (byte)AIChIndex));
                                }
                            }
                        }
                        byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] rec = new byte[1024];
                        err = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref i, rec, ref elapse);
                        if (err == (short)ErrorCode.NoError) // success
                        {
                            p.responseTime = elapse;
                            p.rec = Protocol.ModbusByteToStr(rec, i);
                            err = (short)ErrorCode.NoError; // no check
                        }
                        else
                        {
                            p.responseTime = elapse;
                            p.rec = Protocol.ModbusByteToStr(rec, i);
                        }
                    }
                    else
                    {
                        // set alarm mode (latch or inlatch)
                        byte[] buf = new byte[1];
                        // Same mapping as the fallback frames: "M" writes false and anything else
                        // writes true, at the address GetModbusCmd resolved.
                        if (ModeStr == "M")
                        {
                            err = ModFun.modWriteSingleCoil(io, ref p, Offset, false);
                        }
                        else
                        {
                            err = ModFun.modWriteSingleCoil(io, ref p, Offset, true);
                        }
                        if (err == (short)ErrorCode.NoError)
                        {
                            err = (short)ErrorCode.NoError;
                        }
                    }
                    p = new CmdDebug("");
                    p.cmdType = (short)CmdType.SET;
                    p.cmdName = "CH" + AIChIndex.ToString() + "_MULTI_AI_" + Var.HiLoStr[HiLo] + "ALARM_LIMIT";
                    // Limit step. Unlike DCON, only the integer part of the limit reaches the
                    // device.
                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref FunCode, ref Offset))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // Function 6 writes one register. (ushort)(short)limit drops the fraction
                        // toward zero and stores negatives as two's complement. Example: 12.9
                        // gives 12, sent as "00 0C"; -5.7 gives -5, which is 0xFFFB, sent as "FF
                        // FB".
                        FunCode = 0x06;
                        // set limit
                        if (io.module.ID == "Z2026" || io.module.ID == "ZT-2026")
                        {
                            // Z2026/ZT-2026 use a low base of 0x0260 and a high base of 0x0240;
                            // other modules use 0x00E8 and 0x00E0. The channel is added to the low
                            // address byte. Example: another module, high, channel 1, limit 100,
                            // address 1 gives "01 06 00 E1 00 64".
                            if (HiLo == 0)
                            {
                                Offset = 0x0260 ; //LOW
                                p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, FunCode, 
                                    Offset / 256, (Offset % 256) + (byte)AIChIndex ,(ushort)(short)limit / 256 , (ushort)(short)limit % 256);
                            }
                            else // HIGH
                            {
                                Offset = 0x0240;
                                p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, FunCode,
                                    Offset / 256, (Offset % 256) + (byte)AIChIndex, (ushort)(short)limit / 256 , (ushort)(short)limit % 256);                            
                            }
                        }
                        else
                        {
                            if (HiLo == 0)
                            {
                                Offset = 0x00E8; //LOW
                                p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, FunCode,
                                    Offset / 256, (Offset % 256) + (byte)AIChIndex, (ushort)(short)limit / 256 , (ushort)(short)limit % 256);
                            }
                            else // HIGH
                            {
                                Offset = 0x00E0;
                                p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, FunCode,
                                    Offset / 256, (Offset % 256) + (byte)AIChIndex, (ushort)(short)limit / 256 , (ushort)(short)limit % 256);
                            }
                        }
                        byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] rec = new byte[1024];
                        err = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref i, rec, ref elapse);
                        if (err == (short)ErrorCode.NoError) // success
                        {
                            p.responseTime = elapse;
                            p.rec = Protocol.ModbusByteToStr(rec, i);
                            err = (short)ErrorCode.NoError; // no check
                        }
                        else
                        {
                            p.responseTime = elapse;
                            p.rec = Protocol.ModbusByteToStr(rec, i);
                        }
                    }
                    else
                    {
                        // set value
                        err = ModFun.modWriteInt(io, ref p, Offset, (short)limit);
                        // (short)limit truncates here just as in the fallback frame, and
                        // modWriteInt's result is returned unchanged.
                        if (err == (short)ErrorCode.NoError)
                        {
                            err = (short)ErrorCode.NoError;
                        }
                    }
                    p = new CmdDebug("");
                    p.cmdType = (short)CmdType.SET;
                    p.cmdName = "CH" + AIChIndex.ToString() + "_MULTI_AI_" + Var.HiLoStr[HiLo] + "ALARM_DOCH";
                    // DO-channel step. Its result is the one the method returns.
                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref FunCode, ref Offset))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // This fallback is the same for all modules: low base 0x0148 and high base
                        // 0x0140, plus the channel, with register value high byte 00 and low byte
                        // DOChIndex. Example: channel 0, high, DO 2, address 1 gives "01 06 01 40
                        // 00 02".
                        FunCode = 0x06;
                        // set alarm output
                        if (HiLo == 0)
                        {
                            Offset = 0x0148; //LOW
                            p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 {4:X2}", io.netAddress, FunCode,
                                Offset / 256, (Offset % 256) + (byte)AIChIndex , (byte)DOChIndex);
                        }
                        else // HIGH
                        {
                            Offset = 0x0140;
                            p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 {4:X2}", io.netAddress, FunCode,
                                Offset / 256, (Offset % 256 ) + (byte)AIChIndex, (byte)DOChIndex);

                        }
                        byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] rec = new byte[1024];
                        err = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref i, rec, ref elapse);
                        if (err == (short)ErrorCode.NoError) // success
                        {
                            p.responseTime = elapse;
                            p.rec = Protocol.ModbusByteToStr(rec, i);
                            err = (short)ErrorCode.NoError; // no check
                        }
                        else
                        {
                            p.responseTime = elapse;
                            p.rec = Protocol.ModbusByteToStr(rec, i);
                        }
                    }
                    else
                    {
                        // set value
                        err = ModFun.modWriteInt(io, ref p, Offset, (short)DOChIndex);
                        // The DO channel index is written as a full register value through
                        // modWriteInt.
                        if (err == (short)ErrorCode.NoError)
                        {
                            err = (short)ErrorCode.NoError;
                        }
                    }
                    break;
                // Any other protocol returns CmdError, and no step above runs.
                default:
                    err = (short)ErrorCode.CmdError;
                    break;
            }
            return err;
        }
        /// <summary>
        /// Set the buzzer output time of DL30X.
        /// </summary>
        /// <param name="io">The io.</param>
        /// <param name="p">The CmdDebug .</param>
        /// <param name="Interval">the buzzer output time.</param>
        /// <returns></returns>
		public static short SetDL30xBuzzer(CIO io, ref CmdDebug p, short Interval)
        {
            short i = 0;
            short elapse = 0;
            short err = 0;
            // The setter and getter share the name DL30X_BUZZER; cmdType alone tells them apart in
            // p.
            p.cmdType = (short)CmdType.SET;
            p.cmdName = "DL30X_BUZZER";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        string Cmd = string.Empty;
                        string receBuf = string.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // Interval is sent as hex with at least two digits: 10 gives
                            // "@01BA0A". X2 is only a minimum width, so values above 0xFF print
                            // more digits.
                            Cmd = string.Format("@{0:X2}BA{1:X2}", io.netAddress, Interval);
                        }

                        p.cmd = Cmd;
                        // Unlike the alarm methods, nothing is stored through OffLineIO here. err
                        // is just set to NoError, and for a module that is online it is replaced
                        // by the live result.
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            err = (short)ErrorCode.NoError;
                        }
                        if (!(io.isOffline))
                        {
                            err= IOAPI.doDCONCmd(io, p, ref i, p.cmd, ref receBuf, ref elapse);
                        }
                        if (err == (short)ErrorCode.NoError)
                        {
                            p.responseTime = elapse;
                            p.rec = receBuf;
                            // The reply is kept in p before the check, and only a reply starting
                            // with RSP_COMMAND counts as success.
                            if (receBuf[0] != (char)RspChar.RSP_COMMAND)
                            {
                                err = (short)ErrorCode.ResultStrCheckError;
                            }
                        }
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort Offset = 0;
                    ushort FunCode = 0x03;
                    string tmp = string.Empty; 
                    // The buzzer time is written as one register at 0x01F0. ModFun.modWriteInt is
                    // given the address and value only; the local FunCode is not passed to it.
                    Offset = 0x01F0; // BUZZER
                    err = ModFun.modWriteInt(io, ref p, Offset, Interval);
                    if (err == (short)ErrorCode.NoError)
                    {
                        err = (short)ErrorCode.NoError;
                    }
                    break;
                default:
                    err = (short)ErrorCode.CmdError;
                    break;
            }
            return err;
        }
        /// <summary>
        /// Get the buzzer output time of DL30X.
        /// </summary>
        /// <param name="io">The io.</param>
        /// <param name="p">The CmdDebug .</param>
        /// <param name="Interval">the buzzer output time.</param>
        /// <returns></returns>
		public static short GetDL30xBuzzer(CIO io, ref CmdDebug p , ref short Interval)
        {
            short i = 0;
            short elapse = 0;
            short err = 0;
            p.cmdType = (short)CmdType.GET;
            p.cmdName = "DL30X_BUZZER";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        string Cmd = string.Empty;
                        string receBuf = string.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // "@AABA" with no data asks for the current buzzer time, while the
                            // setter appends two hex digits.
                            Cmd = string.Format("@{0:X2}BA", io.netAddress);
                        }

                        p.cmd = Cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            err = (short)ErrorCode.NoError;
                        }
                        if (!(io.isOffline))
                        {
                            err= IOAPI.doDCONCmd(io, p, ref i, p.cmd, ref receBuf, ref elapse);
                        }
                        if (err == (short)ErrorCode.NoError)
                        {
                            p.responseTime = elapse;
                            p.rec = receBuf;
                            if (receBuf[0] != (char)RspChar.RSP_COMMAND)
                            {
                                err = (short)ErrorCode.ResultStrCheckError;
                            }
                            else
                            {
                                // The time is the two hex characters after the lead character and
                                // address: reply "!010A" gives 10. Interval is assigned only on an
                                // accepted reply; otherwise the caller's value is left as it was.
                                Interval = Convert.ToInt16(receBuf.Substring(3, 2), 16);
                            }
                        }
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort Offset = 0;
                    // Function 4 reads the input register at 0x01F0. The ushort is reinterpreted
                    // as short, so 0xFFFF becomes -1. Interval changes only when the read returns
                    // NoError.
                    ushort FunCode = 0x04;
                    string tmp = string.Empty; 
                    Offset = 0x01F0; // BUZZER
                    ushort value = 0;
                    err = ModFun.modReadInt(io, ref p, FunCode, Offset, ref value);
                    if (err == (short)ErrorCode.NoError)
                    {
                        Interval = (short)value;
                    }
                    break;
                default:
                    err = (short)ErrorCode.CmdError;
                    break;
            }
            return err;
        }

        /// <summary>
        /// Set the enable status of buzzer.
        /// </summary>
        /// <param name="io">The io.</param>
        /// <param name="p">The CmdDebug .</param>
        /// <param name="Status">the enable status of buzzer.</param>
        /// <returns></returns>
		public static short SetDLBuzzerEnStatus(CIO io, ref CmdDebug p, short Status)
        {
            short i = 0;
            short elapse = 0;
            short err = 0;
            p.cmdType = (short)CmdType.SET;
            p.cmdName = "DL_BUZZER_STATUS";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        string Cmd = string.Empty;
                        string receBuf = string.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // Status is sent as at least two hex digits: 5 gives "@01BE05".
                            Cmd = string.Format("@{0:X2}BE{1:X2}", io.netAddress ,Status);
                        }
                        p.cmd = Cmd;
                        // As with the buzzer time, slot or offline modules only get err set to
                        // NoError; for a module that is online, the live exchange then decides.
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            err = (short)ErrorCode.NoError;
                        }
                        if (!(io.isOffline))
                        {
                            err= IOAPI.doDCONCmd(io, p, ref i, p.cmd, ref receBuf, ref elapse);
                        }
                        if (err == (short)ErrorCode.NoError)
                        {
                            p.responseTime = elapse;
                            p.rec = receBuf;
                            if (receBuf[0] != (char)RspChar.RSP_COMMAND)
                            {
                                err = (short)ErrorCode.ResultStrCheckError;
                            }
                        }
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort Offset = 0;
                    ushort FunCode = 0x0f;
                    byte[] value = new byte[1];
                    string tmp = string.Empty; 
                    // Only the low 8 bits of Status fit in the one-byte buffer, so 0x105 is
                    // written as 0x05. modWriteCoils writes aiCh coils starting at 0x01C0 from
                    // that byte.
                    Offset = 0x01c0; // BUZZER
                    value[0] = (byte)Status;
                    err = ModFun.modWriteCoils(io, ref p, Offset, io.module.aiCh, 1, value);
                    if (err == (short)ErrorCode.NoError)
                    {
                        err = (short)ErrorCode.NoError;
                    }
                    break;
                default:
                    err = (short)ErrorCode.CmdError;
                    break;
            }
            return err;

        }
        /// <summary>
        /// Get the enable status of Buzzer.
        /// </summary>
        /// <param name="io">The io.</param>
        /// <param name="p">The CmdDebug .</param>
        /// <param name="Status">the enable status of buzzer.</param>
        /// <param name="enBits">The en bits.</param>
        /// <returns></returns>
		public static short GetDLBuzzerEnStatus(CIO io, ref CmdDebug p, ref short Status,byte[] enBits)
        {
            short i = 0;
            short elapse = 0;
            short err = 0;
            p.cmdType = (short)CmdType.GET;
            // The getter's name is DL_BUZZER_ENSTATUS while the setter uses DL_BUZZER_STATUS.
            p.cmdName = "DL_BUZZER_ENSTATUS";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        string Cmd = string.Empty;
                        string receBuf = string.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // "@AABE" with no data reads the enable bits back.
                            Cmd = string.Format("@{0:X2}BE", io.netAddress);
                        }
                        p.cmd = Cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            err = (short)ErrorCode.NoError;
                        }
                        if (!(io.isOffline))
                        {
                            err= IOAPI.doDCONCmd(io, p, ref i, p.cmd, ref receBuf, ref elapse);
                        }
                        if (err == (short)ErrorCode.NoError)
                        {
                            p.responseTime = elapse;
                            p.rec = receBuf;
                            if (receBuf[0] != (char)RspChar.RSP_COMMAND)
                            {
                                err = (short)ErrorCode.ResultStrCheckError;
                            }
                            else
                            {
                                // Status is the two hex characters after the lead character and
                                // address: reply "!0105" gives 5. Utility.toBinary is given Status
                                // and aiCh and fills the caller-supplied enBits, and only on an
                                // accepted reply.
                                Status = Convert.ToInt16(receBuf.Substring(3, 2), 16);
                                Utility.toBinary((uint)Status, io.module.aiCh, enBits);
                            }
                        }
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort Offset = 0;
                    byte[] value = new byte[7];
                    ushort FunCode = 0x01;
                    string tmp = string.Empty; 
                    // Function 1 reads aiCh coils from 0x01C0 into the 7-byte buffer, but Status
                    // takes only value[0], so it reflects at most the first 8 coils.
                    Offset = 0x01c0; // BUZZER
                    ushort inStatus = 0;
                    err = ModFun.modReadCoils(io, ref p, FunCode, Offset,io.module.aiCh,1, value);
                    if (err == (short)ErrorCode.NoError)
                    {
                        Status = value[0];
                        // enBits is filled from the same one-byte Status and aiCh as on DCON, and
                        // only when the read returns NoError.
                        Utility.toBinary((uint)Status, io.module.aiCh, enBits);
                    }
                    break;
                default:
                    err = (short)ErrorCode.CmdError;
                    break;
            }
            return err;

        }
        /// <summary>
        /// Set the enable status of auto baseline adjust of DL30X.
        /// </summary>
        /// <param name="io">The io.</param>
        /// <param name="p">The CmdDebug .</param>
        /// <param name="enStatus">the enable status of auto baseline adjust of DL30X.</param>
        /// <returns></returns>
		public static short SetDL30xAutoBaseline(CIO io, ref CmdDebug p , short enStatus)
        {
            short i = 0;
            short elapse = 0;
            short err = 0;
            p.cmdType = (short)CmdType.SET;
            p.cmdName = "DL30X_AUTO_BASELINE";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        string Cmd = string.Empty;
                        string receBuf = string.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // enStatus is sent as hex with no padding: 1 gives "@01ABC1" and 16
                            // gives "@01ABC10".
                            Cmd = string.Format("@{0:X2}ABC{1:X}", io.netAddress, enStatus);
                        }

                        p.cmd = Cmd;
                        // Slot or offline modules only get err set to NoError. A module that is
                        // online is asked through doDCONCmd, and its reply must start with
                        // RSP_COMMAND.
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            err = (short)ErrorCode.NoError;
                        }
                        if (!(io.isOffline))
                        {
                            err= IOAPI.doDCONCmd(io, p, ref i, p.cmd, ref receBuf, ref elapse);
                        }
                        if (err == (short)ErrorCode.NoError)
                        {
                            p.responseTime = elapse;
                            p.rec = receBuf;
                            if (receBuf[0] != (char)RspChar.RSP_COMMAND)
                            {
                                err = (short)ErrorCode.ResultStrCheckError;
                            }
                        }
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort Offset = 0;
                    ushort FunCode = 0x06;
                    string tmp = string.Empty;
                    // GetModbusCmd may supply the register address. When it declines, 0x01EF is
                    // used. Either way enStatus is then written with modWriteInt, and its code is
                    // returned.
                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref FunCode, ref Offset))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        Offset = 0x01ef; // BASELINEE
                    }
                    // set enable status 
                    err = ModFun.modWriteInt(io, ref p, Offset, enStatus);
                    if (err == (short)ErrorCode.NoError)
                    {
                        err = (short)ErrorCode.NoError;
                    }
                    break;
                // Any other protocol returns CmdError without a write.
                default:
                    err = (short)ErrorCode.CmdError;
                    break;
            }
            return err;
        }
    }
}
