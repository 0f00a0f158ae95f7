/*
 * Builds, sends and decodes analog-output commands for I/O modules: output values, power-on and
 * safe values, range and slew settings, wiring and line status, and a packed power-train word.
 * Most methods choose between a DCON text command and a Modbus route from io.useProtocol. On the
 * DCON side the text depends on the module ID, the channel count aoCh and the value format fmt: 0
 * and 1 are signed decimal text with three or two decimals, and 2 is hex. When io.slotLocate is
 * non-negative or io.isOffline is set, and the module is not remote8K, a reply is synthesized
 * from, or recorded into, the OffLineIO store. When io is not offline, the real command then
 * replaces that result. Each method names its command in the CmdDebug p and returns a short
 * ErrorCode value.
 */
using System;

namespace LANNOTRA
{    
    #region AO
    /// <summary>
    /// Analog Output
    /// </summary>
    public static class AOProtocol
    {

        #region Write Analog Output ( FMT:0 as _AO; FMT:1 as _xx_AO; FMT:2 As *_AO )
        /// <summary>
        /// Write AO Code
        /// </summary>
        /// <param name="p">Debug Prameter</param>
        /// <param name="chIndex">Channel Index (-1 as excitation output)</param>
        /// <param name="fmt">0 as Engineer,1 as XX_AO, 2 as HEX_AO</param>
        /// <param name="fValue">Engineering Value</param>
        /// <param name="lValue">HEX Value</param>
        /// <returns>Return Value</returns>
        public static short Write_AO(CIO io, ref CmdDebug p, short chIndex, short fmt, float fValue, int lValue)
        {
            // The DCON branch builds one write string from the module family, then either records
            // it offline or sends it, and accepts a reply whose first character is '>' or '!'. The
            // Modbus branch writes one register instead. rCode holds the offline result only until
            // the online call, if one runs, overwrites it.
            short cmdNo = 0;
            short lTimeRec = 0;

            short rCode = 0;
            string strSend = string.Empty;
            // The caller's CmdDebug is replaced rather than reused, so any earlier contents of p
            // are lost after this call.
            p = new CmdDebug("");
            p.cmdType = (short)CmdType.OUTPUT;
            // Only chIndex -1 gets the excitation name. Every other index gets the Var.CHStr
            // prefix, so channel 0 and channel 1 produce different names.
            if (chIndex == -1) p.cmdName = "EXCITATION_AO"; else p.cmdName = Var.CHStr(chIndex) + "AO";
            // A useProtocol below 1 takes the DCON text path. Any other value goes to the Modbus
            // branch further down, which never builds a DCON string.
            if (io.useProtocol < 1)
            {
                string strRec = string.Empty;
                // moduleType -1 builds commands from the net address and channel only. Any other
                // moduleType uses the slot-and-channel form in the else branch.
                if (io.module.moduleType == -1)
                {
                    // IDs starting with "X" put one hex channel digit after the two-digit address.
                    // The '+' is added by hand only for non-negative values, because the custom
                    // format writes its own '-'. For example, address 1, channel 2 and 4.0 give
                    // "#012+04.000", and -4.0 gives "#012-04.000".
                    if (io.module.ID.Substring(0,1) == "X")
                    {
                        if (fValue >= 0) strSend = string.Format("#{0:X2}{1:X1}+{2:00.000}", io.netAddress, chIndex, fValue);
                        else strSend = string.Format("#{0:X2}{1:X1}{2:00.000}", io.netAddress, chIndex, fValue);
                    }
                    else
                    {
                        // Any ID containing "7016" ignores chIndex, fmt and lValue and always
                        // sends the fixed "$AA7" header with a signed three-decimal value. For
                        // example, address 0x1F and 2.5 give "$1F7+02.500".
                        if (io.module.ID.IndexOf("7016") >= 0)
                        {
                            if (fValue >= 0) strSend = string.Format("${0:X2}7+{1:00.000}", io.netAddress, fValue);
                            else strSend = string.Format("${0:X2}7{1:00.000}", io.netAddress, fValue);
                        }
                        else
                        {
                            // The layout depends on the output channel count. A count of 3, or any
                            // count not listed, leaves strSend empty.
                            switch (io.module.aoCh)
                            {
                                case 4:
                                    if (io.module.ID == "Z2024")
                                    {
                                        switch (fmt)
                                        {
                                            case 0:
                                                // Format 0 writes an explicit sign followed by the
                                                // absolute value, so the digit layout stays the same
                                                // for both signs. For example, -2.5 gives "-02.500"
                                                // and 12.345 gives "+12.345".
                                                if (fValue >= 0) strSend = string.Format("+{0:00.000}", fValue);
                                                else strSend = string.Format("-{0:00.000}", Math.Abs(fValue));
                                                break;
                                            case 1:
                                                // Format 1 writes three integer digits and two
                                                // decimals. For example, 20 gives "+020.00" and
                                                // -3.25 gives "-003.25".
                                                if (fValue >= 0) strSend = string.Format("+{0:000.00}", fValue);
                                                else strSend = string.Format("-{0:000.00}", Math.Abs(fValue));
                                                break;
                                            case 2:
                                                // Format 2 writes lValue as hex with at least four
                                                // digits. For example, 0x0ABC gives "0ABC".
                                                strSend = string.Format("{0:X4}", lValue);
                                                break;
                                        }
                                        strSend = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, strSend);
                                    }
                                    else if (io.module.ID.IndexOf("7024C") >= 0 ||
                                        io.module.ID.IndexOf("7024U") >= 0 || io.module.ID == "7024UD" || io.module.ID == "97024")
                                    {
                                        // For the 7024C, 7024U, 7024UD and 97024 IDs, each fmt
                                        // case adds the header itself. Format 2 masks lValue to 16
                                        // bits, so -1 is sent as "FFFF" and 0x1ABCD as "ABCD".
                                        switch (fmt)
                                        {
                                            case 0:
                                                if (fValue >= 0) strSend = string.Format("+{0:00.000}", fValue);
                                                else strSend = string.Format("-{0:00.000}", Math.Abs(fValue));
                                                strSend = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, strSend);
                                                break;
                                            case 1:
                                                if (fValue >= 0) strSend = string.Format("+{0:000.00}", fValue);
                                                else strSend = string.Format("-{0:000.00}", Math.Abs(fValue));
                                                strSend = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, strSend);
                                                break;
                                            case 2:
                                                strSend = string.Format("#{0:X2}{1:X1}{2:X4}", io.netAddress, chIndex, lValue & 0xFFFF);
                                                break;
                                        }
                                    }
                                    else
                                    {
                                        // Every other four-channel module always sends format-0
                                        // text from fValue, whatever fmt and lValue hold.
                                        if (fValue >= 0) strSend = string.Format("+{0:00.000}", fValue);
                                        else strSend = string.Format("-{0:00.000}", Math.Abs(fValue));
                                        strSend = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, strSend);
                                    }
                                    break;
                                case 2:
                                case 8:
                                    // Two- and eight-channel modules share these rules. Only
                                    // format 0 and format 2 vary by module ID.
                                    switch (fmt)
                                    {
                                        case 0:
                                            if (io.module.ID.IndexOf("7028C") >= 0)
                                            {
                                                strSend = string.Format("+{0:00.000}", fValue);
                                                strSend = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, strSend);
                                            }
                                            else
                                            {
                                                // IDs containing "22", and 87026, get no '+' for
                                                // positive values: address 1, channel 0 and 5.0 give
                                                // "#0105.000". A negative value still carries the
                                                // '-' that the custom format writes.
                                                if (io.module.ID.IndexOf("22") >= 0 || io.module.ID=="87026")
                                                {
                                                    strSend = string.Format("{0:00.000}", fValue);
                                                    strSend = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, strSend);
                                                }
                                                else
                                                {
                                                    if (fValue >= 0) strSend = string.Format("+{0:00.000}", fValue);
                                                    else strSend = string.Format("-{0:00.000}", Math.Abs(fValue));
                                                    strSend = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, strSend);
                                                }
                                            }
                                            break;

                                        // Format 1 text is the same for every two- or
                                        // eight-channel module.
                                        case 1:
                                            if (fValue >= 0) strSend = string.Format("+{0:000.00}", fValue);
                                            else strSend = string.Format("-{0:000.00}", Math.Abs(fValue));
                                            strSend = string.Format("#{0:X2}{1:X1}{2}", io.netAddress, chIndex, strSend);
                                            break;
                                        case 2:
                                            // IDs containing "22", and 87028C, keep 12 bits and
                                            // write three hex digits, so 0x1ABC becomes "ABC". All
                                            // other modules keep 16 bits and write four digits.
                                            if (io.module.ID.IndexOf("22") >= 0 || io.module.ID == "87028C")
                                                strSend = string.Format("#{0:X2}{1:X1}{2:X3}", io.netAddress, chIndex, lValue & 0xFFF);
                                            else strSend = string.Format("#{0:X2}{1:X1}{2:X4}", io.netAddress, chIndex, lValue & 0xFFFF);
                                            break;
                                    }
                                    break;

                                case 1:
                                    // Single-channel 7021 IDs leave the channel digit out of the
                                    // command. Format 0 writes no sign for positive values, as in
                                    // "#0105.000", and format 2 writes three hex digits masked to
                                    // 12 bits.
                                    if (io.module.ID.IndexOf("7021") >= 0)
                                    {
                                        switch (fmt)
                                        {
                                            case 0:
                                                strSend = string.Format("{0:00.000}", fValue);
                                                strSend = string.Format("#{0:X2}{1}", io.netAddress, strSend);
                                                break;
                                            case 1:
                                                if (fValue >= 0) strSend = string.Format("+{0:000.00}", fValue);
                                                else strSend = string.Format("-{0:000.00}", Math.Abs(fValue));
                                                strSend = string.Format("#{0:X2}{1}", io.netAddress, strSend);
                                                break;
                                            case 2:
                                                strSend = string.Format("#{0:X2}{1:X3}", io.netAddress, lValue & 0xFFF);
                                                break;
                                        }
                                    }
                                    else if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1")
                                    {
                                        // LC221 and tDA1P1R1 always send a fixed channel character
                                        // '0' after the address, whatever chIndex holds. For
                                        // example, 5.0 at address 1 gives "#010+05.000".
                                        switch (fmt)
                                        {
                                            case 0:
                                                if (fValue >= 0) strSend = string.Format("+{0:00.000}", fValue);
                                                else strSend = string.Format("-{0:00.000}", Math.Abs(fValue));
                                                strSend = string.Format("#{0:X2}0{1}", io.netAddress, strSend);
                                                break;
                                            case 1:
                                                if (fValue >= 0) strSend = string.Format("+{0:000.00}", fValue);
                                                else strSend = string.Format("-{0:000.00}", Math.Abs(fValue));
                                                strSend = string.Format("#{0:X2}0{1}", io.netAddress, strSend);
                                                break;
                                            case 2:
                                                strSend = string.Format("#{0:X2}0{1:X4}", io.netAddress, lValue & 0xFFFF);
                                                break;
                                        }
                                    }
                                    break;
                                // A three-channel count builds no text here, so strSend stays
                                // empty.
                                case 3:
                                    break;
                            }
                        }

                    }
                }
                else
                {//I-7000
                    // Slot-located modules always send format-0 text and ignore fmt and lValue.
                    // For example, address 2, slot 3, channel 1 and 5.0 give "#02S3C1+05.000".
                    if (fValue >= 0) strSend = string.Format("+{0:00.000}", fValue);
                    else strSend = string.Format("-{0:00.000}", Math.Abs(fValue));
                    strSend = string.Format("#{0:X2}S{1:X1}C{2:X1}{3}", io.netAddress, io.slotLocate, chIndex, strSend);
                }
                // p.cmd records the text even when no command is sent, because the module is
                // offline.
                p.cmd = strSend;
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    int ret = -1;
                    string strTemp = string.Empty;
                    string strName = string.Empty;
                    if(io.module.ID.IndexOf("7016")>=0)
                    {
                        // For 7016 IDs, the stored text drops the leading character and the two
                        // address digits, and the leading character is passed separately as two
                        // hex digits. For example, "$017+01.000" is stored as "7+01.000" under
                        // "EXCITATION_AO".
                        strTemp = strSend.Substring(3);
                        strName = "EXCITATION_AO";
                        strRec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref ret, string.Format("{0:X2}", Convert.ToByte(strSend[0])), strName, strTemp);
                        // A negative ret from OffLineIO.SetCmd is reported as TimeOut. Any other
                        // ret counts as success.
                        if (ret < 0) rCode = (short)ErrorCode.TimeOut;
                        else rCode = (short)ErrorCode.NoError;
                    }
                    else
                    {
                        // Non-7016 modules record nothing here. They get a canned ">" reply, which
                        // passes the reply check below.
                        strRec = ">";
                        rCode = (short)ErrorCode.NoError;
                    }
                }


                // The real command is sent only when io is not offline. Its return code and reply
                // replace anything the offline block set.
                if (!io.isOffline)
                {
                    rCode = IOAPI.doDCONCmd(io, p, ref cmdNo, p.cmd, ref strRec, ref lTimeRec);
                }

                if (rCode == (short)ErrorCode.NoError)
                {
                    p.responseTime = lTimeRec;
                    p.rec = strRec;
                    // Both '>' and '!' as the first character of the reply count as success. Any
                    // other first character yields ResultStrCheckError, and a failed send returns
                    // its own code unchanged.
                    if (strRec.Substring(0, 1) == ">" || strRec.Substring(0, 1) == "!")
                    {
                        // A '!' reply while io.wdtTimeout is set raises a configuration event that
                        // says to clear the WDT status before output. The write is still reported
                        // as NoError.
                        if (strRec.Substring(0,1) == "!" && io.wdtTimeout)
                        {
                            EventCenter.OnIOConfigEvent(io, 1, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                        }
                        return (short)ErrorCode.NoError;
                    }
                    else
                        return (short)ErrorCode.ResultStrCheckError;
                }
                else
                    return rCode;
            }
            else
            {
                // GetModbusCmd is called with qty in the fifth position and addr in the sixth.
                // addr, the second slot, is the register that modWriteInt later receives.
                ushort addr = 0, qty = 6;
                ushort[] nValue = new ushort[14];
                string strTemp = string.Empty;

                // When the lookup fails, the failure is logged and a register is derived from the
                // module layout instead.
                if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref qty, ref addr))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    if (io.module.ID.IndexOf("7016") >= 0)
                    {
                        // 7016 IDs write to register 32, with fValue scaled by 1000 and truncated
                        // to short. For example, 2.5 becomes 2500 and 1.2345 becomes 1234.
                        addr = 32;
                        rCode = ModFun.modWriteInt(io, ref p, addr, (short)(fValue * 1000));
                    }
                    else
                    {
                        // Modules with analog inputs place outputs at 32 + chIndex, so channel 1
                        // goes to register 33. Modules without inputs use chIndex itself as the
                        // register.
                        if (io.module.aiCh > 0) addr = (ushort)(32 + chIndex);
                        else addr = (ushort)(chIndex);
                        // Format 0 sends (short)fValue, which drops the fraction, so 3.7 becomes
                        // 3. Formats 1 and 2 both send lValue truncated to short.
                        if (fmt == 0)
                        {
                            rCode = ModFun.modWriteInt(io, ref p, addr, (short)fValue);
                        }
                        else
                        {
                            rCode = ModFun.modWriteInt(io, ref p, addr, (short)lValue);
                        }
                    }
                    
                }
                else
                {
                    // When the lookup succeeds, the same format rule applies at the register the
                    // lookup returned.
                    if (fmt == 0)
                    {
                        rCode = ModFun.modWriteInt(io, ref p, addr, (short)fValue);
                    }
                    else
                    {
                        rCode = ModFun.modWriteInt(io, ref p, addr, (short)lValue);
                    }
                }
                // A zero return from modWriteInt is mapped to NoError and may raise the WDT event.
                // Any other code is returned as it is.
                if (rCode == 0)
                {
                    if (io.wdtTimeout) EventCenter.OnIOConfigEvent(io, 1, "Host WDT Timeout", "Module Enter Safe Value,Clear WDT Status Before Output");
                    rCode = (short)ErrorCode.NoError;
                }
                return rCode;
            }
        }
        #endregion Write Analog Output ( FMT:0 as _AO; FMT:1 as _xx_AO; FMT:2 As *_AO )

        #region Read Analog Output ( FMT:0 or 1 as _AO; FMT:2 As *_AO )
        /// <summary>
        /// Reads the current output of one channel. The DCON branch sends a "$AA6" or "$AA8" style
        /// query, or takes a reply rebuilt from the offline store, and parses a '!' reply into
        /// fValue for formats 0 and 1 or into lValue for format 2. The Modbus branch reads one
        /// register.
        /// </summary>
        public static short Read_AO(CIO io, ref CmdDebug p, short chIndex, short fmt, ref float fValue, ref int lValue)
        {
            short cmdNo = 0;
            short lTimeRec = 0;
            string strRec = string.Empty;
            short rCode = 0;
            // As in Write_AO, p is replaced with a fresh CmdDebug, so the caller receives a new
            // object.
            p = new CmdDebug("");
            p.cmdType = (short)CmdType.READ;
            // Any negative chIndex selects the excitation name here, whereas Write_AO uses this
            // name only for -1.
            if (chIndex < 0) p.cmdName = "EXCITATION_AO"; else p.cmdName = Var.CHStr(chIndex) + "AO";
            if (io.useProtocol < 1)
            {
                string strSend = string.Empty;
                if (io.module.moduleType < 0)
                {

                    // Most 7016 IDs query with "$AA6" and no channel. The four excluded ID forms
                    // fall through to the channel-count rules below.
                    if (io.module.ID.IndexOf("7016") >=0 && io.module.ID != "87026P" &&
                        io.module.ID!="Z2026" && io.module.ID!="ZT-2026" && io.module.ID.Substring(0,1) != "X")
                    {
                        strSend = string.Format("${0:X2}6", io.netAddress);
                    }
                    else
                    {
                        // Single-channel modules send "$AA8", or "$AA80" for LC221, tDA1P1R1 and
                        // LC223. Multi-channel modules add one hex channel digit, so channel 10 is
                        // sent as 'A'.
                        if (io.module.aoCh == 1)
                        {
                            if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1" || io.module.ID=="LC223") strSend = string.Format("${0:X2}80", io.netAddress);
                            else strSend = string.Format("${0:X2}8", io.netAddress);
                        }
                        else
                        {
                            strSend = string.Format("${0:X2}8{1:X1}", io.netAddress, chIndex);
                        }
                    }
                }
                else//I-7000
                {
                    // Slot-located modules use the slot-and-channel form, ending in '6'.
                    strSend = string.Format("${0:X2}S{1:X1}C{2:X1}6", io.netAddress, io.slotLocate, chIndex);
                }
                p.cmd = strSend;

                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    int ret = -1;
                    string strTemp = string.Empty;
                    if (io.module.ID.IndexOf("7016") >= 0)
                    {
                        strTemp = OffLineIO.GetCmd(io.slotLocate, "EXCITATION_AO", ref ret);
                    }
                    else
                    {
                        // Non-7016 modules read the channel's stored power-on EEP record. The
                        // channel number in the key is written in decimal.
                        strTemp = OffLineIO.GetCmd(io.slotLocate, "CH" + chIndex.ToString() + "_AO_POWER_ON_VALUE_EEP", ref ret);
                    }
                    // An empty record or a negative ret is reported as TimeOut. The online send
                    // can still replace that result.
                    if (strTemp == string.Empty || ret < 0) rCode = (short)ErrorCode.TimeOut;
                    else
                    {
                        // The reply is rebuilt in three parts. The leading character comes from
                        // the two hex digits just before the record's last character. The address
                        // is written as two hex digits. The payload is taken from index 3 for 7016
                        // IDs, seven characters long, and otherwise is the record minus five
                        // leading and three trailing characters. For example, a 15-character
                        // record yields the seven characters at indices 5 to 11.
                        string str1 = Convert.ToChar(Convert.ToByte(strTemp.Substring(strTemp.Length - 3, 2), 16)).ToString();
                        string str2 = string.Empty;
                        if (io.module.ID.IndexOf("7016") >= 0) str2 = strTemp.Substring(3, 7);
                        else str2 = strTemp.Substring(5, strTemp.Length - 8);
                        strRec = string.Format("{0}{1:X2}{2}", str1, io.netAddress, str2);
                        rCode = (short)ErrorCode.NoError;
                    }
                }

                if (!io.isOffline)
                {
                    rCode = IOAPI.doDCONCmd(io, p, ref cmdNo, p.cmd, ref strRec, ref lTimeRec);
                }

                if (rCode == (short)ErrorCode.NoError)
                {
                    p.responseTime = lTimeRec;
                    p.rec = strRec;
                    if (strRec[0] == '!')
                    {
                        if (fmt == 2)
                        {
                            // Format 2 needs at least five characters and parses everything from
                            // index 3 as a 16-bit hex value, so the sign comes from the top bit.
                            // For example, "!010800" gives 2048 and "!01FFFF" gives -1.
                            if (strRec.Length < 5) return (short)ErrorCode.DataError;
                            lValue = Convert.ToInt16(strRec.Substring(3), 16);
                        }
                        else
                        {
                            // Formats 0 and 1 need at least seven characters and parse the text
                            // from index 3 with Var.provider as the format provider. For example,
                            // "!01+05.000" gives 5.0.
                            if (strRec.Length < 7) return (short)ErrorCode.DataError;
                            fValue = Convert.ToSingle(strRec.Substring(3), Var.provider);
                        }
                        rCode = (short)ErrorCode.NoError;
                    }
                    else
                        rCode = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                // Here qty fills the fifth slot of GetModbusCmd and is passed first to modReadInt,
                // with addr second. If the lookup fails, addr becomes 32 for 7016 IDs and 64 +
                // chIndex otherwise, so channel 2 reads register 66.
                ushort addr = 64,qty=3;
                string strTemp = string.Empty;
                if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref qty, ref addr))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    if (io.module.ID.IndexOf("7016") >= 0) addr = 32;
                    else addr = (ushort)(64+chIndex);
                }
                ushort sValue = 0;
                // The register is cast to short, so 0xFFFF arrives as -1. fValue receives that
                // signed count with no scaling applied.
                rCode = ModFun.modReadInt(io, ref p, qty, addr, ref sValue);
                if (rCode == (short)ErrorCode.NoError)
                {
                    if (fmt == 2)
                    {
                        lValue = (short)sValue;
                    }
                    else
                    {
                        fValue = (short)sValue;
                    }
                }
            }
            return rCode;
        }
        #endregion Read Analog Output ( FMT:0 or 1 as _AO; FMT:2 As *_AO )

        #region Read Last Analog Output ( FMT:0 or 1 as _AO; FMT:2 As *_AO )
        /// <summary>
        /// Reads the last output value of one channel. Unlike Read_AO, p is not replaced here, so
        /// the caller must pass an existing CmdDebug. The offline branch always uses the channel's
        /// power-on EEP record.
        /// </summary>
        public static short Read_LastAO(CIO io, ref CmdDebug p, short chIndex, short fmt, ref float fValue, ref int lValue)
        {
            short cmdNo = 0;
            short lTimeRec = 0;
            short rCode = 0;
            p.cmdType = (short)CmdType.READ;
            p.cmdName = Var.CHStr(chIndex) + "LAST_AO";
            if (io.useProtocol < 1)
            {
                string strSend = string.Empty;
                string strRec = string.Empty;
                if (io.module.moduleType < 0)
                {

                    // Single-channel modules query with "$AA6", or "$AA80" for LC221, tDA1P1R1 and
                    // LC223. Multi-channel modules send "$AA6" followed by one hex channel digit.
                    if (io.module.aoCh == 1)
                    {
                        if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1" || io.module.ID == "LC223") strSend = string.Format("${0:X2}80", io.netAddress);
                        else strSend = string.Format("${0:X2}6", io.netAddress);
                    }
                    else
                    {
                        strSend = string.Format("${0:X2}6{1:X1}", io.netAddress, chIndex);
                    }
                }

                p.cmd = strSend;
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    int ret = -1;
                    string strTemp = string.Empty;

                    // The offline record and its rebuild match Read_AO's non-7016 case: the
                    // leading character comes from the hex pair before the last character, and the
                    // payload drops five leading and three trailing characters.
                    strTemp = OffLineIO.GetCmd(io.slotLocate, "CH" + chIndex.ToString() + "_AO_POWER_ON_VALUE_EEP", ref ret);

                    if (strTemp == string.Empty || ret < 0) rCode = (short)ErrorCode.TimeOut;
                    else
                    {
                        string str1 = Convert.ToChar(Convert.ToByte(strTemp.Substring(strTemp.Length - 3, 2), 16)).ToString();
                        string str2 = strTemp.Substring(5, strTemp.Length - 8);
                        strRec = string.Format("{0}{1:X2}{2}", str1, io.netAddress, str2);
                        rCode = (short)ErrorCode.NoError;
                    }
                }

                if (!io.isOffline)
                {
                    rCode = IOAPI.doDCONCmd(io, p, ref cmdNo, p.cmd, ref strRec, ref lTimeRec);
                }

                if (rCode == (short)ErrorCode.NoError)
                {
                    p.responseTime = lTimeRec;
                    p.rec = strRec;
                    // The reply is parsed exactly as in Read_AO: at least five characters for hex
                    // format 2, and at least seven for decimal text.
                    if (strRec[0] == '!')
                    {
                        if (fmt == 2)
                        {
                            if (strRec.Length < 5) return (short)ErrorCode.DataError;
                            lValue = Convert.ToInt16(strRec.Substring(3), 16);
                        }
                        else
                        {
                            if (strRec.Length < 7) return (short)ErrorCode.DataError;
                            fValue = Convert.ToSingle(strRec.Substring(3), Var.provider);
                        }
                        rCode = (short)ErrorCode.NoError;
                    }
                    else
                        rCode = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                // This lookup fills addr in the fifth slot and qty in the sixth. Both are passed
                // to modReadInt in that order, so qty here plays the register role that addr plays
                // in Read_AO.
                ushort addr = 3, qty = 0;
                string strTemp = string.Empty;
                if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref addr, ref qty))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    // The fallback register follows Write_AO: 32 + chIndex when the module has
                    // analog inputs, otherwise chIndex.
                    if (io.module.aiCh > 0) qty = (ushort)(32 + chIndex);
                    else qty = (ushort)(chIndex);
                }
                ushort sValue = 0;
                rCode = ModFun.modReadInt(io, ref p, addr, qty, ref sValue);
                if (rCode == (short)ErrorCode.NoError)
                {
                    if (fmt == 2)
                    {
                        lValue = (short)sValue;
                    }
                    else
                    {
                        fValue = (short)sValue;
                    }
                }
            }
            return rCode;
        }
        #endregion Read Last Analog Output ( FMT:0 or 1 as _AO; FMT:2 As *_AO )

        #region Get Channel Wiring Status
        /// <summary>
        /// Reads a per-channel wiring status byte and spreads it into ChBitArr through
        /// Utility.toBinary, using aoCh as the bit count. The DCON branch sends "$AAB" and the
        /// Modbus branch reads coils. Protocols not listed in the switch do nothing and return 0.
        /// </summary>
        public static short GetChWiringStatus(CIO io, ref CmdDebug p, ref uint ChStatus, byte[] ChBitArr)
        {
            short cmdNo = 0;
            short lTimeRec = 0;
            short rCode = 0;
            p.cmdType = (short)CmdType.READ;
            p.cmdName = "WIRING_STATUS";
            switch (io.useProtocol)
            {
                // DCON and Invalid share the text path. There is no offline stub here, so the
                // command is sent even when io.isOffline is set.
                case Protocol.DCON:
                case Protocol.Invalid:
                    string strSend = string.Empty;
                    string strRec = string.Empty;
                    if (io.module.moduleType == -1)
                    {
                        // Standalone modules send "$AAB". Any other moduleType uses the slot form
                        // "$AAS{slot}B".
                        strSend = string.Format("${0:X2}B", io.netAddress);
                    }
                    else//I-7000
                    {
                        strSend = string.Format("${0:X2}S{1:X1}B", io.netAddress, io.slotLocate);
                    }
                    p.cmd = strSend;
                    rCode = IOAPI.doDCONCmd(io, p, ref cmdNo, strSend, ref strRec, ref lTimeRec);
                    if (rCode == (short)ErrorCode.NoError)
                    {
                        p.responseTime = lTimeRec;
                        p.rec = strRec;
                        if (strRec[0] == '!')
                        {
                            // Only the two hex digits at indices 3 and 4 are used. For example,
                            // "!0105" gives ChStatus 5, which is then expanded into ChBitArr.
                            ChStatus = Convert.ToUInt32(strRec.Substring(3, 2), 16);
                            Utility.toBinary(ChStatus, io.module.aoCh, ChBitArr);
                            rCode = (short)ErrorCode.NoError;
                        }
                        else
                            rCode = (short)ErrorCode.ResultStrCheckError;
                    }
                    break;
                case Protocol.ModbusTCP:
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                    ushort addr = 0, qty = 0;
                    string strTemp = string.Empty;
                    // The lookup uses channel -1 for the whole module. If no entry is found, the
                    // method only logs, and rCode stays 0.
                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref addr, ref qty))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                    }
                    else
                    {
                        byte[] values = new byte[4];
                        // Coils are read into a four-byte buffer. Only values[0] becomes ChStatus
                        // before being expanded over aoCh bits.
                        rCode = ModFun.modReadCoils(io, ref p, addr, qty, io.module.aoCh, 1, values);
                        if(rCode == 0)
                        {
                            ChStatus = values[0];
                            Utility.toBinary(ChStatus, io.module.aoCh, ChBitArr);
                            rCode = (short)ErrorCode.NoError;
                        }
                    }

                    break;
            }
            return rCode;
        }
        #endregion Get Channel Wiring Status

        #region Read AO Line Status
        /// <summary>
        /// Sends the same "$AAB" query as GetChWiringStatus. The difference is that it parses
        /// everything after index 2 as a 16-bit hex value, so "!0105" gives 5 and "!01FF00" gives
        /// -256. Any protocol value of 1 or above returns CmdError without sending anything.
        /// </summary>
        public static short Read_AOLineStatus(CIO io, ref CmdDebug p, ref short status,byte[] bitArr)
        {
            short cmdNo = 0;
            short lTimeRec = 0;
            string strRec = string.Empty;
            short rCode = 0;
            p.cmdType = (short)CmdType.READ;
            p.cmdName = "AO_LINESTATUS";
            if (io.useProtocol < 1)
            {
                string strSend = string.Empty;
                if (io.module.moduleType == -1)
                {
                    strSend = string.Format("${0:X2}B", io.netAddress);
                }
                else p.cmd = strSend;

                // No offline stub applies here, so the query goes out on every DCON call.
                rCode = IOAPI.doDCONCmd(io, p, ref cmdNo, strSend, ref strRec, ref lTimeRec);            
                if (rCode == (short)ErrorCode.NoError)
                {
                    p.responseTime = lTimeRec;
                    p.rec = strRec;
                    if (strRec[0] == '!')
                    {
                        status = Convert.ToInt16(strRec.Substring(3), 16);
                        // The status is widened to uint and expanded over aoCh bits into bitArr.
                        Utility.toBinary((uint)status, io.module.aoCh, bitArr);
                        rCode = (short)ErrorCode.NoError;
                    }
                    else
                        rCode = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                rCode = (short)ErrorCode.CmdError;
            }
            return rCode;
        }
        #endregion Read AO Line Status

        #region Set Power On Value
        /// <summary>
        /// Sets a channel's power-on value. Online, the DCON command carries only the address and
        /// channel. fValue and hValue reach only the offline records built below and the Modbus
        /// writes. p is not replaced, so the caller must supply one.
        /// </summary>
        public static short SetPowerOn_AO(CIO io, ref CmdDebug p, short fmt, short chIndex, short hValue, float fValue)
        {
            short cmdNo = 0;
            short lTimeRec = 0;
            short rCode = 0;
            p.cmdType = (int)CmdType.SET;
            p.cmdName = Var.CHStr((int)chIndex) + "AO_POWERON";
            if (io.useProtocol < 1)
            {
                string strSend = string.Empty;
                string strRec = string.Empty;
                if (io.module.moduleType == -1)
                {
                    
                    // 7016 IDs send "$AAS" with no channel digit.
                    if (io.module.ID.IndexOf("7016") >= 0)
                    {
                        strSend = string.Format("${0:X2}S", io.netAddress);
                    }
                    else
                    {
                        // Single-channel modules send "$AA4", or "$AA40" for LC221 and tDA1P1R1.
                        // Two-, four- and eight-channel modules send "$AA4" followed by one hex
                        // channel digit. A three-channel count leaves the command empty.
                        switch (io.module.aoCh)
                        {
                            case 1:
                                if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1") strSend = string.Format("${0:X2}40", io.netAddress);
                                else strSend = string.Format("${0:X2}4", io.netAddress);
                                break;
                            case 2:
                            case 4:
                            case 8:
                                strSend = string.Format("${0:X2}4{1:X1}", io.netAddress, chIndex);
                                break;
                            case 3:
                                break;
                        }
                    }
                }
                else
                {//I-7000
                    // Slot-located modules use the slot-and-channel form ending in '4'.
                    strSend = string.Format("${0:X2}S{1:X1}C{2:X1}4", io.netAddress, io.slotLocate, chIndex);
                }
                p.cmd = strSend;

                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    int ret = -1;
                    string strTemp = string.Empty;
                    if (io.module.ID.IndexOf("7016") >= 0)
                    {
                        // 7016 IDs store a channel digit followed by signed three-decimal text.
                        // For example, channel 0 and 2.5 give "0+02.500".
                        if (fValue >= 0) strTemp = string.Format("{0:X1}+{1:00.000}", chIndex, fValue);
                        else strTemp = string.Format("{0:X1}{1:00.000}", chIndex, fValue);
                    }
                    else
                    {
                        switch (io.module.aoCh)
                        {
                            case 2:
                            case 4:
                            case 8:
                                switch (fmt)
                                {
                                    case 0: //0000000.000
                                        // For channel 1 and 5.0, IDs containing "22" and 87026
                                        // store "105.000". Other modules store "1+05.000", and
                                        // -5.0 is stored as "1-05.000".
                                        if (io.module.ID.IndexOf("22") >= 0 || io.module.ID== "87026")
                                        {
                                            strTemp = string.Format("{0:X1}{1:00.000}", chIndex, fValue);
                                        }
                                        else
                                        {
                                            if (fValue >= 0) strTemp = string.Format("{0:X1}+{1:00.000}", chIndex, fValue);
                                            else strTemp = string.Format("{0:X1}{1:00.000}", chIndex, fValue);    
                                        }
                                        break;
                                    case 1: //0000000.00
                                        // Format 1 always inserts '+' and keeps two decimals. For
                                        // example, channel 1 and 20 give "1+020.00".
                                        strTemp = string.Format("{0:X1}+{1:000.00}", chIndex, fValue);
                                        break;
                                    case 2: //0000
                                        // 87028C and IDs containing "22" store three hex digits
                                        // masked to 12 bits. 87024C and the others store four
                                        // digits. For example, channel 2 and hValue 0x0800 give
                                        // "2800" or "20800".
                                        if (io.module.ID == "87028C"||io.module.ID=="87024C")
                                        {
                                            if (io.module.ID == "87028C") strTemp = string.Format("{0:X1}{1:X3}", chIndex, hValue & 0xFFF);
                                            else strTemp = string.Format("{0:X1}{1:X4}", chIndex, hValue & 0xFFFF);
                                        }
                                        else
                                        {
                                            if (io.module.ID.IndexOf("22") >= 0) strTemp = string.Format("{0:X1}{1:X3}", chIndex, hValue & 0xFFF);
                                            else strTemp = string.Format("{0:X1}{1:X4}", chIndex, hValue & 0xFFFF);
                                        }                                        
                                        break;
                                }
                                break;
                            case 1:
                                switch (fmt)
                                {
                                    case 0: //0000000.000
                                        // For single-channel modules in format 0, 7021 stores
                                        // unsigned text, 7021A adds '+' to positive values, and
                                        // LC221 or tDA1P1R1 store a channel digit before the
                                        // value. Any other single-channel ID leaves strTemp empty.
                                        if (io.module.ID == "7021")
                                        {
                                            strTemp = string.Format("{0:00.000}", fValue);
                                        }
                                        else if (io.module.ID == "7021A")
                                        {
                                            if (fValue >= 0) strTemp = string.Format("+{0:00.000}", fValue);
                                            else strTemp = string.Format("{0:00.000}", fValue);
                                        }
                                        else if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1")
                                        {
                                            strTemp = string.Format("{0:X1}{1:00.000}", chIndex, fValue);
                                        }
                                        break;
                                    case 1: //0000000.00
                                        if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1") strTemp = string.Format("{0:X1}+{1:000.00}", chIndex, fValue);
                                        else strTemp = string.Format("+{0:000.00}", fValue);
                                        break;
                                    case 2: //0000
                                        // LC221 and tDA1P1R1 store the channel digit and four hex
                                        // digits. Other single-channel modules store three hex
                                        // digits, so 0xABC is stored as "ABC".
                                        if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1") strTemp = string.Format("{0:X1}{1:X4}", chIndex, hValue & 0xFFFF);
                                        else strTemp = string.Format("{0:X3}", hValue & 0xFFF);
                                        break;
                                }
                                break;
                            case 3:
                                break;
                        }
                    }
                    string strName = string.Empty;
                    // 87016 records nothing and only presets a '!' reply.
                    if (io.module.ID == "87016")
                    {
                        strName = "AO_POWER_ON_VALUE";
                        strRec = "!01";
                    }
                    else
                    {
                        if (io.module.aoCh == 1)
                        {
                            // Single-channel modules write one record, the channel's FOR_POWER
                            // entry. Its leading character is '#', passed as two hex digits.
                            strName = string.Format("CH{0}_AO_FOR_POWER", chIndex);
                            strRec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref ret, string.Format("{0:X2}", Convert.ToByte('#')), strName, strTemp);

                        }
                        else
                        {
                            // Multi-channel modules can write up to three records. The COMPARE
                            // entry is skipped for 7022, 87022 and 87026. The FOR_POWER entry is
                            // always written. The EEP entry, led by '~' and prefixed with "6P", is
                            // skipped for the longer list of 7022 and 7024 family IDs. ret
                            // reflects only the last SetCmd call.
                            if (io.module.ID != "7022" && io.module.ID != "87022" &&
                                io.module.ID != "87026")
                            {
                                strName = string.Format("CH{0}_COMPARE_AO_POWER_VALUE", chIndex);
                                strRec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref ret, string.Format("{0:X2}", Convert.ToByte('#')), strName, strTemp);
                            }
                            strName = string.Format("CH{0}_AO_FOR_POWER", chIndex);
                            strRec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref ret, string.Format("{0:X2}", Convert.ToByte('#')), strName, strTemp);
                            if (io.module.ID != "7022" && io.module.ID != "87022" &&
                                io.module.ID != "87026" && io.module.ID != "7024" && io.module.ID != "7024R"
                                && io.module.ID != "87024" && io.module.ID != "87024R" && io.module.ID != "FR2024")
                            {
                                strName = string.Format("CH{0}_AO_POWER_ON_VALUE_EEP", chIndex);
                                strRec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref ret, string.Format("{0:X2}", Convert.ToByte('~')), strName, "6P" + strTemp);
                            }
                        }
                    }
                    // The reply is forced to begin with '!', so the check below passes whenever
                    // ret is non-negative.
                    strRec = "!01";
                    if (ret < 0) rCode = (short)ErrorCode.TimeOut;
                    else rCode = (short)ErrorCode.NoError;
                }


                if (!io.isOffline)
                {
                    rCode = IOAPI.doDCONCmd(io, p, ref cmdNo, p.cmd, ref strRec, ref lTimeRec);
                }

                if (rCode == (short)ErrorCode.NoError)
                {
                    p.responseTime = lTimeRec;
                    p.rec = strRec;
                    // Only a reply starting with '!' counts as success here, whereas Write_AO also
                    // accepts '>'.
                    if (strRec.Substring(0, 1) == "!")
                        return (short)ErrorCode.NoError;
                    else
                        return (short)ErrorCode.ResultStrCheckError;
                }
                else
                    return rCode;
            }
            else
            {
                // addr defaults to 6 and fills the fifth slot. value fills the sixth slot and is
                // the register that modWriteInt receives later.
                ushort addr = 6, value = 0;
                string strTemp = string.Empty;
                
                if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref addr, ref value))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    if (io.module.ID.IndexOf("7016") >= 0)
                    {
                        // The 7016 frame sends fValue scaled by 1000 as a high and low byte after
                        // a fixed register field "00 C0". For example, 2.5 becomes 2500, which is
                        // sent as "09 C4".
                        p.cmd = string.Format("{0:X2} {1:X2} 00 C0 {2:X2} {3:X2}", io.netAddress, addr, (short)(fValue * 1000) / 256, (short)(fValue * 1000) % 256);
                    }
                    else
                    {
                        // Other modules use register byte 192 + chIndex, so channel 1 gives "C1".
                        // The value is fValue truncated to ushort for format 0, or hValue
                        // otherwise, split into high and low bytes. For example, 300 is sent as
                        // "01 2C".
                        if (fmt == 0)
                        {
                            p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} {3:X2} {4:X2}",
                               io.netAddress, addr, 192+chIndex, (ushort)(fValue) / 256, (ushort)(fValue) % 256);
                        }
                        else
                        {
                            p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} {3:X2} {4:X2}",
                            io.netAddress, addr, 192+chIndex, hValue / 256, hValue % 256);
                        }
                    }
                    
                    // The hex text is turned into bytes and sent. The reply text and response time
                    // are recorded whether the call succeeds or fails, and a failure code from
                    // doModbusCmd is returned as it is.
                    byte[] sv = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rc = new byte[1024];
                    rCode = IOAPI.doModbusCmd(io, p,(short)sv.Length, sv,ref cmdNo, rc,ref lTimeRec);
                    if (rCode == (short)ErrorCode.NoError)
                    {
                        p.responseTime = lTimeRec;
                        p.rec = Protocol.ModbusByteToStr(rc, cmdNo);
                        rCode = (short)ErrorCode.NoError;
                    }
                    else
                    {
                        p.responseTime = lTimeRec;
                        p.rec = Protocol.ModbusByteToStr(rc, cmdNo);
                    }
                }
                else
                {
                    // When the lookup succeeds, the value goes to the looked-up register:
                    // (short)fValue for format 0, hValue for any other format.
                    if (fmt == 0)
                        rCode = ModFun.modWriteInt(io, ref p, value, (short)fValue);
                    else
                        rCode = ModFun.modWriteInt(io, ref p, value, hValue);
                }
                return rCode;
            }
        }
        #endregion Set Power On Value

        #region Get Power On Value
        /// <summary>
        /// Reads a channel's power-on value. The DCON branch sends a query, or rebuilds a reply
        /// from the offline store, then parses it and writes the parsed value back into the offline
        /// records. The Modbus branch reads one register. p is not replaced.
        /// </summary>
        public static short GetPowerOn_AO(CIO io, ref CmdDebug p, short fmt, short chIndex, ref float fValue, ref int lValue)
        {
            short cmdNo = 0;
            short lTimeRec = 0;
            short rCode = 0;
            p.cmdType = (int)CmdType.READ;
            p.cmdName = Var.CHStr((int)chIndex) + "AO_POWERON";
            if (io.useProtocol < 1)
            {
                string strSend = string.Empty;
                string strRec = string.Empty;
                if (io.module.moduleType == -1)
                {
                    // The 87028C, 87028V, 87024C and 87026 families, and IDs containing "7022",
                    // query with '~'. Other IDs use '$'. The channel is written as "{1:X}" with no
                    // fixed width.
                    if (io.module.ID.IndexOf("87028C") >= 0 || io.module.ID == "87024C" ||
                        io.module.ID == "87028V" || io.module.ID=="87028V2"
                        || io.module.ID == "87026" || io.module.ID.IndexOf("7022") >=0)
                    {
                        strSend = string.Format("~{0:X2}7{1:X1}",
                           io.netAddress, chIndex);
                    }
                    else
                    {
                        strSend = string.Format("${0:X2}7{1:X}", io.netAddress, chIndex);
                    }
                }
                p.cmd = strSend;

                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    int ret = -1;
                    string strName = string.Empty;
                    string strTemp = string.Empty;
                    string str1 = string.Empty, str2 = string.Empty;
                    CmdDebug cmdDebug = new CmdDebug("");
                    // Single-channel modules always read the CH0 record, whatever chIndex holds.
                    if(io.module.aoCh == 1)
                    {
                        strName = string.Format("CH0_AO_FOR_POWER");
                        strTemp = OffLineIO.GetCmd(io.slotLocate, strName, ref ret);
                        if (io.isRemote)
                        {
                            // For remote modules with io.FF equal to 2, a stored text containing
                            // '.' triggers Write_AO, SetPowerOn_AO and SetSafeValue_AO, all with
                            // format 2 and zero values. The setters in this file write a '.' only
                            // for formats 0 and 1. These calls use a separate cmdDebug, so the
                            // caller's p is left untouched, and the text parsed below is still the
                            // one read before these calls.
                            if (io.FF == 2 && strTemp.IndexOf(".")>=0)
                            {
                                Write_AO(io, ref cmdDebug, chIndex, 2, 0, 0);
                                SetPowerOn_AO(io, ref cmdDebug, 2, chIndex, 0, 0);
                                SetSafeValue_AO(io, ref cmdDebug, 2, chIndex, 0, 0);
                            }
                        }

                        if (strTemp == string.Empty || ret < 0) rCode = (short)ErrorCode.TimeOut;
                        else
                        {
                            str1 = "!";
                            // The single-channel record is rebuilt by dropping two leading and
                            // three trailing characters. For example, a 12-character record keeps
                            // the seven characters at indices 2 to 8, which are placed after "!"
                            // and the two-digit address.
                            str2 = strTemp.Substring(2, strTemp.Length - 5);
                            strRec = string.Format("{0}{1:X2}{2}", str1, io.netAddress, str2);
                            rCode = (short)ErrorCode.NoError;
                        }
                    }
                    else
                    {
                        strName = string.Format("CH{0}_AO_FOR_POWER", chIndex);
                        strTemp = OffLineIO.GetCmd(io.slotLocate, strName, ref ret);
                        if (io.isRemote)
                        {
                            if (io.FF == 2 && strTemp.IndexOf(".") >= 0)
                            {
                                Write_AO(io, ref cmdDebug, chIndex, 2, 0, 0);
                                SetPowerOn_AO(io, ref cmdDebug, 2, chIndex, 0, 0);
                                SetSafeValue_AO(io, ref cmdDebug, 2, chIndex, 0, 0);
                            }
                        }
                        if (strTemp == string.Empty || ret < 0) rCode = (short)ErrorCode.TimeOut;
                        else
                        {
                            str1 = "!";
                            // The multi-channel record drops three leading characters, one more
                            // than the single-channel case, and three trailing characters.
                            str2 = strTemp.Substring(3, strTemp.Length - 6);
                            strRec = string.Format("{0}{1:X2}{2}", str1, io.netAddress, str2);
                            rCode = (short)ErrorCode.NoError;
                        }
                    }
                }


                if (!io.isOffline)
                {
                    rCode = IOAPI.doDCONCmd(io, p, ref cmdNo, p.cmd, ref strRec, ref lTimeRec);
                }

                if (rCode == (short)ErrorCode.NoError)
                {
                    p.responseTime = lTimeRec;
                    p.rec = strRec;
                    if (strRec[0] == '!')
                    {
                        switch (fmt)
                        {
                            case 0:
                            case 1:
                                // Formats 0 and 1 need exactly ten characters: "!", two address
                                // digits and seven value characters, as in "!01+05.000".
                                if (strRec.Length != 10) return (short)ErrorCode.DataError;
                                fValue = Convert.ToSingle(strRec.Substring(3), Var.provider);
                                break;
                            case 2:
                                // Format 2 accepts replies of at most eight characters. The 7022
                                // family reads three hex digits and the others read four. For
                                // example, "!01800" gives 2048 and "!010FFF" gives 4095.
                                if (strRec.Length > 8) return (short)ErrorCode.DataError;
                                if (io.module.ID.IndexOf("7022") >=0) lValue = Convert.ToInt16(strRec.Substring(3, 3), 16);
                                else lValue = Convert.ToInt16(strRec.Substring(3, 4), 16);
                                break;
                        }

                        // Update stored power-on value
                        if (io.slotLocate >= 0 && !io.module.remote8K)
                        {
                            int ret = -1;
                            string strName = string.Empty;
                            // str2 is the reply from index 3, the value text after the address.
                            // Every rewritten record wraps it in fixed prefix and suffix text.
                            // This refresh tests only slotLocate and remote8K, so it runs both
                            // offline and online.
                            string str2 = strRec.Substring(3);
                            string strTemp = string.Empty;
                           
                            // Single-channel modules rewrite only the CH0 FOR_POWER record.
                            if (io.module.aoCh == 1)
                            {
                                ret = -1; strName = string.Empty; str2 = strRec.Substring(3); strTemp = string.Empty;
                                strName = "CH0_AO_FOR_POWER";
                                strTemp = OffLineIO.GetCmd(io.slotLocate, strName, ref ret);
                                strTemp = "230" + str2 + "3EF";
                                strTemp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref ret, strName, strTemp);

                            }
                            else
                            {
                                // The COMPARE record is rewritten without a channel digit, unless
                                // the module is in the 7022 family.
                                if (io.module.ID != "7022" && io.module.ID != "87022" && io.module.ID != "87026")
                                {
                                    strName = string.Format("CH{0}_COMPARE_AO_POWER_VALUE", chIndex);
                                    strTemp = OffLineIO.GetCmd(io.slotLocate, strName, ref ret);
                                    strTemp = "23" + str2 + "3EF";
                                    strTemp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref ret, strName, strTemp);
                                }
                                ret = -1;
                                // The EEP record is rewritten with a decimal channel digit for
                                // modules outside the 7022 and 7024 list. ret is reset to -1
                                // before each lookup, so every step starts from the same state.
                                if (io.module.ID != "7022" && io.module.ID != "87022" &&
                                    io.module.ID != "87026" && io.module.ID != "7024" && io.module.ID != "7024R"
                                    && io.module.ID != "87024" && io.module.ID != "87024R" && io.module.ID != "FR2024")
                                {
                                    strName = string.Format("CH{0}_AO_POWER_ON_VALUE_EEP", chIndex);
                                    strTemp = OffLineIO.GetCmd(io.slotLocate, strName, ref ret);
                                    strTemp = "7E6P" + chIndex.ToString() + str2 + "21P";
                                    strTemp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref ret, strName, strTemp);
                                }
                                ret = -1;
                                // The FOR_POWER record is always rewritten for multi-channel
                                // modules, with the channel digit placed before the value.
                                strName = string.Format("CH{0}_AO_FOR_POWER", chIndex);
                                strTemp = OffLineIO.GetCmd(io.slotLocate, strName, ref ret);
                                strTemp = "23" + chIndex.ToString() + str2 + "3EF";
                                strTemp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref ret, strName, strTemp);
                            }
                        }

                        rCode = (short)ErrorCode.NoError;
                    }
                    else
                        rCode = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                ushort addr = 3, qty = 0;
                string strTemp = string.Empty;
                if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref addr, ref qty))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    // The single-channel IDs 7021A, LC221 and tDA1P1R1 force chIndex to 0, so the
                    // frame addresses register byte 192, written as "C0".
                    if (io.module.ID == "7021A" || io.module.ID == "LC221" || io.module.ID == "tDA1P1R1")
                        chIndex = 0;
                    // The raw read frame asks for register 192 + chIndex with a fixed count field
                    // "00 01".
                    p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 01", io.netAddress, addr, 192+chIndex);
                    byte[] sv = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rc = new byte[1024];
                    rCode = IOAPI.doModbusCmd(io, p, (short)sv.Length,sv,ref cmdNo, rc,ref lTimeRec);
                    if (rCode == (short)ErrorCode.NoError)
                    {
                        // Reply bytes 3 and 4 are combined high-first as an unsigned value, so FF
                        // FF gives 65535. The looked-up path below casts through short instead, so
                        // the same bytes there give -1.
                        if (fmt == 2)
                            lValue = rc[3] * 256 + rc[4];
                        else
                            fValue = rc[3] * 256 + rc[4];
                        p.responseTime = lTimeRec;
                        p.rec = Protocol.ModbusByteToStr(rc, cmdNo);
                        rCode = (short)ErrorCode.NoError;
                    }
                    else 
                    {
                        p.responseTime = lTimeRec;
                        p.rec = Protocol.ModbusByteToStr(rc, cmdNo);
                    }
                }
                else
                {
                    ushort mValue = 0;
                    // addr and qty are passed in the order the lookup filled them.
                    rCode = ModFun.modReadInt(io, ref p, addr, qty, ref mValue);
                    if (rCode == (short)ErrorCode.NoError)
                    {
                        if (fmt == 2)
                            lValue = (short)mValue;
                        else
                            fValue = (short)mValue;
                        rCode = (short)ErrorCode.NoError;
                    }
                }
            }
            return rCode;
        }
        #endregion Get Power On Value

        #region Set Safe Value
        /// <summary>
        /// Sets a channel's safe value. The structure mirrors SetPowerOn_AO, but DCON uses '~'
        /// commands ending in 5, and the Modbus fallback uses register byte 96 + chIndex instead of
        /// 192 + chIndex. p is replaced with a new CmdDebug.
        /// </summary>
        public static short SetSafeValue_AO(CIO io, ref CmdDebug p, short fmt, short chIndex, short hValue, float fValue)
        {
            short cmdNo = 0;
            short lTimeRec = 0;
            short rCode = 0;
            p = new CmdDebug("");
            p.cmdType = (int)CmdType.SET;
            p.cmdName = Var.CHStr((int)chIndex) + "AO_SAFE_VALUE";

            if (io.useProtocol < 1)
            {
                string strSend = string.Empty;
                string strRec = string.Empty;
                if (io.module.moduleType == -1)
                {
                    // Single-channel modules send "~AA5", or "~AA50" for LC221 and tDA1P1R1. Two-,
                    // four- and eight-channel modules add one hex channel digit. A three-channel
                    // count sends an empty command.
                    switch (io.module.aoCh)
                    {
                        case 1:
                            if(io.module.ID == "LC221" || io.module.ID =="tDA1P1R1") strSend = string.Format("~{0:X2}50", io.netAddress);
                            else strSend = string.Format("~{0:X2}5", io.netAddress);
                            break;
                        case 2:
                        case 4:
                        case 8:
                            strSend = string.Format("~{0:X2}5{1:X1}", io.netAddress, chIndex);
                            break;
                        case 3:
                            break;
                    }
                }
                p.cmd = strSend;

                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    int ret = -1;
                    string strTemp = string.Empty;
                    // The stored value text follows SetPowerOn_AO's rules, without that method's
                    // separate 7016 branch.
                    switch (io.module.aoCh)
                    {
                        case 2:
                        case 4:
                        case 8:
                            switch (fmt)
                            {
                                case 0: //0000000.000
                                    if (io.module.ID.IndexOf("22") >= 0 || io.module.ID=="87026")
                                    {
                                        strTemp = string.Format("{0:X1}{1:00.000}", chIndex, fValue);
                                    }
                                    else
                                    {
                                        if (fValue >= 0) strTemp = string.Format("{0:X1}+{1:00.000}", chIndex, fValue);
                                        else strTemp = string.Format("{0:X1}{1:00.000}", chIndex, fValue);
                                    }
                                    break;
                                case 1: //0000000.00
                                    strTemp = string.Format("{0:X1}+{1:000.00}", chIndex, fValue);
                                    break;
                                case 2: //0000
                                    // 87028C and IDs containing "22" keep 12 bits as three hex
                                    // digits. All others keep 16 bits as four digits.
                                    if (io.module.ID == "87028C") strTemp = string.Format("{0:X1}{1:X3}", chIndex, hValue & 0xFFF);
                                    else
                                    {
                                        if (io.module.ID.IndexOf("22") >= 0) strTemp = string.Format("{0:X1}{1:X3}", chIndex, hValue & 0xFFF);
                                        else strTemp = string.Format("{0:X1}{1:X4}", chIndex, hValue & 0xFFFF);
                                    }
                                    break;
                            }
                            break;
                        case 1:
                            switch (fmt)
                            {
                                case 0: //0000000.000
                                    if (io.module.ID == "7021")
                                    {
                                        strTemp = string.Format("{0:00.000}", fValue);
                                    }
                                    else if (io.module.ID == "7021A")
                                    {
                                        if (fValue >= 0) strTemp = string.Format("+{0:00.000}", fValue);
                                        else strTemp = string.Format("{0:00.000}", fValue);
                                    }
                                    else if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1")
                                    {
                                        strTemp = string.Format("{0:X1}{1:00.000}", chIndex, fValue);
                                    }
                                    break;
                                case 1: //0000000.00
                                    if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1") strTemp = string.Format("{0:X1}+{1:000.00}", chIndex, fValue);
                                    else strTemp = string.Format("+{0:000.00}", fValue);
                                    break;
                                case 2: //0000
                                    if(io.module.ID=="LC221" || io.module.ID =="tDA1P1R1") strTemp = string.Format("{0:X1}{1:X4}", chIndex, hValue & 0xFFFF);
                                    else strTemp = string.Format("{0:X3}", hValue & 0xFFF);
                                    break;
                            }
                            break;
                        case 3:
                            break;
                    }
                    string strName = string.Empty;
                    // Multi-channel modules write COMPARE and FOR_SAFE records unless they are in
                    // the 87028C, 87026P, 87024 and 97024 exclusion list. They write the '~' EEP
                    // record with the "6S" prefix unless they are in the 7022 and 7024 list. The
                    // two lists differ, so a module can get both kinds of record, one kind, or
                    // neither.
                    if (io.module.aoCh > 1)
                    {
                        if (io.module.ID != "87028C" && io.module.ID !="87028U" && io.module.ID !="87026P" && io.module.ID !="87024C"
                            && io.module.ID!="87024U" && io.module.ID != "97024" && io.module.ID != "7026" && io.module.ID !="97024")
                        {
                            strName = string.Format("CH{0}_COMPARE_AO_SAFE_VALUE", chIndex);
                            strRec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref ret, string.Format("{0:X2}", Convert.ToByte('#')), strName, strTemp);
                            strName = string.Format("CH{0}_AO_FOR_SAFE", chIndex);
                            strRec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref ret, string.Format("{0:X2}", Convert.ToByte('#')), strName, strTemp);
 
                        }
                        if (io.module.ID != "7022" && io.module.ID != "87022" &&
                            io.module.ID != "87026" && io.module.ID!="7024" && io.module.ID !="7024R"
                            && io.module.ID!="87024" && io.module.ID !="87024R" && io.module.ID!="FR2024")
                        {
                            strName = string.Format("CH{0}_AO_SAFE_VALUE_EEP", chIndex);
                            strRec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref ret, string.Format("{0:X2}", Convert.ToByte('~')), strName, "6S" + strTemp);
                        }
                    }
                    else
                    {
                        // LC221 and tDA1P1R1 write only the EEP record. Other single-channel
                        // modules write the CH0 COMPARE and CH0 FOR_SAFE records.
                        if(io.module.ID=="LC221" || io.module.ID =="tDA1P1R1")
                        {
                            strName = string.Format("CH{0}_AO_SAFE_VALUE_EEP", chIndex);
                            strRec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref ret, string.Format("{0:X2}", Convert.ToByte('~')), strName, "6S" + strTemp);
                        }
                        else
                        {
                            strName = string.Format("CH0_COMPARE_AO_SAFE_VALUE");
                            strRec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref ret, string.Format("{0:X2}", Convert.ToByte('#')), strName, strTemp);
                            strName = string.Format("CH0_AO_FOR_SAFE");
                            strRec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref ret, string.Format("{0:X2}", Convert.ToByte('#')), strName, strTemp);
                        }
                    }
                    // The reply is forced to begin with '!' so that only ret decides the offline
                    // result.
                    strRec = "!01";
                    if (ret < 0) rCode = (short)ErrorCode.TimeOut;
                    else rCode = (short)ErrorCode.NoError;
                }


                if (!io.isOffline)
                {
                    rCode = IOAPI.doDCONCmd(io, p, ref cmdNo, p.cmd, ref strRec, ref lTimeRec);
                }

                if (rCode == (short)ErrorCode.NoError)
                {
                    p.responseTime = lTimeRec;
                    p.rec = strRec;
                    if (strRec.Substring(0, 1) == "!")
                        return (short)ErrorCode.NoError;
                    else
                        return (short)ErrorCode.ResultStrCheckError;
                }
                else
                    return rCode;
            }
            else
            {
                ushort addr = 6, value = 0;
                string strTemp = string.Empty;
                
                if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref addr, ref value))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    if (io.module.ID.IndexOf("7016") >= 0)
                    {
                        // 7016 IDs use the same scaled frame as the power-on setter. For example,
                        // 1.0 is sent as "03 E8".
                        p.cmd = string.Format("{0:X2} {1:X2} 00 C0 {2:X2} {3:X2}", io.netAddress, addr,
                            (short)(fValue * 1000) / 256, (short)(fValue * 1000) % 256);
                    }
                    else
                    {
                        if (fmt == 0)
                        {
                            // The register byte is 96 + chIndex, so channel 0 gives "60" and
                            // channel 3 gives "63". Format 0 sends fValue truncated to ushort, and
                            // any other format sends hValue.
                            p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} {3:X2} {4:X2}",
                                io.netAddress, addr, 96+chIndex, (ushort)(fValue) / 256, (ushort)(fValue) % 256);
                        }
                        else
                        {
                            p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} {3:X2} {4:X2}",
                            io.netAddress, addr, 96+chIndex, hValue / 256, hValue % 256);
                        }
                    }

                    byte[] sv = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rc = new byte[1024];
                    rCode = IOAPI.doModbusCmd(io, p, (short)sv.Length, sv,ref cmdNo, rc,ref lTimeRec);
                    if (rCode == (short)ErrorCode.NoError)
                    {
                        p.responseTime = lTimeRec;
                        p.rec = Protocol.ModbusByteToStr(rc, cmdNo);
                        rCode = (short)ErrorCode.NoError;
                    }
                    else 
                    {
                        p.responseTime = lTimeRec;
                        p.rec = Protocol.ModbusByteToStr(rc, cmdNo);
                    }
                }
                else
                {
                    if (fmt == 0)
                        rCode = ModFun.modWriteInt(io, ref p, value, (short)fValue);
                    else
                        rCode = ModFun.modWriteInt(io, ref p, value, hValue);
                }
                return rCode;
            }
        }
        #endregion Set Safe Value

        #region Get Safe Value
        /// <summary>
        /// Reads a channel's safe value using '~' queries ending in 4. It parses the reply like the
        /// power-on reader, except that format 2 takes all hex digits from index 3, and then
        /// refreshes the offline safe-value records. The Modbus fallback reads register byte 96 +
        /// chIndex.
        /// </summary>
        public static short GetSafeValue_AO(CIO io, ref CmdDebug p, short fmt, short chIndex, ref float fValue, ref int lValue)
        {
            short cmdNo = 0;
            short lTimeRec = 0;
            short rCode = 0;
            string strSend = string.Empty;
            string strRec = string.Empty;
            string str1 = string.Empty, str2 = string.Empty;
            p = new CmdDebug("");
            p.cmdType = (int)CmdType.READ;
            p.cmdName = Var.CHStr((int)chIndex) + "AO_SAFE_VALUE";
            if (io.useProtocol < 1)
            {
                if (io.module.moduleType == -1)
                {
                    switch(io.module.aoCh)
                    {
                        case 1:
                            if(io.module.ID == "LC221" || io.module.ID =="tDA1P1R1") strSend = string.Format("~{0:X2}40", io.netAddress,chIndex);
                            else strSend = string.Format("~{0:X2}4", io.netAddress);
                            break;
                        case 2:
                        case 4:
                        case 8:
                            strSend = string.Format("~{0:X2}4{1:X1}", io.netAddress,chIndex);
                            break;
                        case 3:
                            break;
                    }
                    
                }
                p.cmd = strSend;
                
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    int ret = -1;
                    // Single-channel modules rebuild the reply from the CH0 FOR_SAFE record by
                    // dropping two leading and three trailing characters.
                    if (io.module.aoCh == 1)
                    {
                        str1 = string.Format("CH0_AO_FOR_SAFE");
                        strRec = OffLineIO.GetCmd(io.slotLocate, str1, ref ret);
                        if (strRec == string.Empty || ret < 0) rCode = (short)ErrorCode.TimeOut;
                        else
                        {
                            str1 = "!";
                            str2 = strRec.Substring(2,strRec.Length-5);
                            strRec = string.Format("{0}{1:X2}{2}", str1, io.netAddress, str2);
                            rCode = (short)ErrorCode.NoError;
                        }
                    }
                    else
                    {
                        // For multi-channel modules the FOR_SAFE record is read first and the EEP
                        // record second. When both apply, the EEP record's reply and rCode replace
                        // the first result.
                        if (io.module.ID != "87028C" && io.module.ID !="87028U" && io.module.ID !="87026P" && io.module.ID != "87024C" 
                            && io.module.ID != "87024U" && io.module.ID != "97024" && io.module.ID != "7026" && io.module.ID != "97024")
                        {
                            str1 = string.Format("CH{0}_AO_FOR_SAFE", chIndex);
                            strRec = OffLineIO.GetCmd(io.slotLocate, str1, ref ret);
                            if (strRec == string.Empty || ret < 0) rCode = (short)ErrorCode.TimeOut;
                            else
                            {
                                str1 = "!";
                                str2 = strRec.Substring(3, strRec.Length - 6);
                                strRec = string.Format("{0}{1:X2}{2}", str1, io.netAddress, str2);
                                rCode = (short)ErrorCode.NoError;
                            }
                        }
                        if (io.module.ID != "7022" && io.module.ID != "87022" &&
                            io.module.ID != "87026" && io.module.ID!="7024" && io.module.ID !="7024R"
                            && io.module.ID!="87024" && io.module.ID !="87024R" && io.module.ID!="FR2024")
                        {
                            str1 = string.Format("CH{0}_AO_SAFE_VALUE_EEP", chIndex);
                            strRec = OffLineIO.GetCmd(io.slotLocate, str1, ref ret);
                            if (strRec == string.Empty || ret < 0) rCode = (short)ErrorCode.TimeOut;
                            else
                            {
                                // The EEP rebuild takes the leading character from the hex pair
                                // before the last character, and drops five leading and three
                                // trailing characters, as Read_AO does.
                                str1 = Convert.ToChar(Convert.ToByte(strRec.Substring(strRec.Length - 3, 2), 16)).ToString();
                                str2 = strRec.Substring(5, strRec.Length - 8);
                                strRec = string.Format("{0}{1:X2}{2}", str1, io.netAddress, str2);
                                rCode = (short)ErrorCode.NoError;
                            }
                        }
                    }   
                }


                if (!io.isOffline)
                {
                    rCode = IOAPI.doDCONCmd(io, p, ref cmdNo, p.cmd, ref strRec, ref lTimeRec);
                }

                if (rCode == (short)ErrorCode.NoError)
                {
                    p.responseTime = lTimeRec;
                    p.rec = strRec;
                    if (strRec[0] == '!')
                    {
                        if (fmt == 2)
                        {
                            // Format 2 parses every character from index 3 as a 16-bit hex value.
                            // For example, "!010800" gives 2048 and "!01FFFF" gives -1.
                            if (strRec.Length < 3) return (short)ErrorCode.DataError;
                            lValue = Convert.ToInt16(strRec.Substring(3), 16);
                        }
                        else
                        {
                            if (strRec.Length < 7) return (short)ErrorCode.DataError;
                            fValue = Convert.ToSingle(strRec.Substring(3), Var.provider);
                        }

                        // After a successful parse the stored records are rewritten from the
                        // reply's value text. The rewrite has no channel digit for single-channel
                        // modules and includes one for multi-channel modules.
                        if (io.slotLocate >= 0 && !io.module.remote8K)
                        {
                            int ret = -1;
                            string strTemp = string.Empty;
                            if (io.module.aoCh == 1)
                            {
                                str1 = string.Format("CH0_AO_FOR_SAFE");
                                strTemp = OffLineIO.GetCmd(io.slotLocate, str1, ref ret);
                                str2 = strRec.Substring(3);
                                strTemp = "23" + str2 + "3EF";
                                strTemp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref ret, str1, strTemp);
                                
                            }
                            else
                            {
                                // Modules outside the 7022 and 7024 list rewrite only the EEP
                                // record. Listed modules rewrite the COMPARE record, without a
                                // channel digit, and the FOR_SAFE record, with one.
                                if (io.module.ID != "7022" && io.module.ID != "87022" &&
                                    io.module.ID != "87026" && io.module.ID!="7024" && io.module.ID !="7024R"
                                    && io.module.ID!="87024" && io.module.ID !="87024R" && io.module.ID!="FR2024")
                                {
                                    str1 = string.Format("CH{0}_AO_SAFE_VALUE_EEP", chIndex);
                                    strTemp = OffLineIO.GetCmd(io.slotLocate, str1, ref ret);
                                    str2 = strRec.Substring(3);
                                    strTemp = "7E6S" + chIndex.ToString() + str2 + "21P";
                                    strTemp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref ret, str1, strTemp);
                                }
                                else
                                {
                                    ret = -1;
                                    string offCmdName = string.Empty, offCmdValue = string.Empty;
                                    offCmdName = string.Format("CH{0}_COMPARE_AO_SAFE_VALUE", chIndex);
                                    str2 = strRec.Substring(3);
                                    offCmdValue = OffLineIO.GetCmd(io.slotLocate, offCmdName, ref ret);
                                    offCmdValue = "23" + str2 + "3EF";
                                    strTemp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref ret, offCmdName, offCmdValue);
                                    ret = -1;
                                    offCmdName = string.Format("CH{0}_AO_FOR_SAFE", chIndex);
                                    offCmdValue = OffLineIO.GetCmd(io.slotLocate, offCmdName, ref ret);
                                    offCmdValue = "23" + chIndex.ToString() + str2 + "3EF";
                                    strTemp = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref ret, offCmdName, offCmdValue);
                                }

                            }
                        }

                        rCode = (short)ErrorCode.NoError;
                    }
                    else
                        rCode = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                ushort addr = 3, value = 0;
                string strTemp = string.Empty;
                if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref addr, ref value))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    // The single-channel IDs force chIndex to 0, so the frame reads register byte
                    // 96, written as "60".
                    if (io.module.ID == "7021A" || io.module.ID == "LC221" || io.module.ID == "tDA1P1R1")
                        chIndex = 0;
                    p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 01", io.netAddress, addr, 96+chIndex);
                    byte[] sv = Protocol.ModbusStrToByte(p.cmd);
                    byte[] rc = new byte[1024];
                    rCode = IOAPI.doModbusCmd(io, p, (short)sv.Length, sv,ref cmdNo, rc,ref lTimeRec);
                    if (rCode == (short)ErrorCode.NoError)
                    {
                        // Bytes 3 and 4 form an unsigned high-first value, so 01 2C gives 300.
                        if (fmt == 2)
                            lValue = rc[3] * 256 + rc[4];
                        else
                            fValue = rc[3] * 256 + rc[4];
                        p.responseTime = lTimeRec;
                        p.rec = Protocol.ModbusByteToStr(rc, cmdNo);
                        rCode = (short)ErrorCode.NoError;
                    }
                    else 
                    {
                        p.responseTime = lTimeRec;
                        p.rec = Protocol.ModbusByteToStr(rc, cmdNo);
                    }
                }
                else
                {
                    ushort mValue = 0;
                    // addr and value are passed in lookup order, with value as the register.
                    rCode = ModFun.modReadInt(io, ref p, addr,value, ref mValue);
                    if (rCode == (short)ErrorCode.NoError)
                    {
                        if (fmt == 2)
                            lValue = (short)mValue;
                        else
                            fValue = (short)mValue;
                        rCode = (short)ErrorCode.NoError;
                    }
                }
            }
            return rCode;
        }
        #endregion Get Safe Value

        #region Set Scale
        /// <summary>
        /// Sets a channel's output range code tt and slew rate slw. DCON sends both in one "$AA9"
        /// command. Modbus performs two separate writes, the type code first and the slew rate
        /// second, each with its own fresh CmdDebug. Only the second write's code is returned.
        /// </summary>
        public static short SetAOTypeSlew(CIO io, ref CmdDebug p, short chIndex, byte tt, byte slw)
        {
            short cmdNo = 0;
            short lTimeRec = 0;
            short rCode = 0;
            p.cmdName = Var.CHStr(chIndex) + "AO_RANGE_SLEW";
            p.cmdType = (int)CmdType.SET;
            if (io.useProtocol < 1)
            {
                string strSend = string.Empty;
                string strRec = string.Empty;
                if (io.module.moduleType == -1)
                {
                    // A tt of 0x30 or more is written as two hex digits, and smaller codes as one.
                    // The channel is written in decimal. For example, address 1, channel 0, tt
                    // 0x32 and slw 3 give "$0190323", while tt 5 gives "$019053".
                    if (tt >= 0x30)
                    {
                        strSend = string.Format("${0:X2}9{1}{2:X2}{3:X1}", io.netAddress, chIndex, (tt & 0xff), (slw & 0xff));
                    }
                    else
                    {
                        strSend = string.Format("${0:X2}9{1}{2:X1}{3:X1}", io.netAddress, chIndex, tt & 0xff, (slw & 0xff));
                    }
                }
                p.cmd = strSend;

                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    int ret = -1;
                    string offCmdValue = string.Empty;
                    string offCmdName = string.Empty;
                    // The stored value starts at the '9' after the address. For example,
                    // "$0190323" is stored as "90323" under the channel's SET_RANGE_SLEW key, with
                    // its leading character passed as two hex digits.
                    offCmdValue = strSend.Substring(3);
                    strRec = string.Empty;
                    offCmdName = string.Empty;
                    offCmdName = string.Format("CH{0}_SET_RANGE_SLEW",chIndex);
                    strRec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref ret, string.Format("{0:X2}", Convert.ToByte(strSend[0])), offCmdName, offCmdValue);
                    if (ret < 0) rCode = (short)ErrorCode.TimeOut;
                    else rCode = (short)ErrorCode.NoError;
                }


                if (!io.isOffline)
                {
                    rCode = IOAPI.doDCONCmd(io, p, ref cmdNo, p.cmd, ref strRec, ref lTimeRec);
                }

                if (rCode == (short)ErrorCode.NoError)
                {
                    p.responseTime = lTimeRec;
                    p.rec = strRec;
                    // Only a reply starting with '!' is accepted.
                    if (strRec.Substring(0, 1) == "!")
                        return (short)ErrorCode.NoError;
                    else
                        return (short)ErrorCode.ResultStrCheckError;
                }
                else
                    return rCode;
            }
            else
            {
                ushort addr = 3, value = 0;
                string strTemp = string.Empty;

                p = new CmdDebug("");
                p.cmdType = (short)CmdType.SET;
                // A negative chIndex gives an unprefixed name and is treated as channel 0 from
                // here on, in both Modbus steps.
                if (chIndex < 0)
                {
                    p.cmdName = "AO_TYPE_CODE";
                    chIndex = 0;
                }
                else
                {
                    p.cmdName = Var.CHStr(chIndex) + "AO_TYPE_CODE";
                }

                if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref addr, ref value))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    // Because && binds tighter than ||, the "026" test and the Z2026 exclusion
                    // form a single term. So any ID containing "026" except Z2026 takes the
                    // register route, along with the named IDs.
                    if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1" ||
                        io.module.ID.IndexOf("026") >=0 && io.module.ID!="Z2026" || io.module.ID == "ZT-2024" || io.module.ID=="7024U" 
                        || io.module.ID=="7024UD" || io.module.ID == "XV310")
                    {
                        addr = 3;
                        // 7024U and 7024UD keep the type code at 256 + chIndex, and the others at
                        // 416 + chIndex. For example, channel 1 writes tt to register 257 or 417.
                        if (io.module.ID == "7024U" || io.module.ID == "7024UD") 
                            value = (ushort)(256 + chIndex);
                        else value = (ushort)(416+chIndex);
                        rCode = ModFun.modWriteInt(io, ref p,value,tt);
                    }
                    else
                    {
                        addr = 70;
                        // Other modules send a raw frame with addr 70, which is printed as "46" by
                        // the X2 format, followed by "08 00", the channel and tt. For example,
                        // address 1, channel 2 and tt 0x32 give "01 46 08 00 02 32".
                        p.cmd = string.Format("{0:X2} {1:X2} 08 00 {2:X2} {3:X2}", io.netAddress, addr, chIndex, (tt & 0xff));
                        byte[] sv = Protocol.ModbusStrToByte(p.cmd);
                        byte[] rc = new byte[1024];
                        rCode = IOAPI.doModbusCmd(io, p, (short)sv.Length, sv,ref cmdNo, rc,ref lTimeRec);
                        if (rCode == (short)ErrorCode.NoError)
                        {
                            p.responseTime = lTimeRec;
                            p.rec = Protocol.ModbusByteToStr(rc, cmdNo);
                            rCode = (short)ErrorCode.NoError;
                        }
                        else 
                        {
                            p.responseTime = lTimeRec;
                            p.rec = Protocol.ModbusByteToStr(rc, cmdNo);
                        }
                    }
                }
                else
                {
                    // A successful lookup that returns 70 still uses the raw frame. Any other
                    // result writes tt to the looked-up register.
                    if (addr == 70)
                    {
                        p.cmd = string.Format("{0:X2} {1:X2} 08 00 {2:X2} {3:X2}", io.netAddress, addr, chIndex, tt & 0xff);
                        byte[] sv = Protocol.ModbusStrToByte(p.cmd);
                        byte[] rc = new byte[1024];
                        rCode = IOAPI.doModbusCmd(io, p,(short)sv.Length, sv,ref cmdNo, rc,ref lTimeRec);
                        if (rCode == (short)ErrorCode.NoError)
                        {
                            p.responseTime = lTimeRec;
                            p.rec = Protocol.ModbusByteToStr(rc, cmdNo);
                            rCode = (short)ErrorCode.NoError;
                        }
                        else 
                        {
                            p.responseTime = lTimeRec;
                            p.rec = Protocol.ModbusByteToStr(rc, cmdNo);
                        }
                    }
                    else rCode = ModFun.modWriteInt(io, ref p, value, tt);
                }

                // The slew step starts with a new CmdDebug. addr and value still hold what the
                // type-code step left, and those values are passed into the second GetModbusCmd
                // call.
                p = new CmdDebug("");
                p.cmdType = (short)CmdType.SET;
                if (chIndex <0)
                {
                    p.cmdName = "AO_SLEW_RATE";
                    chIndex = 0;
                }
                else
                {
                    p.cmdName = Var.CHStr(chIndex) + "AO_SLEW_RATE";
                }
                if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref addr, ref value))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1" ||
                        io.module.ID.IndexOf("026") >= 0 && io.module.ID != "Z2026" || io.module.ID == "ZT-2024" || io.module.ID == "7024U"
                        || io.module.ID == "7024UD" || io.module.ID == "XV310")
                    {
                        addr = 3;
                        // On the register route the slew rate goes to 288 + chIndex. For example,
                        // channel 2 writes to register 290.
                        value = (ushort)(288+chIndex);
                        rCode = ModFun.modWriteInt(io, ref p, value,slw);
                    }
                    else
                    {
                        addr = 70;
                        // Two-channel modules include the channel byte before slw. Other modules
                        // send only "34" and the slew byte after the 70 field.
                        if(io.module.aoCh == 2) p.cmd = string.Format("{0:X2} {1:X2} 34 {2:X2} {3:X2}", io.netAddress, addr, chIndex, slw & 0xff);
                        else p.cmd = string.Format("{0:X2} {1:X2} 34 {2:X2}", io.netAddress, addr, slw & 0xff);
                        byte[] sv = Protocol.ModbusStrToByte(p.cmd);
                        byte[] rc = new byte[1024];
                        rCode = IOAPI.doModbusCmd(io, p, (short)sv.Length, sv,ref cmdNo, rc,ref lTimeRec);
                        if (rCode == (short)ErrorCode.NoError)
                        {
                            p.responseTime = lTimeRec;
                            p.rec = Protocol.ModbusByteToStr(rc, cmdNo);
                            rCode = (short)ErrorCode.NoError;
                        }
                        else 
                        {
                            p.responseTime = lTimeRec;
                            p.rec = Protocol.ModbusByteToStr(rc, cmdNo);
                        }
                    }
                }
                else
                {
                    if (addr == 70)
                    {
                        if (io.module.aoCh == 2) p.cmd = string.Format("{0:X2} {1:X2} 34 {2:X2} {3:X2}", io.netAddress, addr, chIndex, slw & 0xff);
                        else p.cmd = string.Format("{0:X2} {1:X2} 34 {2:X2}", io.netAddress, addr, slw & 0xff);
                        byte[] sv = Protocol.ModbusStrToByte(p.cmd);
                        byte[] rc = new byte[1024];
                        rCode = IOAPI.doModbusCmd(io, p, (short)sv.Length, sv,ref cmdNo, rc,ref lTimeRec);
                        if (rCode == (short)ErrorCode.NoError)
                        {
                            p.responseTime = lTimeRec;
                            p.rec = Protocol.ModbusByteToStr(rc, cmdNo);
                            rCode = (short)ErrorCode.NoError;
                        }
                        else 
                        {
                            p.responseTime = lTimeRec;
                            p.rec = Protocol.ModbusByteToStr(rc, cmdNo);
                        }
                    }
                    else rCode = ModFun.modWriteInt(io, ref p, value, slw);
                }
                // The code returned is the one from the slew step, since the type-code result was
                // overwritten.
                return rCode;
            }
        }
        #endregion Set Scale

        #region Get Scale
        /// <summary>
        /// Reads a channel's range code tt and slew rate slw. DCON parses both from one '!' reply
        /// and refreshes the offline record. Modbus reads them in two separate steps, and slw's
        /// result decides the returned code. p is not replaced on the DCON path.
        /// </summary>
        public static short GetAOTypeSlew(CIO io, ref CmdDebug p, short chIndex, ref byte tt, ref byte slw)
        {
            short cmdNo = 0;
            short lTimeRec = 0;
            short rCode = 0;
            string strSend = string.Empty;
            string strRec = string.Empty;
            string offCmdValue = string.Empty;
            p.cmdType = (int)CmdType.GET;
            p.cmdName = Var.CHStr(chIndex) + "AO_RANGE_SLEW";
            if (io.useProtocol < 1)
            {
                if (io.module.moduleType == -1)
                {
                    // Standalone modules send "$AA9" followed by a hex channel digit. Slot-located
                    // modules use the slot-and-channel form ending in 'B'.
                    strSend = string.Format("${0:X2}9{1:X1}", io.netAddress, chIndex);
                }
                else
                {//I-7000
                    strSend = string.Format("${0:X2}S{1:X1}C{2:X1}B", io.netAddress, io.slotLocate, chIndex);
                }
                p.cmd = strSend;

                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    int ret = -1;
                    string offCmdName = string.Empty;
                    offCmdName = string.Format("CH{0}_SET_RANGE_SLEW",chIndex);
                    offCmdValue = string.Empty;
                    offCmdValue = OffLineIO.GetCmd(io.slotLocate, offCmdName, ref ret);
                    if (offCmdValue == string.Empty || ret < 0) rCode = (short)ErrorCode.TimeOut;
                    else
                    {
                        // The offline reply takes its leading character from the hex pair before
                        // the record's last character. The payload is taken from index 4: three
                        // characters for 87026P and two for other modules.
                        string str1 = Convert.ToChar(Convert.ToByte(offCmdValue.Substring(offCmdValue.Length - 3, 2), 16)).ToString();
                        string str2 = string.Empty;
                        if(io.module.ID == "87026P") str2 = offCmdValue.Substring(4, 3);
                        else str2 = offCmdValue.Substring(4, 2);
                        
                        strRec = string.Format("{0}{1:X2}{2}", str1, io.netAddress, str2);
                        rCode = (short)ErrorCode.NoError;
                    }
                }
                if (!io.isOffline)
                {
                    rCode = IOAPI.doDCONCmd(io, p, ref cmdNo, p.cmd, ref strRec, ref lTimeRec);
                }

                if (rCode == (short)ErrorCode.NoError)
                {
                    p.responseTime = lTimeRec;
                    p.rec = strRec;
                    if (strRec[0] == '!')
                    {
                        // 87026P reads tt from two hex digits at index 3 and slw from the digit at
                        // index 5. Other modules read one digit each, so "!0153" gives tt 5 and
                        // slw 3.
                        if(io.module.ID == "87026P")
                        {
                            tt = Convert.ToByte(strRec.Substring(3, 2), 16);
                            slw = Convert.ToByte(strRec.Substring(5, 1), 16);
                        }
                        else
                        {
                            tt = Convert.ToByte(strRec.Substring(3, 1), 16);
                            slw = Convert.ToByte(strRec.Substring(4, 1), 16);
                        }

                        if (io.slotLocate >= 0 && !io.module.remote8K)
                        {
                            int ret = -1;
                            string offCmdName = string.Empty;
                            offCmdName = string.Format("CH{0}_SET_RANGE_SLEW",chIndex);
                            offCmdValue = string.Empty;
                            offCmdValue = OffLineIO.GetCmd(io.slotLocate, offCmdName, ref ret);
                            string strValue = strRec.Substring(3);
                            // The refreshed record wraps a decimal channel digit and the reply's
                            // text after the address in fixed prefix and suffix text.
                            offCmdValue = "249" + chIndex.ToString() + strValue + "21F";

                            offCmdValue = OffLineIO.UpdateCmd(io, io.netAddress, 
                                io.slotLocate, ref ret, offCmdName, offCmdValue);
                        }

                        rCode = (short)ErrorCode.NoError;
                    }
                    else
                        rCode = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                ushort addr = 3, value = 0;
                p = new CmdDebug("");
                p.cmdType = (short)CmdType.GET;
                // As in SetAOTypeSlew, a negative chIndex gives an unprefixed name and reads
                // channel 0.
                if (chIndex < 0)
                {
                    p.cmdName = "AO_TYPE_CODE";
                    chIndex = 0;
                }
                else
                {
                    p.cmdName = Var.CHStr(chIndex) + "AO_TYPE_CODE";
                }

                if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref addr, ref value))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1" ||
                        io.module.ID.IndexOf("026") >= 0 && io.module.ID != "Z2026" || io.module.ID == "ZT-2024" || io.module.ID == "7024U"
                        || io.module.ID == "7024UD" || io.module.ID == "XV310")
                    {
                        addr = 3;
                        // Register selection matches the setter: 256 + chIndex for 7024U and
                        // 7024UD, otherwise 416 + chIndex. Only the low byte of the register value
                        // is kept in tt.
                        if (io.module.ID == "7024U" || io.module.ID == "7024UD") 
                            value = (ushort)(256 + chIndex);
                            else value = (ushort)(416+chIndex);
                        ushort VALUE = 0;
                        rCode = ModFun.modReadInt(io, ref p, addr, value, ref VALUE);
                        if (rCode == (short)ErrorCode.NoError)
                        {
                            tt = (byte)VALUE;
                        }
                    }
                    else
                    {
                        if (chIndex < 0) chIndex = 0;
                        addr = 70;
                        // The raw frame is the addr 70 field, then "07 00" and the channel. tt is
                        // taken from reply byte 3.
                        p.cmd = string.Format("{0:X2} {1:X2} 07 00 {2:X2}", io.netAddress, addr,chIndex);
                        byte[] sv = Protocol.ModbusStrToByte(p.cmd);
                        byte[] rc = new byte[1024];
                        rCode = IOAPI.doModbusCmd(io, p, (short)sv.Length, sv,ref cmdNo, rc,ref lTimeRec);
                        if (rCode == (short)ErrorCode.NoError)
                        {
                            tt = rc[3];
                            p.responseTime = lTimeRec;
                            p.rec = Protocol.ModbusByteToStr(rc, cmdNo);
                            rCode = (short)ErrorCode.NoError;
                        }
                        else 
                        {
                            p.responseTime = lTimeRec;
                            p.rec = Protocol.ModbusByteToStr(rc, cmdNo);
                        }
                    }
                }
                else
                {
                    // A lookup that returns 70 uses the raw frame. Any other register is read
                    // through modReadInt, and tt keeps its low byte.
                    if (addr == 70)
                    {
                        if (chIndex < 0) chIndex = 0;
                        addr = 70;
                        p.cmd = string.Format("{0:X2} {1:X2} 07 00 {2:X2}", io.netAddress, addr, chIndex);
                        byte[] sv = Protocol.ModbusStrToByte(p.cmd);
                        byte[] rc = new byte[1024];
                        rCode = IOAPI.doModbusCmd(io, p, (short)sv.Length, sv,ref cmdNo, rc,ref lTimeRec);
                        if (rCode == (short)ErrorCode.NoError)
                        {
                            tt = rc[3];
                            p.responseTime = lTimeRec;
                            p.rec = Protocol.ModbusByteToStr(rc, cmdNo);
                            rCode = (short)ErrorCode.NoError;
                        }
                        else 
                        {
                            p.responseTime = lTimeRec;
                            p.rec = Protocol.ModbusByteToStr(rc, cmdNo);
                        }
                    }
                    else
                    {
                        ushort mValue = 0;
                        rCode = ModFun.modReadInt(io, ref p, addr, value, ref mValue);
                        if (rCode == (short)ErrorCode.NoError)
                        {
                            tt = (byte)mValue;
                        }
                    }
                }

                // The slew step reuses addr and value as the type-code step left them.
                p = new CmdDebug("");
                p.cmdType = (short)CmdType.GET;
                if (chIndex <0)
                {
                    p.cmdName = "AO_SLEW_RATE";
                    chIndex = 0;
                }
                else
                {
                    p.cmdName = Var.CHStr(chIndex) + "AO_SLEW_RATE";
                }
                if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref addr, ref value))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    if (io.module.ID == "LC221" || io.module.ID == "tDA1P1R1" ||
                        io.module.ID.IndexOf("026") >=0 && io.module.ID != "Z2026" || io.module.ID == "ZT-2024" || io.module.ID == "7024U"
                        || io.module.ID=="7024UD" || io.module.ID == "XV310")
                    {
                        addr = 3;
                        // On the register route slw is read from 288 + chIndex and truncated to a
                        // byte.
                        value = (ushort)(288+chIndex);
                        ushort VALUE = 0;
                        rCode = ModFun.modReadInt(io, ref p, addr, value, ref VALUE);
                        if (rCode == (short)ErrorCode.NoError)
                        {
                            slw = (byte)VALUE;
                        }
                    }
                    else
                    {
                        if (chIndex < 0) chIndex = 0;
                        addr = 70;
                        // Two-channel modules add the channel byte to the "33" request. slw is
                        // taken from reply byte 3.
                        if(io.module.aoCh == 2) p.cmd = string.Format("{0:X2} {1:X2} 33 {2:X2}", io.netAddress, addr,chIndex);
                        else p.cmd = string.Format("{0:X2} {1:X2} 33", io.netAddress, addr);
                        byte[] sv = Protocol.ModbusStrToByte(p.cmd);
                        byte[] rc = new byte[1024];
                        rCode = IOAPI.doModbusCmd(io, p, (short)sv.Length, sv,ref cmdNo, rc,ref lTimeRec);
                        if (rCode == (short)ErrorCode.NoError)
                        {
                            slw = rc[3];
                            p.responseTime = lTimeRec;
                            p.rec = Protocol.ModbusByteToStr(rc, cmdNo);
                            rCode = (short)ErrorCode.NoError;
                        }
                        else 
                        {
                            p.responseTime = lTimeRec;
                            p.rec = Protocol.ModbusByteToStr(rc, cmdNo);
                            // A failed raw slew read is reported as CmdError, replacing
                            // doModbusCmd's own code. The type-code step above keeps doModbusCmd's
                            // code instead.
                            rCode = (short)ErrorCode.CmdError;
                        }
                    }
                }
                else
                {
                    if (addr == 70)
                    {
                        if (chIndex < 0) chIndex = 0;
                        addr = 70;
                        if(io.module.aoCh == 2)  p.cmd = string.Format("{0:X2} {1:X2} 33 {2:X2}", io.netAddress, addr,chIndex);
                        else p.cmd = string.Format("{0:X2} {1:X2} 33", io.netAddress, addr);
                        byte[] sv = Protocol.ModbusStrToByte(p.cmd);
                        byte[] rc = new byte[1024];
                        rCode = IOAPI.doModbusCmd(io, p, (short)sv.Length, sv,ref cmdNo, rc,ref lTimeRec);
                        if (rCode == (short)ErrorCode.NoError)
                        {
                            slw = rc[3];
                            p.responseTime = lTimeRec;
                            p.rec = Protocol.ModbusByteToStr(rc, cmdNo);
                            rCode = (short)ErrorCode.NoError;
                        }
                        else 
                        {
                            p.responseTime = lTimeRec;
                            p.rec = Protocol.ModbusByteToStr(rc, cmdNo);
                            rCode = (short)ErrorCode.CmdError;
                        }
                    }
                    else
                    {
                        ushort mValue = 0;
                        rCode = ModFun.modReadInt(io, ref p, addr, value, ref mValue);
                        if (rCode == (short)ErrorCode.NoError)
                        {
                            slw = (byte)mValue;
                        }
                    }
                }
            }
            return rCode;
        }
        #endregion Get Scale

        /// <summary>
        /// Reads a packed power-train word over Modbus, whatever io.useProtocol holds. It splits
        /// the word into fanID, direct, speed and light. The lookup's result is not checked, so if
        /// no entry is found the defaults addr 3 and value 0 are used.
        /// </summary>
        public static short GetPowerTrainOutput(CIO io, ref CmdDebug p, int chIndex,
          ref short fanID,ref short direct, ref short speed,ref short light)
        {
            short cmdNo = 0;
            short lTimeRec = 0;
            short rCode = 0;
            p.cmdType = (int)CmdType.GET;
            p.cmdName = Var.CHStr(chIndex) + "PTO";

            ushort addr = 3, value = 0;
            string strTemp = string.Empty;
            ModbusTool.GetModbusCmd(io, ref p, (short)chIndex, 1, ref addr, ref value);
            ushort nValue = 0;
            short nLen = 16;
            byte[] bitArr = new byte[16];
            // addr and value are passed in lookup order, and one 16-bit word is read into nValue.
            rCode = ModFun.modReadInt(io, ref p, addr, value, ref nValue);
            if (rCode == (short)ErrorCode.NoError)
            {
                // The word is expanded into 16 entries. fanID weights bitArr[0] by 8 down to
                // bitArr[3] by 1, so entries 0,1,0,1 give fanID 5.
                Utility.toBinary((uint)nValue, nLen, bitArr);
                //0-3(bit)
                fanID = (short)(bitArr[0+3] + bitArr[0+2] * 2 + bitArr[0+1] * 4 + bitArr[0] * 8);
                // direct and light are single entries. speed weights bitArr[5] by 1, bitArr[6] by
                // 2 and bitArr[7] by 4, so entries 1,1,0 give speed 3.
                direct = bitArr[4];
                speed = (short)(bitArr[5] + bitArr[6] * 2 + bitArr[7] * 4);
                light = bitArr[8];
            }
            return rCode;
        }

        /// <summary>
        /// Packs fanID, direct, speed and light into one word and writes it to the looked-up
        /// register over Modbus, whatever io.useProtocol holds. As in the reader, the lookup's
        /// result is not checked, so the default value 0 is used when no entry is found.
        /// </summary>
        public static short SetPowerTrainOutput(CIO io, ref CmdDebug p, int chIndex, short fanID,
            short direct, short speed, short light)
        {
            short cmdNo = 0;
            short lTimeRec = 0;
            short rCode = 0;
            p.cmdType = (int)CmdType.SET;
            p.cmdName = Var.CHStr(chIndex) + "PTO";

            ushort addr = 0, value = 0;
            string strTemp = string.Empty;
            ModbusTool.GetModbusCmd(io, ref p, (short)chIndex, 1, ref addr, ref value);
            byte[] nValue = new byte[16];
            byte[] bitArr = new byte[16];
            // fanID is expanded to four entries and stored in reverse order in nValue[0..3].
            // direct and light keep only their lowest bit.
            Utility.toBinary((ushort)fanID, 4, bitArr);
            nValue[0] = bitArr[3];
            nValue[1] = bitArr[2];
            nValue[2] = bitArr[1];
            nValue[3] = bitArr[0];
            nValue[4] = (byte)(direct & 0x1);
            // speed is expanded to three entries into the same bitArr, and these are copied to
            // nValue[5..7] in their original order.
            Utility.toBinary((ushort)speed, 3, bitArr);
            nValue[5] = bitArr[0];
            nValue[6] = bitArr[1];
            nValue[7] = bitArr[2];
            nValue[8] = (byte)(light & 0x1);
            ushort sValue = 0;
            // Entry i becomes bit i of the word. For example, direct 1 and light 1 with all other
            // fields 0 give 16 + 256 = 272.
            for (int i =0; i < 9; i ++)
            {
                sValue += (ushort)(nValue[i] << i);
            }
            // The packed word is written to the register slot value, cast to short.
            rCode = ModFun.modWriteInt(io, ref p, value, (short)sValue);
            return rCode;
        }

    }
    #endregion Analog Output

}
