/*
 * Builds and sends configuration reads and writes over either DCON text commands or Modbus. It
 * covers digital-input dimming, the DI/DO reverse flags, 32-bit DI counting, a host-OK heartbeat,
 * and per-channel PWM duty and frequency. The command methods put a command name into p and branch
 * on io.useProtocol. On Modbus they pass p to ModbusTool.GetModbusCmd to get a function code and
 * register address, then call a ModFun helper. Several methods instead send a hand-built hex frame
 * through IOAPI.doModbusCmd when that lookup fails, and the DCON PWM commands also pass through
 * OffLineIO, which stores slot commands and answers when io.isOffline is set. The command methods
 * return short error codes, write the request, reply text and response time back into p, and some
 * cache values in io.module.dioConfig.
 */
using System;

namespace LANNOTRA
{
    public static partial class DIOProtocol
    {
        #region DI Dimming functions
        /// <summary>
        /// 0 : Frequency dimming and 1:Period width dimming
        /// </summary>
        public static short Set_DI_Dimming_Type(CIO io, ref CmdDebug p, short type)
        {
            // Writes the dimming type as one coil: type 0 clears it and any other value sets it,
            // so 2 acts like 1. Over DCON only normalIO modules are refused with CmdError. Other
            // DCON module types, and protocol values not named in the switch, return 0 without
            // sending anything.
            short err = 0;
            // p carries this name into GetModbusCmd and into the log text below, so it has to be
            // set before the switch.
            p.cmdName = "DI_DIMMING_TYPE";
            p.cmdType = (short)CmdType.SET;
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                // The DCON branch sends no command here; it only decides between CmdError for
                // normalIO modules and 0 for the rest.
                case Protocol.DCON:
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        err = (short)ErrorCode.CmdError;
                    }
                    break;
                case Protocol.ModbusASCII:
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                    ushort funCode = 0;
                    ushort add = 0;
                    string functionType = string.Empty;
                    // The -1 sits where the PWM methods pass chIndex, and 1 where the frequency
                    // methods pass 2. If the lookup fails, only a log entry records it and err
                    // keeps its initial 0.
                    if (ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref funCode, ref add) == false)
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                    }
                    else
                    {
                        if (type == 0)
                            err = ModFun.modWriteSingleCoil(io, ref p, add, false);
                        else
                            err = ModFun.modWriteSingleCoil(io, ref p, add, true);
                    }
                    break;
            }

            return err;
        }
        /// <summary>
        /// Reads one coil and hands back the first byte that modReadCoils filled as the dimming
        /// type.
        /// </summary>
        public static short Get_DI_Dimming_type(CIO io, ref CmdDebug p, ref short type)
        {
            short err = 0;
            p.cmdName = "DI_DIMMING_TYPE";
            p.cmdType = (short)CmdType.GET;
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        err = (short)ErrorCode.CmdError;
                    }
                    break;
                case Protocol.ModbusASCII:
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                    ushort funCode = 0;
                    ushort add = 0;
                    string functionType = string.Empty;
                    if (ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref funCode, ref add) == false)
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                    }
                    else
                    {
                        byte[] val = new byte[1];
                        short length = 1;
                        // A single coil (length 1) is read into the one-byte buffer. type changes
                        // only when the read returns 0; otherwise it keeps the caller's value.
                        err = ModFun.modReadCoils(io, ref p, funCode, add, length, 1, val);
                        if (err == 0)
                        {
                            type = val[0];
                        }
                    }
                    break;
            }

            return err;
        }
        /// <summary>
        /// Picks one of four command names from dimCh (1 or 2) and edge (0 for falling, any other
        /// value for rising), then writes range to one register. If dimCh is neither 1 nor 2,
        /// p.cmdName keeps the value the caller passed in, and the lookup runs on that name.
        /// </summary>
        public static short Set_DI_Dimming_Range(CIO io, ref CmdDebug p, short dimCh, short edge, short range)
        {
            short err = 0;

            if (dimCh == 1)
            {
                if (edge == 0) //falling edge
                {
                    p.cmdName = "DI1_FALLING_DIMMING_RANGE";
                }
                else
                {
                    p.cmdName = "DI1_RISING_DIMMING_RANGE";
                }
            }
            else if (dimCh == 2)
            {
                if (edge == 0) //falling edge
                {
                    p.cmdName = "DI2_FALLING_DIMMING_RANGE";
                }
                else
                {
                    p.cmdName = "DI2_RISING_DIMMING_RANGE";
                }
            }

            p.cmdType = (short)CmdType.SET;
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        err = (short)ErrorCode.CmdError;
                    }
                    break;
                case Protocol.ModbusASCII:
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                    ushort funCode = 0;
                    ushort add = 0;
                    string functionType = string.Empty;
                    if (ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref funCode, ref add) == false)
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                    }
                    else
                    {
                        // Only the low byte of range is written: 300 (0x12C) becomes 0x2C, which
                        // is 44, and -1 becomes 255.
                        err = ModFun.modWriteInt(io, ref p, add, (short)(range & 0xff));
                    }
                    break;
            }

            return err;            
        }
        /// <summary>
        /// Uses the same name selection as Set_DI_Dimming_Range, then reads one register back into
        /// range.
        /// </summary>
        public static short Get_DI_Dimming_Range(CIO io, ref CmdDebug p, short dimCh, short edge, ref short range)
        {
            short err = 0;

            if (dimCh == 1)
            {
                if (edge == 0) //falling edge
                {
                    p.cmdName = "DI1_FALLING_DIMMING_RANGE";
                }
                else
                {
                    p.cmdName = "DI1_RISING_DIMMING_RANGE";
                }
            }
            else if (dimCh == 2)
            {
                if (edge == 0) //falling edge
                {
                    p.cmdName = "DI2_FALLING_DIMMING_RANGE";
                }
                else
                {
                    p.cmdName = "DI2_RISING_DIMMING_RANGE";
                }
            }
            p.cmdType = (short)CmdType.GET;
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        err = (short)ErrorCode.CmdError;
                    }
                    break;
                case Protocol.ModbusASCII:
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                    ushort funCode = 0;
                    ushort add = 0;
                    string functionType = string.Empty;
                    if (ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref funCode, ref add) == false)
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                    }
                    else
                    {
                        ushort val = 0;
                        // The read goes through readAORegisters rather than the looked-up funCode.
                        // Casting the 16-bit value to short turns 0xFFFF into -1.
                        err = ModFun.modReadInt(io, ref p, (ushort)ModFun.readAORegisters, add, ref val);
                        range = (short)val;
                    }
                    break;
            }
            return err;      
        }

        /// <summary>
        /// Writes offtime to one register as given. Unlike the range setter there is no masking, so
        /// the full 16-bit value goes out.
        /// </summary>
        public static short Set_DI_Toggle_offtime_turnoff(CIO io, ref CmdDebug p, short offtime)
        {
            short err = 0;
            p.cmdName = "DI_TOGGLE_OFFTIME_TURNOFF";
            
            p.cmdType = (short)CmdType.SET;
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        err = (short)ErrorCode.CmdError;
                    }
                    break;
                case Protocol.ModbusASCII:
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                    ushort funCode = 0;
                    ushort add = 0;
                    string functionType = string.Empty;
                    if (ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref funCode, ref add) == false)
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                    }
                    else
                    {
                        err = ModFun.modWriteInt(io, ref p, add, offtime);
                    }
                    break;
            }

            return err;            
        }

        /// <summary>
        /// Reads back the value written by Set_DI_Toggle_offtime_turnoff from the same looked-up
        /// register.
        /// </summary>
        public static short Get_DI_Toggle_offtime_turnoff(CIO io, ref CmdDebug p, ref short offtime)
        {
            short err = 0;
            p.cmdName = "DI_TOGGLE_OFFTIME_TURNOFF";
            p.cmdType = (short)CmdType.GET;
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        err = (short)ErrorCode.CmdError;
                    }
                    break;
                case Protocol.ModbusASCII:
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                    ushort funCode = 0;
                    ushort add = 0;
                    string functionType = string.Empty;
                    if (ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref funCode, ref add) == false)
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                    }
                    else
                    {
                        ushort val = 0;
                        err = ModFun.modReadInt(io, ref p, (ushort)ModFun.readAORegisters, add, ref val);
                        // (short)val keeps the bit pattern, so register values above 32767 come
                        // back negative.
                        offtime = (short)val;
                    }
                    break;
            }

            return err;
        }

        /// <summary>
        /// Writes voltage to one register unchanged. The DCON branch sends nothing and only refuses
        /// normalIO modules.
        /// </summary>
        public static short Set_Dimming_MiniVoltage(CIO io, ref CmdDebug p, short voltage)
        {
            short err = 0;
            p.cmdName = "MINI_VOLTAGE";

            p.cmdType = (short)CmdType.SET;
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        err = (short)ErrorCode.CmdError;
                    }
                    break;
                case Protocol.ModbusASCII:
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                    ushort funCode = 0;
                    ushort add = 0;
                    string functionType = string.Empty;
                    if (ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref funCode, ref add) == false)
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                    }
                    else
                    {
                        err = ModFun.modWriteInt(io, ref p, add, voltage);
                    }
                    break;
            }

            return err;           
        }

        /// <summary>
        /// Reads the register written by Set_Dimming_MiniVoltage and returns it as a signed 16-bit
        /// value.
        /// </summary>
        public static short Get_Dimming_MiniVoltage(CIO io, ref CmdDebug p, ref short voltage)
        {
            short err = 0;
            p.cmdName = "MINI_VOLTAGE";
            p.cmdType = (short)CmdType.GET;
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        err = (short)ErrorCode.CmdError;
                    }
                    break;
                case Protocol.ModbusASCII:
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                    ushort funCode = 0;
                    ushort add = 0;
                    string functionType = string.Empty;
                    if (ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref funCode, ref add) == false)
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                    }
                    else
                    {
                        ushort val = 0;
                        err = ModFun.modReadInt(io, ref p, (ushort)ModFun.readAORegisters, add, ref val);
                        voltage = (short)val;
                    }
                    break;
            }
            return err;
        }
        #endregion

        #region DI/DO reverse flag
        /// <summary>
        /// Reads the DI reverse flag. Protocol values below 1 take the DCON path, which reloads the
        /// module's DIO configuration and takes byte 0 of it. Any other value goes through Modbus,
        /// and a successful Modbus read also caches the flag in io.module.dioConfig[0].
        /// </summary>
        public static short GetDIReverseFlag(CIO io, ref CmdDebug p, ref short DIFlag)
        {
            short err = 0;
            short bufLen = 0;
            short tag = 0;
            short what = 0;
            
            p.cmdType = (short)CmdType.GET;
            p.cmdName = "DI_REVERSE";

            if (io.useProtocol < 1)
            {
                // GetDIOConfig refreshes io.module.dioConfig. The value it returns through what is
                // not used here.
                err = GetDIOConfig(io, ref p, ref what);
                DIFlag = io.module.dioConfig[0];
            }
            else
            {
                ushort funCode = 0;
                ushort add = 0;
                string functionType = string.Empty;

                // When no register mapping exists for DI_REVERSE, the flag is still read with a
                // frame chosen from the module ID rather than giving up.
                if (ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref funCode, ref add) == false)
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    funCode = (ushort)ModFun.readDOCoils;
                    // The first ID group reads one coil starting at address 0x0115. The frame is
                    // address, function, start high/low, count high/low, in Modbus request order.
                    if (io.module.ID == "7088" || (io.module.ID.IndexOf("2026") >= 0))
                    {
                        funCode = (ushort)ModFun.readDOCoils;
                        p.cmd = string.Format("{0:X2} {1:X2} 01 15 00 01", io.netAddress, funCode);                     
                    }
                    else if (io.module.ID == "7024U" ||
                            io.module.ID == "7024UD" ||
                            io.module.ID == "LC103" ||
                            io.module.ID == "7026" ||
                            io.module.ID == "7002")
                    {
                        // The second ID group reads one coil at address 0x0108 with the same frame
                        // layout.
                        funCode = (ushort)ModFun.readDOCoils;
                        p.cmd = string.Format("{0:X2} {1:X2} 01 08 00 01", io.netAddress, funCode);
                    }
                    else
                    {
                        // Every other module gets the two-byte 0x46 request. The sub-code depends
                        // only on whether the module has analog input channels (aiCh > 0).
                        if (io.module.aiCh > 0)
                        {
                            p.cmd = string.Format("{0:X2} 46 29", io.netAddress);
                        }
                        else
                        {
                            p.cmd = string.Format("{0:X2} 46 2A", io.netAddress);
                        }
                    }
               
                    // The hex text in p.cmd is converted to raw bytes. The 1024-byte buffer
                    // receives the reply and bufLen its length.
                    byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] buf = new byte[1024];

                    err = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref bufLen, buf, ref tag);
                    if (err == (short)ErrorCode.NoError)
                    {
                        // buf[3] is the first byte after address, function and byte count, and is
                        // taken as the flag. The reply is copied into p.rec whether or not the
                        // call succeeded.
                        DIFlag = buf[3];
                        p.responseTime = tag;
                        p.rec = Protocol.ModbusByteToStr(buf, bufLen);
                        err = (short)ErrorCode.NoError;
                    }
                    else
                    {
                        p.responseTime = tag;
                        p.rec = Protocol.ModbusByteToStr(buf, bufLen);
                    }
                }
                else
                {
                    // A looked-up function code of 0x46 is sent as the same hand-built 0x46 frame
                    // as above; any other code is read as one coil through modReadCoils.
                    if (funCode == 0x46)
                    {
                        if (io.module.aiCh > 0)
                        {
                            p.cmd = string.Format("{0:X2} 46 29", io.netAddress);
                        }
                        else
                        {
                            p.cmd = string.Format("{0:X2} 46 2A", io.netAddress);
                        }
                        byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] buf = new byte[1024];

                        err = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref bufLen, buf, ref tag);
                        if (err == (short)ErrorCode.NoError)
                        {
                            DIFlag = buf[3];
                            p.responseTime = tag;
                            p.rec = Protocol.ModbusByteToStr(buf, bufLen);
                            err = (short)ErrorCode.NoError;
                        }
                        else
                        {
                            p.responseTime = tag;
                            p.rec = Protocol.ModbusByteToStr(buf, bufLen);
                        }
                    }
                    else
                    {
                        byte[] tmpVal = new byte[1];
                        short tmpCnt = 1;

                        // One coil is read into tmpVal, and DIFlag takes its first byte only when
                        // the read returns 0.
                        err = ModFun.modReadCoils(io, ref p, funCode, add, tmpCnt, 1, tmpVal);
                        if (err == 0)
                        {
                            DIFlag = tmpVal[0];
                        }
                    }
                }
                // The cache is written only on success, so a failed read leaves the previous
                // dioConfig[0] in place. The DCON path never reaches this line.
                if (err == 0)
                    io.module.dioConfig[0] = (byte)DIFlag;
            }

            return err;
            
        }

        /// <summary>
        /// Writes the DO reverse flag as one coil: Flag 1 sets it and every other value clears it.
        /// normalIO modules over DCON get CmdError at once, other DCON modules get 0 with nothing
        /// sent, and unknown protocols get CmdError.
        /// </summary>
        public static short SetDOReverseFlag(CIO io, ref CmdDebug p, short Flag)
        {
            short err = 0;
            short bufLen = 0;
            short tag = 0;
            byte val = 0;

            p.cmdName = "DO_REVERSE";

            // p.cmdType is set only in the Modbus branch; the DCON branches leave whatever value p
            // already held.
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    { return (short)ErrorCode.CmdError; }
                    break; 
                case Protocol.ModbusASCII:
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                    p.cmdType = (short)CmdType.SET;
                    ushort funCode = 0;
                    ushort add = 0;
                    string functionType = string.Empty;

                    // No log line is written when this lookup fails; the method then returns 0
                    // without sending.
                    if (ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref funCode, ref add))
                    {
                        if (Flag == 1)
                            err = ModFun.modWriteSingleCoil(io, ref p, add, true);
                        else
                            err = ModFun.modWriteSingleCoil(io, ref p, add, false);
                    }			
                    break;
                default:
                    err = (short)ErrorCode.CmdError;
                    break;
            }
            return err;
        }
        
        /// <summary>
        /// Only Modbus is handled: protocol values below 1 return CmdError straight away.
        /// </summary>
        public static short GetDOReverseFlag(CIO io, ref CmdDebug p, ref short DOFlag)
        {
            short err = 0;
            short bufLen = 0;
            short tag = 0;
            short what = 0;

            p.cmdType = (short)CmdType.GET;
            p.cmdName = "DO_REVERSE";

            if (io.useProtocol < 1)
            {
                return  (short)ErrorCode.CmdError;
            }
            else
            {
                ushort funCode = 0;
                ushort add = 0;
                string functionType = string.Empty;
                if (ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref funCode, ref add) == false)
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                }
                else
                {
                    byte[] tmpVal = new byte[1];
                    short tmpCnt = 1;
                    // what holds the read result and is also the return value. If the lookup
                    // fails, what is still 0, so the caller gets 0 and DOFlag is left untouched.
                    what = ModFun.modReadCoils(io, ref p, funCode, add, tmpCnt, 1, tmpVal);
                    if (what == 0)
                    {
                        DOFlag = tmpVal[0];
                    }
                }
                return what;
            }
            
        }
        #endregion

        /// <summary>
        /// enVal goes into io.module.dioConfig[2] before any command is sent, so SetDIOConfig,
        /// which receives io, sees the new value. The saved byte is put back on any nonzero error.
        /// </summary>
        public static short EnableDI32BitCnt(CIO io, ref CmdDebug p, short enVal)
        {
            short err = 0;
            byte currentVal = 0;
            
            p.cmdName = "32BIT_DICNT";
            currentVal = io.module.dioConfig[2];
            io.module.dioConfig[2] = (byte)enVal;
            
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        // Over DCON only normalIO modules send the configuration with SET_INIT.
                        // Other DCON module types return 0 and keep the new cached byte.
                        p.cmdType = (short)CmdType.SET_INIT;
                        err = SetDIOConfig(io, ref p);
                    }
                    break;
                case Protocol.ModbusASCII:
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                    p.cmdType = (short)CmdType.SET;
                    ushort funCode = 0;
                    ushort add = 0;
                    string functionType = string.Empty;

                    // If the lookup fails, only a log entry records it; err stays 0 and the new
                    // dioConfig[2] byte is kept.
                    if (ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref funCode, ref add) == false)
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                    }
                    else
                    {
                        // enVal 1 sets the coil. Other values clear it unless bit 2 (0x04) is set,
                        // which is rejected with DataError. For example, 0 or 2 clear the coil,
                        // while 4 or 5 fail and roll back dioConfig[2].
                        if (enVal == 1)
                            err = ModFun.modWriteSingleCoil(io, ref p, add, true);
                        else
                        {
                            if ((enVal & 0x04) == 0)
                                err = ModFun.modWriteSingleCoil(io, ref p, add, false);
                            else
                                err = (short)ErrorCode.DataError;
                        }

                    }			
                    break;
                default:
                    err = (short)ErrorCode.CmdError;
                    break;
            }

            // This restores the cached byte for every failure, including CmdError for unknown
            // protocols and DataError from the bit-2 check.
            if (err != 0)
                io.module.dioConfig[2] = currentVal;

            return err;
        }

        /// <summary>
        /// Reads the 32-bit DI counter setting. DCON refreshes the module configuration and takes
        /// dioConfig[2]; Modbus reads one coil and writes the result back into dioConfig[2]. bufLen
        /// serves only as an extra output for GetDIOConfig here.
        /// </summary>
        public static short Get32BitEnVal(CIO io, ref CmdDebug p, ref short enVal)
        {
            short err = 0;
            short bufLen = 0;
            short tag = 0;

            p.cmdType = (short)CmdType.GET;
            p.cmdName = "32BIT_DICNT";

            if (io.useProtocol < 1)
            {
                 err = GetDIOConfig(io, ref p, ref bufLen);
                 // On a DCON failure enVal is set to 0 instead of keeping the caller's value.
                 if (err == (short)ErrorCode.NoError)
                     enVal = io.module.dioConfig[2];
                 else
                    enVal = 0;
            }
            else
            {
                ushort funCode = 0;
                ushort add = 0;
                string functionType = string.Empty;

                // An unmapped Modbus command is only logged: err stays 0 and enVal is unchanged.
                if (ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref funCode, ref add) == false)
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                }
                else
                {
                    byte[] tmpVal = new byte[1];
                    short tmpCnt = 1;
                    err = ModFun.modReadCoils(io, ref p, funCode, add, tmpCnt, 1, tmpVal);
                    if (err == 0)
                    {
                        enVal = tmpVal[0];
                        io.module.dioConfig[2] = (byte)enVal;

                    }
                }
            }
            return err;
            
        }

        /// <summary>
        /// Sends a host heartbeat. Over DCON it is the fixed text ~** with cmdType NO_REPLY; over
        /// Modbus it is a module-name query whose text lands in p.rec.
        /// </summary>
        public static short HostOK(CIO io, ref CmdDebug p)
        {
            short err = 0;
            short bufLen = 0;
            short tag = 0;
            string b = "";
            string ret = "";

            p.cmdType = (short)CmdType.NO_REPLY;
            p.cmdName = "HOST_OK";
            

            if (io.useProtocol < 1)
            {
                b = "~**";
                p.cmd = b;
                // delayTime is set on io itself before the send, so it stays at 20 for later
                // commands on the same io.
                io.delayTime = 20;
                err = IOAPI.doDCONCmd(io, p, ref bufLen, b, ref ret, ref tag);
            }
            else
            {
                // Modbus has no separate host-OK frame here; the module-name request is sent in
                // its place and its reply stored in p.rec.
                err = Protocol.GetModuleName(io, ref p.rec);
            }
            return err;
            
        }
        /// <summary>
        /// count to byte
        /// </summary>
        public static short toByte(short bitCnt)
        {
            // Rounds a bit count up to whole bytes. 1 to 6 return 1 early, 7 gives (7+7)/8 = 1, 9
            // gives 2, 16 gives exactly 2, and 0 gives 0. The early return yields the same result
            // the general formula gives for 1 to 6.
            if (bitCnt < 7 && bitCnt > 0)
                return 1;

            if (bitCnt % 8 != 0)
            {
                return (short)((bitCnt + 7) / 8);
            }
            else
            {
                return (short)(bitCnt / 8);
            }
        }

        #region PWM functions
        /// <summary>
        /// set duty(pulse width percent value), unit = 0.1%, 0~1000,(0 means disable and allow DO control)
        /// </summary>
        public static short SetPWMDuty(CIO io, ref CmdDebug p, short chIndex, float duty)
        {
            // Sends one channel's PWM duty. DCON carries duty as text with one decimal, while
            // Modbus carries duty times ten as a 16-bit value, so 25.5 goes out as "25.5" or as
            // 255.
            short err = 0;
            short bufLen = 0;
            short tag = 0;

            p.cmdType = (short)CmdType.SET;
            // The command name joins Var.CHStr(chIndex) with PWM_DUTY and is the name handed to
            // GetModbusCmd below.
            p.cmdName = Var.CHStr(chIndex) + "PWM_DUTY";

            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    string cmd = string.Empty;
                    string ret = string.Empty;
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        // {1:X1} writes the channel as one hex digit, and {2:00.0} pads duty to at
                        // least two integer digits with one decimal. Address 1, channel 1, duty
                        // 5.5 gives $01C1D05.5, and 100 prints as 100.0. Slot modules insert S and
                        // the slot number.
                        cmd = string.Format("${0:X2}C{1:X1}D{2:00.0}", io.netAddress, chIndex, duty);
                    }
                    else
                    {
                        cmd = string.Format("${0:X2}S{1:X1}C{2:X1}D{3:00.0}", io.netAddress, io.slotLocate, chIndex, duty);
                    }
                    p.cmd = cmd;
                    // For a slot module or in offline mode, unless remote8K is set, the command is
                    // also stored in OffLineIO under CHn_PWM_DUTY. cmd.Substring(3) drops the $
                    // and the two address digits, and the first character is passed as its hex
                    // code, 24 for $. A negative optLen is reported as TimeOut.
                    if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                    {
                        int optLen = -1;
                        string ocmd = string.Empty;
                        ocmd = cmd.Substring(3);
                        string chsName = string.Empty;
                        chsName = string.Format("CH{0}_PWM_DUTY", chIndex);
                        ret = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref optLen, string.Format("{0:X2}", Convert.ToByte(cmd[0])), chsName, ocmd);
                        if (optLen < 0)
                            err = (short)ErrorCode.TimeOut;
                        else
                            err = 0;
                    }
                    // Online, the live send overwrites any err from the OffLineIO step. Offline,
                    // that step's result stands and ret is the OffLineIO reply.
                    if (!io.isOffline)
                    {
                        err = IOAPI.doDCONCmd(io, p, ref bufLen, p.cmd, ref ret, ref tag);
                    }
                    if (err == (short)ErrorCode.NoError)
                    {
                        p.responseTime = tag;
                        p.rec = ret;
                        // A reply has to start with ! to count as accepted; anything else becomes
                        // ResultStrCheckError.
                        if (ret[0] != '!')
                        {
                            err = (short)ErrorCode.ResultStrCheckError;
                        }
                    }
                    break;
                case Protocol.ModbusASCII:
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                    ushort funCode = 0;
                    ushort add = 0;
                    string functionType = string.Empty;

                    // The fallback builds a write-single-register frame for register 0x02C0 +
                    // chIndex, with duty*10 split into high and low bytes. Duty 50 gives 500, sent
                    // as 01 F4; channel 1 addresses 02 C1.
                    if (ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref funCode, ref add) == false)
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        funCode = (ushort)ModFun.writeSingleAO;

                        p.cmd = string.Format("{0:X2} {1:X2} 02 {2:X2} {3:X2} {4:X2}",
                                     io.netAddress, funCode, 0xC0 + chIndex, (int)(duty * 10 / 256), (int)(duty * 10) % 256);
                        byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                        byte[] buf = new byte[1024];

                        err = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref bufLen, buf, ref tag);
                        if (err == (short)ErrorCode.NoError)
                        {
                            p.responseTime = tag;
                            p.rec = Protocol.ModbusByteToStr(buf, bufLen);
                            err = (short)ErrorCode.NoError;
                        }
                        else
                        {
                            p.responseTime = tag;
                            p.rec = Protocol.ModbusByteToStr(buf, bufLen);
                        }
                    }
                    else
                    {
                        // (short)(duty*10) truncates toward zero, so 12.34 is sent as 123.
                        err = ModFun.modWriteInt(io, ref p, add, (short)(duty*10));
                    }			
                    break;
                default:
                    err = (short)ErrorCode.CmdError;
                    break;
            }
            return err;
        }
        /// <summary>
        /// Reads one channel's duty back. The DCON reply carries four characters after the ! and
        /// address, and Modbus returns tenths.
        /// </summary>
        public static short GetPWMDuty(CIO io, ref CmdDebug p, short chIndex, ref float duty)
        {
            short err = 0;
            short bufLen = 0;
            short tag = 0;

            p.cmdType = (short)CmdType.GET;
            p.cmdName = Var.CHStr(chIndex) + "PWM_DUTY";
            if (io.useProtocol < 1)
            {
                string cmd = string.Empty;
                string ret = string.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    cmd = string.Format("${0:X2}C{1:X1}D", io.netAddress, chIndex);
                }
                else
                {
                    cmd = string.Format("${0:X2}S{1:X1}C{2:X1}D", io.netAddress, io.slotLocate, chIndex);
                }
                p.cmd = cmd;
                // For offline or slot reads, a reply is first rebuilt from the stored OffLineIO
                // command. Stored 24C1D50.021F for channel 1 gives head '!' from the hex pair 21
                // just before the last character, takes 50.0 from index 5, and forms ret as ! plus
                // the two-digit hex address plus 50.0.
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    int optLen = -1;

                    string chsName = string.Empty;
                    chsName = string.Format("CH{0}_PWM_DUTY", chIndex);
                    string res = OffLineIO.GetCmd(io.slotLocate, chsName, ref optLen);
                    if (res == string.Empty || optLen < 0)
                        err = (short)ErrorCode.TimeOut;
                    else
                    {
                        string head = Convert.ToChar(Convert.ToByte(res.Substring(res.Length - 3, 2), 16)).ToString();
                        string btm = res.Substring(5, 4);
                        ret = string.Format("{0}{1:X2}{2}", head, io.netAddress, btm);
                        err = 0;
                    }
                }
                // Online, the live reply replaces the rebuilt one and its err replaces the
                // OffLineIO result.
                if (!io.isOffline)
                {
                    err = IOAPI.doDCONCmd(io, p, ref bufLen, p.cmd, ref ret, ref tag);
                }
                if (err == (short)ErrorCode.NoError)
                {
                    p.responseTime = tag;
                    p.rec = ret;
                    if (ret[0] == '!')
                    {
                        // Duty is parsed with Var.provider from the four characters after the !
                        // and the two address digits, so 50.0 becomes 50.0f.
                        duty = Convert.ToSingle(ret.Substring(3, 4), Var.provider);
                        // For a slot module the successful live reply refreshes the stored offline
                        // command. It is rebuilt as 24C + channel + D + value + 21F so the offline
                        // parse above reads it back the same way.
                        if (io.slotLocate >= 0 && !io.module.remote8K)
                        {
                            int optLen = -1;

                            string chsName = string.Empty;
                            chsName = string.Format("CH{0}_PWM_DUTY", chIndex);
                            string cmd1 = OffLineIO.GetCmd(io.slotLocate, chsName, ref optLen);
                            string sendBuf = ret.Substring(3);
                            cmd1 = "24C" + chIndex.ToString() + "D" + sendBuf + "21F";
                            string res = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref optLen, chsName, cmd1);
                        }
                        err = (short)ErrorCode.NoError;
                    }
                    else
                        err = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                ushort funCode = 0;
                ushort add = 0;
                string functionType = string.Empty;
                if (ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref funCode, ref add) == false)
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");

                    // The fallback reads one register at 0x02C0 + chIndex. Reply bytes 3 and 4 are
                    // the value, high byte first, divided by 10: 01 F4 gives 500, which is 50.0.
                    funCode = (ushort)ModFun.readAORegisters;
                    p.cmd = string.Format("{0:X2} {1:X2} 02 {2:X2} 00 01",
                                 io.netAddress, funCode, 0xC0 + chIndex);
                    byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] buf = new byte[1024];

                    err = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref bufLen, buf, ref tag);
                    if (err == (short)ErrorCode.NoError)
                    {
                        duty = (buf[3] * 256 + buf[4]) / 10.0f;
                        p.responseTime = tag;
                        p.rec = Protocol.ModbusByteToStr(buf, bufLen);
                        err = (short)ErrorCode.NoError;
                    }
                    else
                    {
                        p.responseTime = tag;
                        p.rec = Protocol.ModbusByteToStr(buf, bufLen);
                    }
                }
                else
                {
                    ushort val = 0;
                    err = ModFun.modReadInt(io, ref p, funCode, add, ref val);
                    if (err == (short)ErrorCode.NoError)
                    {
                        // The register is cast to signed before scaling, so 0xFFFF yields -0.1.
                        duty = (short)val / 10.0f;
                    }
                }			
            }

            return err;
        }

        /// <summary>
        /// set PWM frequency
        /// </summary>
        public static short SetPWMFrequency(CIO io, ref CmdDebug p, short chIndex, uint freq)
        {
            // Sends one channel's PWM frequency as an unsigned 32-bit value: six zero-padded
            // decimal digits over DCON, two registers over Modbus.
            short err = 0;
            short bufLen = 0;
            short tag = 0;

            p.cmdType = (short)CmdType.SET;
            p.cmdName = Var.CHStr(chIndex) + "PWM_FREQ";

            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    string cmd = string.Empty;
                    string ret = string.Empty;
                    if (io.module.moduleType == (short)ModuleType.normalIO)
                    {
                        // {2:000000} pads to six digits, so 1000 becomes 001000; values above
                        // 999999 print with more digits.
                        cmd = string.Format("${0:X2}C{1:X1}F{2:000000}", io.netAddress, chIndex, freq);
                    }
                    else
                    {
                        cmd = string.Format("${0:X2}S{1:X1}C{2:X1}F{3:000000}", io.netAddress, io.slotLocate, chIndex, freq);
                    }
                    p.cmd = cmd;
                    // The same OffLineIO storage as the duty setter applies, under the name
                    // CHn_PWM_FREQUENCY, with the $ passed as 24.
                    if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                    {
                        int optLen = -1;
                        string ocmd = string.Empty;
                        ocmd = cmd.Substring(3);
                        string chsName = string.Empty;
                        chsName = string.Format("CH{0}_PWM_FREQUENCY", chIndex);
                        ret = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref optLen, string.Format("{0:X2}", Convert.ToByte(cmd[0])), chsName, ocmd);
                        if (optLen < 0)
                            err = (short)ErrorCode.TimeOut;
                        else
                            err = 0;
                    }
                    if (!io.isOffline)
                    {
                        err = IOAPI.doDCONCmd(io, p, ref bufLen, p.cmd, ref ret, ref tag);
                    }
                    if (err == (short)ErrorCode.NoError)
                    {
                        p.responseTime = tag;
                        p.rec = ret;
                        if (ret[0] != '!')
                        {
                            err = (short)ErrorCode.ResultStrCheckError;
                        }
                    }
                    break;
                case Protocol.ModbusASCII:
                case Protocol.Modbus:
                case Protocol.ModbusTCP:
                    ushort funCode = 0;
                    ushort add = 0;
                    string functionType = string.Empty;
                    // 2 is passed here where the single-register commands pass 1, matching the
                    // two-register value written below.
                    if (ModbusTool.GetModbusCmd(io, ref p, chIndex, 2, ref funCode, ref add) == false)
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");

                        // The fallback writes two registers starting at 0x02E0 + chIndex*2, so
                        // channel 1 uses 0x02E2 and each channel has its own pair. The low word is
                        // sent first: 100000 = 0x186A0 gives low 0x86A0 and high 0x0001, sent as
                        // 86 A0 00 01.
                        funCode = (ushort)ModFun.writeRegisters;

                        ushort high = (ushort)(freq / 65536);
                        ushort low = (ushort)(freq % 65536);
                        p.cmd = string.Format("{0:X2} {1:X2} 02 {2:X2} 00 02 04 {3:X2} {4:X2} {5:X2} {6:X2}",
                                     io.netAddress, funCode, 0xe0 + chIndex * 2, 
                                     low / 256, low % 256 , high / 256, high % 256);
                        byte[] cmdBytes = Protocol.ModbusStrToByte(p.cmd);
                        byte[] buf = new byte[1024];

                        err = IOAPI.doModbusCmd(io, p, (short)cmdBytes.Length, cmdBytes, ref bufLen, buf, ref tag);
                        if (err == (short)ErrorCode.NoError)
                        {
                            p.responseTime = tag;
                            p.rec = Protocol.ModbusByteToStr(buf, bufLen);
                            err = (short)ErrorCode.NoError;
                        }
                        else
                        {
                            p.responseTime = tag;
                            p.rec = Protocol.ModbusByteToStr(buf, bufLen);
                        }
                    }
                    else
                    {
                        // When mapped, the whole 32-bit value goes out through modWriteLong at the
                        // looked-up address.
                        err = ModFun.modWriteLong(io, ref p, add, freq, false);
                    }		
                    break;
                default:
                    err = (short)ErrorCode.CmdError;
                    break;
            }
            return err;
            
        }

        public static short GetPWMFrequency(CIO io, ref CmdDebug p, short chIndex, ref uint freq)
        {
            // Reads a channel's frequency. The DCON reply carries six digits after the ! and
            // address; the Modbus fallback reads two registers, low word first.
            short err = 0;
            short bufLen = 0;
            short tag = 0;

            p.cmdType = (short)CmdType.GET;
            p.cmdName = Var.CHStr(chIndex) + "PWM_FREQ";

            if (io.useProtocol < 1)
            {
                string cmd = string.Empty;
                string ret = string.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    cmd = string.Format("${0:X2}C{1:X1}F", io.netAddress, chIndex);
                }
                else
                {
                    cmd = string.Format("${0:X2}S{1:X1}C{2:X1}F", io.netAddress, io.slotLocate, chIndex);
                }

                p.cmd = cmd;
                // The offline rebuild takes six digits from index 5. Stored 24C1F00100021F for
                // channel 1 yields 001000, and ret becomes ! plus the hex address plus 001000.
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    int optLen = -1;

                    string chsName = string.Empty;
                    chsName = string.Format("CH{0}_PWM_FREQUENCY", chIndex);
                    string res = OffLineIO.GetCmd(io.slotLocate, chsName, ref optLen);
                    if (res == string.Empty || optLen < 0)
                        err = (short)ErrorCode.TimeOut;
                    else
                    {
                        string head = Convert.ToChar(Convert.ToByte(res.Substring(res.Length - 3, 2), 16)).ToString();
                        string btm = res.Substring(5, 6);
                        ret = string.Format("{0}{1:X2}{2}", head, io.netAddress, btm);
                        err = 0;
                    }
                }
                if (!io.isOffline)
                {
                    err = IOAPI.doDCONCmd(io, p, ref bufLen, p.cmd, ref ret, ref tag);
                }
                if (err == (short)ErrorCode.NoError)
                {
                    p.responseTime = tag;
                    p.rec = ret;
                    if (ret[0] == '!')
                    {
                        // Convert.ToUInt32 parses the six characters as decimal, so 001000 becomes
                        // 1000.
                        freq = Convert.ToUInt32(ret.Substring(3, 6));
                        // For a slot module the stored offline command is refreshed as 24C +
                        // channel + F + value + 21F, matching the six-digit offline parse above.
                        if (io.slotLocate >= 0 && !io.module.remote8K)
                        {
                            int optLen = -1;

                            string chsName = string.Empty;
                            chsName = string.Format("CH{0}_PWM_FREQUENCY", chIndex);
                            string cmd1 = OffLineIO.GetCmd(io.slotLocate, chsName, ref optLen);
                            string sendBuf = ret.Substring(3);
                            cmd1 = "24C" + chIndex.ToString() + "F" + sendBuf + "21F";
                            string res = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref optLen, chsName, cmd1);
                        }
                        err = (short)ErrorCode.NoError;
                    }
                    else
                        err = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                ushort funCode = 0;
                ushort add = 0;
                string functionType = string.Empty;
                if (ModbusTool.GetModbusCmd(io, ref p, chIndex, 2, ref funCode, ref add) == false)
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    // The fallback reads two registers at 0x02E0 + chIndex*2, the same pair the
                    // setter's fallback writes.
                    funCode = (ushort)ModFun.readAORegisters;
                    p.cmd = string.Format("{0:X2} {1:X2} 02 {2:X2} 00 02",
                                    io.netAddress, funCode, 0xe0 + chIndex*2);
                    byte[] cmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] buf = new byte[1024];

                    err = IOAPI.doModbusCmd(io, p, (short)cmd.Length, cmd, ref bufLen, buf, ref tag);
                    if (err == (short)ErrorCode.NoError)
                    {
                        
                        // The low word comes from bytes 3–4 and the high word from bytes 5–6, the
                        // reverse of the fallback write. 86 A0 00 01 gives 0x86A0 + 1*65536 =
                        // 100000.
                        freq = buf[3] * 256u + buf[4] + buf[5] * 16777216u + buf[6] * 65536u;

                        p.responseTime = tag;
                        p.rec = Protocol.ModbusByteToStr(buf, bufLen);
                        err = (short)ErrorCode.NoError;
                    }
                    else
                    {
                        p.responseTime = tag;
                        p.rec = Protocol.ModbusByteToStr(buf, bufLen);
                    }
                }
                else
                {
                    uint val = 0;
                    // When mapped, the 32-bit value is read through modReadLong, and freq changes
                    // only when that read succeeds.
                    err = ModFun.modReadLong(io, ref p, funCode, add, ref val, false);
                    if (err == (short)ErrorCode.NoError)
                    {
                        freq = val;
                    }
                }			
            }

            return err;
        }
        #endregion
    }
}
