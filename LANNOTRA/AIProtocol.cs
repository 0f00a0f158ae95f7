/*
 * Reads analog-input values and reads or writes per-module input settings (single-ended or
 * differential mode, cold-junction compensation enable, cold-junction offset). Each method chooses
 * its path from io.useProtocol: values below Protocol.Modbus take the ASCII DCON path through
 * IOAPI.doDCONCmd, and the Modbus variants use binary frames through IOAPI.doModbusCmd or the
 * ModFun helpers, with ModbusTool.GetModbusCmd able to replace default addresses. The command
 * sent, the reply and the response time are recorded on the CmdDebug passed by ref, results come
 * back through ref parameters, and the short return value is an ErrorCode. On the DCON path,
 * settings for slot-mounted or offline modules are also written to and read from the OffLineIO
 * command store, so a later offline read can rebuild the reply from what was stored.
 */
using System;

namespace LANNOTRA
{
    public static partial class AIProtocol
    {
        /// <summary>
        /// Returns an ErrorCode; hValue receives the raw 16-bit reading and fValue the value as a
        /// float. On the DCON path the request is '#', the two-hex-digit address and the channel.
        /// For example, address 0x01 and channel 3 give "#013" on a module with 8 AI channels and
        /// "#0103" on one with 20. In the Modbus range checks, fValue is still set when a range
        /// code is returned on the fallback path, but is left as passed in on the table path.
        /// </summary>
        public static short ReadAI(CIO io, ref CmdDebug p, short chIndex, short format, short typeCode, ref float fValue, ref short hValue)
        {

            // m_cc is filled by the send call and copied to p.responseTime. m_bb is only passed
            // through by reference.
            short m_bb = 0;
            short m_cc = 0;
            short m_errCode = 0;

            // p is replaced by a fresh CmdDebug, so the object the caller passed in is never
            // written to.
            p = new CmdDebug("");
            p.cmdType = (short)CmdType.READ;
            p.cmdName = Var.CHStr(chIndex) + "AI";
            // This depends on the Protocol values below Modbus being the ASCII protocols. The same
            // comparison is used by every reader in this class.
            if (io.useProtocol < Protocol.Modbus)
            {
                string m_uCmd = string.Empty;
                string m_rec = string.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    // Modules with 3 to 16 channels use one hex digit for the channel, and modules
                    // with more than 16 use two. For example, channel 18 on a 24-channel module
                    // becomes "12".
                    if (io.module.aiCh > 2 && io.module.aiCh <= 16)
                       m_uCmd = "#" + string.Format("{0:X2}", io.netAddress) + string.Format("{0:X1}", chIndex);
                    else if (io.module.aiCh > 16)
                       m_uCmd = "#" + string.Format("{0:X2}", io.netAddress) + string.Format("{0:X2}", chIndex);
                    else
                    {
                        // Both ID groups build the same strings. chIndex -1 must be caught first,
                        // because formatting a short -1 with X1 yields "FFFF" and would put four
                        // digits into the command.
                        if (io.module.ID == "7016" || io.module.ID == "7016P" || io.module.ID == "7016D" || io.module.ID == "7016PD")
                        {
                            if (chIndex == -1)
                                m_uCmd = "#" + string.Format("{0:X2}", io.netAddress);
                            else
                                m_uCmd = "#" + string.Format("{0:X2}", io.netAddress) + string.Format("{0:X1}", chIndex);
                        }
                        else
                        {
                           if (chIndex == -1)
                             m_uCmd = "#" + string.Format("{0:X2}", io.netAddress);
                           else
                             m_uCmd = "#" + string.Format("{0:X2}", io.netAddress) + string.Format("{0:X1}", chIndex);
                         }
                    }
                }
                else
                {
                    // Slot-based modules add 'S' plus the slot digit and 'C' plus the channel. For
                    // example, address 2, slot 1 and channel 5 give "#02S1C5".
                    if (io.module.aiCh > 16)
                        m_uCmd = "#" + string.Format("{0:X2}S{1:X1}C{2:X2}", io.netAddress, io.slotLocate, chIndex);
                    else
                        m_uCmd = "#" + string.Format("{0:X2}S{1:X1}C{2:X1}", io.netAddress, io.slotLocate, chIndex);
                }

                // The command is recorded before the offline check, so even an offline read shows
                // what would have been sent.
                p.cmd = m_uCmd;
                // When offline, nothing is sent. Both outputs are zeroed and success is reported.
                if (io.isOffline)
                {
                    fValue = 0;
                    hValue = 0;
                    return (short)ErrorCode.NoError;
                }
                // The reply text lands in m_rec. Any transport error returns at once, before
                // p.responseTime and p.rec are filled.
                m_errCode = IOAPI.doDCONCmd(io, p, ref m_bb, m_uCmd, ref m_rec, ref m_cc);
                if (m_errCode != (short)ErrorCode.NoError)
                    return m_errCode;
                if (m_errCode == (short)ErrorCode.NoError)
                {
                    p.responseTime = m_cc;
                    p.rec = m_rec;
                    // A valid analog reply starts with '>'. Otherwise the ResultStrCheckError set
                    // here falls through to the final return with fValue and hValue untouched.
                    if (m_rec[0] != '>')
                        m_errCode = (short)ErrorCode.ResultStrCheckError;
                    else
                    {
                        // In hex format the reply is '>' followed by an optional sign and four hex
                        // digits. Convert.ToInt16 with base 16 reads the digits as two's
                        // complement, so "8000" becomes -32768 and "FFFF" becomes -1.
                        if (format == (short)ReadingFormat.EngHex)
                        {
                            // With a sign, the length must be 6 and the sign character is skipped.
                            // For example, ">+1A2B" parses "1A2B" as 6699. Any other length
                            // returns DataError.
                            if (m_rec.IndexOf('-') >= 0 || m_rec.IndexOf('+') >= 0)
                            {
                                if (m_rec.Length == 6)
                                    hValue = Convert.ToInt16(m_rec.Substring(2), 16);
                                else
                                    return (short)ErrorCode.DataError;
                            }
                            else
                            {
                                // Without a sign, the length must be 5. For example, ">7FFF"
                                // parses to 32767.
                                if (m_rec.Length == 5)
                                    hValue = Convert.ToInt16(m_rec.Substring(1), 16);
                                else
                                    return (short)ErrorCode.DataError;
                            }
                            // The scaled value is computed before the range checks. A caller
                            // therefore gets both a float and any range code below.
                            fValue = Protocol.ScaleHexToFloat(io, 1, typeCode, hValue);

                            // Only these input type codes use sentinel replies for out-of-range
                            // input. Every other type code ends with NoError.
                            if ((typeCode >= (short)Typecode.type14 && typeCode <= (short)Typecode.type25) ||
                                (typeCode >= (short)Typecode.type32 && typeCode <= (short)Typecode.type47) ||
                                (typeCode >= (short)Typecode.type96 && typeCode <= (short)Typecode.type108) ||
                                (typeCode >= (short)Typecode.type112 && typeCode <= (short)Typecode.type119) ||
                                (typeCode >= (short)Typecode.type128 && typeCode <= (short)Typecode.type131) ||
                                typeCode == (short)Typecode.type26 ||
                                typeCode == (short)Typecode.type7)
                            {
                                // The checks use IndexOf, so a sentinel matches anywhere in the
                                // reply. ">-0000" and ">8000" mean under range, and ">+9999",
                                // ">9999" and ">7FFF" mean over range. This hex branch raises no
                                // event.
                                if (m_rec.IndexOf(">-0000") >= 0)
                                {
                                    m_errCode = (short)ErrorCode.UnderInputRange;
                                }
                                else if (m_rec.IndexOf(">8000") >= 0)
                                {
                                    m_errCode = (short)ErrorCode.UnderInputRange;
                                }
                                else if (m_rec.IndexOf(">+9999") >= 0)
                                {
                                    m_errCode = (short)ErrorCode.ExceedInputRange;
                                }
                                else if (m_rec.IndexOf(">9999") >= 0)
                                {
                                    m_errCode = (short)ErrorCode.ExceedInputRange;
                                }
                                else if (m_rec.IndexOf(">7FFF") >= 0)
                                {
                                    m_errCode = (short)ErrorCode.ExceedInputRange;
                                }
                            }
                            else
                            {
                                m_errCode = (short)ErrorCode.NoError;
                            }
                        }
                        else
                        {
                            // Any other format is read as decimal text after the '>' using
                            // Var.provider. For example, ">+025.31" gives 25.31. Text that is not
                            // a number makes Convert.ToSingle throw instead of returning a code.
                            if (m_rec.Length == 8)
                                fValue = Convert.ToSingle(m_rec.Substring(1), Var.provider);
                            else
                                fValue = Convert.ToSingle(m_rec.Substring(1), Var.provider);

                            if ((typeCode >= (short)Typecode.type14 && typeCode <= (short)Typecode.type25) ||
                                (typeCode >= (short)Typecode.type32 && typeCode <= (short)Typecode.type47) ||
                                (typeCode >= (short)Typecode.type96 && typeCode <= (short)Typecode.type108) ||
                                (typeCode >= (short)Typecode.type112 && typeCode <= (short)Typecode.type119) ||
                                (typeCode >= (short)Typecode.type128 && typeCode <= (short)Typecode.type131) ||
                                typeCode == (short)Typecode.type26 ||
                                typeCode == (short)Typecode.type7)
                            {
                                // Unlike the hex branch, these are exact string matches. ">-0000"
                                // has length 6, so its length test passes and it counts as under
                                // range.
                                if (m_rec == ">-0000" && m_rec.Length != 8  || m_rec == ">-9999.9" || m_rec == ">-999.99")
                                {
                                    m_errCode = (short)ErrorCode.UnderInputRange;
                                    // A range failure is also announced through
                                    // EventCenter.OnIOConfigEvent with a message, alongside the
                                    // returned code.
                                    EventCenter.OnIOConfigEvent(io, 4, "Analog Input Under Range", "Please connect to input source or check the input connector");
                                }
                                else if (m_rec == ">+9999" || m_rec == ">+9999.9" || m_rec == ">+999.99")
                                {
                                    m_errCode = (short)ErrorCode.ExceedInputRange;
                                    EventCenter.OnIOConfigEvent(io, 4, "Analog Input Exceed Range", "Please connect to input source or check the input connector");
                                }
                            }
                            else
                                m_errCode = (short)ErrorCode.NoError;
                        }
                        return m_errCode;
                    }
                }
            }
            else
            {
                // These are defaults. ModbusTool.GetModbusCmd may overwrite both the function and
                // the address from the module's table, and it returns false when the command is
                // not listed.
                ushort m_func = (int)ModFun.readAIRegisters;
                ushort m_addr = 0;

                byte[] m_uCmd, m_cCmd;
                // On the fallback path, a one-register read frame is built by hand instead of
                // using the table.
                if (!ModbusTool.GetModbusCmd(io,ref p,chIndex, 1, ref m_func, ref m_addr))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    // The frame is address, function 04 (read input registers in the Modbus
                    // standard), a start register equal to the channel, and a count of 1. For
                    // example, address 1 and channel 2 give "01 04 00 02 00 01".
                    p.cmd = string.Format("{0:X2} 04 00 {1:X2} 00 01", io.netAddress, chIndex);
                    m_uCmd = Protocol.ModbusStrToByte(p.cmd);
                    // This 1024-byte buffer receives the raw response, and m_bb is passed along
                    // with it to ModbusByteToStr.
                    m_cCmd = new byte[1024];
                    m_errCode = IOAPI.doModbusCmd(io, p, (short)m_uCmd.Length, m_uCmd, ref m_bb, m_cCmd, ref m_cc);
                    if (m_errCode == (short)ErrorCode.NoError)
                    {
                        // Bytes 3 and 4 of the response hold the register, high byte first. The
                        // int sum is truncated to short, so 0x00 0x2C gives 44 and 0xFF 0xFF gives
                        // -1.
                        hValue = (short)((m_cCmd[3] << 8) + m_cCmd[4]);
                        if ((typeCode >= (short)Typecode.type14 && typeCode <= (short)Typecode.type25)||
                            (typeCode >= (short)Typecode.type32 && typeCode <= (short)Typecode.type47)||
                            (typeCode >= (short)Typecode.type96 && typeCode <= (short)Typecode.type108)||
                            (typeCode >= (short)Typecode.type112 && typeCode <= (short)Typecode.type119)||
                            (typeCode >= (short)Typecode.type128 && typeCode <= (short)Typecode.type131))
                        {
                            // 0x7FFF marks over range and -32768 (0x8000) marks under range. The
                            // two tests are independent but cannot both match.
                            if (hValue == 0x7fff)
                            {
                                m_errCode = (short)ErrorCode.ExceedInputRange;
                                EventCenter.OnIOConfigEvent(io, 4, "Analog Input Exceed Range", "Please connect to input source or check the input connector");
                            }

                            if (hValue == -32768)
                            {
                                m_errCode = (short)ErrorCode.UnderInputRange;
                                EventCenter.OnIOConfigEvent(io, 4, "Analog Input Under Range", "Please connect to input source or check the input connector");
                            }
                        }
                        // EngDec returns the raw integer as the float. Other formats are scaled
                        // through ScaleHexToFloat.
                        if (format == (short)ReadingFormat.EngDec)
                        {
                            fValue = hValue;
                        }
                        else
                        {
                            fValue = Protocol.ScaleHexToFloat(io, 1, typeCode, hValue);
                        }

                        p.responseTime = m_cc;
                        // The reply bytes are kept as text on p for display, both on success here
                        // and on failure below.
                        p.rec = Protocol.ModbusByteToStr(m_cCmd, m_bb);

                        return m_errCode;
                    }
                    p.responseTime = m_cc;
                    p.rec = Protocol.ModbusByteToStr(m_cCmd, m_bb);
                    return m_errCode;

                }
                else
                {
                    // modReadInt fills an unsigned 16-bit value. The cast at the next step
                    // reinterprets its bits, so 0xFFFF becomes -1.
                    ushort val = 0;
                    m_errCode = ModFun.modReadInt(io, ref p, m_func, m_addr, ref val);
                    if (m_errCode == (short)ErrorCode.NoError)
                    {
                        hValue = (short)val;
                        // Unlike the fallback path, this list also includes type240, and a
                        // sentinel here leaves fValue unassigned.
                        if ((typeCode >= (short)Typecode.type14 && typeCode <= (short)Typecode.type25)||
                            (typeCode >= (short)Typecode.type32 && typeCode <= (short)Typecode.type47)||
                            (typeCode >= (short)Typecode.type96 && typeCode <= (short)Typecode.type108)||
                            (typeCode >= (short)Typecode.type112 && typeCode <= (short)Typecode.type119)||
                            (typeCode >= (short)Typecode.type128 && typeCode <= (short)Typecode.type131)||
                            typeCode == (short)Typecode.type240)
                        {
                            // The order matters: range sentinels are tested before any scaling, so
                            // a sentinel reading never reaches ScaleHexToFloat.
                            if (hValue == 0x7fff)
                            {
                                m_errCode = (short)ErrorCode.ExceedInputRange;
                                EventCenter.OnIOConfigEvent(io, 4, "Analog Input Exceed Range", "Please connect to input source or check the input connector");
                            }
                            else if (hValue == -32768)
                            {
                                m_errCode = (short)ErrorCode.UnderInputRange;
                                EventCenter.OnIOConfigEvent(io, 4, "Analog Input Under Range", "Please connect to input source or check the input connector");
                            }
                            else
                            {

                                if (format == (short)ReadingFormat.EngDec)
                                {
                                    fValue = hValue;
                                    m_errCode = (short)ErrorCode.NoError;
                                }
                                else
                                {
                                    fValue = Protocol.ScaleHexToFloat(io, 1, typeCode, hValue);
                                    m_errCode = (short)ErrorCode.NoError;
                                }
                            }
                        }
                        else
                        {
                            // Type codes without sentinels are always converted and always report
                            // NoError.
                            if (format == (short)ReadingFormat.EngDec)
                            {
                                fValue = hValue;
                                m_errCode = (short)ErrorCode.NoError;
                            }
                            else
                            {
                                fValue = Protocol.ScaleHexToFloat(io, 1, typeCode, hValue);
                                m_errCode = (short)ErrorCode.NoError;
                            }
                        }
                    }
                }

            }
            // This is reached by a DCON reply that does not start with '>' and by the Modbus table
            // path.
            return m_errCode;
        }
        /// <summary>
        /// Returns an ErrorCode and puts an integer reading in hValue. On DCON the request is '#',
        /// the address and one hex channel digit, and it is built only for normal IO modules. On
        /// Modbus the reading is a 32-bit value whose register address is chIndex itself.
        /// </summary>
        public static short ReadAmbientLight(CIO io, ref CmdDebug p, short chIndex, ref int hValue)
        {
            short m_bb = 0;
            short m_cc = 0;
            short m_errCode = 0;

            // Like ReadAI, this replaces p with a new CmdDebug, so fields written here never touch
            // the caller's original object.
            p = new CmdDebug("");
            p.cmdType = (short)CmdType.READ;
            p.cmdName = Var.CHStr(chIndex) + "AI";
            if (io.useProtocol < Protocol.Modbus)
            {
                string m_uCmd = string.Empty;
                string m_rec = string.Empty;
                // For any other module type, m_uCmd stays empty and that empty string is what gets
                // recorded and sent.
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    m_uCmd = "#" + string.Format("{0:X2}", io.netAddress) + string.Format("{0:X1}", chIndex);
                }
                
                p.cmd = m_uCmd;
                if (io.isOffline)
                {
                    hValue = 0;
                    return (short)ErrorCode.NoError;
                }
                // Transport errors return at once and leave p.rec unset.
                m_errCode = IOAPI.doDCONCmd(io, p, ref m_bb, m_uCmd, ref m_rec, ref m_cc);
                if (m_errCode != (short)ErrorCode.NoError)
                    return m_errCode;
                if (m_errCode == (short)ErrorCode.NoError)
                {
                    p.responseTime = m_cc;
                    p.rec = m_rec;
                    if (m_rec[0] != '>')
                        m_errCode = (short)ErrorCode.ResultStrCheckError;
                    else
                    {
                        // Only an 8-character reply is parsed, as decimal digits after '>'. Any
                        // other length leaves hValue as passed in yet still returns NoError.
                        if (m_rec.Length == 8)
                            hValue = Convert.ToInt32(m_rec.Substring(1));

                        m_errCode = (short)ErrorCode.NoError;
                        return m_errCode;
                    }
                }
            }
            else
            {
                // chIndex is used directly as the register address, with readAIRegisters as the
                // function code. No table lookup is made.
                ushort m_func = (int)ModFun.readAIRegisters;
                ushort m_addr = (ushort)chIndex;
                uint val = 0;
                // modReadLong fills a 32-bit unsigned value. The last argument is passed through
                // unchanged.
                m_errCode = ModFun.modReadLong(io, ref p, m_func, m_addr,ref val,false);
                if (m_errCode == (short)ErrorCode.NoError)
                {
                    // The cast to int wraps values above int.MaxValue to negative numbers.
                    hValue = (int)val;
                    m_errCode = (short)ErrorCode.NoError;
                }
            }
            return m_errCode;
        }

        public static short Set17ZSingleEnded(CIO io, ref CmdDebug p, byte ifSingleEnded)
        {
            short m_aa = 0;
            short m_bb = 0;
            short m_cc = 0;
            // p is not replaced here, so the caller must pass an existing CmdDebug.
            p.cmdType = (short)CmdType.SET;

            p.cmdType = (short)CmdType.SET;
            p.cmdName = "17Z_SINGLE_ENDED";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    string uCmd = string.Empty;
                    string rec = string.Empty;
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        uCmd = string.Format("@{0:X2}S{1:X1}", io.netAddress, ifSingleEnded);
                    }
                    else
                    {
                        uCmd = string.Format("@{0:X2}S{1}S{2:X1}", io.netAddress, io.slotLocate, ifSingleEnded);
                    }

                    p.cmd = uCmd;
                    // For slot-mounted or offline modules that are not remote8K, the setting is
                    // saved in the OffLineIO store under the "SINGLEENDED_DIFFERENTIAL" key. The
                    // value saved is the command after its first three characters, for example
                    // "S1" from "@05S1".
                    if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                    {
                        int rH = -1;
                        string val = uCmd.Substring(3);
                        string bb = string.Format("SINGLEENDED_DIFFERENTIAL");
                        // The first command character goes in as its character code in two hex
                        // digits, so '@' becomes "40".
                        rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref rH, string.Format("{0:X2}", Convert.ToByte(uCmd[0])), bb, val);
                        // A negative rH from the store is reported as TimeOut.
                        if (rH < 0)
                            m_cc = (short)ErrorCode.TimeOut;
                        else
                            m_cc = (short)ErrorCode.NoError;
                    }

                    // When online, the send result replaces the store result. When offline, the
                    // store result decides the outcome.
                    if (!io.isOffline)
                    {

                        m_cc = IOAPI.doDCONCmd(io, p, ref m_bb, uCmd, ref rec, ref m_aa);
                    }
                    // A successful reply must start with '!'. If the send or store step failed,
                    // the method pauses 300 ms before returning the error.
                    if (m_cc == (short)ErrorCode.NoError)
                    {
                        p.responseTime = m_aa;
                        p.rec = rec;
                        if (rec.Length == 0 || rec[0] != '!')
                        {
                            m_cc = (short)ErrorCode.ResultStrCheckError;
                        }

                    }
                    else
                        System.Threading.Thread.Sleep(300);
                    break;

                // All three Modbus variants share one coil write.
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    // These are defaults that the module table may replace. When the lookup fails,
                    // the write still goes to the default coil after logging.
                    ushort ww = (ushort)ModFun.writeSingleDO;
                    ushort cMode = 0x114;
                    if(!ModbusTool.GetModbusCmd(io,ref p,-1,1,ref ww,ref cMode))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                    }
                    // Any value other than 1 writes false.
                    if(ifSingleEnded==1)
                        m_cc = ModFun.modWriteSingleCoil(io, ref p,cMode, true);
                    else
                        m_cc = ModFun.modWriteSingleCoil(io, ref p, cMode, false);
                    if (m_cc == (short)ErrorCode.NoError)
                    {

                        m_cc = (short)ErrorCode.NoError;
                    }
                    break;
                default:
                    m_cc = (short)ErrorCode.CmdError;
                    break;
            }
            return m_cc;
        }
        public static short Get17ZSingleEnded(CIO io, ref CmdDebug p, ref byte ifSingleEnded)
        {
            short m_aa = 0;
            short m_bb = 0;
            short errCode = 0;
            p.cmdType = (short)CmdType.READ;
            p.cmdName = "17Z_SINGLE_ENDED";

            // This holds the stored command text. It is reused later to receive the result of
            // UpdateCmd.
            string originalCmd = string.Empty;

            if (io.useProtocol < Protocol.Modbus)
            {
                string uCmd = string.Empty;
                string rec = string.Empty;
                // The 'S' is literal here. Only the address varies for normal modules.
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    uCmd = string.Format("@{0:X2}S", io.netAddress);
                }
                else
                {
                    // This request is '$' followed by the address, 'S', the slot and 'J'.
                    uCmd = string.Format("${0:X2}S{1:X1}J", io.netAddress, io.slotLocate);
                }

                p.cmd = uCmd;
                // The reply is rebuilt from the store before any send. Online, the send then
                // overwrites rec and errCode.
                if ((io.slotLocate >= 0 || io.isOffline)&& !io.module.remote8K)
                {
                    int rH = -1;
                    originalCmd = OffLineIO.GetCmd(io.slotLocate, "SINGLEENDED_DIFFERENTIAL", ref rH);
                    // A missing entry or a negative rH counts as TimeOut.
                    if (originalCmd == string.Empty || rH < 0)
                        errCode = (short)ErrorCode.TimeOut;
                    else
                    {
                        // The two hex digits before the final character become the reply's first
                        // character, and the fourth character is the value. For example, a stored
                        // "40S121F" gives '!' from "21" and "1", so at address 5 rec becomes
                        // "!051".
                        string val = Convert.ToChar(Convert.ToByte(originalCmd.Substring(originalCmd.Length - 3, 2), 16)).ToString();
                        string bb = originalCmd.Substring(3, 1);
                        rec = string.Format("{0}{1:X2}{2}", val, io.netAddress, bb);
                        errCode = (short)ErrorCode.NoError;
                    }
                }

                // Offline always starts from NoError, overriding any TimeOut from the store. A
                // reply rebuilt from an empty store then fails the '!' check below.
                if (io.isOffline)
                {
                    errCode = (short)ErrorCode.NoError;
                    // For the listed module IDs, the offline reply depends only on how many
                    // auto-config commands the slot holds. 10 for the 'D' ID and 12 for the others
                    // give "!010" (value 0); any other count gives "!011" (value 1).
                    if (io.module.ID.IndexOf("87017Z") >= 0 || io.module.ID.IndexOf("87017D") >= 0 || io.module.ID.IndexOf("97017Z") >= 0)
                    {
                        if(io.module.ID.IndexOf("87017D") >= 0)
                        {
                            // AutoConfigCmd is indexed by slotLocate, so this needs a valid slot
                            // index.
                            if (OffLineIO.AutoConfigCmd[io.slotLocate].Count == 10)
                                rec = "!010";
                            else
                                rec = "!011";
                        }
                        else
                        {
                            if (OffLineIO.AutoConfigCmd[io.slotLocate].Count == 12)
                                rec = "!010";
                            else
                                rec = "!011";
                        }
                    }
                    
                }
                else
                {
                    errCode = IOAPI.doDCONCmd(io, p, ref m_bb, p.cmd, ref rec, ref m_aa);
                }
                // The reply layout is '!', two address digits, then one value digit.
                if (errCode == (short)ErrorCode.NoError)
                {
                    p.responseTime = m_aa;
                    p.rec = rec;
                    if (rec.Length > 0 && rec[0] == '!')
                    {
                        // Only the fourth character is read as a hex digit. For example, "!011"
                        // gives 1.
                        ifSingleEnded = Convert.ToByte(rec.Substring(3, 1), 16);
                        // The store is updated only for slot modules that are not remote8K.
                        // Offline modules without a slot are not written back.
                        if (io.slotLocate >= 0 && !io.module.remote8K)
                        {
                            int rH = -1;
                            string val = rec.Substring(3);
                            // The stored form is '@' as "40", 'S', the value and the fixed "21F"
                            // tail. This is the exact layout the rebuild step above parses.
                            string bb = "40S" + val + "21F";
                            originalCmd = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref rH, "SINGLEENDED_DIFFERENTIAL", bb);
                        }
                        errCode = (short)ErrorCode.NoError;
                    }
                    else
                        errCode = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                // These are defaults that the table lookup may replace.
                ushort m_StartAddress = 1;
                ushort m_nRegisters = 0x20;
                // On the fallback path, a hand-built frame is sent.
                if(!ModbusTool.GetModbusCmd(io,ref p,-1,1,ref m_StartAddress,ref m_nRegisters))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    // The value held in m_StartAddress goes into the second byte of the frame.
                    // With the default of 1 and address 3, the frame is "03 01 01 14 00 01".
                    p.cmd = string.Format("{0:X2} {1:X2} 01 14 00 01", io.netAddress, m_StartAddress);
                    byte[] cCmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] uCmd = new byte[1024];
                    errCode = IOAPI.doModbusCmd(io, p, (short)cCmd.Length, cCmd, ref m_bb, uCmd, ref m_aa);
                    if (errCode == (short)ErrorCode.NoError)
                    {
                        // The setting is the first data byte after the address, function and
                        // byte-count bytes.
                        ifSingleEnded = uCmd[3];
                        p.responseTime = m_aa;
                        p.rec = Protocol.ModbusByteToStr(uCmd, m_bb);
                        errCode= (short)ErrorCode.NoError;
                    }
                    else
                    {
                        p.responseTime = m_aa;
                        p.rec = Protocol.ModbusByteToStr(uCmd, m_bb);
                    }
                }
                else
                {
                    // This one-byte buffer receives the coil data read from the table-given start
                    // and count.
                    byte[] lData = new byte[1];
                    errCode = ModFun.modReadCoils(io, ref p,m_StartAddress,m_nRegisters, 1, 1, lData);
                    if (errCode == (short)ErrorCode.NoError)
                    {
                        // The whole first byte is returned, not just bit 0, so any other coils
                        // read with it show up in ifSingleEnded.
                        ifSingleEnded = lData[0];
                        errCode = (short)ErrorCode.NoError;
                    }
                }
            }

            return errCode;
        }
        /// <summary>
        /// Writes the cold-junction compensation enable status and returns an ErrorCode. Like
        /// Set17ZSingleEnded it writes into the caller's p without replacing it, so p must not be
        /// null. The DCON path uses "~AAC" plus the status. The Modbus path sends a fixed frame
        /// with no table lookup.
        /// </summary>
        public static short SetCJCStatus(CIO io, ref CmdDebug p, short CJCStatus)
        {

            short m_aa = 0;
            short m_bb = 0;
            short m_cc = 0;
            p.cmdType = (short)CmdType.SET;
            p.cmdName = "CJC_ENABLE_STATUS";

            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    string uCmd = string.Empty;
                    string rec = string.Empty;
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        // For example, address 0x0A and status 1 give "~0AC1". Slot modules insert
                        // 'S' and the slot in decimal.
                        uCmd = string.Format("~{0:X2}C{1:X1}", io.netAddress, CJCStatus);
                    }
                    else
                    {
                        uCmd = string.Format("~{0:X2}S{1}C{2:X1}", io.netAddress, io.slotLocate, CJCStatus);
                    }
                    p.cmd = uCmd;
                    // Unlike the other setters, this one writes the store only when the module is
                    // both slot-mounted and offline. '~' is saved as its code "7E".
                    if (io.slotLocate >= 0 && io.isOffline)
                    {
                        int rH = -1;
                        string val = uCmd.Substring(3);
                        rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref rH, string.Format("{0:X2}", Convert.ToByte(uCmd[0])), "CJC_ENABLE_STATUS", val);
                        if (rH < 0)
                            m_cc = (short)ErrorCode.TimeOut;
                        else
                            m_cc = (short)ErrorCode.NoError;
                    }
                    // Online, the send result decides the outcome, whatever the store step
                    // returned.
                    if (!io.isOffline)
                    {
                        m_cc = IOAPI.doDCONCmd(io, p, ref m_bb, p.cmd, ref rec, ref m_aa);
                    }
                    // A missing or non-'!' reply turns success into ResultStrCheckError. There is
                    // no pause here, unlike Set17ZSingleEnded.
                    if (m_cc == (short)ErrorCode.NoError)
                    {
                        p.responseTime = m_aa;
                        p.rec = rec;
                        if (rec.Length == 0 || rec[0] != '!')
                        {
                            m_cc = (short)ErrorCode.ResultStrCheckError;
                        }

                    }
                    break;
                    
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    // The register value is fixed and not looked up in the module table.
                    short regAdd = 0x46;
                    // The status is written as one byte after a zero byte. For example, address 1
                    // and status 1 give "01 46 2E 00 01".
                    p.cmd = string.Format("{0:X2} {1:X2} 2E 00 {2:X2}", io.netAddress, regAdd, CJCStatus);
                    byte[] cCmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] bCmd = new byte[1024];
                    m_cc = IOAPI.doModbusCmd(io, p, (short)cCmd.Length, cCmd, ref m_bb, bCmd, ref m_aa);
                    if (m_cc == (short)ErrorCode.NoError)
                    {
                        p.responseTime = m_aa;
                        p.rec = Protocol.ModbusByteToStr(bCmd, m_bb);
                        m_cc = (short)ErrorCode.NoError;
                    }
                    else
                    {
                        p.responseTime = m_aa;
                        p.rec = Protocol.ModbusByteToStr(bCmd, m_bb);
                    }
                    break;
                default:
                    m_cc = (short)ErrorCode.CmdError;
                    break;
            }
            return m_cc;
        }
        /// <summary>
        /// Reads the cold-junction compensation enable status into CJCStatus and returns an
        /// ErrorCode. On DCON the request is "~AAC", or "~AAS" plus the slot and 'C' for slot
        /// modules. The offline reply is rebuilt from the "CJC_ENABLE_STATUS" store entry, and a
        /// successful reply is written back there.
        /// </summary>
        public static short GetCJCStatus(CIO io, ref CmdDebug p, ref short CJCStatus)
        {
            short m_aa = 0;
            short m_bb = 0;
            short errCode = 0;
            // This getter records its type as GET, while the other readers here use READ.
            p.cmdType = (short)CmdType.GET;
            p.cmdName = "CJC_ENABLE_STATUS";

            if (io.useProtocol < Protocol.Modbus)
            {
                string uCmd = string.Empty;
                string rec = string.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    // For example, address 0x01 gives "~01C".
                    uCmd = string.Format("~{0:X2}C", io.netAddress);
                }
                else
                {
                    uCmd = string.Format("~{0:X2}S{1:X1}C", io.netAddress, io.slotLocate);
                }
                p.cmd = uCmd;
                // The rebuild works the same way as in Get17ZSingleEnded. Unlike there, an offline
                // TimeOut from a missing entry is kept and returned.
                if((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    int rH = -1;
                    string originalCmd = OffLineIO.GetCmd(io.slotLocate, "CJC_ENABLE_STATUS", ref rH);
                    if (originalCmd == string.Empty || rH < 0)
                        errCode = (short)ErrorCode.TimeOut;
                    else
                    {
                        // For example, a stored "7EC121F" gives '!' from "21" and "1", so at
                        // address 1 rec becomes "!011".
                        string val = Convert.ToChar(Convert.ToByte(originalCmd.Substring(originalCmd.Length - 3, 2), 16)).ToString();
                        string bb = originalCmd.Substring(3, 1);
                        rec = string.Format("{0}{1:X2}{2}", val, io.netAddress, bb);
                        errCode = (short)ErrorCode.NoError;
                    }
                }

                // Online, the send replaces both the rebuilt rec and errCode.
                if (!io.isOffline)
                {
                    errCode = IOAPI.doDCONCmd(io, p, ref m_bb, p.cmd, ref rec, ref m_aa);
                }
                if (errCode == (short)ErrorCode.NoError)
                {
                    p.responseTime = m_aa;
                    p.rec = rec;
                    // A reply must exist and start with '!'. Otherwise ResultStrCheckError is
                    // returned.
                    if (rec.Length > 0 && rec[0] == '!')
                    {
                        // The digit is parsed as decimal, not hex, so a non-digit character makes
                        // Convert.ToInt16 throw.
                        CJCStatus = Convert.ToInt16(rec.Substring(3, 1));
                        if((io.slotLocate >= 0 || io.isOffline )&& !io.module.remote8K)
                        {
                            int rH = -1;
                            string originalCmd = OffLineIO.GetCmd(io.slotLocate, "CJC_ENABLE_STATUS", ref rH);
                            string val = rec.Substring(3);
                            // The stored form is "7E" for '~', 'C', the value and "21F". This
                            // matches what the rebuild step parses. The entry fetched just before
                            // is overwritten without being used.
                            originalCmd = "7EC" + val + "21F";
                            string offCmd = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref rH, "CJC_ENABLE_STATUS", originalCmd);
                        }
                        
                        errCode = (short)ErrorCode.NoError;
                    }
                    else
                        errCode = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                // These defaults may be replaced by the table lookup. The frame is built and sent
                // whether or not the lookup succeeds.
                ushort regAdd = 0x46;
                ushort cMode = 0x00;
                if (!ModbusTool.GetModbusCmd(io, ref p,- 1, 1, ref regAdd, ref cMode))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                }
                // For example, address 1 with the default register gives "01 46 2D 00".
                p.cmd = string.Format("{0:X2} {1:X2} 2D 00", io.netAddress, regAdd);
                byte[] cCmd = Protocol.ModbusStrToByte(p.cmd);
                byte[] uCmd = new byte[1024];
                errCode = IOAPI.doModbusCmd(io, p, (short)cCmd.Length, cCmd, ref m_bb, uCmd, ref m_aa);
                if (errCode == (short)ErrorCode.NoError)
                {
                    // The status is the first data byte of the response.
                    CJCStatus = uCmd[3];
                    p.responseTime = m_aa;
                    p.rec = Protocol.ModbusByteToStr(uCmd, m_bb);
                    errCode = (short)ErrorCode.NoError;
                }
                else
                {
                    p.responseTime = m_aa;
                    p.rec = Protocol.ModbusByteToStr(uCmd, m_bb);
                }
            }

            return errCode;
        }

        /// <summary>
        /// Writes a cold-junction offset and returns an ErrorCode. chIndex -1 targets the whole
        /// module, and any other value targets one channel. On DCON the offset is sent as a sign
        /// followed by four hex digits of its magnitude. On Modbus it is sent as a high byte and a
        /// low byte.
        /// </summary>
        public static short SetCJCOffset(CIO io,ref CmdDebug p, short chIndex, short CJCOffset)
        {

            short m_aa = 0;
            short m_bb = 0;
            short m_cc = 0;
            // p is replaced here, unlike in the other setters, so the caller's original object is
            // not written to.
            p = new CmdDebug("");
            p.cmdType = (short)CmdType.SET;
            // The command name also selects the Modbus table entry looked up below.
            if (chIndex == -1)
                p.cmdName = "MODULE_CJC_OFFSET";
            else
              p.cmdName = Var.CHStr(chIndex) + "CJC_OFFSET";

            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    
                    string uCmd = string.Empty;
                    string rec = string.Empty;
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        // The channel form appends 'C' and one hex channel digit after the offset.
                        if (chIndex == -1)
                        {
                            // A non-negative offset keeps '+', and the ushort cast does not change
                            // it. For example, 20 at address 1 gives "$019+0014".
                            if (CJCOffset >= 0)
                            {
                                uCmd = string.Format("${0:X2}9+{1:X4}", io.netAddress, (ushort)CJCOffset);
                            }
                            else
                            {
                                // A negative offset is sent as '-' and its absolute value. For
                                // example, -20 gives "$019-0014". short.MinValue makes Math.Abs
                                // throw an OverflowException.
                                uCmd = string.Format("${0:X2}9-{1:X4}", io.netAddress, (ushort)Math.Abs(CJCOffset));
                            }
                        }
                        else
                        {
                            if (CJCOffset >= 0)
                            {
                                uCmd = string.Format("${0:X2}9+{1:X4}C{2:X1}", io.netAddress, (ushort)CJCOffset, chIndex);
                            }
                            else
                            {
                                uCmd = string.Format("${0:X2}9-{1:X4}C{2:X1}", io.netAddress, (ushort)Math.Abs(CJCOffset), chIndex);
                            }
                        }
                    }
                    else
                    {
                        // Slot modules put 'S' and the slot before the '9'. In the per-channel
                        // form, 'C' and the channel come before the '9' too.
                        if (chIndex == -1)
                        {
                            if (CJCOffset >= 0)
                            {
                                uCmd = string.Format("${0:X2}S{1:X1}9+{2:X4}", io.netAddress, io.slotLocate, (ushort)CJCOffset);
                            }
                            else
                            {
                                uCmd = string.Format("${0:X2}S{1:X1}9-{2:X4}", io.netAddress, io.slotLocate, (ushort)Math.Abs(CJCOffset));
                            }
                        }
                        else
                        {
                            if (CJCOffset >= 0)
                            {
                                // For example, address 1, slot 2, channel 3 and offset 20 give
                                // "$01S2C39+0014".
                                uCmd = string.Format("${0:X2}S{1:X1}C{2:X1}9+{3:X4}", io.netAddress, io.slotLocate, chIndex, (ushort)CJCOffset);
                            }
                            else
                            {
                                uCmd = string.Format("${0:X2}S{1:X1}C{2:X1}9-{3:X4}", io.netAddress, io.slotLocate, chIndex, (ushort)Math.Abs(CJCOffset));
                            }
                        }
                    }

                    p.cmd = uCmd;
                    // The store key is "MODULE_CJC_OFFSET" or "CH" plus the channel in decimal
                    // plus "_CJC_OFFSET". The saved value is the command from its fourth
                    // character, for example "9-0014".
                    if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                    {
                        int rH = -1;
                        // '$' is passed to the store as its code "24".
                        string val = uCmd.Substring(3);
                        string bb = string.Empty;
                        if (chIndex == -1)
                            bb = "MODULE_CJC_OFFSET";
                        else
                            bb = string.Format("CH{0}_CJC_OFFSET", chIndex);

                        // A negative rH is reported as TimeOut, and that result stands when
                        // offline.
                        rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref rH, string.Format("{0:X2}", Convert.ToByte(uCmd[0])), bb, val);
                        if (rH < 0)
                            m_cc = (short)ErrorCode.TimeOut;
                        else
                            m_cc = (short)ErrorCode.NoError;
                    }
                    // Online, the send result replaces the store result, and the reply must start
                    // with '!'.
                    if (!io.isOffline)
                    {
                        m_cc = IOAPI.doDCONCmd(io, p, ref m_bb, p.cmd, ref rec, ref m_aa);
                    }

                    if (m_cc == (short)ErrorCode.NoError)
                    {
                        p.responseTime = m_aa;
                        p.rec = rec;
                        if (rec.Length == 0 || rec[0] != '!')
                        {
                            m_cc = (short)ErrorCode.ResultStrCheckError;
                        }

                    }
                    break;
                    
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    // These are defaults that the table entry for p.cmdName may replace. When the
                    // lookup fails, the default register is still used.
                    short val2 = 0;
                    ushort regAdd = 0x46;
                    ushort cMode = 0;
                    // When the lookup fails, it is only logged and the write still goes ahead.
                    if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref regAdd, ref cMode))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                    }
                    // The offset is split into bytes from its two's-complement form, so -20
                    // (0xFFEC) gives a high byte of FF and a low byte of EC.
                    val2 = CJCOffset;
                    // The module-wide frame uses 00 as the channel byte. For example, address 1
                    // and -20 give "01 46 2C 00 FF EC".
                    if (chIndex == -1)
                        p.cmd = string.Format("{0:X2} {1:X2} 2C 00 {2:X2} {3:X2}", io.netAddress, regAdd, ((short)(val2 >> 8)) & 0xff, (short)(val2 & 0xff));
                    else
                    {
                        // Per-channel frames add 0x80 to the channel, so channel 3 becomes 83.
                        // Only the matching module ID sends the high byte. Other modules send 00
                        // and only the low byte, so -20 on channel 3 becomes "01 46 2C 83 00 EC".
                        if (io.module.ID.IndexOf("7019") >= 0)
                            p.cmd = string.Format("{0:X2} {1:X2} 2C {2:X2} {3:X2} {4:X2}", io.netAddress, regAdd, 0x80 + chIndex, ((short)(val2 >> 8)) & 0xff, (short)(val2 & 0xff));
                        else
                            p.cmd = string.Format("{0:X2} {1:X2} 2C {2:X2} 00 {3:X2}", io.netAddress, regAdd, 0x80 + chIndex,(short)(val2 & 0xff));
                    }
                    byte[] cCmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] bCmd = new byte[1024];
                    // p.rec gets the reply bytes as text whether the send succeeds or fails.
                    m_cc = IOAPI.doModbusCmd(io, p, (short)cCmd.Length, cCmd, ref m_bb, bCmd, ref m_aa);
                    if (m_cc == (short)ErrorCode.NoError)
                    {
                        p.responseTime = m_aa;
                        p.rec = Protocol.ModbusByteToStr(bCmd, m_bb);
                        m_cc = (short)ErrorCode.NoError;
                    }
                    else
                    {
                        p.responseTime = m_aa;
                        p.rec = Protocol.ModbusByteToStr(bCmd, m_bb);
                    }
                    break;
                default:
                    m_cc = (short)ErrorCode.CmdError;
                    break;
            }
            // This returns the send result, CmdError for an unknown protocol, or on DCON the store
            // or reply-check result.
            return m_cc;

        }
  
    }
}
