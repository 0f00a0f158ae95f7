/*
 * Reads and writes VW module settings, and reads per-board, per-channel measurements, over the
 * ASCII command path. The frequency index and trigger time methods also keep a copy in OffLineIO,
 * keyed by a setting name and slotLocate. That copy is used when the module has a slot location or
 * the device is offline, and the module is not remote8K. Offline setters take their reply from
 * OffLineIO.SetCmd, and offline getters rebuild one from the stored command. Online, the real send
 * replaces that result. The four measurement reads send '#' requests and return 0 with NoError
 * when offline.
 */
using System;

namespace LANNOTRA
{
    /// <summary>
    /// VW Protocol
    /// </summary>
    public static class VWProtocol
    {
        /// <summary>
        /// Set VW module measurement frequency range
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="freqIndex">FreqIndex: 0: 4 ~ 6 KHz; 1:6 ~ 8 KHz; 2: 8 ~ 10 KHz; 3: 10 ~ 12 KHz; 4: 12 ~ 14 KHz</param>
        /// <returns></returns>
        public static short SetVW_FreqIndex(CIO io, ref CmdDebug p, short freqIndex)
        {
            short timeout = 0, wlen = 0;
            short err = (short)ErrorCode.NoError;

            p.cmdType = (short)CmdType.SET;
            // Protocols from Modbus upward return CmdError. Module types other than normalIO
            // return ModuleIdError before anything is sent or stored.
            if (io.useProtocol < Protocol.Modbus)
            {
                string cmd = string.Empty, rec = string.Empty;

                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    // freqIndex % 5 wraps non-negative input into 0 to 4, so 7 becomes 2, giving
                    // "$02VS2" at address 0x02. Negative input keeps its sign under C#'s %
                    // operator.
                    cmd = String.Format("${0:X2}VS{1:X1}", io.netAddress, freqIndex % 5);
                }
                else
                    return (short)ErrorCode.ModuleIdError;
                p.cmd = cmd;
                // The offline store is used when the module has a slot location or the device is
                // offline, except for remote8K modules.
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    int index = -1;
                    // initCmd drops '$' and the two address digits, for example "VS2". The next
                    // argument is '$' written as two hex digits, "24".
                    string initCmd = cmd.Substring(3);
                    // SetCmd's return value becomes rec. When the device is offline, this is the
                    // string checked for '!' below.
                    rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref index,string.Format("{0:X2}", Convert.ToByte(cmd[0])), "VW_FREQUENCY_INDEX", initCmd);
                    // A negative index from SetCmd is reported as TimeOut.
                    if (index < 0)
                        err = (short)ErrorCode.TimeOut;
                    else
                        err = (short)ErrorCode.NoError;
                }
                // Online, the real send runs after any offline update, and its result replaces
                // both err and rec. A TimeOut from the store is therefore overwritten.
                if (!io.isOffline)
                {
                    err = IOAPI.doDCONCmd(io, p, ref timeout, p.cmd, ref rec, ref wlen);
                }
                if (err == (short)ErrorCode.NoError)
                {
                    p.responseTime = wlen;
                    p.rec = rec;
                    // Only a reply whose first character is '!' counts as success.
                    if (rec.Substring(0, 1) == "!")
                    {
                        return (short)ErrorCode.NoError;
                    }
                    else
                        return (short)ErrorCode.ResultStrCheckError;

                }
                else
                    return err;
            }
            else
            {
                err = (short)ErrorCode.CmdError;
                return err;
            }
        }

        /// <summary>
        /// Read VW module measurement frquency index range
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="freqIndex">FreqIndex: 0: 4 ~ 6 KHz; 1:6 ~ 8 KHz; 2: 8 ~ 10 KHz; 3: 10 ~ 12 KHz; 4: 12 ~ 14 KHz</param>
        /// <returns></returns>
        public static short GetVW_FreqIndex(CIO io, ref CmdDebug p, ref short freqIndex)
        {
            short timeout = 0, wlen = 0;
            short err = (short)ErrorCode.NoError;

            p.cmdType = (short)CmdType.GET;
            if (io.useProtocol < Protocol.Modbus)
            {
                string cmd = string.Empty, rec = string.Empty;

                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    cmd = String.Format("${0:X2}VS", io.netAddress);
                }
                else
                    return (short)ErrorCode.ModuleIdError;
                p.cmd = cmd;
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    int index=-1;
                    // In the offline read, an empty stored command or a negative index is reported
                    // as TimeOut.
                    string command=OffLineIO.GetCmd(io.slotLocate, "VW_FREQUENCY_INDEX", ref index);
                    if (command == string.Empty || index < 0)
                        err = (short)ErrorCode.TimeOut;
                    else
                    {
                        // The stored form written below is "24VS" + value + "21F". In "24VS221F",
                        // the two characters at Length-3 are "21", which parses as hex 0x21 = '!',
                        // and index 4 holds the value "2". The rebuilt reply at address 0x02 is
                        // therefore "!022".
                        string add = Convert.ToChar(Convert.ToByte(command.Substring(command.Length - 3, 2), 16)).ToString();
                        string str = command.Substring(4, 1);
                        rec = string.Format("{0}{1:X2}{2}", add, io.netAddress,str);
                        err = (short)ErrorCode.NoError;
                    }
                }
                if (!io.isOffline)
                {
                    // When online, the live reply and result replace anything rebuilt from the
                    // store.
                    err = IOAPI.doDCONCmd(io, p, ref timeout, p.cmd, ref rec, ref wlen);
                }
                if (err == (short)ErrorCode.NoError)
                {
                    p.responseTime = wlen;
                    p.rec = rec;
                    
                    if (rec.Substring(0, 1) == "!")
                    {
                        // The index is the single character at index 3, parsed as decimal, so
                        // "!022" gives 2.
                        freqIndex = Convert.ToInt16(rec.Substring(3, 1));
                        // Only a module with a slot location refreshes the stored record. The
                        // GetCmd call supplies the index that UpdateCmd needs, and the command it
                        // returns is replaced.
                        if (io.slotLocate >= 0 && !io.module.remote8K)
                        {
                            int index = -1;
                            string command = OffLineIO.GetCmd(io.slotLocate, "VW_FREQUENCY_INDEX", ref index);
                            string ss = rec.Substring(3);
                            // ss is the reply text after index 2, so "!022" stores "24VS221F".
                            // That is the form the offline branch above parses.
                            command="24VS"+ss+"21F";
                            string offCmd = OffLineIO.UpdateCmd(io,io.netAddress, io.slotLocate, ref index, "VW_FREQUENCY_INDEX", command);
                        }
                        return (short)ErrorCode.NoError;
                    }
                    else
                        return (short)ErrorCode.ResultStrCheckError;
                }
                else
                    return err;
            }
            else
            {
                err = (short)ErrorCode.CmdError;
                return err;
            }
        }

        /// <summary>
        /// Set VW VW module Trigger time
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <example></example>
        /// <returns></returns>
        public static short SetVW_TriggerTime(CIO io, ref CmdDebug p, short trigT)
        {
            short timeout = 0, wlen = 0;
            short err = (short)ErrorCode.NoError;

            p.cmdType = (short)CmdType.SET;
            if (io.useProtocol < Protocol.Modbus)
            {
                string cmd = string.Empty, rec = string.Empty;

                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    // trigT & 0x0F keeps the low four bits and writes them as two decimal digits.
                    // For example, 5 gives "$02G05", and 20 gives 4, so "$02G04".
                    cmd = String.Format("${0:X2}G{1:D2}", io.netAddress, trigT & 0x0F);
                }
                else
                    return (short)ErrorCode.ModuleIdError;
                p.cmd = cmd;

                // The store condition is the same as in the frequency index setter.
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    int index = -1;
                    // For the example above, initCmd is "G05", stored under VW_TRIGGER_TIME.
                    string initCmd = cmd.Substring(3);
                    rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref index,string.Format("{0:X2}", Convert.ToByte(cmd[0])), "VW_TRIGGER_TIME", initCmd);
                    if (index < 0)
                        err = (short)ErrorCode.TimeOut;
                    else
                        err = (short)ErrorCode.NoError;
                }
                if (!io.isOffline)
                {
                    err = IOAPI.doDCONCmd(io, p, ref timeout, p.cmd, ref rec, ref wlen);
                }
                if (err == (short)ErrorCode.NoError)
                {
                    p.responseTime = wlen;
                    p.rec = rec;
                    if (rec.Substring(0, 1) == "!")
                    {
                        return (short)ErrorCode.NoError;
                    }
                    else
                        return (short)ErrorCode.ResultStrCheckError;

                }
                else
                    return err;
            }
            else
            {
                err = (short)ErrorCode.CmdError;
                return err;
            }
        }

        /// <summary>
        /// Read VW module trigger time
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="trigT"></param>
        /// <returns></returns>
        public static short GetVW_TriggerTime(CIO io, ref CmdDebug p, ref short trigT)
        {
            short timeout = 0, wlen = 0;
            short err = (short)ErrorCode.NoError;

            p.cmdType = (short)CmdType.GET;
            if (io.useProtocol < Protocol.Modbus)
            {
                string cmd = string.Empty, rec = string.Empty;

                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    cmd = String.Format("${0:X2}G", io.netAddress);
                }
                else
                    return (short)ErrorCode.ModuleIdError;
                p.cmd = cmd;
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    int index = -1;
                    string command = OffLineIO.GetCmd(io.slotLocate, "VW_TRIGGER_TIME", ref index);
                    if (command == string.Empty || index < 0)
                        err = (short)ErrorCode.TimeOut;
                    else
                    {
                        // For a stored "24G0521F", the characters at Length-3 give "21", which is
                        // '!', and index 3 and 4 give "05". The rebuilt reply at address 0x02 is
                        // therefore "!0205".
                        string add = Convert.ToChar(Convert.ToByte(command.Substring(command.Length - 3, 2), 16)).ToString();
                        string str = command.Substring(3, 2);
                        rec = string.Format("{0}{1:X2}{2}", add, io.netAddress, str);
                        err = (short)ErrorCode.NoError;
                    }
                }
                if (!io.isOffline)
                {
                    // When online, the live reply and result replace the rebuilt one.
                    err = IOAPI.doDCONCmd(io, p, ref timeout, p.cmd, ref rec, ref wlen);
                }
                if (err == (short)ErrorCode.NoError)
                {
                    p.responseTime = wlen;
                    p.rec = rec;

                    if (rec.Substring(0, 1) == "!")
                    {
                        // Two characters from index 3 are parsed as decimal, so "!0205" gives 5.
                        trigT = Convert.ToInt16(rec.Substring(3, 2));
                        if (io.slotLocate >= 0 && !io.module.remote8K)
                        {
                            int index = -1;
                            string command = OffLineIO.GetCmd(io.slotLocate, "VW_TRIGGER_TIME", ref index);
                            string ss = rec.Substring(3);
                            // ss is everything after index 2, so "!0205" stores "24G0521F". Any
                            // extra reply characters are stored as well.
                            command = "24G" + ss + "21F";
                            string offCmd = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref index, "VW_TRIGGER_TIME", command);
                        }
                        return (short)ErrorCode.NoError;
                    }
                    else
                        return (short)ErrorCode.ResultStrCheckError;
                }
                else
                    return err;
            }
            else
            {
                err = (short)ErrorCode.CmdError;
                return err;
            }
        }

        /// <summary>
        /// Read VW module frequency
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="bIndex">Board Index 00-99</param>
        /// <param name="chIndex">Channel Index, 0-7</param>
        /// <param name="freq">Units: 10^(-6)</param>
        /// <returns></returns>
        public static short GetVW_Board_Ch_Freq(CIO io, ref CmdDebug p, short bIndex, short chIndex, ref float freq)
        {
            short timeout = 0, wlen = 0;
            short err = (short)ErrorCode.NoError;

            p.cmdType = (short)CmdType.GET;
            if (io.useProtocol < Protocol.Modbus)
            {
                string cmd = string.Empty, rec = string.Empty;

                if (io.module.moduleType == (int)ModuleType.normalIO)
                {
                    // Board and channel follow "F0" as single hex digits. For example, address
                    // 0x01, board 2 and channel 3 give "#01F023".
                    cmd = String.Format("#{0:X2}F0{1:X1}{2:X1}", io.netAddress, bIndex, chIndex);
                }
                else
                    return (short)ErrorCode.ModuleIdError;
                p.cmd = cmd;
                // Offline reads send nothing, report NoError and set freq to 0. p.rec and
                // p.responseTime keep their previous values.
                if (io.isOffline)
                {
                    err = (short)ErrorCode.NoError;
                    freq = (float)0;
                    return err;
                }
                else
                {
                    err = IOAPI.doDCONCmd(io, p, ref timeout, cmd, ref rec, ref wlen);
                    if (err == (short)ErrorCode.NoError)
                    {
                        p.responseTime = wlen;
                        p.rec = rec;
                        if (rec[0] == '!')
                        {
                            // Eight characters from index 3 are parsed as a float using
                            // Var.provider. Anything after them is ignored.
                            freq = Convert.ToSingle(rec.Substring(3, 8), Var.provider);
                            err = (short)ErrorCode.NoError;
                        }
                        else
                            err = (short)ErrorCode.ResultStrCheckError;
                    }                    
                }
                return err;
            }
            else
            {
                err = (short)ErrorCode.CmdError;
            }
            return err;
        }

        /// <summary>
        /// Read VW module thermistor temperature
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="bIndex">Board Index 00-99</param>
        /// <param name="chIndex">Channel Index, 0-7</param>
        /// <param name="temper">Temperature Units: (centigrade degree)</param>
        /// <returns></returns>
        public static short GetVW_Board_Ch_Thermistor(CIO io, ref CmdDebug p, short bIndex, short chIndex, ref float temper)
        {
            short timeout = 0, wlen = 0;
            short err = (short)ErrorCode.NoError;

            p.cmdType = (short)CmdType.GET;
            if (io.useProtocol < Protocol.Modbus)
            {
                string cmd = string.Empty, rec = string.Empty;

                if (io.module.moduleType == (int)ModuleType.normalIO)
                {
                    // The layout matches the frequency read but uses "T0", for example "#01T023".
                    cmd = String.Format("#{0:X2}T0{1:X1}{2:X1}", io.netAddress, bIndex, chIndex);
                }
                else
                    return (short)ErrorCode.ModuleIdError;
                p.cmd = cmd;

                // Offline, no request is sent and temper is 0 with NoError.
                if (io.isOffline)
                {
                    err = (short)ErrorCode.NoError;
                    temper = (float)0;
                    return err;
                }
                else
                {
                    err = IOAPI.doDCONCmd(io, p, ref timeout, cmd, ref rec, ref wlen);
                    if (err == (short)ErrorCode.NoError)
                    {
                        p.responseTime = wlen;
                        p.rec = rec;
                        if (rec[0] == '!')
                        {
                            // As in the frequency read, eight characters from index 3 are parsed
                            // with Var.provider.
                            temper = Convert.ToSingle(rec.Substring(3, 8), Var.provider);
                            err = (short)ErrorCode.NoError;
                        }
                        else
                            err = (short)ErrorCode.ResultStrCheckError;
                    }                    
                }
                return err;
            }
            else
            {
                err = (short)ErrorCode.CmdError;
            }
            return err;
        }

        /// <summary>
        /// Read VW module RTD temperature
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="bIndex">Board Index 00-99</param>
        /// <param name="chIndex">Channel Index, 0-7</param>
        /// <param name="temper">Temperature Units: (centigrade degree)</param>
        /// <returns></returns>
        public static short GetVW_Board_Ch_RTD(CIO io, ref CmdDebug p, short bIndex, short chIndex, ref float temper)
        {
            short timeout = 0, wlen = 0;
            short err = (short)ErrorCode.NoError;

            p.cmdType = (short)CmdType.GET;
            if (io.useProtocol < Protocol.Modbus)
            {
                string cmd = string.Empty, rec = string.Empty;

                if (io.module.moduleType == (int)ModuleType.normalIO)
                {
                    // "T1" instead of "T0" is the only difference from the thermistor request. The
                    // offline handling and the eight-character parse match it.
                    cmd = String.Format("#{0:X2}T1{1:X1}{2:X1}", io.netAddress, bIndex, chIndex);
                }
                else
                    return (short)ErrorCode.ModuleIdError;
                p.cmd = cmd;
                if (io.isOffline)
                {
                    err = (short)ErrorCode.NoError;
                    temper = (float)0;
                    return err;
                }
                else
                {
                    err = IOAPI.doDCONCmd(io, p, ref timeout, cmd, ref rec, ref wlen);
                    if (err == (short)ErrorCode.NoError)
                    {
                        p.responseTime = wlen;
                        p.rec = rec;
                        if (rec[0] == '!')
                        {
                            temper = Convert.ToSingle(rec.Substring(3, 8), Var.provider);
                            err = (short)ErrorCode.NoError;
                        }
                        else
                            err = (short)ErrorCode.ResultStrCheckError;
                    }
                    
                }
                return err;
            }
            else
            {
                err = (short)ErrorCode.CmdError;
            }
            return err;
        }

        /// <summary>
        /// Read VW module resistor value
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="bIndex">Board Index 00-99</param>
        /// <param name="chIndex">Channel Index, 0-7</param>
        /// <param name="ohm">Units: Ohm</param>
        /// <returns></returns>
        public static short GetVW_Board_Ch_Registor(CIO io, ref CmdDebug p, short bIndex, short chIndex, ref float ohm)
        {
            short timeout=0, wlen=0;
            short err = (short)ErrorCode.NoError;

            p.cmdType = (short)CmdType.GET;
            if (io.useProtocol < Protocol.Modbus)
            {
                string cmd = string.Empty, rec = string.Empty;

                if (io.module.moduleType == (int)ModuleType.normalIO)
                {
                    // Resistance uses "O0" with the same board and channel digits, for example
                    // "#01O023".
                    cmd = String.Format("#{0:X2}O0{1:X1}{2:X1}", io.netAddress, bIndex, chIndex);
                }
                else
                    return (short)ErrorCode.ModuleIdError;
                p.cmd = cmd;
                // Offline, no request is sent and ohm is 0 with NoError.
                if (io.isOffline)
                {
                    err = (short)ErrorCode.NoError;
                    ohm = (float)0;
                    return err;
                }
                else
                {
                    err = IOAPI.doDCONCmd(io, p, ref timeout, cmd, ref rec, ref wlen);
                    if (err == (short)ErrorCode.NoError)
                    {
                        p.responseTime = wlen;
                        p.rec = rec;
                        if (rec[0] == '!')
                        {
                            // Nine characters from index 3 are parsed here, one more than in the
                            // other board readings.
                            ohm = Convert.ToSingle(rec.Substring(3, 9), Var.provider);
                            err = (short)ErrorCode.NoError;
                        }
                        else
                            err = (short)ErrorCode.ResultStrCheckError;
                    }
                    
                }
                return err;
            }
            else
            {
                err = (short)ErrorCode.CmdError;
            }
            return err;
        }
    }
}
