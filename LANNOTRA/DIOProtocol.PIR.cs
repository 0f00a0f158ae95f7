/*
 * Reads and writes PIR settings (on-delay, buzzer mode, sensitivity), digital-input alarm settings
 * and a few slot-level settings on I/O modules. Most methods switch on io.useProtocol: Invalid and
 * DCON build an ASCII command for IOAPI.doDCONCmd, while Modbus, ModbusTCP and ModbusASCII go
 * through ModFun register or coil calls, with addresses optionally remapped by
 * ModbusTool.GetModbusCmd. On DCON, slot-mounted or offline modules keep a copy of many settings
 * in the OffLineIO store. Setters write it with SetCmd, and getters read it back with GetCmd when
 * offline and rewrite it with UpdateCmd after a live read. Each method returns a short ErrorCode
 * value and records the command, reply and response time in the caller's CmdDebug.
 */
using System;
using System.Timers;
using DIOTYPE = System.Int16;

namespace LANNOTRA
{
    public static partial class DIOProtocol
    {
        /// <summary>
        /// Writes the PIR on-delay value. On DCON the value follows the LC7C0 code as at least two
        /// hex digits, so netAddress 0x01 and delayTime 10 give "$01LC7C00A". On Modbus the value
        /// goes out as a single register write. Returns NoError, TimeOut when the offline store
        /// reports no entry, ResultStrCheckError when the reply does not start with '!', or
        /// CmdError for a protocol that no case handles.
        /// </summary>
        public static short SetPIR_ONDelayTime(CIO io, ref CmdDebug p, short delayTime)
        {
            short loop = 0, dataLength = 0;
            short stat = (short)ErrorCode.NoError;

            p.cmdType = (int)CmdType.SET;
            p.cmdName = "PIR_ON_DELAY_TIME";

            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    string cmd = string.Empty, rec = string.Empty;
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                        cmd = string.Format("${0:X2}LC7C0{1:X2}", io.netAddress, delayTime);
                    p.cmd = cmd;

                    // Slot-mounted or offline modules keep a copy of the setting in the OffLineIO
                    // store so a later offline read can answer without the device; remote8K
                    // modules skip the store entirely.
                    if (io.slotLocate >= 0 || io.isOffline)
                    {
                        if (io.module.remote8K == false)
                        {
                            int codeIndex = -1;
                            string subCmd = cmd.Substring(3);///無傳輸位址及換行字元(除去$XXChksumCR)
                            // Converting the first command character to a byte and formatting it
                            // as two hex digits turns '$' into "24". GetPIR_ONDelayTime rebuilds
                            // entries with this same prefix-plus-subcommand shape, so both paths
                            // agree on the offsets.
                            string dataFormat = string.Format("{0:X2}", Convert.ToByte(cmd[0]));
                            // This key must equal the subCmd string GetPIR_ONDelayTime passes to
                            // OffLineIO.GetCmd and UpdateCmd, or offline reads will not find the
                            // entry.
                            string dataName = "SET_PIR_ON_DELAY";
                            rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref codeIndex, dataFormat, dataName, subCmd);

                            // A negative codeIndex after SetCmd is reported as TimeOut. This only
                            // decides the result for an offline module, because the live exchange
                            // below replaces stat whenever the module is online.
                            if (codeIndex < 0) stat = (short)ErrorCode.TimeOut;
                            else stat = (short)ErrorCode.NoError;
                        }
                    }

                    if (!io.isOffline)
                    {
                        // For an online module, the device exchange overwrites both rec and stat,
                        // so the outcome of the store write above does not reach the returned
                        // status.
                        stat = IOAPI.doDCONCmd(io, p, ref loop, cmd, ref rec, ref dataLength);
                    }

                    // The command counts as accepted only if the reply begins with '!'. dataLength
                    // from the exchange is what gets recorded as the response time.
                    if (stat == (short)ErrorCode.NoError)
                    {
                        p.responseTime = dataLength;
                        p.rec = rec;
                        if (rec[0] != '!') { stat = (short)ErrorCode.ResultStrCheckError; }
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    // The default register address can be replaced by GetModbusCmd from the
                    // module's own Modbus map. When the lookup returns false, the miss is logged
                    // under the module ID and the default address is put back before writing.
                    ushort cmdAddr = (ushort)CModuleHomePos.PIR_PARA;
                    ushort modType = 6;
                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref modType, ref cmdAddr))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        cmdAddr = (int)CModuleHomePos.PIR_PARA;
                    }
                    // The value is written unchanged as one integer register; the result of
                    // modWriteInt is returned as it stands.
                    stat = ModFun.modWriteInt(io, ref p, cmdAddr, delayTime);
                    break;
                default:
                    stat = (short)ErrorCode.CmdError;
                    break;
            }

            return stat;
        }

        /// <summary>
        /// Reads the PIR on-delay value into delayTime and leaves it untouched on any failure. On
        /// DCON the query is "$AALC8C0", and the value is the two hex digits at index 3 of the
        /// reply, so "!010A" gives 10. Offline modules answer from the OffLineIO entry that
        /// SetPIR_ONDelayTime stored or that an earlier online read refreshed.
        /// </summary>
        public static short GetPIR_ONDelayTime(CIO io, ref CmdDebug p, ref short delayTime)
        {
            short loop = 0, dataLength = 0;
            short stat = (short)ErrorCode.NoError;

            p.cmdType = (int)CmdType.GET;
            p.cmdName = "PIR_ON_DELAY_TIME";

            string cmd, rec;
            int codeIndex;
            string subCmd, rxDataFormat, dataName, sFromLoc;
            string subStr, same;

            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    cmd = string.Empty;
                    rec = string.Empty;
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                        cmd = string.Format("${0:X2}LC8C0", io.netAddress);
                    p.cmd = cmd;

                    // For slot-mounted or offline modules a reply is first rebuilt from the stored
                    // entry; for online modules the real exchange below replaces it.
                    if (io.slotLocate >= 0 || io.isOffline)
                    {
                        if (io.module.remote8K == false)
                        {
                            codeIndex = -1;
                            subCmd = "SET_PIR_ON_DELAY";
                            rxDataFormat = OffLineIO.GetCmd(io.slotLocate, subCmd, ref codeIndex);

                            // A missing entry or negative codeIndex is reported as TimeOut, the
                            // same status an unanswered device would produce.
                            if (rxDataFormat == string.Empty || codeIndex < 0) stat = (short)ErrorCode.TimeOut;
                            else
                            {
                                // The first character of the rebuilt reply comes from the two hex
                                // digits three places from the end of the entry, and the value
                                // from index 7. For the entry "24LC7C00A21F", "21" becomes '!' and
                                // "0A" is the value, so with netAddress 1 rec becomes "!010A". The
                                // parsing below then treats it exactly like a device reply.
                                dataName = Convert.ToChar(Convert.ToByte(rxDataFormat.Substring(rxDataFormat.Length - 3, 2), 16)).ToString();
                                sFromLoc = rxDataFormat.Substring(7, 2);
                                rec = string.Format("{0}{1:X2}{2}", dataName, io.netAddress, sFromLoc);
                                stat = (short)ErrorCode.NoError;
                            }
                        }
                    }

                    // Online modules always query the device, which discards any reply rebuilt
                    // from the store.
                    if (!io.isOffline)
                    {
                        stat = IOAPI.doDCONCmd(io, p, ref loop, cmd, ref rec, ref dataLength);
                    }

                    // The value is parsed only when the exchange succeeded and the reply starts
                    // with '!'. A successful exchange with any other first character becomes
                    // ResultStrCheckError.
                    if (stat == (short)ErrorCode.NoError && rec[0] == '!')
                    {
                        p.responseTime = dataLength;
                        p.rec = rec;

                        // The two characters after the '!' and the two address digits are parsed
                        // as hex, so the result ranges from 0 to 255.
                        delayTime = Convert.ToInt16(rec.Substring(3, 2), 16);

                        if (io.slotLocate >= 0 && io.module.remote8K == false)
                        {
                            codeIndex = -1;
                            subCmd = "SET_PIR_ON_DELAY";
                            rxDataFormat = OffLineIO.GetCmd(io.slotLocate, subCmd, ref codeIndex);
                            subStr = rec.Substring(3);
                            rxDataFormat = "24LC7C0" + subStr + "21F";

                            same = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref codeIndex, subCmd, rxDataFormat);
                        }
                    }
                    else if (stat == (short)ErrorCode.NoError) { stat = (short)ErrorCode.ResultStrCheckError; }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    // The function code defaults to the analog-output register read, and the
                    // address to the PIR parameter register. GetModbusCmd may replace both; on a
                    // miss the miss is logged and both defaults are reinstated.
                    ushort funcode = (ushort)ModFun.readAORegisters;
                    ushort cmdAddr = (ushort)CModuleHomePos.PIR_PARA;
                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref funcode, ref cmdAddr))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        funcode = (int)ModFun.readAORegisters;
                        cmdAddr = (int)CModuleHomePos.PIR_PARA;
                    }

                    ushort hex_delayTime = new ushort();
                    stat = ModFun.modReadInt(io, ref p, funcode, cmdAddr, ref hex_delayTime);
                    if (stat == (short)ErrorCode.NoError)
                    {
                        // The register is read as unsigned and cast to Int16, so a register value
                        // above 32767 comes back negative.
                        delayTime = (Int16)hex_delayTime;
                    }
                    break;
                default:
                    stat = (short)ErrorCode.CmdError;
                    break;
            }

            return stat;
        }
        /// <summary>
        /// Writes the PIR buzzer mode. DCON uses the same online and offline flow as
        /// SetPIR_ONDelayTime with the LC9C0 code, so mode 1 at netAddress 0x01 gives "$01LC9C001".
        /// Modbus instead writes the low byte of mode as coil data at a fixed address.
        /// </summary>
        public static short SetPIR_BuzzerMode(CIO io, ref CmdDebug p, short mode)
        {
            short loop = 0, dataLength = 0;
            short stat = (short)ErrorCode.NoError;

            p.cmdType = (int)CmdType.SET;
            p.cmdName = "PIR_BUZZER_MODE";

            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    string cmd = string.Empty, rec = string.Empty;
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                        cmd = string.Format("${0:X2}LC9C0{1:X2}", io.netAddress, mode);
                    p.cmd = cmd;

                    if (io.slotLocate >= 0 || io.isOffline)
                    {
                        if (io.module.remote8K == false)
                        {
                            int codeIndex = -1;
                            string subCmd = cmd.Substring(3);///無傳輸位址及換行字元(除去$XXChksumCR)
                            string dataFormat = string.Format("{0:X2}", Convert.ToByte(cmd[0]));
                            // This key must match the subCmd string GetPIR_BuzzerMode uses for
                            // lookup and update, or offline reads of the buzzer mode find nothing.
                            string dataName = "SET_PIR_BUZZER_MODE";
                            rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref codeIndex, dataFormat, dataName, subCmd);

                            // A failed store write is reported as TimeOut, but only an offline
                            // module keeps that result; an online module takes its status from the
                            // device exchange.
                            if (codeIndex < 0) stat = (short)ErrorCode.TimeOut;
                            else stat = (short)ErrorCode.NoError;
                        }
                    }

                    if (!io.isOffline)
                    {
                        stat = IOAPI.doDCONCmd(io, p, ref loop, cmd, ref rec, ref dataLength);
                    }

                    if (stat == (short)ErrorCode.NoError)
                    {
                        p.responseTime = dataLength;
                        p.rec = rec;
                        // A '!' first character is the only accepted reply; anything else turns a
                        // successful exchange into ResultStrCheckError.
                        if (rec[0] != '!') { stat = (short)ErrorCode.ResultStrCheckError; }
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    // The coil address is fixed with no GetModbusCmd lookup, and only the low
                    // eight bits of mode go into the one-byte coil buffer, so mode 0x0103 is sent
                    // as 0x03.
                    ushort cmdAddr = 276;
                    byte[] coilON = new byte[1]; coilON[0] = (byte)(mode & 0x00ff);
                    stat = ModFun.modWriteCoils(io, ref p, cmdAddr, 2, 1, coilON);
                    break;
                default:
                    stat = (short)ErrorCode.CmdError;
                    break;
            }

            return stat;
        }

        /// <summary>
        /// Reads the PIR buzzer mode into mode, which is left unchanged on failure. The DCON query
        /// is "$AALCAC0", and the value is the two hex digits at index 3 of the reply. Offline
        /// modules answer from the "SET_PIR_BUZZER_MODE" store entry.
        /// </summary>
        public static short GetPIR_BuzzerMode(CIO io, ref CmdDebug p, ref short mode)
        {
            short loop = 0, dataLength = 0;
            short stat = (short)ErrorCode.NoError;

            p.cmdType = (int)CmdType.GET;
            p.cmdName = "PIR_BUZZER_MODE";

            string cmd, rec;
            int codeIndex;
            string subCmd, rxDataFormat, dataName, sFromLoc;
            string subStr, same;

            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    cmd = string.Empty;
                    rec = string.Empty;
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                        cmd = string.Format("${0:X2}LCAC0", io.netAddress);
                    p.cmd = cmd;

                    if (io.slotLocate >= 0 || io.isOffline)
                    {
                        if (io.module.remote8K == false)
                        {
                            codeIndex = -1;
                            subCmd = "SET_PIR_BUZZER_MODE";
                            // The lookup uses the setter's key, so an offline read returns
                            // whatever SetPIR_BuzzerMode or the last online read stored.
                            rxDataFormat = OffLineIO.GetCmd(io.slotLocate, subCmd, ref codeIndex);

                            if (rxDataFormat == string.Empty || codeIndex < 0) stat = (short)ErrorCode.TimeOut;
                            else
                            {
                                // Same reconstruction as the on-delay getter: '!' from the two hex
                                // digits three from the end, and the value from index 7, giving
                                // for example "!0101" for mode 1 at address 1.
                                dataName = Convert.ToChar(Convert.ToByte(rxDataFormat.Substring(rxDataFormat.Length - 3, 2), 16)).ToString();
                                sFromLoc = rxDataFormat.Substring(7, 2);
                                rec = string.Format("{0}{1:X2}{2}", dataName, io.netAddress, sFromLoc);
                                stat = (short)ErrorCode.NoError;
                            }
                        }
                    }

                    if (!io.isOffline)
                    {
                        stat = IOAPI.doDCONCmd(io, p, ref loop, cmd, ref rec, ref dataLength);
                    }

                    // A successful exchange whose reply does not start with '!' ends as
                    // ResultStrCheckError, and mode is not written in that case.
                    if (stat == (short)ErrorCode.NoError && rec[0] == '!')
                    {
                        p.responseTime = dataLength;
                        p.rec = rec;

                        mode = Convert.ToInt16(rec.Substring(3, 2), 16);

                        if (io.slotLocate >= 0 && io.module.remote8K == false)
                        {
                            codeIndex = -1;
                            subCmd = "SET_PIR_BUZZER_MODE";
                            rxDataFormat = OffLineIO.GetCmd(io.slotLocate, subCmd, ref codeIndex);
                            subStr = rec.Substring(3);
                            // The rebuilt entry carries the LC9C0 set code and the fresh value, so
                            // it decodes through the same offsets as an entry stored by
                            // SetPIR_BuzzerMode.
                            rxDataFormat = "24LC9C0" + subStr + "21F";

                            same = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref codeIndex, subCmd, rxDataFormat);
                        }
                    }
                    else if (stat == (short)ErrorCode.NoError) { stat = (short)ErrorCode.ResultStrCheckError; }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    // The getter reads coils from the same fixed address 276 the setter writes,
                    // and takes the first returned byte whole as mode.
                    ushort funcode = (ushort)ModFun.readDOCoils;
                    ushort cmdAddr = 276;
                    byte[] coilON = new byte[4]; 
                    stat = ModFun.modReadCoils(io, ref p, funcode, cmdAddr, 2, 1, coilON);
                    if (stat == (short)ErrorCode.NoError)
                    {
                        mode = (Int16)coilON[0];
                    }
                    break;
                default:
                    stat = (short)ErrorCode.CmdError;
                    break;
            }

            return stat;
        }
        /// <summary>
        /// Writes the PIR sensitivity. DCON sends the LCBC0 code followed by value in hex, so value
        /// 5 at netAddress 0x01 gives "$01LCBC005", and keeps a store copy for slot-mounted or
        /// offline modules. Modbus writes value to the sensitivity register through modWriteInt.
        /// </summary>
        public static short Set_PIR_Sensitivity(CIO io, ref CmdDebug p, short value)
        {
            short loop = 0, dataLength = 0;
            short stat = (short)ErrorCode.NoError;

            p.cmdType = (int)CmdType.SET;
            p.cmdName = "PIR_SENSITIVITY";

            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    string cmd = string.Empty, rec = string.Empty;
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                        cmd = string.Format("${0:X2}LCBC0{1:X2}", io.netAddress, value);
                    p.cmd = cmd;

                    if (io.slotLocate >= 0 || io.isOffline)
                    {
                        if (io.module.remote8K == false)
                        {
                            int codeIndex = -1;
                            string subCmd = cmd.Substring(3);///無傳輸位址及換行字元(除去$XXChksumCR)
                            string dataFormat = string.Format("{0:X2}", Convert.ToByte(cmd[0]));
                            // This key must equal the subCmd string Get_PIR_Sensitivity looks up
                            // and updates.
                            string dataName = "SET_PIR_SENSITIVITY";
                            rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref codeIndex, dataFormat, dataName, subCmd);

                            if (codeIndex < 0) stat = (short)ErrorCode.TimeOut;
                            else stat = (short)ErrorCode.NoError;
                        }
                    }

                    // For an online module the device result replaces the status from the store
                    // write, so only an offline call reports a store failure.
                    if (!io.isOffline)
                    {
                        stat = IOAPI.doDCONCmd(io, p, ref loop, cmd, ref rec, ref dataLength);
                    }

                    if (stat == (short)ErrorCode.NoError)
                    {
                        p.responseTime = dataLength;
                        p.rec = rec;
                        if (rec[0] != '!') { stat = (short)ErrorCode.ResultStrCheckError; }
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    // The default address is the sensitivity register; GetModbusCmd may replace
                    // it, and on a failed lookup the default is restored after logging.
                    ushort cmdAddr = (ushort)CModuleHomePos.PIR_SENSITIV;
                    ushort modType = 0;
                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref modType, ref cmdAddr))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        cmdAddr = (int)CModuleHomePos.PIR_SENSITIV;
                    }
                    stat = ModFun.modWriteInt(io, ref p, cmdAddr, value);
                    break;
                default:
                    stat = (short)ErrorCode.CmdError;
                    break;
            }

            return stat;
        }

        /// <summary>
        /// Reads the PIR sensitivity into value, which stays unchanged on failure. The DCON query
        /// is "$AALCCC0", and a reply such as "!0105" gives 5. Offline modules answer from the
        /// "SET_PIR_SENSITIVITY" entry, and live reads refresh that entry.
        /// </summary>
        public static short Get_PIR_Sensitivity(CIO io, ref CmdDebug p, ref short value)
        {
            short loop = 0, dataLength = 0;
            short stat = (short)ErrorCode.NoError;

            p.cmdType = (int)CmdType.GET;
            p.cmdName = "PIR_SENSITIVITY";

            string cmd, rec;
            int codeIndex;
            string subCmd, rxDataFormat, dataName, sFromLoc;
            string subStr, same;

            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    cmd = string.Empty;
                    rec = string.Empty;
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                        cmd = string.Format("${0:X2}LCCC0", io.netAddress);
                    p.cmd = cmd;

                    if (io.slotLocate >= 0 || io.isOffline)
                    {
                        if (io.module.remote8K == false)
                        {
                            codeIndex = -1;
                            subCmd = "SET_PIR_SENSITIVITY";
                            rxDataFormat = OffLineIO.GetCmd(io.slotLocate, subCmd, ref codeIndex);

                            if (rxDataFormat == string.Empty || codeIndex < 0) stat = (short)ErrorCode.TimeOut;
                            else
                            {
                                dataName = Convert.ToChar(Convert.ToByte(rxDataFormat.Substring(rxDataFormat.Length - 3, 2), 16)).ToString();
                                sFromLoc = rxDataFormat.Substring(7, 2);
                                rec = string.Format("{0}{1:X2}{2}", dataName, io.netAddress, sFromLoc);
                                stat = (short)ErrorCode.NoError;
                            }
                        }
                    }

                    if (!io.isOffline)
                    {
                        stat = IOAPI.doDCONCmd(io, p, ref loop, cmd, ref rec, ref dataLength);
                    }

                    if (stat == (short)ErrorCode.NoError && rec[0] == '!')
                    {
                        p.responseTime = dataLength;
                        p.rec = rec;

                        // The two hex digits after "!AA" become the sensitivity, so the range is 0
                        // to 255.
                        value = Convert.ToInt16(rec.Substring(3, 2), 16);

                        if (io.slotLocate >= 0 && io.module.remote8K == false)
                        {
                            codeIndex = -1;
                            subCmd = "SET_PIR_SENSITIVITY";
                            rxDataFormat = OffLineIO.GetCmd(io.slotLocate, subCmd, ref codeIndex);
                            subStr = rec.Substring(3);
                            // The refreshed entry uses the set code LCBC0 rather than the query
                            // code LCCC0, so that offline lookups under the setter's key decode
                            // the fresh value.
                            rxDataFormat = "24LCBC0" + subStr + "21F";

                            same = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref codeIndex, subCmd, rxDataFormat);
                        }
                    }
                    else if (stat == (short)ErrorCode.NoError) { stat = (short)ErrorCode.ResultStrCheckError; }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    // Defaults are the analog-output register read at the sensitivity address;
                    // GetModbusCmd may substitute both, and a miss restores them after logging.
                    ushort funcode = (ushort)ModFun.readAORegisters;
                    ushort cmdAddr = (ushort)CModuleHomePos.PIR_SENSITIV;
                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref funcode, ref cmdAddr))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        funcode = (int)ModFun.readAORegisters;
                        cmdAddr = (int)CModuleHomePos.PIR_SENSITIV;
                    }

                    ushort hex_sensitity = new ushort();
                    stat = ModFun.modReadInt(io, ref p, funcode, cmdAddr, ref hex_sensitity);
                    if (stat == (short)ErrorCode.NoError)
                    {
                        // The unsigned register is cast to Int16, so register values above 32767
                        // become negative.
                        value = (Int16)hex_sensitity;
                    }
                    break;
                default:
                    stat = (short)ErrorCode.CmdError;
                    break;
            }

            return stat;
        }

        /// <summary>
        /// Sends the slot command "~AAS{slot}5PC" to a module that is not normalIO; a normalIO
        /// module returns CmdError before anything is sent. With netAddress 0x01 and slot 3 the
        /// command is "~01S35PC". The result of doDCONCmd is kept in loop and returned. Any
        /// protocol other than Invalid or DCON sends nothing and returns -1. This method uses no
        /// offline store and does not set p.cmdType or p.cmdName.
        /// </summary>
        public static short DisablePowerOnValue(CIO io, ref CmdDebug p)
        {
            short loop = -1, dataLength = 0;
            short stat = 0;
            string cmd = string.Empty, rec = string.Empty;

            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    if (io.module.moduleType == (short)ModuleType.normalIO) return (short)ErrorCode.CmdError;
                    // The X1 format gives the slot as one hex digit for slots 0 to 15; a larger
                    // slot widens the field and shifts the rest of the command.
                    cmd = string.Format("~{0:X2}S{1:X1}5PC", io.netAddress, io.slotLocate);
                    p.cmd = cmd;
                    loop = IOAPI.doDCONCmd(io, p, ref dataLength, cmd, ref rec, ref stat);

                    if (loop == (int)ErrorCode.NoError)
                    {
                        // A successful exchange becomes ResultStrCheckError unless the reply
                        // starts with '!'.
                        if (rec[0] == '!') loop = (short)ErrorCode.NoError;
                        else loop = (short)ErrorCode.ResultStrCheckError;
                    }
                    break;
            }

            return loop;
        }

        /// <summary>
        /// Queries the power-on status of a slot with "~AAS{slot}4PS". normalIO modules are
        /// rejected with CmdError, and protocols other than Invalid or DCON return -1 with nothing
        /// sent. On a '!' reply, S is the single character at index 3 read as a decimal number, so
        /// "!011" gives 1.
        /// </summary>
        public static short GetPowerONStatus(CIO io, ref CmdDebug p, ref short S)
        {
            short loop = -1, dataLength = 0;
            short stat = 0;
            string cmd = string.Empty, rec = string.Empty;

            p.cmdType = (int)CmdType.GET;
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    if (io.module.moduleType == (short)ModuleType.normalIO) return (short)ErrorCode.CmdError;
                    cmd = string.Format("~{0:X2}S{1:X1}4PS", io.netAddress, io.slotLocate);
                    p.cmd = cmd;
                    loop = IOAPI.doDCONCmd(io, p, ref dataLength, cmd, ref rec, ref stat);

                    if (loop == (int)ErrorCode.NoError)
                    {
                        if (rec[0] == '!')
                        {
                            // Convert.ToInt16 on a string parses decimal, so a non-digit character
                            // here throws FormatException instead of returning an error code.
                            S = Convert.ToInt16(rec.Substring(3, 1));
                            loop = (short)ErrorCode.NoError;
                        }
                        else loop = (short)ErrorCode.ResultStrCheckError;
                    }
                    break;
            }

            return loop;
        }

        /// <summary>
        /// Writes a 16-bit UIO configuration to a slot with "#AAS{slot}U" followed by four hex
        /// digits. For example, netAddress 0x01, slot 3 and UConfig 0x00FF give "#01S3U00FF". This
        /// method does not check io.useProtocol and always uses the DCON exchange. normalIO modules
        /// are rejected with CmdError.
        /// </summary>
        public static short SetUIOConfig(CIO io, ref CmdDebug p, UInt16 UConfig)
        {
            short loop = -1, dataLength = 0;
            short stat = (short)ErrorCode.NoError;
            string cmd = string.Empty, rec = string.Empty;
            p.cmdType = (int)CmdType.SET;

            if (io.module.moduleType == (short)ModuleType.normalIO) return (short)ErrorCode.CmdError;
            cmd = string.Format("#{0:X2}S{1:X1}U{2:X4}", io.netAddress, io.slotLocate, UConfig);
            p.cmd = cmd;
            loop = IOAPI.doDCONCmd(io, p, ref dataLength, cmd, ref rec, ref stat);

            if (loop == (int)ErrorCode.NoError)
            {
                // This command's success reply starts with '>' rather than the '!' the other
                // setters expect; any other first character gives ResultStrCheckError.
                if (rec[0] == '>') loop = (short)ErrorCode.NoError;
                else loop = (short)ErrorCode.ResultStrCheckError;
            }

            return loop;
        }

        /// <summary>
        /// Reads a slot's 16-bit UIO configuration with "$AAS{slot}U2". Everything after the first
        /// three reply characters is parsed as hex into UConfig, then expanded into UBitArr by
        /// Utility.toBinary with a width of 16. A reply of "!0100FF" gives UConfig 255. normalIO
        /// modules return CmdError before any command is sent.
        /// </summary>
        public static short GetUIOConfig(CIO io, ref CmdDebug p, ref UInt16 UConfig, byte[] UBitArr)
        {
            short loop = -1, dataLength = 0;
            short stat = (short)ErrorCode.NoError;
            short buf = 0;
            string cmd = string.Empty, rec = string.Empty;
            p.cmdType = (int)CmdType.GET;

            buf = toByte(io.module.doCh);

            if (io.module.moduleType == (short)ModuleType.normalIO) return (short)ErrorCode.CmdError;
            cmd = string.Format("${0:X2}S{1:X1}U2", io.netAddress, io.slotLocate);
            p.cmd = cmd;
            loop = IOAPI.doDCONCmd(io, p, ref dataLength, cmd, ref rec, ref stat);

            if (loop == (int)ErrorCode.NoError)
            {
                // Convert.ToUInt16 throws if the text after index 3 is not valid hex or exceeds
                // 0xFFFF.
                UConfig = Convert.ToUInt16(rec.Substring(3), 16);
                Utility.toBinary(UConfig, 16, UBitArr);
                loop = (short)ErrorCode.NoError;
            }

            return loop;
        }

        public static short GetDIChShortCircuitAlarmConig(CIO io, ref CmdDebug p, ref UInt32 val, byte[] bitArr)
        {
            short b = (short)ErrorCode.NoError;
            short s = 0, stat = (short)ErrorCode.NoError;

            p.cmdType = (int)CmdType.GET;
            p.cmdName = "DI_SHORT_CIRCUIT_ALARM_CONFIG";

            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    string cmd = string.Empty, rec = string.Empty;
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                        cmd = string.Format("@{0:X2}AS", io.netAddress);
                    p.cmd = cmd;

                    stat = IOAPI.doDCONCmd(io, p, ref b, cmd, ref rec, ref s);

                    if (stat == (short)ErrorCode.NoError && rec[0] == '!')
                    {
                        p.responseTime = s;
                        p.rec = rec;
                        // Only two hex digits are parsed, so val holds at most 8 channel bits,
                        // whatever diCh says.
                        val = Convert.ToUInt32(rec.Substring(3, 2), 16);
                        Utility.toBinary(val, io.module.diCh, bitArr);
                    }
                    else if (stat == (short)ErrorCode.NoError) { stat = (short)ErrorCode.ResultStrCheckError; }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:

                    // Function code 2 is the Modbus discrete-input read. The call requests diCh
                    // points into a one-byte buffer, and that one byte becomes val.
                    ushort funcode = 2;
                    ushort cmdAddr = (ushort)CModuleHomePos.PIRDI_SHORT_CIRCUIT_ALARM;
                    byte[] coilON = new byte[1]; 
                    // Unlike the other getters, a failed lookup here only logs; no defaults are
                    // reinstated before the read.
                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref funcode, ref cmdAddr))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                    }
                    stat = ModFun.modReadCoils(io, ref p, funcode, cmdAddr, io.module.diCh, 1, coilON);
                    if (stat == (short)ErrorCode.NoError)
                    {
                        val = coilON[0];
                        Utility.toBinary(val, io.module.diCh, bitArr);
                        stat = (short)ErrorCode.NoError;
                    }
                    break;
                default:
                    stat = (short)ErrorCode.CmdError;
                    break;
            }

            return stat;
        }
        public static short SetDIChShortCircuitAlarmConig(CIO io, ref CmdDebug p, short status)
        {
            short b = (short)ErrorCode.NoError;
            short s = 0, stat = (short)ErrorCode.NoError;

            p.cmdType = (int)CmdType.SET;
            p.cmdName = "DI_SHORT_CIRCUIT_ALARM_CONFIG";

            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    string cmd = string.Empty, rec = string.Empty;
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                        cmd = string.Format("@{0:X2}AS{1:X2}", io.netAddress, status);
                    p.cmd = cmd;

                    if (io.slotLocate >= 0 || io.isOffline)
                    {
                        if (io.module.remote8K == false)
                        {
                            int codeIndex = -1;
                            string subCmd = cmd.Substring(3);///無傳輸位址及換行字元
                            // The '@' command prefix becomes "40" here, so the stored entry is
                            // "40" followed by the subcommand such as "AS05".
                            string dataFormat = string.Format("{0:X2}", Convert.ToByte(cmd[0]));
                            string dataName = "DI_CHSHORTALARM";
                            rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref codeIndex, dataFormat, dataName, subCmd);

                            if (codeIndex < 0) stat = (short)ErrorCode.TimeOut;
                            else stat = (short)ErrorCode.NoError;
                        }
                    }

                    if (!io.isOffline)
                    {
                        stat = IOAPI.doDCONCmd(io, p, ref b, cmd, ref rec, ref s);
                    }

                    // With no lookup of the stored entry, an offline call returns the SetCmd
                    // result and the reply SetCmd produced.
                    if (stat == (short)ErrorCode.NoError)
                    {
                        p.responseTime = s;
                        p.rec = rec;
                        if (rec[0] != '!') { stat = (short)ErrorCode.ResultStrCheckError; }
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    ushort cmdAddr = (ushort)CModuleHomePos.PIRDI_SHORT_CIRCUIT_ALARM;
                    byte[] coilON = new byte[1];
                    // Only the low eight bits of status are written, so this method can set at
                    // most eight channels.
                    coilON[0] = (byte)(status & 0x00ff);
                    ushort modType = 0;
                    // GetModbusCmd may remap the address; on failure the default short-circuit
                    // alarm address is restored after the miss is logged.
                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref modType, ref cmdAddr))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        cmdAddr = (int)CModuleHomePos.PIRDI_SHORT_CIRCUIT_ALARM;
                    }
                    stat = ModFun.modWriteCoils(io, ref p, cmdAddr, 3, 1, coilON);
                    break;
                default:
                    stat = (short)ErrorCode.CmdError;
                    break;
            }

            return stat;
        }

        public static short GetDIChAlarmConig(CIO io, ref CmdDebug p, ref UInt32 val, byte[] bitArr)
        {
            short b = 0;
            short s = 0, stat = 0;

            p.cmdType = (int)CmdType.GET;
            p.cmdName = "DI_CHANNELS_ALARM_CONFIG";

            string cmd, rec;
            int codeIndex;
            string subCmd, rxDataFormat, dataName, sFromLoc;
            string subStr, same;
            byte[] coilON;
            ushort funcode;
            ushort cmdAddr;

            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    cmd = string.Empty;
                    rec = string.Empty;
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                        cmd = string.Format("@{0:X2}AD", io.netAddress);
                    p.cmd = cmd;

                    if (io.slotLocate >= 0 || io.isOffline)
                    {
                        if (io.module.remote8K == false)
                        {
                            codeIndex = -1;
                            subCmd = "DI_CHALARM";
                            rxDataFormat = OffLineIO.GetCmd(io.slotLocate, subCmd, ref codeIndex);

                            if (rxDataFormat == string.Empty || codeIndex < 0) stat = (short)ErrorCode.TimeOut;
                            else
                            {
                                // For the entry "40AD0321F" (length 9), the two digits at index 6
                                // ("21") give '!' and index 4 gives "03". With netAddress 1 the
                                // rebuilt reply is "!0103", and val becomes 3.
                                dataName = Convert.ToChar(Convert.ToByte(rxDataFormat.Substring(rxDataFormat.Length - 3, 2), 16)).ToString();
                                // The value sits at index 4 because this entry has a
                                // four-character prefix ("40AD"), unlike the seven-character
                                // prefix of the PIR entries.
                                sFromLoc = rxDataFormat.Substring(4, 2);
                                rec = string.Format("{0}{1:X2}{2}", dataName, io.netAddress, sFromLoc);
                                stat = (short)ErrorCode.NoError;
                            }
                        }
                    }

                    if (!io.isOffline)
                    {
                        stat = IOAPI.doDCONCmd(io, p, ref b, cmd, ref rec, ref s);
                    }

                    if (stat == (short)ErrorCode.NoError && rec[0] == '!')
                    {
                        p.responseTime = s;
                        p.rec = rec;
                        val = Convert.ToUInt32(rec.Substring(3, 2), 16);
                        // Each of the first diCh bits of val lands in bitArr; only the two hex
                        // digits after the address are used.
                        Utility.toBinary(val, io.module.diCh, bitArr);

                        if (io.slotLocate >= 0 && io.module.remote8K == false)
                        {
                            codeIndex = -1;
                            subCmd = "DI_CHALARM";
                            rxDataFormat = OffLineIO.GetCmd(io.slotLocate, subCmd, ref codeIndex);
                            subStr = rec.Substring(3);
                            // The rewritten entry has the same "40AD" + value + "21F" shape that
                            // SetCmd stores for "@AAAD.." commands, so the offset-4 decode above
                            // keeps working.
                            rxDataFormat = "40AD" + subStr + "21F";

                            same = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref codeIndex, subCmd, rxDataFormat);
                        }

                        stat = 0;
                    }
                    else if (stat == (short)ErrorCode.NoError) { stat = (short)ErrorCode.ResultStrCheckError; }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:

                    funcode = 2;
                    cmdAddr = (ushort)CModuleHomePos.PIRDI_ALARM;
                    coilON = new byte[1];
                    // A failed GetModbusCmd lookup restores function code 2 and the default DI
                    // alarm address before the read.
                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref funcode, ref cmdAddr))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        funcode = 2;
                        cmdAddr = (int)CModuleHomePos.PIRDI_ALARM;
                    }
                    stat = ModFun.modReadCoils(io, ref p, funcode, cmdAddr, io.module.diCh, 1, coilON);
                    if (stat == (short)ErrorCode.NoError)
                    {
                        val = coilON[0];
                        Utility.toBinary(val, io.module.diCh, bitArr);
                        stat = (short)ErrorCode.NoError;
                    }
                    break;
                default:
                    stat = (short)ErrorCode.CmdError;
                    break;
            }

            return stat;
        }

        public static short SetDIChAlarmConig(CIO io, ref CmdDebug p, short status)
        {
            short b = 0;
            short s = 0, stat = 0;

            p.cmdType = (int)CmdType.SET;
            p.cmdName = "DI_CHANNELS_ALARM_CONFIG";

            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    string cmd = string.Empty, rec = string.Empty;
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                        cmd = string.Format("@{0:X2}AD{1:X2}", io.netAddress, status);
                    p.cmd = cmd;

                    if (io.slotLocate >= 0 || io.isOffline)
                    {
                        if (io.module.remote8K == false)
                        {
                            int codeIndex = -1;
                            string subCmd = cmd.Substring(3);///無傳輸位址及換行字元
                            string dataFormat = string.Format("{0:X2}", Convert.ToByte(cmd[0]));
                            // This key is the one GetDIChAlarmConig looks up and rewrites, so the
                            // two must stay identical.
                            string dataName = "DI_CHALARM";
                            rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref codeIndex, dataFormat, dataName, subCmd);

                            if (codeIndex < 0) stat = (short)ErrorCode.TimeOut;
                            else stat = (short)ErrorCode.NoError;
                        }
                    }

                    if (!io.isOffline)
                    {
                        stat = IOAPI.doDCONCmd(io, p, ref b, cmd, ref rec, ref s);
                    }

                    // Unlike the other setters, the reply and response time are recorded only when
                    // the reply starts with '!'.
                    if (stat == (short)ErrorCode.NoError && rec[0] == '!')
                    {
                        p.responseTime = s;
                        p.rec = rec;
                    }
                    else if (stat == (short)ErrorCode.NoError) { stat = (short)ErrorCode.ResultStrCheckError; }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:
                    ushort cmdAddr = (ushort)CModuleHomePos.PIRDI_ALARM;
                    byte[] coilON = new byte[1];
                    // Status is masked to one byte, so channel bits above the eighth are dropped.
                    coilON[0] = (byte)(status & 0x00ff);
                    ushort modType = 0;
                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref modType, ref cmdAddr))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        cmdAddr = (int)CModuleHomePos.PIRDI_ALARM;
                    }
                    stat = ModFun.modWriteCoils(io, ref p, cmdAddr, 3, 1, coilON);
                    break;
                default:
                    stat = (short)ErrorCode.CmdError;
                    break;
            }

            return stat;
        }

        public static short ReadDIAlarmStatus(CIO io, ref CmdDebug p, ref short alarmStatus, ref UInt32 shortCircuitAlarm, ref UInt32 diAlarm, byte[] shortBitArr, byte[] diBitArr)
        {
            short b = 0;
            short s = 0, stat = 0;

            p.cmdType = -1;
            p.cmdName = "DI_ALARM_STATUS";

            string cmd, rec;
            int codeIndex;
            string subCmd, rxDataFormat, dataName;
            ushort funcode;
            ushort cmdAddr;
            byte[] coilON;
            short md;
            short locate;
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    cmd = string.Empty;
                    rec = string.Empty;
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                        cmd = string.Format("@{0:X2}DI", io.netAddress);
                    p.cmd = cmd;

                    if (io.slotLocate >= 0 || io.isOffline)
                    {
                        if (io.module.remote8K == false)
                        {
                            codeIndex = -1;
                            subCmd = "SET_ALARM_STATUS";
                            rxDataFormat = OffLineIO.GetCmd(io.slotLocate, subCmd, ref codeIndex);

                            if (rxDataFormat == string.Empty || codeIndex < 0) stat = (short)ErrorCode.TimeOut;
                            else
                            {
                                dataName = Convert.ToChar(Convert.ToByte(rxDataFormat.Substring(rxDataFormat.Length - 3, 2), 16)).ToString();
                                // The entry's form selects a synthetic reply: a 'D' at index 2
                                // means disabled and gives status 0, an 'M' anywhere gives 1, and
                                // an 'L' gives 2. In every case both masks are "00". For example,
                                // "40EAM21F" becomes "!0110000".
                                if (rxDataFormat.Substring(2, 1) == "D") rec = "!0100000";
                                else if (rxDataFormat.IndexOf("M") >= 0) rec = "!0110000";
                                else if (rxDataFormat.IndexOf("L") >= 0) rec = "!0120000";
                                stat = (short)ErrorCode.NoError;
                            }
                        }
                    }

                    if (!io.isOffline)
                    {
                        stat = IOAPI.doDCONCmd(io, p, ref b, cmd, ref rec, ref s);
                    }

                    // The parse below runs only after a successful exchange whose reply starts
                    // with '!'; any other reply becomes ResultStrCheckError and leaves the outputs
                    // unchanged.
                    if (stat == (short)ErrorCode.NoError && rec[0] == '!')
                    {
                        p.responseTime = s;
                        p.rec = rec;

                        // A reply of "!0110305" gives alarmStatus 1 from index 3, short-circuit
                        // mask 0x03 from indices 4–5 and DI alarm mask 0x05 from indices 6–7.
                        alarmStatus = Convert.ToInt16(rec.Substring(3, 1));
                        shortCircuitAlarm = Convert.ToUInt32(rec.Substring(4, 2), 16);
                        diAlarm = Convert.ToUInt32(rec.Substring(6, 2), 16);

                        Utility.toBinary(shortCircuitAlarm, io.module.diCh, shortBitArr);
                        Utility.toBinary(diAlarm, io.module.diCh, diBitArr);

                        if (io.slotLocate >= 0 || io.isOffline)
                        {
                            if (io.module.remote8K == false)
                            {
                                codeIndex = -1;
                                subCmd = string.Empty;
                                subCmd = "SET_ALARM_STATUS";
                                rxDataFormat = OffLineIO.GetCmd(io.slotLocate, subCmd, ref codeIndex);
                                if (alarmStatus == 0) rxDataFormat = "40DA21F";
                                else if (alarmStatus == 1) rxDataFormat = "40EAM21F";
                                else rxDataFormat = "40EAL21F";

                                dataName = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref codeIndex, subCmd, rxDataFormat);

                                stat = 0;
                            }
                        }

                        stat = 0;
                    }
                    else if (stat == (short)ErrorCode.NoError) { stat = (short)ErrorCode.ResultStrCheckError; }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                case Protocol.ModbusASCII:

                    // The first Modbus read fetches the alarm-enable coil. If the enable bit is
                    // set, a mode coil is read next, and then the two mask reads follow
                    // regardless.
                    funcode = (ushort)ModFun.readDOCoils;
                    cmdAddr = (ushort)CModuleHomePos.PIRDI_ALARM_ENABLE_STATUS;
                    coilON = new byte[1];
                    md = 0;

                    // The caller's CmdDebug is replaced here and again before each later read, so
                    // on return p describes only the last Modbus read.
                    p = new CmdDebug("");
                    p.cmdType = -1;
                    p.cmdName = "DI_ALARM_ENABLE_STATUS";
                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref funcode, ref cmdAddr))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        funcode = (int)ModFun.readDOCoils;
                        cmdAddr = (int)CModuleHomePos.PIRDI_ALARM_ENABLE_STATUS;
                    }

                    stat = ModFun.modReadCoils(io, ref p, funcode, cmdAddr, 1, 1, coilON);
                    if (stat == (short)ErrorCode.NoError)
                    {
                        p = new CmdDebug("");
                        p.cmdType = -1;
                        p.cmdName = "DI_ALARM_MODE";
                        md = coilON[0];
                        // Enable coil 0 means alarms are off. Otherwise the mode coil is read and
                        // shifted up by one, so mode bit 0 becomes status 1 and bit 1 becomes
                        // status 2, matching the DCON encoding at index 3.
                        if (md == 0) alarmStatus = 0;
                        else
                        {
                            locate = -1;
                            // funcode and cmdAddr still hold the values from the enable-status
                            // lookup. They are reset to the mode-coil defaults only when this
                            // lookup fails.
                            if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref funcode, ref cmdAddr))
                            {
                                Document.TLog(io.module.ID, p.cmdName + " not supported");
                                funcode = (int)ModFun.readDOCoils;
                                cmdAddr = (int)CModuleHomePos.PIRDI_ALARM_MODE;
                            }

                            locate = ModFun.modReadCoils(io, ref p, funcode, cmdAddr, 1, 1, coilON);

                            alarmStatus = (short)(coilON[0] + 1);
                        }
                        stat = 0;
                    }

                    // The short-circuit mask read starts from whatever funcode and cmdAddr the
                    // previous lookup left, unless GetModbusCmd supplies new ones or fails and
                    // restores the defaults below.
                    p = new CmdDebug("");
                    p.cmdType = -1;
                    p.cmdName = "DI_SHORT_CIRCUIT_ALARM";
                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref funcode, ref cmdAddr))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        funcode = (int)ModFun.readDOCoils;
                        cmdAddr = 584;
                    }
                    // stat is overwritten by each read, so the value returned reflects only the
                    // final DI alarm read; the outputs of earlier reads are still filled in when
                    // those reads succeed.
                    stat = ModFun.modReadCoils(io, ref p, funcode, cmdAddr, 3, 1, coilON);
                    if (stat == (short)ErrorCode.NoError)
                    {
                        // Only the first returned coil byte is used, so at most eight channels of
                        // short-circuit alarm are reported.
                        shortCircuitAlarm = coilON[0];
                        Utility.toBinary(shortCircuitAlarm, io.module.diCh, shortBitArr);
                    }

                    p = new CmdDebug("");
                    p.cmdType = -1;
                    p.cmdName = "DI_ALARM";
                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref funcode, ref cmdAddr))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        cmdAddr = 576;
                        funcode = (int)ModFun.readDOCoils;
                    }
                    // This last read decides the method's return value; a failure leaves diAlarm
                    // and diBitArr unchanged.
                    stat = ModFun.modReadCoils(io, ref p, funcode, cmdAddr, 3, 1, coilON);
                    if (stat == (short)ErrorCode.NoError)
                    {
                        diAlarm = coilON[0];
                        Utility.toBinary(diAlarm, io.module.diCh, diBitArr);
                    }
                    break;
                default:
                    stat = (short)ErrorCode.CmdError;
                    break;
            }

            return stat;
        }
    }
}
