/*
 * Builds, records and sends commands that set an excitation value and read or write a channel's
 * linear map on modules reached through a CIO handle, returning a short status. Each
 * ASCII-protocol step follows one path: format command text from the module's address and values,
 * mirror it into the OffLineIO store when the module has a slot location or the handle is offline,
 * send it with IOAPI.doDCONCmd unless offline, then require a reply that begins with '!'. The
 * CmdDebug record p is shared with the caller and ends up holding the command type, name, last
 * command text, reply and response time. The linear-map setter and getter each work in two steps,
 * source range then target range, and fold both step statuses into one result. For Modbus
 * protocols they instead write or read four registers, starting at 0xA0 unless ModbusTool supplies
 * another address.
 */
using System;

namespace LANNOTRA
{
    public static partial class AIProtocol
    {

        /// <summary>
        /// Sends one excitation setting for protocols -1 and 0 and returns 13 for any other
        /// protocol. The value always carries a sign and three decimals: netAddress 0x01 and 2.5
        /// give "$01S+2.500", and -1.25 gives "$01S-1.250" because the F3 format already supplies
        /// the minus sign. When moduleType is not -1 the slot number is inserted, so slot 2 gives
        /// "$01S2S+2.500". Success needs status 0 and a reply starting with '!'; an empty or other
        /// reply gives 12.
        /// </summary>
        public static short Set16_ExcitationAO(CIO io, ref CmdDebug p, float excitation)
        {
            // doDCONCmd fills waitMsec and respTimeout by ref; only respTimeout is copied back, as
            // the response time.
            short waitMsec = 0;
            short respTimeout = 0;
            short status = 0;

            // Both setters in this file set cmdType 11 and the getter sets 10; the caller sees
            // this in p next to the command name.
            p.cmdType = 11;
            p.cmdName = "7016_EXCITATION_AO";

            // Only protocols -1 and 0 build ASCII text; the default branch leaves p.cmd as it was
            // and returns 13.
            switch (io.useProtocol)
            {
                case -1:
                case 0:

                    string text = string.Empty;
                    string rec = string.Empty;
 
                    // moduleType -1 selects the short form with no slot number; any other value
                    // puts io.slotLocate between the two S characters.
                    if (io.module.moduleType == -1)
                    {
                        if (excitation >= 0)
                            text = string.Format("${0:X2}S+{1:F3}", io.netAddress, excitation);
                        else
                            text = string.Format("${0:X2}S{1:F3}", io.netAddress, excitation);
                    }
                    else
                    {
                       if (excitation >= 0)
                            text = string.Format("${0:X2}S{1}S+{2:F3}", io.netAddress, io.slotLocate, excitation);
                        else
                            text = string.Format("${0:X2}S{1}S{2:F3}", io.netAddress, io.slotLocate, excitation);
                    }

                    // p.cmd keeps the full text, lead '$' included, because it is both what
                    // doDCONCmd sends and what the caller sees afterwards.
                    p.cmd = text;
                    // The command is mirrored into the OffLineIO store whenever the module has a
                    // slot location or the handle is offline, unless the module is flagged
                    // remote8K. Online, the store is written before sending, so it is updated
                    // whatever the send returns.
                    if (io.slotLocate >= 0 || io.isOffline)
                    {
                        if (!io.module.remote8K)
                        {
                            int index = -1;
                            // The stored text drops the first three characters, the '$' and the
                            // two address digits, so "$01S+2.500" is stored as "S+2.500". The lead
                            // character is passed separately as its two-digit hex code ('$' gives
                            // "24"), and the address as its own argument.
                            string irec = text.Substring(3);
                            rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref index, string.Format("{0:X2}", Convert.ToByte(text[0])), "EXCITATION_AO", irec);

                            // SetCmd signals failure by leaving index negative. The resulting 15
                            // survives only when offline, because an online send replaces status.
                            if (index < 0)
                                status = 15;
                            else
                                status = 0;
                        }
                    }
                    // Offline, rec is whatever SetCmd returned, so the '!' check below applies to
                    // that stored reply rather than to a device reply.
                    if (!io.isOffline)
                        status = IOAPI.doDCONCmd(io, p, ref waitMsec, p.cmd, ref rec, ref respTimeout);

                    // p.responseTime and p.rec are only filled when status is 0, so after a
                    // failure they keep their earlier contents.
                    if (status == 0)
                    {
                        p.responseTime = respTimeout;
                        p.rec = rec;

                        // rec.Length is tested first so that an empty reply cannot index out of
                        // range; a reply without '!' up front turns a zero status into 12.
                        if (rec.Length == 0 || rec[0] != '!')
                            status = 12;
                    }

                    break;
                default:
                    status = 13;
                    break;
            }
            return status;
        }


        /// <summary>
        /// Writes a channel's linear map as two commands, first the source range and then the
        /// target range, and returns one status. A source low above the source high, or a
        /// wRangeCode outside 0 to 22, returns 4 before anything is sent. The range code sets how
        /// many decimals both source values get, while each target value gets its decimals from its
        /// own magnitude. Protocols 1 to 3 write the four values to registers instead, and any
        /// other protocol gives 13.
        /// </summary>
        public static short SetLinearMapConfig(
            CIO io, ref CmdDebug p,  
            short wRangeCode, short chIndex, float fSourceLow, float fSourceHigh, float fTargetLow, float fTargetHigh
            )
        {


            short waitMsec = 0;
            short respTimeout = 0;
            short status = 0;

            string map = string.Empty;
            string ss = string.Empty;
            string ts = string.Empty;

            p.cmdType = 11;
            // The name starts with whatever Var.CHStr returns for chIndex. The Modbus branch logs
            // this same name when its table lookup fails.
            p.cmdName = Var.CHStr(chIndex) + "LINEAR_MAP_CONFIG";

            // Equal bounds pass, and only a reversed source range is rejected; the target pair is
            // not checked for order.
            if (fSourceLow > fSourceHigh)
                return 4;

            // formatFlag is the number of decimals for both source values: 1 uses "0000.0", 2
            // "000.00", 3 "00.000" and 4 "0.0000", which is seven characters with the sign for
            // values that fit. For example, wRangeCode 6 maps to 3, so 4.0 becomes "+04.000".
            short formatFlag;

            //判断formatFlag
            if (wRangeCode == 0)
                formatFlag = 3;
            else if (wRangeCode == 1)
                formatFlag = 3;
            else if (wRangeCode == 2)
                formatFlag = 2;
            else if (wRangeCode == 3)
                formatFlag = 2;
            else if (wRangeCode == 4)
                formatFlag = 4;
            else if (wRangeCode == 5)
                formatFlag = 4;
            else if (wRangeCode == 6)
                formatFlag = 3;
            else if (wRangeCode == 7)
                formatFlag = 2;
            else if (wRangeCode == 8)
                formatFlag = 3;
            else if (wRangeCode == 9)
                formatFlag = 4;
            else if (wRangeCode == 10)
                formatFlag = 4;
            else if (wRangeCode == 11)
                formatFlag = 2;
            else if (wRangeCode == 12)
                formatFlag = 2;
            else if (wRangeCode == 13)
                formatFlag = 3;
            else if (wRangeCode == 14)
                formatFlag = 3;
            else if (wRangeCode == 15)
                formatFlag = 1;
            else if (wRangeCode == 16)
                formatFlag = 2;
            else if (wRangeCode == 17)
                formatFlag = 1;
            else if (wRangeCode == 18)
                formatFlag = 1;
            else if (wRangeCode == 19)
                formatFlag = 1;
            else if (wRangeCode == 20)
                formatFlag = 1;
            else if (wRangeCode == 21)
                formatFlag = 1;
            else if (wRangeCode == 22)
                formatFlag = 1;
            else
                return 4;

  

            // lo and hi stay in scope after the switch because the "87016" offline entries record
            // them separately.
            string hi = string.Empty;
            string lo = string.Empty;

      

            // The '+' is added by hand for non-negative values because these custom formats only
            // print '-'. The two fields are joined with no separator, so the reader must split
            // them by width; the getter reads them back as two seven-character fields.
            switch (formatFlag)
            {
                case 1:
                    // With formatFlag 1, -12.3 becomes "-0012.3" and 150 becomes "+0150.0".
                    if (fSourceLow >= 0)
                        lo = string.Format("+{0:0000.0}", fSourceLow);
                    else
                        lo = string.Format("{0:0000.0}", fSourceLow);

                    if (fSourceHigh >= 0)
                        hi = string.Format("+{0:0000.0}", fSourceHigh);
                    else
                        hi = string.Format("{0:0000.0}", fSourceHigh);

                    // map holds the low field then the high field, for example "-0012.3+0150.0".
                    map = lo + hi;

                    break;
                // Two decimals: 4.5 becomes "+004.50".
                case 2:
                    if (fSourceLow >= 0 )
                        lo = string.Format("+{0:000.00}", fSourceLow);
                    else
                        lo = string.Format("{0:000.00}", fSourceLow);
                    if (fSourceHigh >= 0)
                        hi = string.Format("+{0:000.00}", fSourceHigh);
                    else
                        hi = string.Format("{0:000.00}", fSourceHigh);

                    map = lo + hi;
                    
                    break;
                // Three decimals: 20 becomes "+20.000" and -5.25 becomes "-05.250".
                case 3:
                    if (fSourceLow >= 0)
                        lo = string.Format("+{0:00.000}", fSourceLow);
                    else
                        lo = string.Format("{0:00.000}", fSourceLow);
                    if (fSourceHigh >= 0)
                        hi = string.Format("+{0:00.000}", fSourceHigh);
                    else
                        hi = string.Format("{0:00.000}", fSourceHigh);

                    map = lo + hi;
                    
                    break;
                // Four decimals: 0.5 becomes "+0.5000".
                case 4:
                    if (fSourceLow >= 0)
                        lo = string.Format("+{0:0.0000}", fSourceLow);
                    else
                        lo = string.Format("{0:0.0000}", fSourceLow);
                    if (fSourceHigh >= 0)
                        hi = string.Format("+{0:0.0000}", fSourceHigh);
                    else
                        hi = string.Format("{0:0.0000}", fSourceHigh);

                    map = lo + hi;
                    
                    break;
                // After the chain above, formatFlag is always 1 to 4, so this branch is not
                // reached with the current mapping.
                default:
                    return 4;
            }

            string ll = string.Empty;
            string hh = string.Empty;

            // Target values are formatted by their own size, not by the range code. A magnitude of
            // 1000 or more gets one decimal, 100 or more two, 10 or more three, and below 10 four.
            // For example, 250 becomes "+250.00", -37.5 becomes "-37.500" and 5 becomes "+5.0000".
            // A NaN matches none of the ranges and leaves ll empty.
            float fv = Math.Abs(fTargetLow);
            // A magnitude of 19999 or more stops the call before anything is sent: 20 for a
            // positive value, 19 for a negative one.
            if (fv >= 19999)
                if (fTargetLow > 0)
                    return 20;
                else
                    return 19;
            else if (fv >= 10000)
            {
                if (fTargetLow >= 0)
                    ll = string.Format("+{0:0000.0}", fTargetLow);
                else
                    ll = string.Format("{0:0000.0}", fTargetLow);
            }
            else if (fv >= 1000 && fv < 10000)
            {
                if (fTargetLow >= 0)
                    ll = string.Format("+{0:0000.0}", fTargetLow);
                else
                    ll = string.Format("{0:0000.0}", fTargetLow);
            }
            else if (fv >= 100 && fv < 1000)
            {
                if (fTargetLow >= 0)
                    ll = string.Format("+{0:000.00}", fTargetLow);
                else
                    ll = string.Format("{0:000.00}", fTargetLow);
            }
            else if (fv >= 10 && fv < 100)
            {
                if (fTargetLow >= 0)
                    ll = string.Format("+{0:00.000}", fTargetLow);
                else
                    ll = string.Format("{0:00.000}", fTargetLow);
            }
            else if (fv >= 0 && fv < 10)
            {
                if (fTargetLow >= 0)
                    ll = string.Format("+{0:0.0000}", fTargetLow);
                else
                    ll = string.Format("{0:0.0000}", fTargetLow);
            }

            // The high target goes through the same magnitude ladder and limits. The low value is
            // checked first, so if both are out of range the low one decides between 19 and 20.
            float fs = Math.Abs(fTargetHigh);
            if (fs >= 19999)
                if (fTargetHigh > 0)
                    return 20;
                else
                    return 19;
            else if (fs >= 10000)
            {
                if (fTargetHigh >= 0)
                    hh = string.Format("+{0:0000.0}", fTargetHigh);
                else
                    hh = string.Format("{0:0000.0}", fTargetHigh);
            }
            else if (fs >= 1000 && fs < 10000)
            {
                if (fTargetHigh >= 0)
                    hh = string.Format("+{0:0000.0}", fTargetHigh);
                else
                    hh = string.Format("{0:0000.0}", fTargetHigh);
            }
            else if (fs >= 100 && fs < 1000)
            {
                if (fTargetHigh >= 0)
                    hh = string.Format("+{0:000.00}", fTargetHigh);
                else
                    hh = string.Format("{0:000.00}", fTargetHigh);
            }
            else if (fs >= 10 && fs < 100)
            {
                if (fTargetHigh >= 0)
                    hh = string.Format("+{0:00.000}", fTargetHigh);
                else
                    hh = string.Format("{0:00.000}", fTargetHigh);
            }
            else if (fs >= 0 && fs < 10)
            {
                if (fTargetHigh >= 0)
                    hh = string.Format("+{0:0.0000}", fTargetHigh);
                else
                    hh = string.Format("{0:0.0000}", fTargetHigh);
            }

            // Only this switch depends on the protocol. The validation and formatting above run
            // for every protocol, so a bad range code returns 4 even on Modbus.
            switch (io.useProtocol)
            {
                case -1:
                case 0:
                    // The whole ASCII path runs only for moduleType -1; for other module types
                    // this branch ends with status still 0.
                    if (io.module.moduleType == -1)
                    {
                        //1 . write to module
                        string text = string.Empty;
                        string rec = string.Empty;

                        if (io.module.moduleType == -1)
                        {
                            // The command form depends on the ID: a "7014" prefix gets the '$'
                            // form, exactly "87016" gets a per-channel form with chIndex as one
                            // hex digit, and anything else gets the '@' form. For example,
                            // netAddress 0x02, chIndex 3 and map "+04.000+20.000" on "87016" give
                            // "@026C3+04.000+20.000". Substring(0, 4) needs an ID at least four
                            // characters long.
                            if (io.module.ID.Substring(0, 4) == "7014")
                                text = string.Format("${0:X2}6{1}", io.netAddress, map);
                            else if (io.module.ID == "87016")
                                text = string.Format("@{0:X2}6C{1:X1}{2}", io.netAddress, chIndex, map);
                            else
                                text = string.Format("@{0:X2}6{1}", io.netAddress, map);

                        }
                        else
                        {
                        }

                        p.cmd = text;
                        // Mirrors the command into the store as in Set16_ExcitationAO. The entry
                        // names must match exactly the ones GetLinearMapConfig looks up.
                        if (io.slotLocate >= 0 || io.isOffline)
                        {
                            if (!io.module.remote8K)
                            {
                                int index = -1;
                                string irec = string.Empty;
                                string name = string.Empty;
                                // "87016" keeps the low and high source values as two entries per
                                // channel, so the getter can rebuild them one at a time. "87016"
                                // never matches the "7016" prefix test, because its first four
                                // characters are "8701".
                                if (io.module.ID == "87016")
                                {
                                    index = -1;
                                    irec = string.Format("6C{0:X1}L{1}", chIndex, lo);
                                    name = string.Format("CH{0}_LO_SOURCE_LINEAR_MAP", chIndex);
                                    rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref index, string.Format("{0:X2}", Convert.ToByte(text[0])), name, irec);

                                    if (index < 0)
                                        status = 15;
                                    else
                                        status = 0;

                                    // index is reset to -1 before the second call, as it was
                                    // before the first. This call's result replaces the status
                                    // from the low entry.
                                    index = -1;
                                    irec = string.Format("6C{0:X1}H{1}", chIndex, hi);
                                    name = string.Format("CH{0}_HI_SOURCE_LINEAR_MAP", chIndex);
                                    rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref index, string.Format("{0:X2}", Convert.ToByte(text[0])), name, irec);

                                    if (index < 0)
                                        status = 15;
                                    else
                                        status = 0;
           
                                }
                                else if (io.module.ID.Substring(0, 4) == "7016")
                                {
                                    // 7016 and 7014 modules keep both source values in a single
                                    // entry, "6" followed by the low and high fields.
                                    irec = string.Format("6{0}{1}", lo, hi);
                                    name = string.Format("7016_SOURCE_LINEAR_MAP");
                                    rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref index, string.Format("{0:X2}", Convert.ToByte(text[0])), name, irec);

                                    if (index < 0)
                                        status = 15;
                                    else
                                        status = 0;
                                    index = -1;
                                }
                                else if (io.module.ID.Substring(0, 4) == "7014")
                                {
                                    // Same layout as the 7016 entry, under a name specific to
                                    // 7014.
                                    irec = string.Format("6{0}{1}", lo, hi);
                                    name = string.Format("7014_SOURCE_LINEAR_MAP" );
                                    rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref index, string.Format("{0:X2}", Convert.ToByte(text[0])), name, irec);

                                    if (index < 0)
                                        status = 15;
                                    else
                                        status = 0;
                                }
                            }
                        }
                        // Online, the device's status and reply replace whatever the store
                        // produced.
                        if (!io.isOffline)
                            status = IOAPI.doDCONCmd(io, p, ref waitMsec, p.cmd, ref rec, ref respTimeout);

                        if (status == 0)
                        {
                            p.responseTime = respTimeout;
                            p.rec = rec;

                            if (rec.Length == 0 || rec[0] != '!')
                                status = 12;
                        }

                        // srcStatus saves the source step's result before the target step reuses
                        // status, rec and p.
                        short srcStatus = status;
                        // A fixed 100 ms pause separates the source command from the target
                        // command; it blocks the calling thread.
                        System.Threading.Thread.Sleep(100);
                        if (io.module.moduleType == -1)
                        {
                            // The target command mirrors the source command, with "7" in place of
                            // "6" and the ll + hh fields, for example "@027C3+250.00+5.0000" for
                            // "87016".
                            if (io.module.ID.Substring(0, 4) == "7014")
                                text = string.Format("${0:X2}7{1}", io.netAddress, ll + hh);
                            else if (io.module.ID == "87016")
                                text = string.Format("@{0:X2}7C{1:X1}{2}", io.netAddress, chIndex, ll + hh);
                            else
                                text = string.Format("@{0:X2}7{1}", io.netAddress, ll + hh);
                        }
                        else
                        {
                        }

                        // p.cmd is overwritten, so after the call p describes only the target
                        // command.
                        p.cmd = text;
                        if (io.slotLocate >= 0 || io.isOffline)
                        {
                            if (!io.module.remote8K)
                            {
                                int index = -1;
                                string irec = string.Empty;
                                string name = string.Empty;

                                // Target entries use the source entry names with TARGET in place
                                // of SOURCE. The 7014 entry text starts with "7L" rather than "7".
                                if (io.module.ID == "87016")
                                {
                                    index = -1;
                                    irec = string.Format("7C{0:X1}L{1}", chIndex, ll);
                                    name = string.Format("CH{0}_LO_TARGET_LINEAR_MAP", chIndex);
                                    rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref index, string.Format("{0:X2}", Convert.ToByte(text[0])), name, irec);

                                    if (index < 0)
                                        status = 15;
                                    else
                                        status = 0;

                                    index = -1;
                                    irec = string.Format("7C{0:X1}H{1}", chIndex, hh);
                                    name = string.Format("CH{0}_HI_TARGET_LINEAR_MAP", chIndex);
                                    rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref index, string.Format("{0:X2}", Convert.ToByte(text[0])), name, irec);

                                    if (index < 0)
                                        status = 15;
                                    else
                                        status = 0;
                                }
                                else if (io.module.ID.Substring(0, 4) == "7016")
                                {
                                    irec = string.Format("7{0}{1}", ll, hh);
                                    name = string.Format("7016_TARGET_LINEAR_MAP");
                                    rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref index, string.Format("{0:X2}", Convert.ToByte(text[0])), name, irec);

                                    if (index < 0)
                                        status = 15;
                                    else
                                        status = 0;
                                }
                                else if (io.module.ID.Substring(0, 4) == "7014")
                                {
                                    irec = string.Format("7L{0}{1}", ll, hh);
                                    name = string.Format("7014_TARGET_LINEAR_MAP");
                                    rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref index, string.Format("{0:X2}", Convert.ToByte(text[0])), name, irec);

                                    if (index < 0)
                                        status = 15;
                                    else
                                        status = 0;
                                }
                            }
                        }
                        if (!io.isOffline)
                            status = IOAPI.doDCONCmd(io, p, ref waitMsec, p.cmd, ref rec, ref respTimeout);

                        if (status == 0)
                        {
                            p.responseTime = respTimeout;
                            p.rec = rec;

                            if (rec.Length == 0 || rec[0] != '!')
                                status = 12;
                        }
                        // A target failure is returned if there is one; otherwise the source
                        // step's status is returned, so a failure in either step reaches the
                        // caller.
                        if (status == 0)
                            status = srcStatus;
                    }
                    break;
                case 1:
                case 2:
                case 3:
                    // These defaults apply when GetModbusCmd has no table entry, and it may
                    // replace both values by ref. Only regAddress is passed to the write below.
                    ushort parameterAddress = (ushort)0x10;
                    ushort regAddress = (ushort)0xA0;

                    string value = string.Empty;

                    // check useModbusTable
                    if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref parameterAddress, ref regAddress))
                    {
                        // A missing table entry is logged, but the write still goes ahead. Both
                        // branches write the same four registers.
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        ushort[] data2 = new ushort[4];
                        short length2 = 4;
                        // Each float is cast to ushort, which drops the fraction, so 4.75 is
                        // written as 4. The register order is source low, source high, target low,
                        // target high.
                        data2[0] = (ushort)fSourceLow;
                        data2[1] = (ushort)fSourceHigh;
                        data2[2] = (ushort)fTargetLow;
                        data2[3] = (ushort)fTargetHigh;
                        // The four values go to consecutive registers starting at regAddress, and
                        // the status of modWriteRegisters becomes the method's result.
                        status = ModFun.modWriteRegisters(io, ref p, regAddress, length2, data2);
                    }
                    else
                    {
                        ushort[] data2 = new ushort[4];
                        short length2 = 4;
                        data2[0] = (ushort)fSourceLow;
                        data2[1] = (ushort)fSourceHigh;
                        data2[2] = (ushort)fTargetLow;
                        data2[3] = (ushort)fTargetHigh;
                        status = ModFun.modWriteRegisters(io, ref p, regAddress, length2, data2);
                    }

                    break;
                // Any other protocol value leaves the module untouched and returns 13.
                default:
                    status = 13;
                    break;
            }

            return status;
        }

        /// <summary>
        /// Reads a channel's linear map in two steps, source range then target range, filling the
        /// four ref floats. Each pair is assigned only when its step succeeds, so after a failure
        /// the caller keeps the values it passed in. Protocol values below 1 use ASCII commands,
        /// and every other value reads four registers over Modbus. Offline, the replies are rebuilt
        /// from entries written by SetLinearMapConfig; a good online read from a slotted module
        /// passes the reply to OffLineIO.UpdateCmd for those entries.
        /// </summary>
        public static short GetLinearMapConfig(CIO io, ref CmdDebug p,
            
            short chIndex,
            ref float fSourceLow, ref float fSourceHigh,
            ref float fTargetLow, ref float fTargetHigh
            )
        {

            short waitMsec = 0;
            short respTimeout = 0;
            short status = 0;

            // The name matches the setter's, so reads and writes of the map show under the same
            // command name in p.
            p.cmdType = 10;
            p.cmdName = Var.CHStr(chIndex) + "LINEAR_MAP_CONFIG";

                    // Every protocol value below 1 takes the ASCII path and every other value
                    // takes the Modbus path, so this method never returns 13.
                    if (io.useProtocol < 1)
                    {
                        string text = string.Empty;
                        string rec = string.Empty;

                        if (io.module.moduleType == -1)
                        {
                            // Read commands carry no values: "$AA3" for 7014, "@AA6C" plus the
                            // channel digit for 87016, and "@AA6" otherwise, for example "@026C3".
                            if (io.module.ID.Substring(0, 4) == "7014")
                                text = string.Format("${0:X2}3", io.netAddress);
                            else if (io.module.ID == "87016")
                                text = string.Format("@{0:X2}6C{1:X1}", io.netAddress, chIndex );
                            else
                                text = string.Format("@{0:X2}6", io.netAddress);

                        }
                        else
                        {
                        }

                        p.cmd = text;
                        // When the store is consulted, rec is rebuilt in the layout parsed below:
                        // one status character, two address digits, then two seven-character
                        // fields.
                        if (io.slotLocate >= 0 || io.isOffline)
                        {
                            if (!io.module.remote8K)
                            {
                                int index = -1;
                                string irec = string.Empty;
                                string name = string.Empty;
                                string oldV = string.Empty;
                                string lo = string.Empty;
                                string hi = string.Empty;
                                if (io.module.ID == "87016")
                                {
                                    name = string.Format("CH{0}_LO_SOURCE_LINEAR_MAP", chIndex);
                                    oldV = OffLineIO.GetCmd(io.slotLocate, name, ref index);

                                    if (oldV == string.Empty || index < 0)
                                        status = 15;
                                    else
                                    {
                                        // The status character comes from the pair of hex digits
                                        // just before the last character of the stored text,
                                        // converted to a char. The value is the seven characters
                                        // starting at offset 6. These offsets must match the text
                                        // stored under this name.
                                        lo = Convert.ToChar(Convert.ToByte(oldV.Substring(oldV.Length - 3, 2), 16)).ToString();
                                        string loValue = oldV.Substring(6, 7);

                                        rec = string.Format("{0}{1:X2}{2}", lo, io.netAddress, loValue);
                                        status = 0;
                                    }

                                    // The high entry contributes only its seven-character value,
                                    // which is appended to rec. rec then reads status character,
                                    // address, low value, high value, and status reflects the high
                                    // lookup.
                                    index = -1;
                                    name = string.Format("CH{0}_HI_SOURCE_LINEAR_MAP", chIndex);
                                    oldV = OffLineIO.GetCmd(io.slotLocate, name, ref index);

                                    if (oldV == string.Empty || index < 0)
                                        status = 15;
                                    else
                                    {
                                        hi = Convert.ToChar(Convert.ToByte(oldV.Substring(oldV.Length - 3, 2), 16)).ToString();
                                        hi = oldV.Substring(6, 7);

                                        rec = rec + hi;
                                        status = 0;
                                    }
                                }
                                else if (io.module.ID.Substring(0, 4) == "7016")
                                {
                                    name = string.Format("7016_SOURCE_LINEAR_MAP");
                                    oldV = OffLineIO.GetCmd(io.slotLocate, name, ref index);
                                    if (oldV == string.Empty || index < 0)
                                        status = 15;
                                    else
                                    {
                                        lo = Convert.ToChar(Convert.ToByte(oldV.Substring(oldV.Length - 3, 2), 16)).ToString();
                                        // Single-entry modules keep both values together, so
                                        // fourteen characters from offset 3 supply the low and
                                        // high fields in one piece.
                                        hi = oldV.Substring(3, 14);
                                        rec = string.Format("{0}{1:X2}{2}", lo, io.netAddress, hi );
                                        status = 0;
                                    }
                                }
                                else if (io.module.ID.Substring(0, 4) == "7014")
                                {
                                    name = string.Format("7014_SOURCE_LINEAR_MAP");
                                    oldV = OffLineIO.GetCmd(io.slotLocate, name, ref index);
                                    if (oldV == string.Empty || index < 0)
                                        status = 15;
                                    else
                                    {
                                        lo = Convert.ToChar(Convert.ToByte(oldV.Substring(oldV.Length - 3, 2), 16)).ToString();
                                        hi = oldV.Substring(3, 14);
                                        rec = string.Format("{0}{1:X2}{2}", lo, io.netAddress, hi);
                                        status = 0;
                                    }
                                }
                            }
                        }
                        // Online, the device reply replaces the rebuilt one.
                        if (!io.isOffline)
                            status = IOAPI.doDCONCmd(io, p, ref waitMsec, p.cmd, ref rec, ref respTimeout);

                        if (status == 0)
                        {
                            p.responseTime = respTimeout;
                            p.rec = rec;

                            if (rec.Length > 0 && rec[0] == '!')
                            {
                                // The fields are fixed-width: characters 3 to 9 hold the low value
                                // and 10 to 16 the high value, so "!02+04.000+20.000" yields 4.0
                                // and 20.0. A '!' reply shorter than 17 characters makes Substring
                                // throw. Var.provider supplies the number format used for parsing.
                                fSourceLow = Convert.ToSingle(rec.Substring(3, 7), Var.provider);
                                fSourceHigh = Convert.ToSingle(rec.Substring(10, 7), Var.provider);

                                // After a good read from a slotted, non-remote8K module, the
                                // matching store entries are rewritten from the reply.
                                if (io.slotLocate >= 0)
                                {
                                    if (!io.module.remote8K)
                                    {
                                        int index = -1;
                                        string irec = string.Empty;
                                        string name = string.Empty;
                                        string oldV = string.Empty;
                                        string lo = string.Empty;
                                        string hi = string.Empty;
                                        string updated = string.Empty;

                                        if (io.module.ID == "87016")
                                        {
                                            name = string.Format("CH{0}_LO_SOURCE_LINEAR_MAP", chIndex);
                                            oldV = OffLineIO.GetCmd(io.slotLocate, name, ref index);
                                            lo = rec.Substring(3, 7);
                                            // GetCmd is called first to find the entry, and the
                                            // index it returns is what UpdateCmd receives. The
                                            // entry text puts literal parts around the reply's low
                                            // value, with chIndex inserted by string
                                            // concatenation.
                                            irec = "406C"+ chIndex + "L" + lo+"21F";
                                            updated = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref index, name, irec);

                                            index = -1;
                                            name = string.Format("CH{0}_HI_SOURCE_LINEAR_MAP", chIndex);
                                            oldV = OffLineIO.GetCmd(io.slotLocate, name, ref index);
                                            hi = rec.Substring(10, 7);
                                            irec = "406C" + chIndex + "H" + hi + "21F";
                                            updated = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref index, name, irec);
                                        }
                                        else if (io.module.ID.Substring(0, 4) == "7016")
                                        {
                                            name = string.Format("7016_SOURCE_LINEAR_MAP");
                                            oldV = OffLineIO.GetCmd(io.slotLocate, name, ref index);
                                            // Single-entry modules store the reply from offset 3
                                            // onward, with both fields together.
                                            hi = rec.Substring(3);
                                            irec = "406L" + hi + "21F";
                                            updated = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref index, name, irec);
                                        }
                                        else if (io.module.ID.Substring(0, 4) == "7014")
                                        {
                                            name = string.Format("7014_SOURCE_LINEAR_MAP");
                                            oldV = OffLineIO.GetCmd(io.slotLocate, name, ref index);
                                            hi = rec.Substring(3);
                                            irec = "246L" + hi + "21F";
                                            updated = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref index, name, irec);
                                        }
                                    }
                                }

                                // Any '!' reply counts as success here and overrides an earlier
                                // store-lookup status.
                                status = 0;
                            }
                            else
                                status = 12;
                        }

                        // srcStatus keeps the source step's result; no pause is made before the
                        // target read.
                        short srcStatus = status;
                        if (io.module.moduleType == -1)
                        {
                            // Target reads use "$AA5" for 7014 and "7" in place of "6" for the
                            // other forms, for example "@027C3".
                            if (io.module.ID.Substring(0, 4) == "7014")
                                text = string.Format("${0:X2}5", io.netAddress);
                            else if (io.module.ID == "87016")
                                text = string.Format("@{0:X2}7C{1:X1}", io.netAddress, chIndex);
                            else
                                text = string.Format("@{0:X2}7", io.netAddress);

                        }
                        else
                        {
                        }

                        p.cmd = text;
                        // The offline rebuild of the target reply follows the source step's
                        // offsets, using the TARGET entry names.
                        if (io.slotLocate >= 0 || io.isOffline)
                        {
                            if (!io.module.remote8K)
                            {
                                int index = -1;
                                string irec = string.Empty;
                                string name = string.Empty;
                                string oldV = string.Empty;
                                string lo = string.Empty;
                                string hi = string.Empty;

                                if (io.module.ID == "87016")
                                {
                                    name = string.Format("CH{0}_LO_TARGET_LINEAR_MAP", chIndex);
                                    oldV = OffLineIO.GetCmd(io.slotLocate, name, ref index);

                                    if (oldV == string.Empty || index < 0)
                                        status = 15;
                                    else
                                    {
                                        lo = Convert.ToChar(Convert.ToByte(oldV.Substring(oldV.Length - 3, 2), 16)).ToString();
                                        string loValue = oldV.Substring(6, 7);

                                        rec = string.Format("{0}{1:X2}{2}", lo, io.netAddress, loValue);
                                        status = 0;
                                    }

                                    index = -1;
                                    name = string.Format("CH{0}_HI_TARGET_LINEAR_MAP", chIndex);
                                    oldV = OffLineIO.GetCmd(io.slotLocate, name, ref index);

                                    if (oldV == string.Empty || index < 0)
                                        status = 15;
                                    else
                                    {
                                        hi = Convert.ToChar(Convert.ToByte(oldV.Substring(oldV.Length - 3, 2), 16)).ToString();
                                        hi = oldV.Substring(6, 7);
                                        
                                        rec = rec + hi;
                                        status = 0;
                                    }

                                    
                                }
                                else if (io.module.ID.Substring(0, 4) == "7016")
                                {
                                    name = string.Format("7016_TARGET_LINEAR_MAP");
                                    oldV = OffLineIO.GetCmd(io.slotLocate, name, ref index);
                                    if (oldV == string.Empty || index < 0)
                                        status = 15;
                                    else
                                    {
                                        lo = Convert.ToChar(Convert.ToByte(oldV.Substring(oldV.Length - 3, 2), 16)).ToString();
                                        hi = oldV.Substring(3, 14);
                                        rec = string.Format("{0}{1:X2}{2}", lo, io.netAddress, hi);
                                        status = 0;
                                    }
                                }
                                else if (io.module.ID.Substring(0, 4) == "7014")
                                {
                                    name = string.Format("7014_TARGET_LINEAR_MAP");
                                    oldV = OffLineIO.GetCmd(io.slotLocate, name, ref index);
                                    if (oldV == string.Empty || index < 0)
                                        status = 15;
                                    else
                                    {
                                        lo = Convert.ToChar(Convert.ToByte(oldV.Substring(oldV.Length - 3, 2), 16)).ToString();
                                        hi = oldV.Substring(3, 14);
                                        rec = string.Format("{0}{1:X2}{2}", lo, io.netAddress, hi);
                                        status = 0;
                                    }
                                }
                            }
                        }
                        if (!io.isOffline)
                            status = IOAPI.doDCONCmd(io, p, ref waitMsec, p.cmd, ref rec, ref respTimeout);

                        if (status == 0)
                        {
                            p.responseTime = respTimeout;
                            p.rec = rec;

                            if (rec.Length > 0 && rec[0] == '!')
                            {
                                // The target values come from the same fixed offsets as the source
                                // values.
                                fTargetLow = Convert.ToSingle(rec.Substring(3, 7), Var.provider);
                                fTargetHigh = Convert.ToSingle(rec.Substring(10, 7), Var.provider);

                                if (io.slotLocate >= 0)
                                {
                                    if (!io.module.remote8K)
                                    {
                                        int index = -1;
                                        string irec = string.Empty;
                                        string name = string.Empty;
                                        string oldV = string.Empty;
                                        string lo = string.Empty;
                                        string hi = string.Empty;
                                        string updated = string.Empty;

                                        if (io.module.ID == "87016")
                                        {
                                            name = string.Format("CH{0}_LO_TARGET_LINEAR_MAP", chIndex);
                                            oldV = OffLineIO.GetCmd(io.slotLocate, name, ref index);
                                            lo = rec.Substring(3, 7);
                                            irec = "407C" + chIndex + "L" + lo + "21F";
                                            updated = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref index, name, irec);

                                            index = -1;
                                            name = string.Format("CH{0}_HI_TARGET_LINEAR_MAP", chIndex);
                                            oldV = OffLineIO.GetCmd(io.slotLocate, name, ref index);
                                            hi = rec.Substring(10, 7);
                                            irec = "407C" + chIndex + "H" + hi + "21F";
                                            updated = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref index, name, irec);
                                        }
                                        else if (io.module.ID.Substring(0, 4) == "7016")
                                        {
                                            name = string.Format("7016_TARGET_LINEAR_MAP");
                                            oldV = OffLineIO.GetCmd(io.slotLocate, name, ref index);
                                            hi = rec.Substring(3);
                                            irec = "407L" + hi + "21F";
                                            updated = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref index, name, irec);
                                        }

                                        // The 7014 target entry is refreshed from the reply from
                                        // offset 3 onward, like the source entry.
                                        if (io.module.ID.Substring(0, 4) == "7014")
                                        {
                                            name = string.Format("7014_TARGET_LINEAR_MAP");
                                            oldV = OffLineIO.GetCmd(io.slotLocate, name, ref index);
                                            hi = rec.Substring(3);
                                            irec = "247L" + hi + "21F";
                                            updated = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref index, name, irec);
                                        }
                                    }
                                }

                                status = 0;
                            }
                            else
                                status = 12;
                        }
                        // Combined as in the setter: a target failure is returned, otherwise the
                        // source step's status.
                        if (status == 0)
                            status = srcStatus;
                    }
                    else
                    {
                        // Defaults for the Modbus read, which GetModbusCmd may replace by ref.
                        ushort parameterAddress = (ushort)3;
                        ushort regAddress = (ushort)0xA0;

                        string value = string.Empty;

                        // check useModbusTable
                        if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref parameterAddress, ref regAddress))
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");
                            // The request is written as hex text: address, the function code from
                            // parameterAddress, start register 00 A0 and a count of 00 04, with
                            // the start and count fixed in the text. For netAddress 2 and
                            // parameterAddress 3 this gives "02 03 00 A0 00 04".
                            p.cmd = string.Format("{0:X2} {1:X2} 00 A0 00 04",
                                io.netAddress,
                                parameterAddress);

                            byte[] data2 = Protocol.ModbusStrToByte(p.cmd);
                            byte[] rxBuffer = new byte[1024];

                            status = IOAPI.doModbusCmd(io, p, (short)data2.Length, data2, ref waitMsec, rxBuffer, ref respTimeout);

                            if (status == 0)
                            {
                                // Register data in the reply starts at byte 3, after the address,
                                // function and byte count, with two bytes per register, high byte
                                // first. The cast to short makes the values signed, so bytes 0xFF
                                // 0x9C give -100.
                                fSourceLow = (short)(rxBuffer[3] * 256 + rxBuffer[4]);
                                fSourceHigh = (short)(rxBuffer[5] * 256 + rxBuffer[6]);
                                fTargetLow = (short)(rxBuffer[7] * 256 + rxBuffer[8]);
                                fTargetHigh = (short)(rxBuffer[9] * 256 + rxBuffer[10]);

                                p.responseTime = respTimeout;
                                // p.rec receives the reply bytes as text on success and on failure
                                // alike, so a failed reply can still be inspected.
                                p.rec = Protocol.ModbusByteToStr(rxBuffer, waitMsec);
                                status = 0;
                            }
                            else
                            {
                                p.responseTime = respTimeout;
                                p.rec = Protocol.ModbusByteToStr(rxBuffer, waitMsec);
                            }
                        }
                        else
                        {
                            // modReadRegisters reads four registers into this buffer, and only the
                            // first four entries are used.
                            ushort[] registers = new ushort[14];
                            status = ModFun.modReadRegisters(io, ref p, parameterAddress, regAddress, 4, registers);

                            if (status == 0)
                            {
                                // The cast to short makes the values signed, so 65436 becomes
                                // -100; the results are always whole numbers.
                                fSourceLow = (short)registers[0];
                                fSourceHigh = (short)registers[1];
                                fTargetLow = (short)registers[2];
                                fTargetHigh = (short)registers[3];
                            }
                        }
                    }

            // The result is the combined ASCII status or the Modbus call's status. This method
            // itself sets only 0, 12 and 15.
            return status;
        }

    }
}
