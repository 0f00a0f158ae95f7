/*
 * Reads and writes data-logger settings over DCON ASCII commands or Modbus registers, with the
 * path chosen by io.useProtocol: the end time of a single recording, the real-time clock, the
 * leakage index, the beeper length and the alarm limits. Each method first records cmdName in p.
 * The DCON path then builds a string of '@', two hex address digits, command letters and data,
 * while the Modbus path fills a register array for ModFun. For slot-mounted or offline IOs that
 * are not remote8K, DCON commands are mirrored into OffLineIO: setters store them with SetCmd, and
 * getters answer from the stored entry and refresh it with GetCmd and UpdateCmd. Live transfers go
 * through IOAPI.doDCONCmd only when the IO is online, and a DCON reply counts as success only when
 * it starts with '!'. Each method returns an Int16 error code, and an unrecognised protocol gives
 * CmdError.
 */
using System;

namespace LANNOTRA
{
    public static partial class AIProtocol
    {
        #region DL-3X0 Logger end time

        /**////<summary>
        /// 設定DL-3x0單次記錄的結束時間(Set datalogger end time)
        ///</summary>
        ///<param name="io">DL-3X0 IO物件</param>
        ///<param name="p">封包資訊</param>
        ///<param name="year">欲設定的年份(0-99)</param>
        ///<param name="month">欲設定的月份(0-99)</param>
        ///<param name="day">欲設定的日期(0-99)</param>
        ///<param name="hour">欲設定的小時(0-99)</param>
        ///<param name="minute">欲設定的分鐘(0-99)</param>
        ///<param name="second">欲設定的秒數(0-99)</param>
        ///<returns>執行結果</returns>
        public static Int16 SetDLEndLog(CIO io, ref CmdDebug p, Int16 year, Int16 month, Int16 day, Int16 hour, Int16 minute, Int16 second)
        {
            // timeout and responseTime are passed by reference to doDCONCmd, which supplies
            // responseTime; err starts at 0 and is what gets returned if no branch below assigns
            // it.
            Int16 timeout = 0;
            Int16 responseTime = 0;
            Int16 err = 0;

            // Command type 11 and the name LOG_END_TIME are written into p before any transfer, so
            // the caller sees them even when the call fails.
            p.cmdType = 11;
            p.cmdName = "LOG_END_TIME";

            // Protocol.Invalid falls through to the DCON handling, so an IO with no protocol
            // chosen is still driven with DCON strings.
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    #region 3.0版 Module
                    // Only modules whose moduleType equals Var.MinusOne are handled on the DCON
                    // path; for any other type nothing is sent and err keeps its initial 0.
                    if (io.module.moduleType == Var.MinusOne)
                    {
                        string cmd = string.Empty;
                        string recTmp = string.Empty;
                        // Year is padded to four digits and every other field to two, after the
                        // DLE letters; with netAddress 0x0A, year 7 and month 3 the string begins
                        // @0ADLE000703. Larger values are printed in full, so a field can grow
                        // past its width.
                        if (io.module.moduleType == Var.MinusOne)
                            cmd = string.Format("@{0:X2}DLE{1:0000}{2:00}{3:00}{4:00}{5:00}{6:00}", io.netAddress, year, month, day, hour, minute, second);
                        // p.cmd holds the full string, and doDCONCmd is given p.cmd, not the local
                        // cmd.
                        p.cmd = cmd;
                        // Slot-mounted or offline IOs, except remote8K ones, mirror the command
                        // into the OffLineIO store; when the IO is online the live send below
                        // still runs and replaces both err and recTmp.
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int offLineIdx = -1;
                            string offLineCmd = string.Empty;
                            // Substring(3) drops '@' and the two hex address digits, leaving DLE
                            // plus the time digits as the stored body; the '@' is handed to SetCmd
                            // separately as its character code in two hex digits, 40.
                            offLineCmd = cmd.Substring(3);
                            string offLineID = string.Empty;
                            offLineID = "LOG_END_TIME";
                            // SetCmd stores the entry under LOG_END_TIME and returns a reply
                            // string, which is the one checked for '!' when the IO is offline.
                            recTmp = OffLineIO.SetCmd(io, io.netAddress
                                , io.slotLocate, ref offLineIdx
                                , string.Format("{0:X2}", Convert.ToByte(cmd[0]))
                                , offLineID, offLineCmd);

                            // A negative offLineIdx means the store made no entry, and this is
                            // reported as TimeOut.
                            if (offLineIdx < 0)
                                err = (Int16)ErrorCode.TimeOut;
                            else
                                err = (Int16)ErrorCode.NoError;
                        }

                        // Offline IOs never touch the wire and keep the err and recTmp from the
                        // store; online IOs overwrite both with the live result.
                        if (!io.isOffline)
                        {

                        err = IOAPI.doDCONCmd(io, p, ref timeout, p.cmd, ref recTmp, ref responseTime);
                        }
                        // responseTime and rec are copied into p only when the transfer reported
                        // no error.
                        if (err == (Int16)ErrorCode.NoError)//沒錯誤就return   
                        {
                            p.responseTime = responseTime;
                            p.rec = recTmp;
                            // The reply is accepted only when its first character is '!'; an empty
                            // reply or any other lead character becomes ResultStrCheckError.
                            if (recTmp.Length == 0 || recTmp[0] != '!')
                            {
                                err = (Int16)ErrorCode.ResultStrCheckError; //等於寫入資料和回傳值不同
                            }
                            else
                            {
                                err = (Int16)ErrorCode.NoError;
                            }
                        }
                    }
                    #endregion
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    {
                        // Modbus writes the six fields to consecutive registers starting at 0x376,
                        // in year, month, day, hour, minute, second order.
                        ushort address = 0x376; ushort noPointers = 16;
                        ushort[] values = new ushort[6];
                        string rec = string.Empty;

                        // Each Int16 is cast to ushort, so a negative value wraps, for example -1
                        // becomes 65535.
                        values[0] = (ushort)year;
                        values[1] = (ushort)month;
                        values[2] = (ushort)day;
                        values[3] = (ushort)hour;
                        values[4] = (ushort)minute;
                        values[5] = (ushort)second;
                        // modWriteRegisters is given a count of 6, so values[0] to values[5] are
                        // sent; its error code is returned unchanged.
                        err = ModFun.modWriteRegisters(io, ref p, address, 6, values);
                        if (err == (Int16)ErrorCode.NoError)
                        {
                            err = (Int16)ErrorCode.NoError;
                        }
                        break;
                    }
                default:
                    err = (Int16)ErrorCode.CmdError;//沒這種通訊模式
                    break;

            }

            return err;
        }

        /**////<summary>
        /// 取得DL-3x0的現在時間(Get datalogger current time)
        ///</summary>
        ///<param name="io">DL-3X0 IO物件</param>
        ///<param name="p">封包資訊</param>
        ///<param name="year">回傳所取得的年份(0-99 or 0-9999)</param>
        ///<param name="month">回傳所取得的月份(0-99)</param>
        ///<param name="day">回傳所取得的日期(0-99)</param>
        ///<param name="hour">回傳所取得的小時(0-99)</param>
        ///<param name="minute">回傳所取得的分鐘(0-99)</param>
        ///<param name="second">回傳所取得的秒數(0-99)</param>
        ///<returns>執行結果</returns>
        public static Int16 GetDL30xRTC(CIO io, ref CmdDebug p, ref Int16 year, ref Int16 month, ref Int16 day, ref Int16 hour, ref Int16 minute, ref Int16 second)
        {
            Int16 timeout = 0;
            Int16 responseTime = 0;
            Int16 err = 0;
            // cmdType Var.MinusOne marks this read in p, where the setters in this group use 11.
            p.cmdType = Var.MinusOne;
            p.cmdName = "LOG_RTC";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    #region 3.0版 Module
                    if (io.module.moduleType == Var.MinusOne)
                    {
                        string cmd = string.Empty;
                        string recTmp = string.Empty;
                        // The read request carries no data: '@', the address in two hex digits,
                        // then RT.
                        if (io.module.moduleType == Var.MinusOne)
                            cmd = string.Format("@{0:X2}RT", io.netAddress);
                        p.cmd = cmd;
                        // Offline or slot-mounted IOs first try to answer from the stored LOG_RTC
                        // entry; an empty entry or a negative index gives TimeOut, which an
                        // offline IO returns as is.
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int offLineIdx = -1;
                            string offLineID = string.Empty;
                            offLineID = "LOG_RTC";
                            string offLineCmd = OffLineIO.GetCmd(io.slotLocate, offLineID, ref offLineIdx);

                            if (offLineCmd == string.Empty || offLineIdx < 0)
                                err = (Int16)ErrorCode.TimeOut;
                            else
                            {
                                // The two hex digits just before the last character of the stored
                                // entry are turned back into a character; for an entry saved by
                                // the refresh step further down, which ends in 21F, this gives '!'
                                // (0x21), the reply's lead character.
                                string address = Convert.ToChar(Convert.ToByte(offLineCmd.Substring(offLineCmd.Length - 3, 2), 16)).ToString();
                                string sn = string.Empty;
                                // Index 4 skips the 40RT prefix of the stored entry; for a DL3
                                // module 12 characters, six two-digit fields, are taken, otherwise
                                // 14, a four-digit year plus five two-digit fields.
                                if (io.module.ID.IndexOf("DL3") >= Var.Zero)
                                {
                                    sn = offLineCmd.Substring(4, 12);
                                }
                                else
                                {
                                    sn = offLineCmd.Substring(4, 14);
                                }
                                // The rebuilt reply has the live layout, lead character, two hex
                                // address digits, then the time digits, so the parsing below
                                // serves both sources.
                                recTmp = string.Format("{0}{1:X2}{2}", address, io.netAddress, sn);
                                err = (Int16)ErrorCode.NoError;
                            }

                        }

                        if (!io.isOffline)
                        {
                            // When online, the stored answer is replaced by the module's live
                            // reply.
                            err = IOAPI.doDCONCmd(io, p, ref timeout, p.cmd, ref recTmp, ref responseTime);
                        }
                        if (err == (Int16)ErrorCode.NoError)//沒錯誤就return   
                        {
                            p.responseTime = responseTime;
                            p.rec = recTmp;
                            if (recTmp.Length == 0 || recTmp[0] != '!')
                            {
                                err = (Int16)ErrorCode.ResultStrCheckError; //等於寫入資料和回傳值不同
                            }
                            else
                            {
                                // An ID containing DL3 selects the two-digit-year layout, and
                                // every other module is parsed with a four-digit year; offsets
                                // start at 3, after '!' and the two address characters, so in
                                // !0A12… the year is 12.
                                if (io.module.ID.IndexOf("DL3") >= Var.Zero)
                                {
                                    //DL-3xx
                                    year = Convert.ToInt16(recTmp.Substring(3, 2));
                                    // The DL3 fields follow each other two characters apart;
                                    // Convert.ToInt16 parses decimal here, so a non-digit or a
                                    // reply that is too short throws rather than returning an
                                    // error code.
                                    month = Convert.ToInt16(recTmp.Substring(5, 2));
                                    day = Convert.ToInt16(recTmp.Substring(7, 2));
                                    hour = Convert.ToInt16(recTmp.Substring(9, 2));
                                    minute = Convert.ToInt16(recTmp.Substring(11, 2));
                                    second = Convert.ToInt16(recTmp.Substring(13, 2));
                                }
                                else
                                {
                                    //CL-203 and CL-200 serial
                                    year = Convert.ToInt16(recTmp.Substring(3, 4));
                                    // In the four-digit-year layout each later field sits two
                                    // characters further on than in the DL3 layout.
                                    month = Convert.ToInt16(recTmp.Substring(7, 2));
                                    day = Convert.ToInt16(recTmp.Substring(9, 2));
                                    hour = Convert.ToInt16(recTmp.Substring(11, 2));
                                    minute = Convert.ToInt16(recTmp.Substring(13, 2));
                                    second = Convert.ToInt16(recTmp.Substring(15, 2));
                                }
                                // After a successful read the stored entry is refreshed, so a
                                // later offline call answers with the last time read.
                                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                                {
                                    int offLineIdx = -1;
                                    string offLineCmd = string.Empty;
                                    string offLineID = string.Empty;
                                    offLineID = "LOG_RTC";
                                    // GetCmd is called here for the offLineIdx it fills, which
                                    // UpdateCmd needs; its returned string is replaced right
                                    // after.
                                    offLineCmd = OffLineIO.GetCmd(io.slotLocate, offLineID, ref offLineIdx);


                                    string sn = recTmp.Substring(3);
                                    // The stored form is 40 (the hex of '@'), RT, everything after
                                    // the reply's address, then 21F, which is the shape the
                                    // offline branch above splits with Substring(4, …) and the hex
                                    // pair before the last character.
                                    offLineCmd = "40RT" + sn + "21F";
                                    string udateOffLineCmd = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLineIdx, offLineID, offLineCmd);
                                }
                                err = (Int16)ErrorCode.NoError;
                            }
                        }
                    }
                    #endregion
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    {
                        // The clock is read from six registers starting at 0x360, the base the
                        // Modbus setter writes; 3 is passed as the noPointers argument of
                        // modReadRegisters.
                        ushort address = 0x360; ushort noPointers = 3;
                        ushort[] values = new ushort[6];
                        string rec = string.Empty;

                        address = 0x360;
                        // values is filled in place, and the fields are copied out only on
                        // success, so on failure the ref arguments keep whatever the caller
                        // passed.
                        err = ModFun.modReadRegisters(io, ref p, noPointers, address, 6, values);
                        if (err == (Int16)ErrorCode.NoError)
                        {
                            // Each register is cast to Int16, so a register value above 32767
                            // comes out negative.
                            year = (Int16)values[0];
                            month = (Int16)values[1];
                            day = (Int16)values[2];
                            hour = (Int16)values[3];
                            minute = (Int16)values[4];
                            second = (Int16)values[5];
                            err = (Int16)ErrorCode.NoError;
                        }
                        break;
                    }
                default:
                    err = (Int16)ErrorCode.CmdError;//沒這種通訊模式
                    break;
            }
            return err;
        }

        /**////<summary>
        /// 設定DL-3x0的Real Time Clock time
        ///</summary>
        ///<param name="io">DL-3X0 IO物件</param>
        ///<param name="p">封包資訊</param>
        ///<param name="year">欲設定的年份(0-99 or 0-9999)</param>
        ///<param name="month">欲設定的月份(0-99)</param>
        ///<param name="day">欲設定的日期(0-99)</param>
        ///<param name="hour">欲設定的小時(0-99)</param>
        ///<param name="minute">欲設定的分鐘(0-99)</param>
        ///<param name="second">欲設定的秒數(0-99)</param>
        ///<returns>執行結果</returns>
        public static Int16 SetDL30xRTC(CIO io, ref CmdDebug p, Int16 year, Int16 month, Int16 day, Int16 hour, Int16 minute, Int16 second)
        {
            Int16 timeout = 0;
            Int16 responseTime = 0;
            Int16 err = 0;
            // Setters record cmdType 11, and the name LOG_RTC is shared with GetDL30xRTC.
            p.cmdType = 11;
            p.cmdName = "LOG_RTC";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    #region 3.0版 Module
                    if (io.module.moduleType == Var.MinusOne)
                    {
                        string cmd = string.Empty;
                        string recTmp = string.Empty;
                        // IDs containing DL30 or CL203 get a two-digit year field and all others
                        // four digits, so year 5 is sent as 05 or 0005; the remaining fields are
                        // always two digits.
                        if (io.module.moduleType == Var.MinusOne)
                            if (io.module.ID.IndexOf("DL30") >= 0 || io.module.ID.IndexOf("CL203") >= 0)
                                cmd = string.Format("@{0:X2}RT{1:00}{2:00}{3:00}{4:00}{5:00}{6:00}", io.netAddress, year, month, day, hour, minute, second);
                            else
                                cmd = string.Format("@{0:X2}RT{1:0000}{2:00}{3:00}{4:00}{5:00}{6:00}", io.netAddress, year, month, day, hour, minute, second);
                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int offLineIdx = -1;
                            string offLineCmd = string.Empty;
                            // The stored body is RT plus the digits, without '@' and the address,
                            // under LOG_RTC, the key the getter reads and refreshes.
                            offLineCmd = cmd.Substring(3);
                            string offLineID = string.Empty;
                            offLineID = "LOG_RTC";
                            recTmp = OffLineIO.SetCmd(io, io.netAddress
                                , io.slotLocate, ref offLineIdx
                                , string.Format("{0:X2}", Convert.ToByte(cmd[0]))
                                , offLineID, offLineCmd);

                            // Only a negative offLineIdx counts as failure here; recTmp then holds
                            // whatever SetCmd returned.
                            if (offLineIdx < 0)
                                err = (Int16)ErrorCode.TimeOut;
                            else
                                err = (Int16)ErrorCode.NoError;
                        }

                        // Online IOs send the string and take the live reply in place of the
                        // stored one.
                        if (!io.isOffline)
                        {
                            err = IOAPI.doDCONCmd(io, p, ref timeout, p.cmd, ref recTmp, ref responseTime);
                        }
                        if (err == (Int16)ErrorCode.NoError)//沒錯誤就return   
                        {
                            p.responseTime = responseTime;
                            p.rec = recTmp;
                            // An empty reply or one not starting with '!' is reported as
                            // ResultStrCheckError.
                            if (recTmp.Length == 0 || recTmp[0] != '!')
                            {
                                err = (Int16)ErrorCode.ResultStrCheckError; //等於寫入資料和回傳值不同
                            }
                            else
                            {
                                err = (Int16)ErrorCode.NoError;
                            }
                        }
                    }
                    #endregion
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    {
                        // Modbus writes the six fields to 0x360 onward, the same registers the
                        // Modbus branch of GetDL30xRTC reads.
                        ushort address = 0x360; ushort noPointers = 16;
                        ushort[] values = new ushort[6];
                        string rec = string.Empty;

                        values[0] = (ushort)year;
                        values[1] = (ushort)month;
                        values[2] = (ushort)day;
                        values[3] = (ushort)hour;
                        values[4] = (ushort)minute;
                        values[5] = (ushort)second;
                        // Values are cast Int16 to ushort first, so negative inputs wrap; the
                        // write's error code is returned unchanged.
                        err = ModFun.modWriteRegisters(io, ref p, address, 6, values);
                        if (err == (Int16)ErrorCode.NoError)
                        {
                            err = (Int16)ErrorCode.NoError;
                        }
                        break;
                    }
                default:
                    err = (Int16)ErrorCode.CmdError;//沒這種通訊模式
                    break;

            }

            return err;
        }
        #endregion

        /**////<summary>
        /// 取得Leakage current current value(if SoftConfig=0 is mV)
        ///</summary>
        ///<param name="io">DL-3X0 IO物件</param>
        ///<param name="p">封包資訊</param>
        ///<param name="enSoftConfig">1: 取得 64-byte DCON protocol 或 3: Modbus RTU protocol的 value  0: 取得 32-byte DCON protocol 或 3: Modbus RTU protocol的 value</param>
        ///<param name="lIndex">回傳所取得的Index值</param>
        ///<returns>執行結果</returns>
        public static Int16 GetLeakIndex(CIO io, ref CmdDebug p, Int16 enSoftConfig, ref Int16 lIndex)
        {
            Int16 timeout = 0;
            Int16 responseTime = 0;
            Int16 err = 0;
            // cmdType is set per enSoftConfig inside the protocol branches, so with an
            // unrecognised protocol p keeps its earlier cmdType.
            p.cmdName = "LEAKAGE_INDEX";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    #region 3.0版 Module
                    if (io.module.moduleType == Var.MinusOne)
                    {
                        string cmd = string.Empty;
                        string recTmp = string.Empty;
                        // enSoftConfig 1 sends the LT query with cmdType 10; any other value sends
                        // LTV with cmdType -1.
                        if (io.module.moduleType == Var.MinusOne)
                            if (enSoftConfig == 1)
                            {
                                p.cmdType = 10;
                                cmd = string.Format("@{0:X2}LT", io.netAddress);
                            }
                            else
                            {
                                p.cmdType = -1;
                                cmd = string.Format("@{0:X2}LTV", io.netAddress);
                            }
                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int offLineIdx = -1;
                            string offLineCmd = string.Empty;
                            string offLineID = string.Empty;
                            offLineID = "LEAKAGE_INDEX";
                            // An offline answer is rebuilt from the stored LEAKAGE_INDEX entry:
                            // the lead character comes from the hex pair before its last
                            // character, and six characters are taken starting at index 5.
                            offLineCmd = OffLineIO.GetCmd(io.slotLocate, offLineID, ref offLineIdx);

                            if (offLineCmd == string.Empty || offLineIdx < 0)
                                err = (Int16)ErrorCode.TimeOut;
                            else
                            {
                                string address = Convert.ToChar(Convert.ToByte(offLineCmd.Substring(offLineCmd.Length - 3, 2), 16)).ToString();
                                string sn;

                                sn = offLineCmd.Substring(5, 6);

                                // The result is the lead character, netAddress in two hex digits
                                // and the six stored characters, the layout that the parsing below
                                // reads.
                                recTmp = string.Format("{0}{1:X2}{2}", address, io.netAddress, sn);
                                err = (Int16)ErrorCode.NoError;
                            }

                        }

                        if (!io.isOffline)
                        {
                            err = IOAPI.doDCONCmd(io, p, ref timeout, p.cmd, ref recTmp, ref responseTime);
                        }
                        if (err == (Int16)ErrorCode.NoError)//沒錯誤就return   
                        {
                            p.responseTime = responseTime;
                            p.rec = recTmp;
                            if (recTmp.Length == 0 || recTmp[0] != '!')
                            {
                                err = (Int16)ErrorCode.ResultStrCheckError; //等於寫入資料和回傳值不同
                            }
                            else
                            {
                                // The index is the two hex digits after '!' and the address, so a
                                // reply !0A1F gives 31; the LT and LTV replies are both read this
                                // way.
                                lIndex = Convert.ToInt16(recTmp.Substring(3, 2), 16);

                                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                                {
                                    int offLineIdx = -1;
                                    string offLineCmd = string.Empty;
                                    string offLineID = string.Empty;
                                    offLineID = "LEAKAGE_INDEX";
                                    // GetCmd only supplies offLineIdx for UpdateCmd; its string is
                                    // overwritten.
                                    offLineCmd = OffLineIO.GetCmd(io.slotLocate, offLineID, ref offLineIdx);


                                    string sn = recTmp.Substring(3);
                                    // The refresh stores 40LT, the reply after its address, and
                                    // 21F, so the next offline call can rebuild an answer.
                                    offLineCmd = "40LT" + sn + "21F";
                                    string udateOffLineCmd = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLineIdx, offLineID, offLineCmd);
                                }
                                err = (Int16)ErrorCode.NoError;
                            }
                        }
                    }
                    #endregion

                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    {
                        // Modbus reads one register; the initial 0x1F0 is always replaced, by
                        // 0x1EF for enSoftConfig 1, the register SetLeakIndex writes, or by 0x1
                        // otherwise.
                        ushort address = 0x1F0; ushort noPointers = 3;
                        ushort[] values = new ushort[6];
                        string rec = string.Empty;

                        if (enSoftConfig == 1)
                        {
                            p.cmdType = 10;
                            address = 0x1EF;
                        }
                        else
                        {
                            p.cmdType = -1;
                            address = 0x1;
                        }
                        // With a count of 1 only values[0] is filled.
                        err = ModFun.modReadRegisters(io, ref p, noPointers, address, 1, values);
                        if (err == (Int16)ErrorCode.NoError)
                        {
                            // Casting the register to Int16 turns values above 32767 negative.
                            lIndex = (Int16)values[0];
                            err = (Int16)ErrorCode.NoError;
                        }
                        break;
                    }
                default:
                    err = (Int16)ErrorCode.CmdError;//沒這種通訊模式
                    break;
            }
            return err;
        }
        /**////<summary>
        /// 設定DL-3x0 Leakage current index value
        ///</summary>
        ///<param name="io">DL-3X0 IO物件</param>
        ///<param name="p">封包資訊</param>
        ///<param name="lIndex">欲設入的值(0-99 or 0-255)</param>
        ///<returns>執行結果</returns>
        public static Int16 SetLeakIndex(CIO io, ref CmdDebug p, Int16 lIndex)
        {
            Int16 timeout = 0;
            Int16 responseTime = 0;
            Int16 err = 0;
            // cmdType 11 marks a write; the name matches the getter so both use the same offline
            // key.
            p.cmdType = 11;
            p.cmdName = "LEAKAGE_INDEX";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    #region 3.0版 Module
                    if (io.module.moduleType == Var.MinusOne)
                    {
                        string cmd = string.Empty;
                        string recTmp = string.Empty;
                        // lIndex is sent as at least two uppercase hex digits after LT, so 31
                        // becomes 1F and GetLeakIndex reads it back as 31; values above 255 give
                        // more digits, and -1 formats as FFFF.
                        if (io.module.moduleType == Var.MinusOne)
                            cmd = string.Format("@{0:X2}LT{1:X2}", io.netAddress, lIndex);
                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int offLineIdx = -1;
                            string offLineCmd = string.Empty;
                            // The stored body is LT plus the hex digits, with '@' and the address
                            // removed.
                            offLineCmd = cmd.Substring(3);
                            string offLineID = string.Empty;
                            offLineID = "LEAKAGE_INDEX";
                            recTmp = OffLineIO.SetCmd(io, io.netAddress
                                , io.slotLocate, ref offLineIdx
                                , string.Format("{0:X2}", Convert.ToByte(cmd[0]))
                                , offLineID, offLineCmd);

                            // A negative offLineIdx from SetCmd is reported as TimeOut.
                            if (offLineIdx < 0)
                                err = (Int16)ErrorCode.TimeOut;
                            else
                                err = (Int16)ErrorCode.NoError;
                        }

                        if (!io.isOffline)
                        {
                            err = IOAPI.doDCONCmd(io, p, ref timeout, p.cmd, ref recTmp, ref responseTime);
                        }
                        if (err == (Int16)ErrorCode.NoError)//沒錯誤就return   
                        {
                            p.responseTime = responseTime;
                            p.rec = recTmp;
                            // The write counts as done only when the reply, stored or live, starts
                            // with '!'.
                            if (recTmp.Length == 0 || recTmp[0] != '!')
                            {
                                err = (Int16)ErrorCode.ResultStrCheckError; //等於寫入資料和回傳值不同
                            }
                            else
                            {
                                err = (Int16)ErrorCode.NoError;
                            }
                        }
                    }
                    #endregion

                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    {
                        // Modbus writes the value into register 0x1EF, the register GetLeakIndex
                        // reads when enSoftConfig is 1.
                        ushort address = 0x1EF; ushort noPointers = 16;
                        ushort[] values = new ushort[6];
                        string rec = string.Empty;

                        // The Int16 to ushort cast wraps negatives, so -1 is written as 65535.
                        values[0] = (ushort)lIndex;
                        err = ModFun.modWriteRegisters(io, ref p, address, 1, values);
                        if (err == (Int16)ErrorCode.NoError)
                        {
                            err = (Int16)ErrorCode.NoError;
                        }
                        break;
                    }
                default:
                    err = (Int16)ErrorCode.CmdError;//沒這種通訊模式
                    break;

            }

            return err;
        }

        /**////<summary>
        /// 取得Beeper 長度大小(0-255)
        ///</summary>
        ///<param name="io">DL-3X0 IO物件</param>
        ///<param name="p">封包資訊</param>
        ///<param name="time">回傳所取得Beeper 長度(0-255)</param>
        ///<returns>執行結果</returns>
        public static Int16 GetBeeperConfig(CIO io, ref CmdDebug p, ref ushort time)
        {
            Int16 timeout = 0;
            Int16 responseTime = 0;
            Int16 err = 0;
            // Reads here record cmdType 10, the value GetLeakIndex uses for enSoftConfig 1.
            p.cmdType = 10;
            p.cmdName = "BEEP_CONFIG";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    #region 3.0版 Module
                    if (io.module.moduleType == Var.MinusOne)
                    {
                        string cmd = string.Empty;
                        string recTmp = string.Empty;
                        // The query is '@', the address and BA with no data; SetBeeperConfig
                        // appends two hex digits to the same letters.
                        if (io.module.moduleType == Var.MinusOne)
                            cmd = string.Format("@{0:X2}BA", io.netAddress);
                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int offLineIdx = -1;
                            string offLineCmd = string.Empty;
                            string offLineID = string.Empty;
                            offLineID = "BEEP_CONFIG";
                            // Offline, the answer is rebuilt as in GetLeakIndex: six characters
                            // from index 5 of the stored BEEP_CONFIG entry, after a lead character
                            // decoded from the hex pair before its last character.
                            offLineCmd = OffLineIO.GetCmd(io.slotLocate, offLineID, ref offLineIdx);

                            if (offLineCmd == string.Empty || offLineIdx < 0)
                                err = (Int16)ErrorCode.TimeOut;
                            else
                            {
                                string address = Convert.ToChar(Convert.ToByte(offLineCmd.Substring(offLineCmd.Length - 3, 2), 16)).ToString();
                                string sn;

                                sn = offLineCmd.Substring(5, 6);

                                // With the netAddress in between, the rebuilt string has the same
                                // layout as a live reply.
                                recTmp = string.Format("{0}{1:X2}{2}", address, io.netAddress, sn);
                                err = (Int16)ErrorCode.NoError;
                            }

                        }

                        if (!io.isOffline)
                        {
                            err = IOAPI.doDCONCmd(io, p, ref timeout, p.cmd, ref recTmp, ref responseTime);
                        }
                        if (err == (Int16)ErrorCode.NoError)//沒錯誤就return   
                        {
                            p.responseTime = responseTime;
                            p.rec = recTmp;
                            if (recTmp.Length == 0 || recTmp[0] != '!')
                            {
                                err = (Int16)ErrorCode.ResultStrCheckError; //等於寫入資料和回傳值不同
                            }
                            else
                            {
                                // The beeper length is the two hex digits after the address, read
                                // as unsigned, so 0A gives 10.
                                time = Convert.ToUInt16(recTmp.Substring(3, 2), 16);

                                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                                {
                                    int offLineIdx = -1;
                                    string offLineCmd = string.Empty;
                                    string offLineID = string.Empty;
                                    offLineID = "BEEP_CONFIG";
                                    // As in the other getters, GetCmd is called for the offLineIdx
                                    // it fills.
                                    offLineCmd = OffLineIO.GetCmd(io.slotLocate, offLineID, ref offLineIdx);


                                    string sn = recTmp.Substring(3);
                                    // The entry is stored as 40BA, the reply after its address,
                                    // and 21F.
                                    offLineCmd = "40BA" + sn + "21F";
                                    string udateOffLineCmd = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref offLineIdx, offLineID, offLineCmd);
                                }
                                err = (Int16)ErrorCode.NoError;
                            }
                        }
                    }
                    #endregion
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    {
                        // Modbus reads the single register 0x1F0, the same one SetBeeperConfig
                        // writes.
                        ushort address = 0x1F0; ushort noPointers = 3;
                        ushort[] values = new ushort[6];
                        string rec = string.Empty;

                        address = 0x1F0;
                        // Only values[0] is used; time is left untouched when the read fails.
                        err = ModFun.modReadRegisters(io, ref p, noPointers, address, 1, values);
                        if (err == (Int16)ErrorCode.NoError)
                        {
                            time = (ushort)values[0];
                            err = (Int16)ErrorCode.NoError;
                        }
                        break;
                    }
                default:
                    err = (Int16)ErrorCode.CmdError;//沒這種通訊模式
                    break;
            }
            return err;
        }
        /**////<summary>
        /// 設定Beeper 長度(0-255)
        ///</summary>
        ///<param name="io">DL-3X0 IO物件</param>
        ///<param name="p">封包資訊</param>
        ///<param name="time">欲設定Beeper 的長度(0-255)</param>
        ///<returns>執行結果</returns>
        public static Int16 SetBeeperConfig(CIO io, ref CmdDebug p, ushort time)
        {
            Int16 timeout = 0;
            Int16 responseTime = 0;
            Int16 err = 0;
            // cmdType 11 marks a write under the BEEP_CONFIG name shared with the getter.
            p.cmdType = 11;
            p.cmdName = "BEEP_CONFIG";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    #region 3.0版 Module
                    if (io.module.moduleType == Var.MinusOne)
                    {
                        string cmd = string.Empty;
                        string recTmp = string.Empty;
                        // time is written as at least two uppercase hex digits, so 10 becomes 0A;
                        // values above 255 widen the field.
                        if (io.module.moduleType == Var.MinusOne)
                            cmd = string.Format("@{0:X2}BA{1:X2}", io.netAddress, time);
                        p.cmd = cmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int offLineIdx = -1;
                            string offLineCmd = string.Empty;
                            // The stored body is BA plus the digits, under BEEP_CONFIG, the key
                            // GetBeeperConfig reads.
                            offLineCmd = cmd.Substring(3);
                            string offLineID = string.Empty;
                            offLineID = "BEEP_CONFIG";
                            recTmp = OffLineIO.SetCmd(io, io.netAddress
                                , io.slotLocate, ref offLineIdx
                                , string.Format("{0:X2}", Convert.ToByte(cmd[0]))
                                , offLineID, offLineCmd);

                            if (offLineIdx < 0)
                                err = (Int16)ErrorCode.TimeOut;
                            else
                                err = (Int16)ErrorCode.NoError;
                        }

                        if (!io.isOffline)
                        {
                            err = IOAPI.doDCONCmd(io, p, ref timeout, p.cmd, ref recTmp, ref responseTime);
                        }
                        if (err == (Int16)ErrorCode.NoError)//沒錯誤就return   
                        {
                            p.responseTime = responseTime;
                            p.rec = recTmp;
                            // As in the other setters, only a reply starting with '!' is accepted.
                            if (recTmp.Length == 0 || recTmp[0] != '!')
                            {
                                err = (Int16)ErrorCode.ResultStrCheckError; //等於寫入資料和回傳值不同
                            }
                            else
                            {
                                err = (Int16)ErrorCode.NoError;
                            }
                        }
                    }
                    #endregion
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    {
                        // Modbus writes time unchanged into register 0x1F0.
                        ushort address = 0x1F0; ushort noPointers = 16;
                        ushort[] values = new ushort[6];
                        string rec = string.Empty;

                        values[0] = time;
                        err = ModFun.modWriteRegisters(io, ref p, address, 1, values);
                        if (err == (Int16)ErrorCode.NoError)
                        {
                            err = (Int16)ErrorCode.NoError;
                        }
                        break;
                    }
                default:
                    err = (Int16)ErrorCode.CmdError;//沒這種通訊模式
                    break;

            }

            return err;
        }
        /**////<summary>
        /// 設定上下LIMIT值
        ///</summary>
        ///<param name="io">DL-3X0 IO物件</param>
        ///<param name="p">封包資訊</param>
        ///<param name="chIndex">欲設定的通道(0-7 or -1:ALL)</param>
        ///<param name="HiLo">0:LOW 1:HIGH</param>
        ///<param name="limit">欲設定的值</param>
        ///<returns>執行結果</returns>
        public static Int16 SetDL30xAlarmLimit(CIO io, ref CmdDebug p, Int16 chIndex, Int16 HiLo, float limit)
        {
            Int16 timeout = 0;
            Int16 responseTime = 0;
            Int16 err = 0;
            Int16 opcode = 0;
            string recTmp = string.Empty;
            p.cmdType = 11;
            // HiLo indexes Var.HiLoStr to form the name, so it must lie within that array; in the
            // DCON text HiLo 1 selects HI and any other value LO.
            p.cmdName = "DL30X_AI_" + Var.HiLoStr[HiLo] + "ALARM_LIMIT";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    #region 3.0版 Module
                    if (io.module.moduleType == Var.MinusOne)
                    {
                        string cmd = string.Empty;
                        string recTmp2 = string.Empty;
                        string tmpString = string.Empty;
                        // The limit format depends on model and channel: the listed low channels
                        // take a signed five-digit whole number followed by '.', and the rest take
                        // a signed value with three integer and two decimal digits; CL213 is
                        // matched by exact ID, the other families by substring.
                        if (io.module.moduleType == Var.MinusOne)
                            if (io.module.ID == "CL213")
                            {
                                // For CL213, channels 0, 1 and 2 take the whole-number form: limit
                                // 12.6 rounds to +00013, giving @0AHI+00013.C0 for channel 0 at
                                // address 0x0A.
                                if (chIndex == 0 || chIndex == 1 || chIndex == 2)//(0:DI 0, 1:DI 1, 2:DI+COUNT) 
                                {
                                    tmpString = string.Format("+{0:00000.}", limit);
                                    if (HiLo == 1)
                                        cmd = string.Format("@{0:X2}HI{1}.C{2}", io.netAddress, tmpString, ((Int16)chIndex) & 0xf);
                                    else
                                        cmd = string.Format("@{0:X2}LO{1}.C{2}", io.netAddress, tmpString, ((Int16)chIndex) & 0xf);
                                }
                                else
                                {
                                    // A non-negative limit gets an explicit '+', and a negative
                                    // one carries its own '-' from the format, so 1.5 becomes
                                    // +001.50 and -1.5 becomes -001.50.
                                    if (limit >= 0.0f)
                                        tmpString = string.Format("+{0:000.00}", limit);
                                    else
                                        tmpString = string.Format("{0:000.00}", limit);
                                    // No '.' is added before C here because the number already has
                                    // one; chIndex & 0xf keeps the low four bits, so channel 3 is
                                    // sent as C3 and -1 as C15.
                                    if (HiLo == 1)
                                        cmd = string.Format("@{0:X2}HI{1}C{2}", io.netAddress, tmpString, ((Int16)chIndex) & 0xf);
                                    else
                                        cmd = string.Format("@{0:X2}LO{1}C{2}", io.netAddress, tmpString, ((Int16)chIndex) & 0xf);
                                }


                            }
                            else if (io.module.ID.IndexOf("DL303") >= 0 || io.module.ID.IndexOf("CL211") >= 0
                              || io.module.ID.IndexOf("CL210") >= 0 || io.module.ID.IndexOf("CL212") >= 0
                                || io.module.ID.IndexOf("CL203") >= 0 || io.module.ID.IndexOf("CL204") >= 0)
                            {
                                // These models use the whole-number form on channels 0 and 1 only.
                                if (chIndex == 0 || chIndex == 1)
                                {
                                    tmpString = string.Format("+{0:00000.}", limit);
                                    if (HiLo == 1)
                                        cmd = string.Format("@{0:X2}HI{1}.C{2}", io.netAddress, tmpString, ((Int16)chIndex) & 0xf);
                                    else
                                        cmd = string.Format("@{0:X2}LO{1}.C{2}", io.netAddress, tmpString, ((Int16)chIndex) & 0xf);
                                }
                                else
                                {
                                    if (limit >= 0.0f)
                                        tmpString = string.Format("+{0:000.00}", limit);
                                    else
                                        tmpString = string.Format("{0:000.00}", limit);
                                    if (HiLo == 1)
                                        cmd = string.Format("@{0:X2}HI{1}C{2}", io.netAddress, tmpString, ((Int16)chIndex) & 0xf);
                                    else
                                        cmd = string.Format("@{0:X2}LO{1}C{2}", io.netAddress, tmpString, ((Int16)chIndex) & 0xf);
                                }
                            }
                            else if (io.module.ID.IndexOf("DL301") >= 0 || io.module.ID.IndexOf("DL302") >= 0
                                || io.module.ID.IndexOf("CL201") >= 0 || io.module.ID.IndexOf("CL202") >= 0
                                || io.module.ID.IndexOf("CL207") >= 0 || io.module.ID.IndexOf("CL208") >= 0)
                            {
                                // These models use the whole-number form on channel 0 only; every
                                // other channel, including -1, gets the decimal form.
                                if (chIndex == 0)
                                {
                                    tmpString = string.Format("+{0:00000.}", limit);
                                    if (HiLo == 1)
                                        cmd = string.Format("@{0:X2}HI{1}.C{2}", io.netAddress, tmpString, ((Int16)chIndex) & 0xf);
                                    else
                                        cmd = string.Format("@{0:X2}LO{1}.C{2}", io.netAddress, tmpString, ((Int16)chIndex) & 0xf);
                                }
                                else
                                {
                                    if (limit >= 0.0f)
                                        tmpString = string.Format("+{0:000.00}", limit);
                                    else
                                        tmpString = string.Format("{0:000.00}", limit);
                                    if (HiLo == 1)
                                        cmd = string.Format("@{0:X2}HI{1}C{2}", io.netAddress, tmpString, ((Int16)chIndex) & 0xf);
                                    else
                                        cmd = string.Format("@{0:X2}LO{1}C{2}", io.netAddress, tmpString, ((Int16)chIndex) & 0xf);
                                }
                            }

                        p.cmd = cmd;

                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int offLineIdx = -1;
                            // The stored body drops '@' and the address, as in the other setters.
                            string offLineCmd = cmd.Substring(3);
                            string offLineID = string.Empty;
                            // chIndex -1 is stored under a single SET_LOW_ALARM_LIMIT or
                            // SET_HIGH_ALARM_LIMIT key, and a single channel gets its own key such
                            // as CH3_HIGH_ALARM_LIMIT; here HiLo 0 means low and any other value
                            // high.
                            if (chIndex == -1)
                            {
                                if (HiLo == 0)
                                    offLineID = "SET_LOW_ALARM_LIMIT";
                                else
                                    offLineID = "SET_HIGH_ALARM_LIMIT";
                            }
                            else
                            {
                                if (HiLo == 0)
                                    offLineID = string.Format("CH{0}_LOW_ALARM_LIMIT", chIndex);
                                else
                                    offLineID = string.Format("CH{0}_HIGH_ALARM_LIMIT", chIndex);
                            }
                            recTmp2 = OffLineIO.SetCmd(io, io.netAddress
                                , io.slotLocate, ref offLineIdx
                                , string.Format("{0:X2}", Convert.ToByte(cmd[0]))
                                , offLineID, offLineCmd);

                            if (offLineIdx < 0)
                                err = (Int16)ErrorCode.TimeOut;
                            else
                                err = (Int16)ErrorCode.NoError;
                        }

                        if (!io.isOffline)
                        {
                            err = IOAPI.doDCONCmd(io, p, ref timeout, p.cmd, ref recTmp2, ref responseTime);
                        }
                        // Success is not reassigned here: err stays at the NoError it already
                        // holds when the reply starts with '!'.
                        if (err == (Int16)ErrorCode.NoError)//沒錯誤就return   
                        {
                            p.responseTime = responseTime;
                            p.rec = recTmp2;
                            if (recTmp2.Length == 0 || recTmp2[0] != '!')
                            {
                                err = (Int16)ErrorCode.ResultStrCheckError; //等於寫入資料和回傳值不同
                            }
                        }
                    }
                    #endregion
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    {
                        ushort address = 0; ushort noPointers = 0;

                        string rec = string.Empty;
                        // Modbus addresses are built on 32 * 7 = 224: all channels use 224 for low
                        // and 225 for high, and channel n uses 224 + n for high and 232 + n for
                        // low, so channel 3 gives 227 and 235.
                        if (chIndex == -1)
                        {
                            if (HiLo == 0)
                                address = 32 * 7;
                            else
                                address = 32 * 7 + 1;
                        }
                        else
                        {
                            if (HiLo == 0)
                                address = (ushort)(32 * 7 + 8 + chIndex);
                            else
                                address = (ushort)(32 * 7 + 0 + chIndex);
                        }
                        // The limit is cast to short, which drops the fraction toward zero, so
                        // 12.6 is written as 12 and -3.9 as -3.
                        err = ModFun.modWriteInt(io, ref p, address, (short)limit);
                        break;
                    }
                default:
                    err = (Int16)ErrorCode.CmdError;//沒這種通訊模式
                    break;

            }

            return err;
        }
    }
}
