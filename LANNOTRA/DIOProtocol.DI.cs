/*
 * Reads and writes a module's digital I/O over ASCII DCON (when io.useProtocol is below 1) or over
 * Modbus. This covers the outputs' safe value, the input state, per-channel input counters and
 * their edge setting, and the input latches. DCON paths build a command from the module address,
 * adding the slot when moduleType is not -1, and send it through IOAPI.doDCONCmd unless the I/O is
 * offline. A reply without the expected lead character returns 12. Modbus paths ask
 * ModbusTool.GetModbusCmd for a function and address. If none is found, they log "not supported"
 * and send a frame built per module ID; otherwise they call a ModFun helper.
 */
using System;

namespace LANNOTRA
{
    public static partial class DIOProtocol
    {
        #region DO
        /// <summary>
        /// 設定斷線安全值
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="safe"></param>
        /// <returns></returns>
        public static short SetSafeValue(CIO io, ref CmdDebug p, uint safe)
        {
            // Stores safe as the outputs' safe value. The lowest bit of safe corresponds to the
            // first output coil on Modbus. On DCON, slotted or offline modules update the
            // OffLineIO cache first, and online I/O then sends the ~AA5S command.
            short timeout = 0, rspTime = 0, doBytes = 0, ret = 0;
            doBytes = toByte(io.module.doCh);

            p.cmdType = (int)CmdType.SET;
            p.cmdName = "DO_SAFE_VALUE";
            if (io.useProtocol < 1) //DCON
            {
                string strCmd1 = string.Empty; string rec = string.Empty;
                if (io.module.moduleType == -1)
                {
                    strCmd1 = string.Format("~{0:X2}5S", io.netAddress);
                }
                else
                {
                    strCmd1 = string.Format("~{0:X2}S{1}5S", io.netAddress, io.slotLocate);
                }
                p.cmd = strCmd1;
                // Slotted modules, and any offline I/O, keep the value in the OffLineIO cache
                // unless remote8K is set. The hex width follows the output count: one digit up to
                // 4 outputs, two up to 8, four up to 16, six up to 24 and eight above. For 87057,
                // 87061 and 87037 the compare string puts the low byte first, so safe 0x1234 gives
                // cmd "3412" while safe2 stays "1234".
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    int in1 = -1;
                    string cmd = string.Empty;
                    string safe2 = string.Empty;
                    if (io.module.doCh <= 4)
                    {
                        safe2 = string.Format("{0:X1}", safe);
                        cmd = string.Format("{0:X2}00", safe);
                    }
                    else if (io.module.doCh > 4 && io.module.doCh <= 8)
                    {
                        safe2 = string.Format("{0:X2}", safe);
                        cmd = string.Format("{0:X2}00", safe);
                    }
                    else if (io.module.doCh > 8 && io.module.doCh <= 16)
                    {
                        if (io.module.ID == "87057" || io.module.ID == "87061" || io.module.ID == "87037")
                            cmd = string.Format("{0:X2}{1:X2}", safe & 0xff, (safe >> 8) & 0xFF);
                        else
                            cmd = string.Format("{0:X4}", safe);
                        safe2 = string.Format("{0:X4}", safe);
                    }
                    else if (io.module.doCh > 16 && io.module.doCh <= 24)
                    {
                        cmd = string.Format("{0:X6}", safe);
                        safe2 = cmd;
                    }
                    else if (io.module.doCh > 24)
                    {
                        cmd = string.Format("{0:X8}", safe);
                        safe2 = cmd;
                    }
                    if (!(io.module.doCh > 4))
                    {
                        // Each SetCmd call passes its lead character as the two hex digits of its
                        // code: "40" for '@' and "7E" for '~'. The compare entry holds cmd,
                        // SET_DO_SAFE_VALUE_EEP holds "6S" plus safe2, and DO_SAFE_VALUE holds
                        // safe2. in1 keeps the result of the last call, and a negative value sets
                        // status 15.
                        rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref in1, string.Format("{0:X2}", Convert.ToByte('@')), "COMPARE_DO_SAFE_VALUE", cmd);
                    }
                    else
                        rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref in1, string.Format("{0:X2}", Convert.ToByte('@')), "COMPARE_DO_SAFE_VALUE", cmd);

                    rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref in1, string.Format("{0:X2}", Convert.ToByte('~')), "SET_DO_SAFE_VALUE_EEP", "6S" + safe2);
                    rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref in1, string.Format("{0:X2}", Convert.ToByte('@')), "DO_SAFE_VALUE", safe2);
                    if (in1 < 0) ret = 15;
                    else ret = 0;
                }
                // For online I/O, the device's reply replaces both rec and ret, so the cache
                // status only decides the outcome when the I/O is offline.
                if (!io.isOffline)
                {
                    ret = LANNOTRA.IOAPI.doDCONCmd(io, p, ref timeout, p.cmd, ref rec, ref rspTime);
                }
                // The reply is accepted only if it starts with '!'; any other text gives 12.
                if (ret == 0)
                {
                    p.responseTime = rspTime;
                    p.rec = rec;
                    if (rec.Substring(0, 1) == "!")
                    {
                        ret = 0;

                    }
                    else { ret = 12; }
                }
                return ret;
            }
            else
            {
                ushort ff = 0;
                ushort regInx = 0;

                string temp = string.Empty;
                byte[] sendByte, recByte, aa;

                // GetModbusCmd is asked for a mapping with -1 and 1. When it has none, the frame
                // is built here with function 15 (write multiple coils) at coil 0x0080.
                if (!ModbusTool.GetModbusCmd(io, ref p, (int)-1, 1, ref ff, ref regInx))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    ff = 15;
                    regInx = 0x80;
                    temp = string.Empty;
                    // Data bytes are emitted low byte first, separated by spaces, with no space
                    // after the last one. For example, doBytes 2 and safe 0x0201 give temp "01
                    // 02".
                    for (int i = 0; i < doBytes; i++)
                    {
                        if (i == doBytes - 1)
                            temp += string.Format("{0:X2}", ((safe >> (8 * i)) & 0xFF));
                        else temp += string.Format("{0:X2} ", ((safe >> (8 * i)) & 0xFF));
                    }
                    // The frame is laid out as address, function, start high and low, quantity
                    // with a fixed 00 high byte and doCh as the low byte, byte count, then the
                    // data.
                    p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 {4:X2} {5:X2} {6}", io.netAddress, ff, regInx / 256, regInx % 256, io.module.doCh, doBytes, temp);

                    sendByte = Protocol.ModbusStrToByte(p.cmd);
                    recByte = new byte[1024];
                    ret = LANNOTRA.IOAPI.doModbusCmd(io, p, (short)sendByte.Length, sendByte, ref timeout, recByte, ref rspTime);

                    // The response time and reply text are recorded whether or not the exchange
                    // succeeded.
                    if (ret == 0)
                    {
                        p.responseTime = rspTime;
                        p.rec = Protocol.ModbusByteToStr(recByte, timeout);
                    }
                    else
                    {
                        p.responseTime = rspTime;
                        p.rec = Protocol.ModbusByteToStr(recByte, timeout);
                    }
                }
                else
                {
                    // With a mapping, the coil bytes are built low byte first from safe and
                    // written at the looked-up address.
                    aa = new byte[doBytes];

                    for (int i = 0; i < doBytes; i++)
                    {
                        aa[i] = (byte)((safe >> (8 * i)) & 0xFF);
                    }
                    ret = ModFun.modWriteCoils(io, ref p, regInx, io.module.doCh, doBytes, aa);
                }
                return ret;
            }
        }
        /// <summary>
        /// 讀取設定斷線安全值
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="safeValue"></param>
        /// <returns></returns>
        public static short GetDOSafeValue(CIO io, ref CmdDebug p, ref uint safeValue, byte[] bitArr)
        {
            // Reads the safe value and also expands it into bitArr, one entry per output, through
            // Utility.toBinary. safeValue is cleared first, so every failure path leaves it at 0
            // rather than the caller's old value.
            short timeout = 0, rspTime = 0, doBytes = 0, ret = 0;
            string firmware = string.Empty;
            short flag = 0;

            doBytes = toByte(io.module.doCh);
            // A module with fewer than 8 outputs still takes one whole byte of reply data.
            if (io.module.doCh < 8)
                doBytes = 1;
            safeValue = 0;

            p.cmdType = -1;
            p.cmdName = "DO_SAFE_VALUE";

            if (io.useProtocol < 1) //DCON
            {
                string cmd = string.Empty; string respon = string.Empty;
                if (io.module.moduleType == -1)
                {
                    cmd = string.Format("~{0:X2}4S", io.netAddress);
                }
                else
                {
                    cmd = string.Format("~{0:X2}S{1}4S", io.netAddress, io.slotLocate);
                }
                p.cmd = cmd;
                // For slotted or offline modules, a reply is first built from the cached
                // COMPARE_DO_SAFE_VALUE entry. Its first two and last three characters are
                // dropped, and the rest is framed as "!" plus the two-digit address. tDA1P1R1 and
                // LC221 also get a "0" before the data and "00" after it. A missing entry gives
                // 15.
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    int in1 = -1;
                    string rtn1 = OffLineIO.GetCmd(io.slotLocate, "COMPARE_DO_SAFE_VALUE", ref in1);
                    if (rtn1 == string.Empty || in1 < 0) ret = 15;
                    else
                    {
                        string str63 = Convert.ToChar(Convert.ToByte(rtn1.Substring(rtn1.Length - 3, 2), 16)).ToString();
                        string str64 = rtn1.Substring(2, rtn1.Length - 5);
                        if (io.module.ID == "tDA1P1R1" || io.module.ID == "LC221")
                            respon = string.Format("{0}{1:X2}0{2}00", "!", io.netAddress, str64);
                        else
                            respon = string.Format("{0}{1:X2}{2}", "!", io.netAddress, str64);
                        ret = 0;
                    }
                }
                // For online I/O, the device's actual reply overwrites the one built from the
                // cache.
                if (!io.isOffline)
                {
                    ret = LANNOTRA.IOAPI.doDCONCmd(io, p, ref timeout, cmd, ref respon, ref rspTime);
                }
                if (ret == 0)
                {
                    p.responseTime = rspTime;
                    p.rec = respon;
                    if (respon.Substring(0, 1) == "!")
                    {
                        // Hex digits start at index 3, after '!' and the two-digit address. 87211
                        // and GPS721 use a single digit, modules with 9 to 16 outputs use four
                        // digits, and all others use doBytes*2 digits.
                        if (io.module.ID == "87211" || io.module.ID == "GPS721")
                        {
                            safeValue = Convert.ToUInt32(respon.Substring(3, 1), 16);
                        }
                        else if (io.module.doCh > 8 && io.module.doCh <= 16)
                        {
                            safeValue = Convert.ToUInt32(respon.Substring(3, 4), 16);
                            // For these three IDs the byte order depends on the firmware. Offline
                            // I/O counts as version 0. Online, a firmware string "x.y" becomes (x
                            // << 8) + y with both parts read as hex, so "A2.00" gives 0xA200; a
                            // string without a dot is read as a decimal number. From 0xA200 up,
                            // bit 0x04 of the DI reverse flag selects the swapped order. Below
                            // that, the order is always swapped, so reply "!01ABCD" yields 0xCDAB.
                            if (io.module.ID == "87057" || io.module.ID == "87061" || io.module.ID == "87037")
                            {
                                uint dicVer = 0;
                                if (io.isOffline)
                                {
                                    dicVer = 0;
                                }
                                else
                                {
                                    LANNOTRA.Protocol.GetFirmware(io, ref firmware);
                                    string[] fVer = firmware.Split(new char[] { '.' });
                                    dicVer = 0;
                                    if (fVer.Length == 2)
                                        dicVer = (Convert.ToUInt32(fVer[0], 16) << 8) + Convert.ToUInt32(fVer[1], 16);
                                    else if (fVer.Length == 1)
                                        dicVer = Convert.ToUInt32(firmware);
                                }

                                if (dicVer >= 0xA200)
                                {
                                    CmdDebug flagDebug = new CmdDebug("GetDIReverseFlag");
                                    GetDIReverseFlag(io, ref flagDebug, ref flag);
                                    if ((flag & 0x04) == 0x04)
                                    {
                                        safeValue = Convert.ToUInt32(respon.Substring(5, 2) + respon.Substring(3, 2), 16);
                                    }
                                    else
                                    {
                                        safeValue = Convert.ToUInt32(respon.Substring(3, 4), 16);
                                    }
                                }
                                else
                                {
                                    safeValue = Convert.ToUInt32(respon.Substring(5, 2) + respon.Substring(3, 2), 16);
                                }
                            }
                            else { safeValue = Convert.ToUInt32(respon.Substring(3, (int)doBytes * 2), 16); }
                        }
                        else
                        {
                            safeValue = Convert.ToUInt32(respon.Substring(3, (int)doBytes * 2), 16);
                        }

                        Utility.toBinary(safeValue, io.module.doCh, bitArr);
                        return 0;

                    }
                    else
                    {
                        return 12;
                    }

                }
                else
                    return ret;
            }
            else
            {
                ushort iFun = 0;
                ushort adr = 0;
                string temp = string.Empty;

                if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref iFun, ref adr))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");


                    // The fallback frame reads doCh coils with function 01 from 0x0080, the same
                    // block SetSafeValue writes. Reply data begins at byte 3, after address,
                    // function and byte count, and is combined low byte first, so bytes 34 12 with
                    // doBytes 2 give 0x1234.
                    p.cmd = string.Format("{0:X2}", io.netAddress) + " 01 00 80 00 " + string.Format("{0:X2}", io.module.doCh);

                    byte[] sendBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] recBytes = new byte[1024];
                    ret = LANNOTRA.IOAPI.doModbusCmd(io, p, (short)sendBytes.Length, sendBytes, ref timeout, recBytes, ref rspTime);


                    if (ret == 0)
                    {
                        for (int i = 0; i < doBytes; i++)
                            safeValue += (uint)(recBytes[3 + i] << (i * 8));
                        Utility.toBinary(safeValue, io.module.doCh, bitArr);
                        p.responseTime = rspTime;
                        p.rec = Protocol.ModbusByteToStr(recBytes, timeout);
                    }
                    else
                    {
                        p.responseTime = rspTime;
                        p.rec = Protocol.ModbusByteToStr(recBytes, timeout);
                    }
                    return ret;
                }
                else
                {
                    byte[] rec = new byte[4];
                    ret = ModFun.modReadCoils(io, ref p, iFun, adr, io.module.doCh, doBytes, rec);
                    if (ret == 0)
                    {
                        // 7045 always combines exactly two bytes, low byte first, regardless of
                        // doBytes.
                        if (io.module.ID == "7045")
                            safeValue = (uint)(rec[1] << 8) + rec[0];
                        else
                        {
                            for (int i = 0; i < doBytes; i++)
                            {
                                safeValue += (uint)(rec[i] << (i * 8));
                            }
                        }
                        Utility.toBinary(safeValue, io.module.doCh, bitArr);
                        ret = 0;
                    }

                    return ret;
                }
            }
        }
        #endregion

        #region DI
        public static short ReadDI(CIO io, ref CmdDebug p, ref uint diValue, byte[] diBitArr)
        {
            // Reads the current input state into diValue and diBitArr. Both byte counts are needed
            // because some DCON replies carry the output state ahead of the inputs. The input
            // digits therefore start after doBytes*2 characters. diValue starts at 0 and stays 0
            // on failure.
            short timeout = 0, rspTime = 0, doBytes = 0, diBytes = 0, ret = 0;
            p.cmdType = -1;
            p.cmdName = "DI";

            doBytes = toByte(io.module.doCh);
            // Modules with 1 to 7 channels round up to one byte; a count of 0 is left as toByte
            // returns it.
            if (io.module.doCh < 8 && io.module.doCh > 0)
                doBytes = 1;
            diBytes = toByte(io.module.diCh);
            if (io.module.diCh < 8 && io.module.diCh > 0)
                diBytes = 1;
            diValue = 0;
            if (io.useProtocol < 1)//DCON
            {
                string strCmd1 = string.Empty; string rec = string.Empty;
                // Stand-alone modules send "$AA6" for WDT03, "@AADI" for the listed IDs and any ID
                // containing "026", and plain "@AA" otherwise. Slotted modules send "$AAS{slot}6".
                if (io.module.moduleType == -1)
                {
                    if (io.module.ID == "WDT03")
                        strCmd1 = string.Format("${0:X2}6", io.netAddress);
                    else if (io.module.ID == "87026P" || io.module.ID.IndexOf("026") >= 0 || io.module.ID == "LC104" || io.module.ID == "SC4104" || io.module.ID == "SC6104" || io.module.ID == "PIR130" || io.module.ID == "PIR230E" || io.module.ID == "PIR231E")
                        strCmd1 = string.Format("@{0:X2}DI", io.netAddress);
                    else
                        strCmd1 = string.Format("@{0:X2}", io.netAddress);
                }
                else
                {
                    strCmd1 = string.Format("${0:X2}S{1}6", io.netAddress, io.slotLocate);
                }
                p.cmd = strCmd1;
                // Offline I/O reports success with value 0. It also leaves diBitArr untouched,
                // because toBinary is only called inside the online block.
                if (io.isOffline)
                {
                    ret = 0;
                    diValue = 0;
                }
                if (!io.isOffline)
                {
                    ret = LANNOTRA.IOAPI.doDCONCmd(io, p, ref timeout, strCmd1, ref rec, ref rspTime);
                    if (ret == 0)
                    {
                        p.responseTime = rspTime;
                        p.rec = rec;
                        // Parsing depends on the command sent. WDT03 and slot replies start with
                        // '!', while other stand-alone replies start with '>' and carry no
                        // address, so their data begins at index 1 rather than 3. 87026P reads two
                        // fixed hex digits at index 5. For example, with one output byte and one
                        // input byte, ">0F03" yields input value 0x03.
                        if (io.module.moduleType == -1)
                        {
                            if (io.module.ID == "WDT03")
                            {
                                if (rec[0] == '!')
                                {
                                    diValue = Convert.ToUInt32(rec.Substring(1 + doBytes * 2, diBytes * 2), 16);
                                    ret = 0;
                                }
                                else return 12;
                            }
                            else if (io.module.ID == "87026P")
                            {
                                if (rec[0] == '!')
                                {
                                    diValue = Convert.ToUInt32(rec.Substring(5, 2), 16);
                                    ret = 0;
                                }
                                else return 12;
                            }
                            else
                            {
                                if (rec[0] == '>')
                                {
                                    diValue = Convert.ToUInt32(rec.Substring(1 + doBytes * 2, diBytes * 2), 16);
                                    ret = 0;
                                }
                                else return 12;
                            }
                        }
                        else
                        {
                            if (rec[0] == '!')
                            {
                                diValue = Convert.ToUInt32(rec.Substring(3 + doBytes * 2, diBytes * 2), 16);
                                ret = 0;
                            }
                            else return 12;
                        }
                    }
                    // This also runs after a failed exchange, so diBitArr is filled from 0 while
                    // the failure status is returned.
                    Utility.toBinary(diValue, io.module.diCh, diBitArr);
                }
                return ret;
            }
            else //Modbus
            {
                ushort iFun = 0;
                ushort adr = 0;
                string temp = string.Empty;

                if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref iFun, ref adr))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    //DI cmd : 02
                    //01 02 0000 0008
                    if (io.module.ID.IndexOf("t") >= 0 || io.module.ID == "7024R" || io.module.ID == "7024U" || io.module.ID == "7024UD" || io.module.ID.IndexOf("LC") >= 0 || io.module.ID.IndexOf("SC") >= 0 || io.module.ID.IndexOf("26") >= 0 || io.module.ID.IndexOf("7002") >= 0)
                        p.cmd = string.Format("{0:X2}", io.netAddress) + " 02 00 20 00 " + string.Format("{0:X2}", io.module.diCh);
                    else p.cmd = string.Format("{0:X2}", io.netAddress) + " 02 00 00 00 " + string.Format("{0:X2}", io.module.diCh);

                    byte[] sendBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] recBytes = new byte[1024];
                    ret = LANNOTRA.IOAPI.doModbusCmd(io, p, (short)sendBytes.Length, sendBytes, ref timeout, recBytes, ref rspTime);

                    if (ret == 0)
                    {
                        // Input bytes follow the three header bytes and are combined low byte
                        // first, as in GetDOSafeValue.
                        for (short i = 0; i < diBytes; i++)
                            diValue += (uint)(recBytes[3 + i] << (i * 8));
                        Utility.toBinary(diValue, io.module.diCh, diBitArr);
                        p.responseTime = rspTime;
                        p.rec = Protocol.ModbusByteToStr(recBytes, timeout);
                    }
                    else
                    {
                        p.responseTime = rspTime;
                        p.rec = Protocol.ModbusByteToStr(recBytes, timeout);
                    }
                    return ret;
                }
                else
                {
                    byte[] recData = new byte[4];
                    ret = ModFun.modReadCoils(io, ref p, iFun, adr, io.module.diCh, diBytes, recData);
                    if (ret == 0)
                    {
                        for (int j = 0; j < diBytes; j++)
                        {
                            diValue += (uint)(recData[j] << (j * 8));
                        }

                        Utility.toBinary(diValue, io.module.diCh, diBitArr);
                        ret = 0;
                    }
                    return ret;
                }
            }
        }

        /// <summary>
        /// 讀取DI計數器
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="chIndex"></param>
        /// <param name="diCnt"></param>
        /// <returns></returns>
        public static short ReadDICnt(CIO io, ref CmdDebug p, int chIndex, ref uint diCnt)
        {
            // Reads one channel's input counter. p is replaced with a new CmdDebug, so anything
            // the caller had stored in it is discarded. diCnt is set to 0 on entry and stays 0 on
            // failure.
            short timeout = 0, rspTime = 0, ret = 0;
            p = new CmdDebug("");

            p.cmdType = -1;
            p.cmdName = Var.CHStr(chIndex) + "DI_COUNTER";
            diCnt = 0;

            if (io.useProtocol < 1)//DCON
            {
                string strCmd1 = string.Empty; string rec = string.Empty;
                if (io.module.moduleType == -1)
                {
                    // Stand-alone modules with up to 16 inputs and analog channels send
                    // "@AAREC{ch}" for the listed IDs and for IDs containing "026" or "002", and
                    // "@AARE" otherwise. Without analog channels they send "#AA{ch}". The channel
                    // is one hex digit up to 16 inputs and two digits above, so channel 10 on a
                    // 24-input module becomes "0A".
                    if (io.module.diCh <= 16)
                    {
                        if (io.module.aiCh > 0)
                        {
                            if (io.module.ID == "87016" || io.module.ID == "87026P" || io.module.ID.IndexOf("026") >= 0 || io.module.ID.IndexOf("002") >= 0 || io.module.ID == "tAD4P2C2")
                                strCmd1 = string.Format("@{0:X2}REC{1:X1}", io.netAddress, chIndex);
                            else strCmd1 = string.Format("@{0:X2}RE", io.netAddress);
                        }
                        else strCmd1 = string.Format("#{0:X2}{1:X1}", io.netAddress, chIndex);
                    }
                    else
                    {
                        strCmd1 = string.Format("#{0:X2}{1:X2}", io.netAddress, chIndex);
                    }
                }
                else
                {
                    if (io.module.diCh <= 16)
                    {
                        strCmd1 = string.Format("#{0:X2}S{1}C{2:X1}", io.netAddress, io.slotLocate, chIndex);
                    }
                    else
                    {
                        strCmd1 = string.Format("#{0:X2}S{1}C{2:X2}", io.netAddress, io.slotLocate, chIndex);
                    }
                }
                p.cmd = strCmd1;
                if (io.isOffline)
                {
                    diCnt = 0;
                    ret = 0;
                }
                if (!io.isOffline)
                {
                    ret = LANNOTRA.IOAPI.doDCONCmd(io, p, ref timeout, strCmd1, ref rec, ref rspTime);
                    if (ret == 0)
                    {
                        p.responseTime = rspTime;
                        p.rec = rec;
                        // An 11-character reply holds eight hex digits after the '!' and address,
                        // so "!0100000100" is 256. Any other length is read as five decimal digits
                        // from index 3, so "!0100256" is also 256.
                        if (rec[0] == '!')
                        {
                            if (rec.Length == 11)
                                diCnt = Convert.ToUInt32(rec.Substring(3, 8), 16);
                            else
                                diCnt = Convert.ToUInt32(rec.Substring(3, 5));
                            ret = 0;
                        }
                        else return 12;
                    }
                }
                return ret;
            }
            else
            {
                ushort iFun = 0;
                ushort adr = 0;
                string temp = string.Empty;

                if (!ModbusTool.GetModbusCmd(io, ref p, (short)chIndex, (int)1, ref iFun, ref adr))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    iFun = 3;
                    adr = 0;

                    // Without a mapping, modules with analog channels and no "26" in the ID read
                    // holding registers with function 3. 7002 reads at 96+ch and tAD4P2C2 at
                    // 128+ch. XV308 and XV310 read two registers at 128+2*ch. Any other such
                    // module reads address 96 whatever the channel.
                    if (io.module.aiCh > 0 && io.module.ID.IndexOf("26") < 0)
                    {
                        iFun = 3; if (io.module.ID == "7002") adr = (ushort)(96 + chIndex);
                        else if (io.module.ID == "tAD4P2C2") adr = (ushort)(128 + chIndex);
                        else if (io.module.ID == "XV308" || io.module.ID == "XV310") adr = (ushort)(128 + chIndex * 2);
                        else adr = 96;

                        if (io.module.ID == "XV308" || io.module.ID == "XV310")
                            p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 02", io.netAddress, iFun, adr / 256, adr % 256);
                        else
                            p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 01", io.netAddress, iFun, adr / 256, adr % 256);
                    }
                    else if (io.module.ID == "Z2026" || io.module.ID == "7024R" || io.module.ID == "ZT-2026"
                        || io.module.ID == "7026" || io.module.ID == "7024U" || io.module.ID == "7024UD")
                    {
                        // These counter modules read two registers, from 128+2*ch when the ID
                        // contains "2026" and from 128+ch otherwise.
                        iFun = 3;
                        if ((io.module.ID.IndexOf("2026") >= 0))
                            adr = (ushort)(chIndex * 2 + 128);
                        else
                            adr = (ushort)(chIndex + 128);

                        p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 02", io.netAddress, iFun, adr / 256, adr % 256);//調整計數器值為4byte value
                    }
                    else
                    {
                        // Remaining modules use function 3 for LC101 and function 4 otherwise. The
                        // start address is written as a fixed 00 followed by one byte: ch for a
                        // single register, or 2*ch for two registers on XV modules.
                        if (io.module.ID == "LC101")
                            iFun = 3;
                        else
                            iFun = 4;
                        if (io.module.ID.Substring(0, 2) == "XV")
                            p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 02", io.netAddress, iFun, chIndex * 2);
                        else
                            p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 01", io.netAddress, iFun, chIndex);
                    }

                    byte[] sendBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] recBytes = new byte[1024];
                    ret = LANNOTRA.IOAPI.doModbusCmd(io, p, (short)sendBytes.Length, sendBytes, ref timeout, recBytes, ref rspTime);

                    if (ret == 0)
                    {
                        // An XV counter spans two registers, with the first holding the low 16
                        // bits, so bytes 00 05 00 01 give 5 + 0x10000 = 65541. All other modules
                        // take only the first register, high byte first.
                        if (io.module.ID.Substring(0, 2) == "XV")
                        {

                            diCnt = (uint)recBytes[3] * 256 + (uint)recBytes[4] + (uint)((uint)recBytes[5] << 24) + (uint)((uint)recBytes[6] << 16);
                        }
                        else
                            diCnt = (uint)recBytes[4] + (uint)recBytes[3] * 256;
                        p.responseTime = rspTime;
                        p.rec = Protocol.ModbusByteToStr(recBytes, timeout);
                        // A successful exchange returns here; a failed one falls through and
                        // returns the transport status.
                        return 0;
                    }
                    else
                    {
                        p.responseTime = rspTime;
                        p.rec = Protocol.ModbusByteToStr(recBytes, timeout);
                    }

                }
                else
                {
                    uint diCntL = 0;
                    ushort diCnt16 = 0;

                    // With a mapping, 32-bit counters (XV, 2026, 6026, or dioConfig[2] equal to 1)
                    // repeat the lookup with count 2 to get the two-register address and read it
                    // as one long value. All others read a single 16-bit register.
                    if (io.module.ID.Substring(0, 2) == "XV" || io.module.ID.IndexOf("2026") >= 0 || io.module.ID.IndexOf("6026") >= 0
                        || io.module.dioConfig[2] == 1)
                    {
                        ModbusTool.GetModbusCmd(io, ref p, (short)chIndex, 2, ref iFun, ref adr);
                        ret = ModFun.modReadLong(io, ref p, iFun, adr, ref diCntL, false);
                        diCnt = diCntL;
                    }
                    else
                    {
                        ret = ModFun.modReadInt(io, ref p, iFun, adr, ref diCnt16);
                        diCnt = diCnt16;
                    }
                }
                return ret;
            }
        }
        /// <summary>
        /// 讀取DI計數器邊緣
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="edge"></param>
        /// <returns></returns>
        public static short Get_DICnt_Edge(CIO io, ref CmdDebug p, ref uint edge)
        {
            // Reads diCh coils from the fixed address 0xC0 with function 1 through ModFun, without
            // checking io.useProtocol, and packs them low byte first into edge. edge is cleared
            // after the call, so it is 0 on failure.
            short ret = 0;

            p.cmdType = (int)CmdType.GET;
            p.cmdName = "CNT_EDGE";

            ushort iFun = 1;
            ushort adr = 0xc0;
            string temp = string.Empty;

            short diBytes = toByte(io.module.diCh);
            byte[] rec = new byte[4];
            ret = ModFun.modReadCoils(io, ref p, iFun, adr, io.module.diCh, diBytes, rec);
            edge = 0;
            if (ret == 0)
            {
                for (int j = 0; j < diBytes; j++)
                {
                    edge += (uint)(rec[j] << (j * 8));
                }
                ret = 0;
            }
            return ret;
        }
        public static short Set_DICnt_Edge(CIO io, ref CmdDebug p, uint edge)
        {
            // Writes edge as diCh coils at 0xC0, the block Get_DICnt_Edge reads. The value is
            // split into bytes low byte first by repeated division, so edge 0x0301 over two bytes
            // gives 01 and then 03.
            short ret = 0;

            p.cmdType = (int)CmdType.SET;
            p.cmdName = "CNT_EDGE";

            ushort iFun = 6;
            ushort adr = 0xc0;
            string temp = string.Empty;

            short diBytes = toByte(io.module.diCh);
            byte[] coils = new byte[diBytes];
            for (int i = 0; i < diBytes; i++)
            {
                coils[i] = (byte)((edge % 256) & 0xFF);//指出被測通道在無負載至 往上計數 或 往下計數狀態之間 切換時 是往上 還是往下觸發計數器
                edge = edge / 256;
            }

            short coilsAmt = io.module.diCh;
            ret = ModFun.modWriteCoils(io, ref p, adr, coilsAmt, diBytes, coils);
            if (ret == 0)
            {
                ret = 0;
            }
            return ret;
        }
        /// <summary>
        /// 清除DI計數器
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="chIndex"></param>
        /// <returns></returns>
        public static short ClearDICnt(CIO io, ref CmdDebug p, int chIndex)
        {
            // Clears one channel's counter; as in ReadDICnt, p is replaced with a new CmdDebug.
            // The DCON command follows the same selection as ReadDICnt, using "@AACEC{ch}",
            // "@AACE", "$AAC{ch}" or the slot form "$AAS{slot}C{ch}". The reply must start with
            // '!', otherwise the status is 12.
            short timeout = 0, rspTime = 0, ret = 0;
            p = new CmdDebug("");

            p.cmdType = (int)CmdType.CLEAR;
            p.cmdName = Var.CHStr(chIndex) + "DI_COUNTER";


            if (io.useProtocol < 1)//DCON
            {
                string strCmd1 = string.Empty; string rec = string.Empty;
                if (io.module.moduleType == -1)
                {
                    if (io.module.diCh <= 16)
                    {
                        if (io.module.aiCh > 0)
                        {
                            if (io.module.ID == "87026P" || io.module.ID == "87016" || io.module.ID.IndexOf("026") >= 0 || io.module.ID.IndexOf("002") >= 0 || io.module.ID == "tAD4P2C2")
                            {
                                strCmd1 = string.Format("@{0:X2}CEC{1:X1}", io.netAddress, chIndex);
                            }
                            else
                            {
                                strCmd1 = string.Format("@{0:X2}CE", io.netAddress);
                            }
                        }
                        else strCmd1 = string.Format("${0:X2}C{1:X1}", io.netAddress, chIndex);
                    }
                    else
                    {
                        strCmd1 = string.Format("${0:X2}C{1:X2}", io.netAddress, chIndex);
                    }
                }
                else
                {
                    if (io.module.diCh <= 16)
                    {
                        strCmd1 = string.Format("${0:X2}S{1}C{2:X1}", io.netAddress, io.slotLocate, chIndex);
                    }
                    else
                    {
                        strCmd1 = string.Format("${0:X2}S{1}C{2:X2}", io.netAddress, io.slotLocate, chIndex);
                    }
                }

                p.cmd = strCmd1;
                if (io.isOffline)
                    ret = 0;
                if (!io.isOffline)
                {
                    ret = LANNOTRA.IOAPI.doDCONCmd(io, p, ref timeout, strCmd1, ref rec, ref rspTime);
                    if (ret == 0)
                    {
                        p.responseTime = rspTime;
                        p.rec = rec;
                        if (!(rec[0] == '!'))
                        {
                            ret = 12;
                        }
                    }
                }
                return ret;
            }
            else
            {
                ushort iFun = 0;
                ushort adr = 0;
                string temp = string.Empty;

                if (!ModbusTool.GetModbusCmd(io, ref p, (short)chIndex, 1, ref iFun, ref adr))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    // Fallback frames use function 5 to set a single coil ON with value FF 00. The
                    // coil address is 0x0200+ch for most modules and 0x0300+ch when the ID
                    // contains "2026". Analog modules other than 7002, tAD4P2C2, XV308 and XV310
                    // use the fixed address 0x0109. The branches are tested in order, so an ID
                    // containing "026" skips the first branch even if it has analog channels.
                    iFun = 5;

                    if (io.module.aiCh > 0 && io.module.ID.IndexOf("026") < 0)
                    {
                        if (io.module.ID == "7002" || io.module.ID == "tAD4P2C2" || io.module.ID == "XV308"
                            || io.module.ID == "XV310")
                        {
                            p.cmd = string.Format("{0:X2} {1:X2} 02 {2:X2} FF 00", io.netAddress, iFun, chIndex);
                        }
                        else
                        {
                            p.cmd = string.Format("{0:X2} {1:X2} 01 09 FF 00", io.netAddress, iFun);
                        }
                    }
                    else if (io.module.ID.IndexOf("7026") >= 0 || io.module.ID == "LC101" || io.module.ID == "LC131" || io.module.ID == "7024U" || io.module.ID == "7024R" || io.module.ID == "7024UD")
                    {
                        p.cmd = string.Format("{0:X2} {1:X2} 02 {2:X2} FF 00", io.netAddress, iFun, chIndex);
                    }
                    else if (io.module.ID.IndexOf("2026") >= 0)
                    {
                        p.cmd = string.Format("{0:X2} {1:X2} 03 {2:X2} FF 00", io.netAddress, iFun, chIndex);
                    }
                    else
                    {
                        p.cmd = string.Format("{0:X2} {1:X2} 02 {2:X2} FF 00", io.netAddress, iFun, chIndex);
                    }

                    byte[] sendBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] recBytes = new byte[1024];
                    ret = LANNOTRA.IOAPI.doModbusCmd(io, p, (short)sendBytes.Length, sendBytes, ref timeout, recBytes, ref rspTime);
                    if (ret == 0)
                    {
                        p.responseTime = rspTime;
                        p.rec = Protocol.ModbusByteToStr(recBytes, timeout);
                    }
                    else
                    {
                        p.responseTime = rspTime;
                        p.rec = Protocol.ModbusByteToStr(recBytes, timeout);
                    }

                }
                else
                {
                    // With a mapping, the looked-up address is written ON; only the address is
                    // passed to the helper.
                    ret = ModFun.modWriteSingleCoil(io, ref p, adr, true);

                }
                return ret;
            }
        }

        public static short ReadDILatch(CIO io, ref CmdDebug p, int HiLo, ref uint latchValue, byte[] latchBitArr)
        {
            // Reads the high or low input latch chosen by HiLo. HiLo indexes Var.HiLoStr for the
            // command name and is sent unchanged in "$AAL{HiLo}". Unlike ReadDI, the byte counts
            // are not raised to 1 for modules with fewer than 8 channels.
            short timeout = 0, rspTime = 0, doBytes = 0, diBytes = 0, ret = 0;
            p.cmdType = -1;
            p.cmdName = "DI_" + Var.HiLoStr[HiLo] + "LATCH";


            doBytes = toByte(io.module.doCh);
            diBytes = toByte(io.module.diCh);
            latchValue = 0;
            if (io.useProtocol < 1)//DCON
            {
                string strCmd1 = string.Empty; string rec = string.Empty;
                if (io.module.moduleType == -1)
                {
                    strCmd1 = string.Format("${0:X2}L{1}", io.netAddress, HiLo);
                }
                else
                {
                    strCmd1 = string.Format("${0:X2}S{1}L{2}", io.netAddress, io.slotLocate, HiLo);
                }
                p.cmd = strCmd1;
                if (io.isOffline)
                {
                    ret = 0;
                    latchValue = 0;
                }
                if (!io.isOffline)
                {
                    ret = LANNOTRA.IOAPI.doDCONCmd(io, p, ref timeout, strCmd1, ref rec, ref rspTime);
                    if (ret == 0)
                    {
                        p.responseTime = rspTime;
                        p.rec = rec;
                        if (rec[0] == '!')
                        {
                            // As in ReadDI, the input digits follow the output bytes, so the data
                            // starts at 1+doBytes*2.
                            latchValue = Convert.ToUInt32(rec.Substring(1 + doBytes * 2, diBytes * 2), 16);
                            ret = 0;
                        }
                        else return 12;
                    }
                }
                // This also runs for offline I/O and after a failed exchange, filling latchBitArr
                // from 0. A reply that does not start with '!' returns 12 before reaching it.
                Utility.toBinary(latchValue, io.module.diCh, latchBitArr);
                return ret;
            }
            else //Modbus
            {
                ushort iFun = 0;
                ushort adr = 0;
                string temp = string.Empty;

                if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref iFun, ref adr))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    // The fallback reads diCh coils with function 01, from 0x0060 when HiLo is 0
                    // and from 0x0040 otherwise.
                    if (HiLo == 0)
                        p.cmd = string.Format("{0:X2}", io.netAddress) + " 01 00 60 00 " + string.Format("{0:X2}", io.module.diCh);
                    else p.cmd = string.Format("{0:X2}", io.netAddress) + " 01 00 40 00 " + string.Format("{0:X2}", io.module.diCh);

                    byte[] sendBytes = Protocol.ModbusStrToByte(p.cmd);
                    byte[] recBytes = new byte[1024];
                    ret = LANNOTRA.IOAPI.doModbusCmd(io, p, (short)sendBytes.Length, sendBytes, ref timeout, recBytes, ref rspTime);

                    if (ret == 0)
                    {
                        for (short i = 0; i < diBytes; i++)
                            latchValue += (uint)(recBytes[3 + i] << (i * 8));
                        Utility.toBinary(latchValue, io.module.diCh, latchBitArr);
                        p.responseTime = rspTime;
                        p.rec = Protocol.ModbusByteToStr(recBytes, timeout);
                    }
                    else
                    {
                        p.responseTime = rspTime;
                        p.rec = Protocol.ModbusByteToStr(recBytes, timeout);
                    }
                }
                else
                {
                    // The helper path sizes its buffer by diBytes and combines the bytes low byte
                    // first.
                    byte[] recData = new byte[diBytes];
                    short datasAmt = io.module.diCh; ;
                    ret = ModFun.modReadCoils(io, ref p, iFun, adr, datasAmt, diBytes, recData);
                    if (ret == 0)
                    {
                        for (int j = 0; j < diBytes; j++)
                            latchValue += (uint)(recData[j] << (j * 8));

                        Utility.toBinary(latchValue, io.module.diCh, latchBitArr);
                    }
                }
                return ret;
            }
        }

        #endregion
    }
}
