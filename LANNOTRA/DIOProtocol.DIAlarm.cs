/*
 * Sends digital-input alarm and DO PWM commands to an I/O module over either an ASCII DCON command
 * link or Modbus (ASCII, RTU or TCP), picking the path from io.useProtocol. Each method fills the
 * caller's CmdDebug record with the command type, name, text, reply and timing, and returns a
 * short ErrorCode value. DCON set and get methods also keep an offline configuration store
 * (OffLineIO) in step with the device when the module sits in a slot and is not remote8K. Modbus
 * paths look up the register or coil address with ModbusTool.GetModbusCmd and fall back to
 * built-in defaults when the module has no mapping.
 */
using System;
using System.Net.Sockets;

namespace LANNOTRA
{
    public static partial class DIOProtocol
    {
        /// <summary>
        /// Reads the DI short-circuit status into val and unpacks it into bitArr through
        /// Utility.toBinary, sized by the module's DI channel count. The command name is set before
        /// dispatch so both protocol paths and any failure log report it.
        /// </summary>
        public static short ReadDIShortCircuit(CIO io, ref CmdDebug p, ref uint val, byte[] bitArr)
        {
            Int16 timeRead = 0;
            Int16 timeWrite = 0;
            short err = 0;
            p.cmdType = (int)CmdType.READ;
            p.cmdName = IOModule.DIO_Const.DI_SHORT_CIRCUIT.ToString();
            switch (io.useProtocol)
            {
                // A protocol value of -1 is handled exactly like DCON.
                case -1:
                case Protocol.DCON:
                    {
                        String cmd = String.Empty, rec = String.Empty;                        
                        // Only modules whose moduleType is -1 get a command string here.
                        if (io.module.moduleType == -1)
                        {
                            // The address is written as two uppercase hex digits, so netAddress 1
                            // gives "$01B".
                            cmd = String.Format("${0:X2}B", io.netAddress );
                        }
                        p.cmd = cmd;

                        err = IOAPI.doDCONCmd(io, p, ref timeWrite, cmd, ref rec, ref timeRead);

                        // A transport success still counts as a failure unless the reply begins
                        // with '!'. Any transport error code is returned unchanged.
                        if (err == (short)ErrorCode.NoError && rec[0] == '!')
                        {
                            p.responseTime = timeRead;
                            p.rec = rec;
                            // Reads the single hex digit after '!' and the two address characters.
                            // For a reply "!015", rec[3] is '5', so val becomes 5 before it is
                            // passed to toBinary.
                            val = Convert.ToUInt32(rec.Substring(3, 1), 16);
                            Utility.toBinary(val, io.module.diCh, bitArr);
                        }
                        else if (err == (short)ErrorCode.NoError)
                            err = (short)ErrorCode.ResultStrCheckError;
                    }
                    break;
                case Protocol.ModbusASCII:
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                    ushort resNo = 2;
                    ushort address = 0x00E0;
                    byte[] resBit = new byte[1];
                    String name = String.Empty;

                    // GetModbusCmd may replace resNo and address from the module's mapping. On
                    // failure both are reset to the defaults after logging, in case the lookup
                    // left them altered.
                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref resNo, ref address))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        resNo = 2;
                        address = 0x00E0;                            
                    }

                    // The result lands in the one-byte resBit, so val can carry at most eight
                    // input bits.
                    err = ModFun.modReadCoils(io, ref p, resNo, address, 3, 1, resBit);
                    if (err == (short)ErrorCode.NoError)
                    {
                        val = (uint)resBit[0];
                        Utility.toBinary(val, io.module.diCh, bitArr);					
                        err = (short)ErrorCode.NoError;						
                    }
                    break;
                default:
                    err = (short)ErrorCode.CmdError;
                    break;
            }

            return err;								
        }	

        public static short ClearDIAlarmLatch(CIO io, ref CmdDebug p)
        {
            Int16 timeRead = 0;
            Int16 timeWrite = 0;
            short err = 0;
            p.cmdType = (int)CmdType.CLEAR;
            p.cmdName = IOModule.DIO_Const.DI_ALARM_LATCH.ToString();
            switch (io.useProtocol)
            {
                case -1:
                case Protocol.DCON:
                    {
                        String cmd = String.Empty, rec = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            cmd = String.Format("@{0:X2}CA", io.netAddress);
                        }
                        p.cmd = cmd;

                        // When offline nothing is sent: the call succeeds with a canned "!01"
                        // reply, and p.rec and p.responseTime are left untouched.
                        if (io.isOffline)
                        {
                            err = (short)ErrorCode.NoError;
                            rec = "!01";
                        }
                        else
                        {
                            err = IOAPI.doDCONCmd(io, p, ref timeWrite, cmd, ref rec, ref timeRead);
                            if (err == (short)ErrorCode.NoError)
                            {
                                p.responseTime = timeRead;
                                p.rec = rec;

                                // The device accepts only with a reply that begins with '!'. Any
                                // other text becomes ResultStrCheckError.
                                if (rec[0] != '!')
                                {
                                    err = (short)ErrorCode.ResultStrCheckError;
                                }
                            }
                        }
                    }
                    break;
                case Protocol.ModbusASCII:
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                    // count only fills the ref slot that GetModbusCmd needs. The coil write uses
                    // address alone, 0x0119 unless the module maps it elsewhere.
                    ushort address = 0x0119, count = 0;
                    byte[] value = new byte[1];					
                    String name = String.Empty;

                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref count, ref address))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        address = 0x0119;
                    }

                    // Writing true to the latch-clear coil performs the clear. No value is read
                    // back.
                    err = ModFun.modWriteSingleCoil(io, ref p, address, true);
                    break;
                default:
                    err = (short)ErrorCode.CmdError;
                    break;
            }			

            return err;
        }
        
        ///Return err
        public static short SetDIAlarmMode(CIO io, ref CmdDebug p,byte mode)
        {
            Int16 timeRead = 0;
            Int16 timeWrite = 0;
            short err = 0;
            p.cmdType = (int)CmdType.SET;
            switch (io.useProtocol)
            {
                case -1:
                case Protocol.DCON:
                    {
                        String cmd = String.Empty, rec = String.Empty;
                        String tlog = String.Empty;

                        if (io.module.moduleType == -1)
                        {
                            // Mode 0 gives "@AADA". 'M' gives "@AAEAM". Every other value gives
                            // "@AAEAL", so modes other than 'M' are treated as latch.
                            if (mode == 0)
                            {
                                cmd = String.Format("@{0:X2}DA", io.netAddress);
                            }
                            else
                            {
                                if (mode == 'M')
                                {
                                    cmd = String.Format("@{0:X2}EAM", io.netAddress);
                                }
                                else
                                {
                                    cmd = String.Format("@{0:X2}EAL", io.netAddress);
                                }
                            }
                            p.cmd = cmd;
                            // For slotted or offline modules the command is also recorded in the
                            // offline store. The first command character goes in as two hex digits
                            // ('@' is 0x40, so "40"), and the text after the address ("DA", "EAM"
                            // or "EAL") is the value. A negative line from SetCmd is reported as
                            // TimeOut.
                            if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                            {
                                int line = -1;
                                String value = cmd.Substring(3);
                                rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref line, String.Format("{0:X2}", Convert.ToByte(cmd[0])), IOModule.DIO_Const.SET_ALARM_STATUS.ToString(), value);
                                if(line < 0)
                                    err = (short)ErrorCode.TimeOut;
                                else
                                    err = (short)ErrorCode.NoError;
                            }

                            // When online, the device call overwrites both err and rec from the
                            // store step. The stored result only decides the outcome when the
                            // module is offline.
                            if (!io.isOffline)
                            {
                                err = IOAPI.doDCONCmd(io, p, ref timeWrite, p.cmd, ref rec, ref timeRead);
                            }

                            if (err == (short)ErrorCode.NoError)
                            {
                                p.responseTime = timeRead;
                                p.rec = rec;
                                // Offline, rec is whatever SetCmd returned, so the same '!' check
                                // applies to the stored reply.
                                if (rec[0] != '!')
                                {
                                    err = (short)ErrorCode.ResultStrCheckError;
                                }
                            }
                        }
                    }
                    break;
                case Protocol.ModbusASCII:
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                    // Defaults: 0x0105 is the alarm-enable coil, and 0x0106 (set further down) is
                    // the alarm-mode coil.
                    ushort address = 0x0105, count = 0; //alarm enable
                    byte[] coils = new byte[1];					
                    ///-------------------------------------------
                    ///  Refer to DCON address for DI alarm enable
                    /// ------------------------------------------
                    //  Set DI Alarm Enable
                    p = new CmdDebug("");
                    p.cmdType = (int)CmdType.SET;
                    p.cmdName = IOModule.DIO_Const.DI_ALARM_ENABLE_STATUS.ToString();

                    String name = String.Empty;

                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref count, ref address))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        address = 0x0105;
                    }

                    // Enable coil: false disables alarms for mode 0, and true enables them for any
                    // other mode.
                    if (mode == 0)
                        err = ModFun.modWriteSingleCoil(io, ref p, address, false);
                    else
                        err = ModFun.modWriteSingleCoil(io, ref p, address, true);

                    // The mode coil is written only after the enable write succeeds. Otherwise the
                    // enable error is returned.
                    if (err == (short)ErrorCode.NoError)
                    {
                        //  Set DI Alarm Mode
                        p = new CmdDebug("");
                        p.cmdType = (int)CmdType.SET;
                        p.cmdName = IOModule.DIO_Const.DI_ALARM_MODE.ToString();

                        // count and address carry over from the enable lookup. If this lookup
                        // fails, address falls back to 0x0106.
                        if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref count, ref address))
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");
                            address = 0x0106;
                        }

                        Int16 ret = 0;
                        // 'M' (momentary) clears the mode coil. Any other mode value sets it
                        // (latch).
                        if (mode == 'M')//Momentary 'M'
                            ret = ModFun.modWriteSingleCoil(io, ref p, address, false);
                        else//latch 'L'					
                            ret = ModFun.modWriteSingleCoil(io, ref p, address, true);
                        err = ret;
                    }
                    break;
                default:
                    err = (short)ErrorCode.CmdError;
                    break;
            }			

            return err;
        }

        /// <summary>
        /// Sets the DO PWM mode from two bytes, g1 being the high part and g0 the low part, in both
        /// protocols.
        /// </summary>
        public static short SetDOPWMMode(CIO io, ref CmdDebug p, byte g0, byte g1)
        {
            Int16 timeRead = 0; Int16 timeWrite = 0; short err = 0;
            p.cmdType = (int)CmdType.SET;
            p.cmdName = IOModule.DIO_Const.DO_PWM_MODE.ToString();
            switch (io.useProtocol)
            {
                case -1:
                case Protocol.DCON:
                    {
                        String cmd = String.Empty, rec = String.Empty;
                        String tlog = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            // g1 is written before g0, each as two hex digits. With address 2, g1
                            // 0x0A and g0 0x32 this gives "$02PM0A32".
                            cmd = String.Format("${0:X2}PM{1:X2}{2:X2}", io.netAddress, g1, g0);
                            p.cmd = cmd;

                            // The offline store gets prefix "24" ('$' is 0x24) and value "PM0A32"
                            // in that example. A negative line means TimeOut.
                            if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                            {
                                int line = -1;
                                String value = cmd.Substring(3);
                                rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref line, String.Format("{0:X2}", Convert.ToByte(cmd[0])), IOModule.DIO_Const.DO_PWM_MODE.ToString(), value);
                                if(line < 0)
                                    err = (short)ErrorCode.TimeOut;
                                else
                                    err = (short)ErrorCode.NoError;
                            }

                            // Online, the device reply replaces the store result in err and rec.
                            if (!io.isOffline)
                            {
                                err = IOAPI.doDCONCmd(io, p, ref timeWrite, p.cmd, ref rec, ref timeRead);
                            }

                            if (err == (short)ErrorCode.NoError)
                            {
                                p.responseTime = timeRead;
                                p.rec = rec;
                                if (rec[0] != '!')
                                {
                                    err = (short)ErrorCode.ResultStrCheckError;
                                }
                            }
                        }
                    }
                    break;
                case Protocol.ModbusASCII:
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                    ushort address = 0x01EC;
                    byte[] g = new byte[1];					
                    // Packs the two bytes into one 16-bit register value: g1 0x0A and g0 0x32 give
                    // 0x0A32.
                    short pwmValue = (short)((short)g1 << 8 | (short)g0);					
                    ushort count = 0;
                    String name = String.Empty;

                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref count, ref address))
                    {
                        //not supported
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        address = 0x01EC;
                    }

                    // A single integer write at 0x01EC unless the module maps the PWM mode
                    // elsewhere.
                    err = ModFun.modWriteInt(io, ref p, address, pwmValue);										
                    break;
                default:
                    err = (short)ErrorCode.CmdError;
                    break;
            }			

            return err;
        }

        /// <summary>
        /// Reads the DO PWM mode back into g1 (high byte) and g0 (low byte), the inverse of
        /// SetDOPWMMode.
        /// </summary>
        public static short GetDOPWMMode(CIO io, ref CmdDebug p, ref byte g0, ref byte g1)
        {
            Int16 timeRead = 0; Int16 timeWrite = 0; short err = 0;
            p.cmdType = (int)CmdType.GET;
            p.cmdName = IOModule.DIO_Const.DO_PWM_MODE.ToString();
            switch (io.useProtocol)
            {
                case -1:
                case Protocol.DCON:
                    {
                        String cmd = String.Empty, rec = String.Empty;
                        
                        if (io.module.moduleType == -1)
                        {
                            cmd = String.Format("${0:X2}PM", io.netAddress);
                            p.cmd = cmd;

                            // Offline or slotted, a reply is rebuilt from the stored config line.
                            // For a stored "24PM0A3221F", the two hex digits before the last
                            // character ("21") become the '!' prefix, characters 4 to 7 ("0A32")
                            // are the value, and with address 2 rec becomes "!020A32".
                            if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                            {
                                int line = -1;
                                String name = String.Empty;
                                name = String.Format(IOModule.DIO_Const.DOPWM_MODE.ToString(), new object[0]);
                                String conf = OffLineIO.GetCmd(io.slotLocate, name, ref line);
                                if (conf == String.Empty || line < 0)
                                    err = (short)ErrorCode.TimeOut;
                                else
                                {
                                    String prefix = Convert.ToChar(Convert.ToByte(conf.Substring(conf.Length - 3, 2), 16)).ToString();
                                    String value = conf.Substring(4, 4);
                                    rec = String.Format("{0}{1:X2}{2}", prefix, io.netAddress, value);
                                    err = (short)ErrorCode.NoError;
                                }
                            }

                            // Online, the real device reply replaces the rebuilt one.
                            if (!io.isOffline)
                            {
                                err = IOAPI.doDCONCmd(io, p, ref timeWrite, p.cmd, ref rec, ref timeRead);
                            }

                            if (err == (short)ErrorCode.NoError)
                            {
                                p.responseTime = timeRead;
                                p.rec = rec;
                                if (rec[0] != '!')
                                {
                                    // Returns at once on a reply that does not start with '!'. g0
                                    // and g1 are then left as the caller passed them.
                                    return (short)ErrorCode.ResultStrCheckError;
                                }
                                else
                                {	//$AAPM
                                    //!AAPMHZDC                
                                    g1 = Convert.ToByte(rec.Substring(3, 2), 16);
                                    // Bytes follow the '!' and the two address characters:
                                    // "!020A32" yields g1 0x0A and g0 0x32.
                                    g0 = Convert.ToByte(rec.Substring(5, 2), 16);

                                    // Slotted modules get their stored line rewritten with the
                                    // values just read, as "24PM" + hex digits + "21F", which is
                                    // the same layout the offline rebuild above parses. GetCmd is
                                    // called only to find the line number, and its text is
                                    // discarded.
                                    if (io.slotLocate >= 0 && !io.module.remote8K)
                                    {
                                        int line = -1;
                                        string name = String.Empty;
                                        name = String.Format(IOModule.DIO_Const.DOPWM_MODE.ToString(), new object[0]);
                                        string conf = OffLineIO.GetCmd(io.slotLocate, name, ref line);
                                        string value = rec.Substring(3);							
                                        conf = "24PM"+value+"21F";
                                        String rets = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref line, name, conf);
                                    }
                                    err = (short)ErrorCode.NoError;
                                }
                            }
                        }
                    }
                    break;
                case Protocol.ModbusASCII:
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                    // resNum 4 is the read type passed to modReadInt unless the module mapping
                    // supplies another.
                    ushort resNum=4;
                    ushort address=0x01EC;
                    ushort resWord;
                    // Named modbusName because a local called name is declared in a block nested
                    // inside this switch, and C# forbids reusing it in the enclosing switch block.
                    String modbusName = String.Empty;
                    ///--------------------------
                    /// Refer to DCON default value
                    /// -------------------------
                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref resNum, ref address))
                    {
                        //not supported
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        resNum = 4;
                        address = 0x01EC;
                    }

                    resWord = 0;
                    err = ModFun.modReadInt(io, ref p, resNum, address, ref resWord);
                    if (err == (short)ErrorCode.NoError)
                    {
                        // Splits the register the same way SetDOPWMMode packs it: 0x0A32 gives g1
                        // 0x0A and g0 0x32. On error g0 and g1 keep their old values.
                        g1 = (byte)(resWord >> 8);
                        g0 = (byte)(resWord & 0xFF);
                    }

                    break;
                default:
                    err = (short)ErrorCode.CmdError;
                    break;
            }
            return err;
        }

        /// <summary>
        /// Writes the DI filter time, as a DCON "~AASF" command or as a Modbus register.
        /// </summary>
        public static short SetDIFIlterTime(CIO io, ref CmdDebug p, Int16 filterTime)
        {
            Int16 timeRead = 0; Int16 timeWrite = 0; short err = 0;
            p.cmdType = (int)CmdType.SET;
            p.cmdName = IOModule.DIO_Const.FILTER_WIDTH.ToString();
            switch (io.useProtocol)
            {
                case -1:
                case Protocol.DCON:
                    {
                        String cmd = String.Empty, rec = String.Empty;
                        if (io.module.moduleType == -1)
                        {
                            // filterTime is formatted with X2, so 10 gives "~01SF0A". Values above
                            // 0xFF produce more than two digits, and a negative Int16 is formatted
                            // as its 16-bit two's complement, for example -1 as "FFFF".
                            cmd = String.Format("~{0:X2}SF{1:X2}", io.netAddress, filterTime);
                        }
                        else
                        {

                        }
                        p.cmd = cmd;

                        // Records the command in the offline store with prefix "7E" ('~' is 0x7E)
                        // and the text after the address, such as "SF0A". A negative line means
                        // TimeOut.
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int line = -1;
                            String value = cmd.Substring(3);
                            rec = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref line, String.Format("{0:X2}", Convert.ToByte(cmd[0])), IOModule.DIO_Const.SET_FILTER_WIDTH.ToString(), value);
                            if(line < 0)
                                err = (short)ErrorCode.TimeOut;
                            else
                                err = (short)ErrorCode.NoError;
                        }

                        // Online, the device reply decides err and rec.
                        if (!io.isOffline)
                        {
                            err = IOAPI.doDCONCmd(io, p, ref timeWrite, cmd, ref rec, ref timeRead);
                        }

                        if (err == (short)ErrorCode.NoError)
                        {
                            p.responseTime = timeRead;
                            p.rec = rec;
                            if (rec[0] != '!')
                            {
                                err = (short)ErrorCode.ResultStrCheckError;
                            }
                        }
                    }
                    break;
                case Protocol.ModbusASCII:
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                    // Default register 498, which is 0x01F2, the same address GetDIFIlterTime
                    // reads.
                    ushort address = 498;
                    ushort[] result = new ushort[14];					
                    ushort count = 0;
                    String name = String.Empty;

                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref count, ref address))
                    {
                        //not supported
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        address = 498;
                    }

                    // filterTime is written as one integer register, so Modbus carries the full
                    // 16-bit value.
                    err = ModFun.modWriteInt(io, ref p, address, filterTime);				
                    break;
                default:
                    err = (short)ErrorCode.CmdError;
                    break;
            }
            
            return err;								
        }

        /// <summary>
        /// Reads the DI filter time into filterTime from the device or, when offline, from the
        /// stored config.
        /// </summary>
        public static short GetDIFIlterTime(CIO io, ref CmdDebug p,ref Int16 filterTime)
        {
            Int16 timeRead = 0; Int16 timeWrite = 0; short err = 0;
            p.cmdType = (int)CmdType.GET;
            p.cmdName = IOModule.DIO_Const.FILTER_WIDTH.ToString();
            switch (io.useProtocol)
            {
                case -1:
                case Protocol.DCON:
                    // This case has no own block, so cmd and rec live in the whole switch block,
                    // and the Modbus case below must use different names.
                    String cmd = String.Empty, rec = String.Empty;
                    if (io.module.moduleType == -1)
                    {
                        cmd = String.Format("~{0:X2}SF", io.netAddress);
                    }
                    else
                    {

                    }
                    p.cmd = cmd;

                    // Offline or slotted, rebuilds a reply from the stored line. For "7ESF0A21F",
                    // "21" gives the '!' prefix and characters 4 and 5 ("0A") the value, so with
                    // address 1 rec becomes "!010A".
                    if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                    {
                        Int32 line = -1;
                        String name = IOModule.DIO_Const.SET_FILTER_WIDTH.ToString();
                        String conf = OffLineIO.GetCmd(io.slotLocate, name, ref line);
                        if (conf == String.Empty || line < 0)
                            err = (short)ErrorCode.TimeOut;
                        else
                        {
                            String prefix = Convert.ToChar(Convert.ToByte(conf.Substring(conf.Length - 3, 2), 16)).ToString();
                            String value = conf.Substring(4, 2);
                            rec = String.Format("{0}{1:X2}{2}", prefix, io.netAddress, value);
                            err = (short)ErrorCode.NoError;
                        }
                    }

                    if (!io.isOffline)
                    {
                        err = IOAPI.doDCONCmd(io, p, ref timeWrite, cmd, ref rec, ref timeRead);
                    }

                    // Only a reply beginning with '!' is parsed. A transport success with any
                    // other text becomes ResultStrCheckError.
                    if (err == (short)ErrorCode.NoError && rec[0] == '!')
                    {
                        p.responseTime = timeRead;
                        p.rec = rec;
                        // Two hex digits after '!' and the address: "!010A" gives 10. On any
                        // failure filterTime keeps its previous value.
                        filterTime = Convert.ToInt16(rec.Substring(3, 2),16);

                        // Slotted modules have their stored line rewritten as "7ESF" + reply
                        // digits + "21F", the layout the offline rebuild above parses.
                        if (io.slotLocate >= 0 && !io.module.remote8K)
                        {
                            Int32 line = -1;
                            String name = IOModule.DIO_Const.SET_FILTER_WIDTH.ToString();
                            String conf = OffLineIO.GetCmd(io.slotLocate, name, ref line);
                            String value = rec.Substring(3);
                            conf = "7ESF" + value + "21F";							
                            String ret = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref line, name, conf);
                        }
                    }
                    else if (err == (short)ErrorCode.NoError)
                    {
                        err = (short)ErrorCode.ResultStrCheckError;
                    }
                    break;
                case Protocol.ModbusASCII:
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                    ///--------------------------
                    /// Refer to DCON default value
                    /// -------------------------
                    ushort resNum = 3;//read data						
                    ushort address = 0x01F2;
                    ushort resWord = 0;
                    String modbusName = String.Empty;

                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref resNum, ref address))
                    {
                        //not supported
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        resNum = 3;//read data						
                        address = 0x01F2;

                    }
                    // A register value above 0x7FFF becomes negative in the Int16 cast on success.
                    resWord = 0;
                    err = ModFun.modReadInt(io, ref p, resNum, address, ref resWord);
                    if (err == (short)ErrorCode.NoError)
                    {
                        filterTime = (Int16)resWord;
                    }
                    break;
                default:
                    err = (short)ErrorCode.CmdError;
                    break;
            }

            return err;
        }

    }
}
