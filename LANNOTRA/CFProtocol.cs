/*
 * Sends configuration and read commands to counter/frequency input modules and turns their replies
 * into numbers. Each call picks one of two wire formats from io.useProtocol. The first is
 * DCON-style ASCII text passed to IOAPI.doDCONCmd. The second is a Modbus request, built either
 * from the start and len that ModbusTool.GetModbusCmd supplies plus a ModFun helper, or, when no
 * mapping comes back, as a hand-built hex frame sent through IOAPI.doModbusCmd. Every method is
 * static, fills the CmdDebug p with the command name, text, reply and response time, and returns a
 * short status in which NoError means success. For DCON modules in a slot, or when io.isOffline is
 * set, setters also record their command through OffLineIO.SetCmd, and getters first rebuild a
 * reply from OffLineIO.GetCmd, then write a real reply back with OffLineIO.UpdateCmd; a setter and
 * its getter use the same record key, so those records are the state the methods share.
 */
using System;
using System.Threading;

namespace LANNOTRA
{
    /// <summary>
    /// Results come back through ref parameters or caller-supplied arrays, which are only filled,
    /// never allocated here. Methods that start with p = new CmdDebug("") accept any p. The others,
    /// for example SetModuleMode_CF, ClearAlarmLatch_CF, SetDOOutput_CF, SetTriggerLevelVolt_CF and
    /// SetFilterStatus_CF, write straight into the caller's object, so for them p must already
    /// exist. In each getter that refreshes an offline record, the index the rebuild reads from
    /// matches where that getter's own write-back string places the reply data.
    /// </summary>
    public static class CFProtocol   //   cf, Protocol 功能陣列    
    {
        /// <summary>
        /// Success status returned by these methods; each transport or helper result is compared
        /// with it before any reply is parsed.
        /// </summary>
        private const short NoError = 0;

	//*********************************
	// 取得之某位置計數值
	//*********************************
        public static short GetCounter_Freq_CF(CIO io, ref CmdDebug p, short chIndex, short fmt, ref int CFVal)
        {
            // Reads channel chIndex's count or frequency into CFVal as a signed 32-bit value. The
            // DCON path and the Modbus fallback leave CFVal unchanged when they fail, while the
            // mapped Modbus path assigns whatever modReadLong left in val, so callers should test
            // the returned status before using CFVal.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            // p is replaced rather than reused, so the caller may pass null; on return it
            // describes only this command.
            p = new CmdDebug("");
            p.cmdType = (short)CmdType.READ;
            // Var.CHStr supplies the channel part of the name, which travels into GetModbusCmd
            // inside p and into the "not supported" log line.
            p.cmdName = Var.CHStr(chIndex) + "COUNTER_FREQ";
            // Protocol values ordered before Protocol.Modbus take the ASCII path, so this test
            // depends on the declaration order of Protocol, unlike the switch-based methods
            // further down.
            if (io.useProtocol < Protocol.Modbus)//dcon
            {
                string stCmd = String.Empty;
                string stRet = String.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    // Non-slot form: '#', two hex address digits and one hex channel digit, so
                    // netAddress 0x01 with chIndex 2 gives "#012". One digit holds channels 0 to
                    // 15; a larger chIndex would widen the field.
                    stCmd = "#" + string.Format("{0:X2}", io.netAddress) + string.Format("{0:X1}", chIndex);
                }
                else//remote
                {
                    // Slot form adds 'S' with the slot digit and 'C' before the channel: address
                    // 0x01, slot 3 and channel 2 give "#01S3C2".
                    stCmd = "#" + string.Format("{0:X2}S{1:X1}C{2:X1}", io.netAddress, io.slotLocate, chIndex);
                }
                p.cmd = stCmd;
                // With io.isOffline set nothing is sent and no offline record is consulted; CFVal
                // becomes 0 and the call reports success without filling p.rec or p.responseTime.
                if (io.isOffline)
                {
                    retCode = (short)ErrorCode.NoError;
                    CFVal = 0;
                }
                else
                {
                    retCode = IOAPI.doDCONCmd(io, p, ref dataLen, stCmd, ref stRet, ref responseTime);
                    // A transport failure returns at once, before the reply and timing are copied
                    // into p.
                    if (retCode != NoError) return retCode;
                    if (retCode == 0)
                    {
                        p.responseTime = responseTime;
                        p.rec = stRet;
                        // A counter reply must begin with '>'; anything else becomes
                        // ResultStrCheckError, and CFVal keeps the value it had on entry.
                        if (stRet[0] != '>') retCode = (short)ErrorCode.ResultStrCheckError;
                        else
                        {
                            // Reply length picks the number format. Twelve characters mean '>'
                            // plus eleven decimal digits, so ">00000012345" gives 12345. Any other
                            // length is read as eight hex digits after '>': ">0000ABCD" gives
                            // 43981, and ">FFFFFFFF" gives -1 because Convert.ToInt32 with base 16
                            // keeps the two's-complement sign.
                            if (stRet.Length == 12) CFVal = Convert.ToInt32(stRet.Substring(1, 11));
                            else CFVal = Convert.ToInt32(stRet.Substring(1, 8), 16);
                            retCode = NoError;
                        }
                    }
                }
                return retCode;
            }
            else
            {
                ushort start = 0;
                ushort len = 0;
                string stRet = String.Empty;

                // Asks ModbusTool.GetModbusCmd for the start and len of this command with a count
                // of 2. A false result means no mapping, so the name is logged as not supported
                // and a fixed request is built instead.
                if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 2, ref start, ref len))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    // In every fallback frame start holds the Modbus function code; 3 is Read
                    // Holding Registers.
                    start = 3;
                    // Fields: slave address, function, register address high and low, register
                    // quantity. Channel n is read from registers 2n and 2n+1, so address 1 and
                    // channel 3 give "01 03 00 06 00 02".
                    p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 02", io.netAddress, start, chIndex * 2);
                    byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                    // The reply lands in this 1024-byte buffer, and dataLen, set by the call, is
                    // the length later handed to ModbusByteToStr for p.rec.
                    byte[] aBuf = new byte[1024];
                    retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                    if (retCode == NoError)
                    {
                        // Data bytes start at aBuf[3], after the slave address, function code and
                        // byte count. The first register supplies the low 16 bits and the second
                        // the high 16 bits, so data 12 34 00 01 give 0x00011234, which is 70196.
                        CFVal = (aBuf[3] << 8) + aBuf[4] + (aBuf[5] << 24) + (aBuf[6] << 16);
                        retCode = NoError;
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        return NoError;
                    }
                    // On failure the received bytes still go into p.rec, and the error from
                    // doModbusCmd is returned with CFVal untouched.
                    p.responseTime = responseTime;
                    p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                }
                else
                {
                    uint val = 0x00;
                    // The mapped path reads through ModFun.modReadLong, using the start and len
                    // that GetModbusCmd supplied.
                    retCode = ModFun.modReadLong(io,ref p,start, len, ref val, false);
                    // The uint is cast to int without a range check, so 0xFFFFFFFF becomes -1 in
                    // the default unchecked context; this assignment runs whatever modReadLong
                    // returned.
                    CFVal = (int)val;
                }
                return retCode;
            }
        }
        //*********************************
        // 取得之某位置計數值
        //*********************************
        public static short GetSynEncoderData_CF(CIO io, ref CmdDebug p, short chIndex, ref int CFVal)
        {
            // Reads one channel's synchronised encoder value into CFVal. Its DCON request differs
            // from the counter read, but its Modbus fallback reads the same holding registers 2n
            // and 2n+1 as GetCounter_Freq_CF, so without a mapping from GetModbusCmd the two
            // methods return the same number.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p = new CmdDebug("");
            p.cmdType = (short)CmdType.READ;
            // This name is the only input that differs from GetCounter_Freq_CF when GetModbusCmd
            // is called, since chIndex and the count of 2 are the same.
            p.cmdName = Var.CHStr(chIndex) + "SYNC_ENCODER";
            if (io.useProtocol < Protocol.Modbus)//dcon
            {
                string stCmd = String.Empty;
                string stRet = String.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    // '$', address, 'Z', channel digit: address 0x02 and channel 1 give "$02Z1".
                    // GetSync_Encode sends the same text.
                    stCmd = "$" + string.Format("{0:X2}Z", io.netAddress) + string.Format("{0:X1}", chIndex);
                }
                p.cmd = stCmd;
                // Offline reads send nothing and report 0 with success.
                if (io.isOffline)
                {
                    retCode = (short)ErrorCode.NoError;
                    CFVal = 0;
                }
                else
                {
                    retCode = IOAPI.doDCONCmd(io, p, ref dataLen, stCmd, ref stRet, ref responseTime);
                    if (retCode != NoError) return retCode;
                    if (retCode == 0)
                    {
                        p.responseTime = responseTime;
                        p.rec = stRet;
                        // The encoder reply also uses '>', but unlike the counter read it is
                        // always parsed as eight hex digits, never as the twelve-character decimal
                        // form.
                        if (stRet[0] != '>') retCode = (short)ErrorCode.ResultStrCheckError;
                        else
                        {
                            // Signed hex parse: ">00000010" gives 16 and ">FFFFFFFE" gives -2.
                            CFVal = Convert.ToInt32(stRet.Substring(1, 8), 16);
                            retCode = NoError;
                        }
                    }
                }
                return retCode;
            }
            else
            {
                ushort start = 0;
                ushort len = 0;
                string stRet = String.Empty;

                // Mapping request with count 2; on a miss the same function 03 request as the
                // counter read goes out.
                if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 2, ref start, ref len))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    start = 3;
                    p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 02", io.netAddress, start, chIndex * 2);
                    byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] aBuf = new byte[1024];
                    retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                    if (retCode == NoError)
                    {
                        // Low register first, high register second, as in GetCounter_Freq_CF.
                        CFVal = (aBuf[3] << 8) + aBuf[4] + (aBuf[5] << 24) + (aBuf[6] << 16);
                        retCode = NoError;
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        return NoError;
                    }
                    p.responseTime = responseTime;
                    p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                }
                else
                {
                    uint val = 0x00;
                    // As in the counter read, CFVal is assigned from val whatever modReadLong
                    // returned.
                    retCode = ModFun.modReadLong(io, ref p, start, len, ref val, false);
                    CFVal = (int)val;
                }
                return retCode;
            }
        }
	//******************************************
	// 取得之某位置浮點數頻率值
	//******************************************
        public static short FloatFreq_CF(CIO io, ref CmdDebug p, short chIndex, ref float CFVal)
        {
            // Reads one channel's frequency as a float. Over DCON the text after '>' is parsed as
            // a decimal number. Over Modbus the two registers carry the bit pattern of an IEEE 754
            // single, which the fallback reinterprets rather than converts numerically.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p = new CmdDebug("");
            p.cmdType = (short)CmdType.READ;
            p.cmdName = Var.CHStr(chIndex) + "FLOAT_FREQ";
            if (io.useProtocol < Protocol.Modbus)//dcon
            {
                string stCmd = String.Empty;
                string stRet = String.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    // The DCON request text is identical to GetCounter_Freq_CF's; only the reply
                    // parsing differs between the two methods.
                    stCmd = "#" + string.Format("{0:X2}", io.netAddress) + string.Format("{0:X1}", chIndex);
                }
                else//remote
                {
                    stCmd = "#" + string.Format("{0:X2}S{1:X1}C{2:X1}", io.netAddress, io.slotLocate, chIndex);
                }
                p.cmd = stCmd;
                if (io.isOffline)
                {
                    // Offline reads report 0.0 with success.
                    retCode = (short)ErrorCode.NoError;
                    CFVal = 0.0f;
                }
                else
                {
                    retCode = IOAPI.doDCONCmd(io, p, ref dataLen, stCmd, ref stRet, ref responseTime);
                    if (retCode != NoError) return retCode;
                    if (retCode == 0)
                    {
                        p.responseTime = responseTime;
                        p.rec = stRet;
                        if (stRet[0] != '>') retCode = (short)ErrorCode.ResultStrCheckError;
                        else
                        {
                            // Everything after '>' goes to Convert.ToSingle with Var.provider as
                            // the format provider, so digits and separator follow that provider's
                            // rules rather than the current thread culture.
                            CFVal = Convert.ToSingle(stRet.Substring(1), Var.provider);
                            retCode = NoError;
                        }
                    }
                }
                return retCode;
            }
            else
            {
                ushort start = 0;
                ushort len = 0;
                string stRet = String.Empty;

                if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 2, ref start, ref len))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    // Function 03 fallback on registers 2n and 2n+1, the same registers the
                    // integer counter read uses.
                    start = 3;
                    p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 02", io.netAddress, start, chIndex * 2);
                    byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] aBuf = new byte[1024];
                    // Single-element arrays let Buffer.BlockCopy move the four bytes of the
                    // assembled uint into a float without changing any bit.
                    float[] aVal = new float[1];
                    uint[] bVal = new uint[1];
                    retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                    if (retCode == NoError)
                    {
                        // Same low-word-first assembly as the integer read: data 00 00 3F 80 give
                        // 0x3F800000.
                        bVal[0] = (uint)((uint)(aBuf[3] << 8) + aBuf[4] + (uint)(aBuf[5] << 24) + (uint)(aBuf[6] << 16));
                        // BlockCopy copies the uint's raw memory, and both values use the same
                        // platform byte order, so 0x3F800000 comes out as 1.0f.
                        Buffer.BlockCopy(bVal, 0, aVal, 0, 4);
                        CFVal = aVal[0];
                        retCode = NoError;
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        return NoError;
                    }
                    p.responseTime = responseTime;
                    p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                }
                else
                {
                    uint val = 0x00;
                    retCode = ModFun.modReadLong( io, ref p,start, len, ref val, false);
                    // The mapped path hands the raw 32-bit register value to Utility.Hex2Float
                    // rather than casting it to float.
                    CFVal = Utility.Hex2Float(val);
                }
                return retCode;
            }
        }
	//*********************************
	// 取得之某位置計數溢位訊號
	//*********************************
        public static short Get_CF_Overflow(CIO io, ref CmdDebug p, short chIndex, short fmt, ref short OVal)
        {
            // Reads the counter overflow indication into OVal. Over DCON, the channel count, the
            // module ID and fmt decide both the request and the width of the field read from the
            // reply. Over Modbus it reads a single coil.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p = new CmdDebug("");
            p.cmdType = (short)CmdType.READ;
		    // chIndex -1 asks for the module-wide value, so the name has no channel prefix and
		    // Var.CHStr is never called with -1.
		    if (chIndex ==  -1 ) p.cmdName = "COUNTER_OVERFLOW";
			else p.cmdName = Var.CHStr(chIndex) + "COUNTER_OVERFLOW";
           
            // The module ID is kept for the substring tests below; IndexOf matches its argument
            // anywhere in the ID.
            string module = io.module.ID;
            if (io.useProtocol < Protocol.Modbus)//dcon
            {
                string stCmd = String.Empty;
                string stRet = String.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    // With eight counter channels, an ID containing "7088" still gets a
                    // per-channel "$AA7N" request. Other eight-channel modules get "$AA7" with no
                    // channel digit, so address 0x01 gives "$017".
                    if (io.module.cfCh == 8)
                    {
                        if (module.IndexOf("7088") >= 0)
                        {
                            stCmd = string.Format("${0:X2}7{1:X1}", io.netAddress, chIndex);
                        }
                        else
                        {
                            stCmd = string.Format("${0:X2}7", io.netAddress);
                        }
                    }
                    else
                    {
                        // Modules with other channel counts always name the channel: address 0x01
                        // and channel 0 give "$0170".
                        stCmd = string.Format("${0:X2}7{1:X1}", io.netAddress, chIndex);
                    }
                }
                else//remote
                {
                    // The slot form puts the channel before the '7': slot 2, channel 1 give
                    // "$01S2C17".
                    stCmd = string.Format("${0:X2}S{1:X1}C{2:X1}7", io.netAddress, io.slotLocate, chIndex);
                }
                p.cmd = stCmd;
                // Offline reads report no overflow, 0, with success.
                if (io.isOffline)
                {
                    retCode = (short)ErrorCode.NoError;
                    OVal = 0;
                }
                else
                {
                    retCode = IOAPI.doDCONCmd(io, p, ref dataLen, stCmd, ref stRet, ref responseTime);
                    if (retCode != NoError) return retCode;
                    if (retCode == 0)
                    {
                        p.responseTime = responseTime;
                        p.rec = stRet;
                        // This reply uses the '!' acknowledgement form, not the '>' data form of
                        // the counter reads.
                        if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                        else
                        {
                            // An ID containing "84", which includes any ID containing "7084",
                            // always takes two hex digits after the address and ignores fmt, so
                            // "!0103" gives 3. Otherwise fmt 0 reads six decimal digits from index
                            // 3. Any other fmt reads one hex digit on two-channel modules, so
                            // "!01A" gives 10, and two hex digits on all others.
                            if (module.IndexOf("84") >= 0) OVal = Convert.ToInt16(stRet.Substring(3, 2), 16);
                            else
                            {
                                if (fmt == 0) OVal = Convert.ToInt16(stRet.Substring(3, 6));
                                else
                                {
                                    if (io.module.cfCh == 2) OVal = Convert.ToInt16(stRet.Substring(3, 1), 16);
                                    else OVal = Convert.ToInt16(stRet.Substring(3, 2), 16);
                                }
                            }
                            retCode = NoError;
                        }
                    }
                }
                return retCode;
            }
            else
            {
                ushort start = 0;
                ushort len = 0;
                string stRet = String.Empty;
                // Mapping request with count 1 instead of 2, since one coil is read.
                if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref start, ref len))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    // Fallback uses function 01, Read Coils, for one coil at 64 + chIndex: channel
                    // 2 reads coil 0x42 with "01 01 00 42 00 01".
                    start = 1;
                    p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 01", io.netAddress, start, 64 + chIndex);
                    byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] aBuf = new byte[1024];
                    retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                    if (retCode == NoError)
                    {
                        // Coil states are packed least significant bit first, and unused bits are
                        // zero-filled, so with one coil requested the first data byte is 0 or 1.
                        OVal = aBuf[3];
                        retCode = NoError;
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                    }
                    else
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                    }
                }
                else
                {
                    // modReadCoils fills the one-byte buffer; OVal is only assigned when it
                    // reports success.
                    byte[] bits=new byte[1];
                    short len1=1;
                    retCode = ModFun.modReadCoils(io, ref p, start, len, len1, (short)1,bits);
                    if (retCode == NoError)
                    {
                        OVal = bits[0];
                    }
                }
                return retCode;
            }
        }
	//*********************************
	// 設定之某位置計數預設值
	//*********************************
        public static short SetPresetCounterValue_CF(CIO io, ref CmdDebug p, short chIndex, uint preset)
        {
            // Writes the preset value of channel chIndex. DCON sends "@AAPN" with eight hex digits
            // and keeps a copy in the offline record. Modbus writes two holding registers, low
            // word first, in the layout GetPresetCounterValue_CF reads back. Protocols outside the
            // listed cases return CmdError.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p = new CmdDebug("");
            p.cmdType = (byte)CmdType.SET;
            // This exact name is also the OffLineIO record key, and GetPresetCounterValue_CF
            // builds the same string, so both methods use the same record.
            p.cmdName = String.Format("CH{0}_PRESET_COUNTER", chIndex);
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // Address 0x01, channel 2 and preset 1000 give "@01P2000003E8"; X8
                            // pads to eight hex digits, which covers the whole uint range.
                            stCmd = String.Format("@{0:X2}P{1:X1}{2:X8}", io.netAddress, chIndex, preset);
                        }
                        else//remote
                        {
                            stCmd = String.Format("@{0:X2}S{1:X1}C{2:X1}P{3:X8}", io.netAddress, io.slotLocate, chIndex, preset);
                        }
                        p.cmd = stCmd;
                        // Slot-mounted modules and offline sessions record the command unless the
                        // module is flagged remote8K. SetCmd gets the lead character as two hex
                        // digits, "40" for '@', the record name, and the text after the lead
                        // character and the two address digits, "P2000003E8" in the example. A
                        // negative slotNum afterwards is reported as TimeOut.
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int slotNum = -1;
                            string val = stCmd.Substring(3);
                            stRet = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref slotNum, string.Format("{0:X2}", Convert.ToByte(stCmd[0])), (p.cmdName), val);
                            if (slotNum < 0) retCode = (short)ErrorCode.TimeOut;
                            else retCode = 0;
                        }
                        // When online, the real exchange runs next and its status replaces the
                        // record step's, so a failed record write does not stop the send. Offline,
                        // the record step's status and reply stand.
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {                            
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            // A write is acknowledged by a reply that starts with '!'.
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort start = 0;
                    ushort len = 0;

                    // Mapping request with count 2, for the two registers of the 32-bit value.
                    if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 2, ref start, ref len))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // Fallback uses function 16 (0x10), Write Multiple Registers.
                        start = 16;
                        ushort tmp = 0;
                        byte h = 0, l = 0, hh = 0, hl = 0;
                        // The preset is split into two 16-bit words and each word into high and
                        // low bytes: 0x00012345 gives h 23, l 45, hh 00, hl 01.
                        tmp = (ushort)(preset % 65536);
                        h = (byte)((tmp / 256) & 0xFF);
                        l = (byte)((tmp % 256) & 0xFF);
                        tmp = (ushort)(preset / 65536);
                        hh = (byte)((tmp / 256) & 0xFF);
                        hl = (byte)((tmp % 256) & 0xFF);
                        // Frame: address, function, register 96 + 2n, quantity 2, byte count 4,
                        // then the low word and the high word. Channel 0 with the preset above
                        // gives "01 10 00 60 00 02 04 23 45 00 01".
                        p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 02 04 {3:X2} {4:X2} {5:X2} {6:X2}", io.netAddress, start, 96 + chIndex * 2, h, l, hh, hl);
                        byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] aBuf = new byte[1024];
                        retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                            retCode = NoError;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        }
                    }
                    else
                    {
                        // The mapped write hands len and the full 32-bit preset to
                        // ModFun.modWriteLong.
                        retCode = ModFun.modWriteLong(io,ref p,len, preset, false);
                    }
                    break;

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
        }
        //*********************************
        // 設定開啟或關閉浮點數輸出
        //*********************************        
        public static short Set_FloatFreq(CIO io, ref CmdDebug p, short en)
        {
            // Switches the module's floating-point frequency output on or off through a DCON slot
            // command. The request is sent without an offline record and without checking
            // io.isOffline.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p = new CmdDebug("");
            p.cmdType = (byte)CmdType.SET;
            // The name has no channel part, and the command carries only the slot; Get_FloatFreq
            // uses the same name.
            p.cmdName = String.Format("En_Float_Freq");
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                        }
                        else//remote
                        {
                            // en & 1 keeps only the lowest bit, so en 2 sends 0 and en 3 sends 1.
                            // Address 0x01, slot 2 and en 1 give "~01S2F1".
                            stCmd = String.Format("~{0:X2}S{1:X1}F{2:X1}", io.netAddress, io.slotLocate, (en & 1));
                        }
                        p.cmd = stCmd;
                        retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        if (retCode == NoError)
                        {                            
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        break;
                    }            
            }
            return retCode;
        }
        //*********************************
        // 取得之某位置浮點數頻率值開啟或關閉
        //*********************************
        public static short Get_FloatFreq(CIO io, ref CmdDebug p, ref short en)
        {
            // Reads the floating-point output switch that Set_FloatFreq writes, sending the same
            // command without the value digit.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p = new CmdDebug("");
            p.cmdType = (byte)CmdType.GET;
            p.cmdName = String.Format("En_Float_Freq");
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                        }
                        else//remote
                        {
                            // Address 0x01 and slot 2 give "~01S2F".
                            stCmd = String.Format("~{0:X2}S{1:X1}F", io.netAddress, io.slotLocate);
                        }
                        p.cmd = stCmd;
                        retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                            else
                            {
                                // The switch is one decimal digit after '!' and the address:
                                // "!011" gives 1.
                                en = Convert.ToInt16(stRet.Substring(3, 1));
                            }
                        }
                        break;
                    }
            }
            return retCode;
        }
	    //*********************************
	    // 取得之某位置計數預設值
	    //*********************************
	    public static short GetPresetCounterValue_CF(CIO io, ref CmdDebug p, short chIndex, ref uint preset)
	    {
            // Reads channel chIndex's preset. On the DCON path the reply comes from the offline
            // record or from the module, and a module reply also refreshes the record. The Modbus
            // fallback reads the registers that SetPresetCounterValue_CF's fallback writes.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p = new CmdDebug("");
            p.cmdType = (byte)CmdType.GET;
            p.cmdName = String.Format("CH{0}_PRESET_COUNTER", chIndex);
            if (io.useProtocol < Protocol.Modbus)//dcon
            {
                string stCmd = String.Empty;
                string stRet = String.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    // Request "@AAGN": address 0x01 and channel 2 give "@01G2".
                    stCmd = String.Format("@{0:X2}G{1:X1}", io.netAddress, chIndex);
                }
                else//remote
                {
                    stCmd = String.Format("@{0:X2}S{1:X1}C{2:X1}G", io.netAddress, io.slotLocate, chIndex);
                }
                p.cmd = stCmd;
                int slotNum = -1;
                string str = String.Empty;
                // Slot-mounted or offline modules that are not remote8K first rebuild a reply from
                // the record named by p.cmdName.
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    slotNum = -1;
                    str = OffLineIO.GetCmd(io.slotLocate, p.cmdName, ref slotNum);
                    // An empty record or a negative slotNum marks the record as unavailable and is
                    // reported as TimeOut; when online, the exchange below replaces that status.
                    if ((str == String.Empty) || (slotNum < 0)) retCode = (short)ErrorCode.TimeOut;
                    else
                    {
                        // The reply is rebuilt from the record. The two characters before its last
                        // one are read as a hex byte and become the lead character; the address
                        // follows in two hex digits, then eight characters from index 4. If GetCmd
                        // returns the text UpdateCmd is given below, e.g. "40P2000003E821F", the
                        // result is "!01000003E8".
                        string str1 = Convert.ToChar(Convert.ToByte(str.Substring(str.Length - 3, 2), 16)).ToString();
                        string str4 = str.Substring(4, 8);
                        stRet = String.Format("{0}{1:X2}{2}", str1, io.netAddress, str4);
                        retCode = (short)0;
                    }
                }
                // Online, the module's reply always replaces the rebuilt one, so the record only
                // answers while offline.
                if (!io.isOffline)
                {
                    retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                }
                if (retCode == NoError)
                {
                    p.responseTime = responseTime;
                    p.rec = stRet;
                    // Eight hex digits after '!' and the address hold the preset: "!01000003E8"
                    // gives 1000, and "!01FFFFFFFF" gives 4294967295 because ToUInt32 has no sign.
                    if (stRet[0] == '!')
                    {
                        preset = Convert.ToUInt32(stRet.Substring(3, 8), 16);
                        // The record refresh only requires a slot and no remote8K flag, not an
                        // online session, so an offline read writes the value it just took from
                        // the record back into it.
                        if (io.slotLocate >= 0 && !io.module.remote8K) 
                        {
                            slotNum = -1;
						    // The string this GetCmd returns is overwritten two lines later; what
						    // remains of the call is the slotNum it sets through ref, which
						    // UpdateCmd then receives.
						    str = OffLineIO.GetCmd(io.slotLocate, (p.cmdName), ref slotNum);
						    string str1=stRet.Substring(3);
						    // The refreshed record is "40P", the channel in decimal, the reply
						    // data after the address, and "21F"; "40" is the same lead-character
						    // hex that SetPresetCounterValue_CF passes to SetCmd.
						    str = "40P" + chIndex.ToString() + str1 + "21F";
						    string str2 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, p.cmdName, str);
                        }
                        retCode = NoError;
                    }
                    else retCode = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                ushort start = 0;
                ushort len = 0;
                string stRet = String.Empty;

                if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 2, ref start, ref len))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    start = 3;
                    // Function 03 on registers 96 + 2n and 96 + 2n + 1: channel 1 gives "01 03 00
                    // 62 00 02".
                    p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 02", io.netAddress, start, 96 + chIndex * 2);
                    byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] aBuf = new byte[1024];
                    retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                    if (retCode == NoError)
                    {
                        // Low word first, matching the setter's fallback. Multiplying by 256,
                        // 65536 and 0x1000000 is the same as shifting left by 8, 16 and 24 bits.
                        preset = (uint)((uint)(aBuf[3] * 256) + aBuf[4] + (uint)(aBuf[5] * 0x1000000) + (uint)(aBuf[6] * 65536));
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        retCode = NoError;
                    }
                    else
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                    }
                }
                else
                {
                    // The mapped read writes into preset through ref.
                    retCode = ModFun.modReadLong(io, ref p, start, len, ref preset, false);
                }
            }

		    return retCode;
	    }
	    //*********************************
	    // 設定之某位置計數最大值
	    //*********************************
	    public static short SetMaxCounter_CF(CIO io, ref CmdDebug p, short chIndex, uint max)
	    {
            // Writes the upper count limit of channel chIndex. It follows SetPresetCounterValue_CF
            // step for step, but uses the DCON '$' and '3' command and Modbus registers 64 + 2n
            // instead of 96 + 2n.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p = new CmdDebug("");
            p.cmdType = (byte)CmdType.SET;
            // Name and record key are shared with GetMaxCounter_CF.
            p.cmdName = String.Format("CH{0}_MAX_COUNTER", chIndex);
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // '$', address, '3', channel, eight hex digits: address 0x01, channel
                            // 0 and max 0xFFFFFFFF give "$0130FFFFFFFF".
                            stCmd = String.Format("${0:X2}3{1:X1}{2:X8}", io.netAddress, chIndex, max);
                        }
                        else//remote
                        {
                            stCmd = String.Format("${0:X2}S{1:X1}C{2:X1}3{3:X8}", io.netAddress, io.slotLocate, chIndex, max);
                        }
                        p.cmd = stCmd;
                        // Record step as for the preset, with lead-character hex "24" for '$' and
                        // stored text "30FFFFFFFF" in the example above.
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        { 
                            int slotNum = -1;
                            string val = stCmd.Substring(3);
                            stRet = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref slotNum, string.Format("{0:X2}", Convert.ToByte(stCmd[0])), (p.cmdName), val);
                            if (slotNum < 0) retCode = (short)ErrorCode.TimeOut;
                            else retCode = 0;
                        }
                        // Online, the exchange's status overrides the record step's, so the
                        // returned code reflects the module.
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {                            
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort start = 0;
                    ushort len = 0;

                    if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 2, ref start, ref len))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        start = 16;
                        ushort tmp = 0;
                        byte h = 0, l = 0, hh = 0, hl = 0;
                        // Same word and byte split as the preset: max 100000, which is 0x000186A0,
                        // gives h 86, l A0, hh 00, hl 01.
                        tmp = (ushort)(max % 65536);
                        h = (byte)((tmp / 256) & 0xFF);
                        l = (byte)((tmp % 256) & 0xFF);
                        tmp = (ushort)(max / 65536);
                        hh = (byte)((tmp / 256) & 0xFF);
                        hl = (byte)((tmp % 256) & 0xFF);
                        // Function 16 to register 64 + 2n: channel 1 targets register 0x42.
                        p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 02 04 {3:X2} {4:X2} {5:X2} {6:X2}", io.netAddress, start, 64 + chIndex * 2, h, l, hh, hl);
                        byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] aBuf = new byte[1024];
                        retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                            retCode = NoError;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        }
                    }
                    else
                    {
                        // Mapped write through ModFun.modWriteLong with len and the 32-bit limit.
                        retCode = ModFun.modWriteLong(io, ref p, len, max, false);
                    }
                    break;

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 取得之某位置計數最大值
	    //*********************************
	    public static short GetMaxCounter_CF(CIO io, ref CmdDebug p, short chIndex, ref uint max)
	    {
            // Reads channel chIndex's count limit, mirroring GetPresetCounterValue_CF: a
            // record-first DCON read with write-back, or a function 03 read of registers 64 + 2n.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p = new CmdDebug("");
            p.cmdType = (byte)CmdType.GET;
            p.cmdName = String.Format("CH{0}_MAX_COUNTER", chIndex);
            if (io.useProtocol < Protocol.Modbus)//dcon
            {
                string stCmd = String.Empty;
                string stRet = String.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    // Request "$AA3N", the setter's command without the value digits: address 0x01
                    // and channel 0 give "$0130".
                    stCmd = String.Format("${0:X2}3{1:X1}", io.netAddress, chIndex);
                }
                else//remote
                {
                    stCmd = String.Format("${0:X2}S{1:X1}C{2:X1}3", io.netAddress, io.slotLocate, chIndex);
                }
                p.cmd = stCmd;
                int slotNum = -1;
                string str = String.Empty;
                // Record lookup under "CH{n}_MAX_COUNTER". The reply is rebuilt from the
                // lead-character byte, the address and eight characters from index 4.
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    slotNum = -1;
                    str = OffLineIO.GetCmd(io.slotLocate, p.cmdName, ref slotNum);
                    if ((str == String.Empty) || (slotNum < 0)) retCode = (short)ErrorCode.TimeOut;
                    else
                    {
                        string str1 = Convert.ToChar(Convert.ToByte(str.Substring(str.Length - 3, 2), 16)).ToString();
                        string str4 = str.Substring(4, 8);
                        stRet = String.Format("{0}{1:X2}{2}", str1, io.netAddress, str4);
                        retCode = (short)0;
                    }
                }
                if (!io.isOffline)
                {
                    retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                }
                if (retCode == NoError)
                {
                    p.responseTime = responseTime;
                    p.rec = stRet;
                    if (stRet[0] == '!')
                    {
                        // Eight hex digits: "!01000186A0" gives 100000.
                        max = Convert.ToUInt32(stRet.Substring(3, 8), 16);
				        // Write-back only for slot-mounted modules that are not remote8K.
				        if (io.slotLocate >= 0 && !io.module.remote8K) 
                        {
                            slotNum = -1;
                            str = OffLineIO.GetCmd(io.slotLocate, (p.cmdName), ref slotNum);
                            string str1 = stRet.Substring(3);
						    // Record text is "243", hex of '$' followed by the command letter '3',
						    // then the decimal channel, the reply data after the address, and
						    // "21F", which puts the data at index 4 where the rebuild above reads
						    // it.
						    str = "243" + chIndex.ToString() + str1 + "21F";
						    string str2 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, p.cmdName, str);
                        }
                        retCode = NoError;
                    }
                    else retCode = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                ushort start = 0;
                ushort len = 0;
                string stRet = String.Empty;

                if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 2, ref start, ref len))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    start = 3;
                    // Function 03 fallback: channel 0 reads "01 03 00 40 00 02".
                    p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 02", io.netAddress, start, 64 + chIndex * 2);
                    byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] aBuf = new byte[1024];
                    retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                    if (retCode == NoError)
                    {
                        // Low word first: data 86 A0 00 01 give 100000.
                        max = (uint)((uint)(aBuf[3] * 256) + aBuf[4] + (uint)(aBuf[5] * 0x1000000) + (uint)(aBuf[6] * 65536));
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        retCode = NoError;
                    }
                    else
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                    }
                }
                else
                {
                    retCode = ModFun.modReadLong(io, ref p, start, len, ref max, false);
                }
            }

            return retCode;
	    }
	    //*********************************
	    // 設定計數器告警模式
	    //*********************************
	    public static short SetModuleMode_CF(CIO io, ref CmdDebug p, short mode)
	    {
            // Sets the module's counter alarm mode. p is not replaced, so the caller's CmdDebug
            // must exist. The Modbus branch always sends its fixed single-coil frame and does not
            // call GetModbusCmd.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType =  (byte)CmdType.SET;
            p.cmdName = "CF_ALARM_MODE";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // '~', address, 'A', mode digit: address 0x01 and mode 1 give "~01A1".
                            stCmd = "~" + string.Format("{0:X2}A{1:X1}", io.netAddress,mode);
                        }
                        else//remote
                        {
                            stCmd = "~" + string.Format("{0:X2}S{1:X1}A{2:X1}", io.netAddress, io.slotLocate, mode);
                        }
                        p.cmd = stCmd;
                        // The "CF_ALARM_MODE" record receives the text after the address, "A1" in
                        // the example. GetOutputAlarmState_CF reads character 3 of this record to
                        // choose between its two record layouts.
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int slotNum = -1;
                            string val = stCmd.Substring(3);
                            stRet = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref slotNum, string.Format("{0:X2}", Convert.ToByte(stCmd[0])), (p.cmdName), val);
                            if (slotNum < 0) retCode = (short)ErrorCode.TimeOut;
                            else retCode = 0;
                        }
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {                            
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    // Function 05, Write Single Coil, on coil 0x8B: mode 0 sends 00 00, which is
                    // off, and any other mode sends FF 00, which is on, so only the zero or
                    // non-zero distinction reaches a Modbus module.
                    short start = 5;
                    if (mode == 0) p.cmd = string.Format("{0:X2} {1:X2} 00 8B 00 00", io.netAddress, start);
                    else p.cmd = string.Format("{0:X2} {1:X2} 00 8B FF 00", io.netAddress, start);
                    byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] aBuf = new byte[1024];
                    retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                    if (retCode == NoError)
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        retCode = NoError;
                    }
                    else
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                    }
                    break;

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 取得計數器告警狀態
	    //*********************************
	    public static short GetModuleMode_CF(CIO io, ref CmdDebug p, ref short mode)
	    {
            // Reads the alarm mode set by SetModuleMode_CF. Like the setter it writes into the
            // caller's p, and its Modbus branch uses a fixed frame without a mapping request.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.GET;
            p.cmdName = "CF_ALARM_MODE";
            if (io.useProtocol < Protocol.Modbus)//dcon
            {
                string stCmd = String.Empty;
                string stRet = String.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    // Address 0x01 gives "~01A".
                    stCmd = "~" + string.Format("{0:X2}A", io.netAddress);
                }
                else//remote
                {
                    stCmd = "~" + string.Format("{0:X2}S{1:X1}A", io.netAddress, io.slotLocate);
                }
                p.cmd = stCmd;
                int slotNum = -1;
                string str = String.Empty;
                // The "CF_ALARM_MODE" record is rebuilt as lead character, address and the single
                // character at index 3.
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    slotNum = -1;
                    str = OffLineIO.GetCmd(io.slotLocate, p.cmdName, ref slotNum);
                    if ((str == String.Empty) || (slotNum < 0)) retCode = (short)ErrorCode.TimeOut;
                    else
                    {
                        string str1 = Convert.ToChar(Convert.ToByte(str.Substring(str.Length - 3, 2), 16)).ToString();
                        string str4 = str.Substring(3, 1);
                        stRet = String.Format("{0}{1:X2}{2}", str1, io.netAddress, str4);
                        retCode = (short)0;
                    }
                }
                if (!io.isOffline)
                {
                    retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                }
                if (retCode == NoError)
                {
                    p.responseTime = responseTime;
                    p.rec = stRet;
                    if (stRet[0] == '!')
                    {
                        // One hex digit after the address: "!011" gives 1.
                        mode = Convert.ToInt16(stRet.Substring(3, 1), 16);
                        if ((io.slotLocate >= 0) && (!io.module.remote8K))
                        {
                            slotNum = -1;
						    str = OffLineIO.GetCmd(io.slotLocate, (p.cmdName), ref slotNum);
						    string str1=stRet.Substring(3);
						    // "7E" is the hex of '~'. The record becomes "7EA", the reply data
						    // after the address, and "21F", which leaves the mode digit at index
						    // 3, where both the rebuild above and GetOutputAlarmState_CF read it.
						    str = "7EA" + str1 + "21F";
						    string str2 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, p.cmdName, str);
                        }
                        retCode = NoError;
                    }
                    else retCode = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                short start = 1;
                // Function 01 for the single coil 0x8B that SetModuleMode_CF writes.
                p.cmd = string.Format("{0:X2} {1:X2} 00 8B 00 01", io.netAddress, start);
                byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                byte[] aBuf = new byte[1024];
                retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                
                if (retCode == NoError)
                {
                    // The first data byte carries the coil in bit 0, so mode is 0 or 1 on this
                    // path.
                    mode = aBuf[3];
				    p.responseTime = responseTime;
				    p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                    retCode = NoError;
                }
                else
                {
					p.responseTime = responseTime;
				    p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                }
            }
            return retCode;
	    }
	    //*********************************
	    // 清除計數器告警閂鎖
	    //*********************************
	    public static short ClearAlarmLatch_CF(CIO io, ref CmdDebug p)
	    {
            // Clears the latched counter alarm. Offline, nothing is sent and no record is written;
            // the method simply reports success.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.CLEAR;
            p.cmdName = "COUNTER_ALARM_LATCH";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                             // Address 0x01 gives "@01CA"; the slot form is "@01S2CA" for slot 2.
                             stCmd = "@" + string.Format("{0:X2}CA", io.netAddress);
                        }
                        else//remote
                        {
                            stCmd = "@" + string.Format("{0:X2}S{1:X1}CA", io.netAddress, io.slotLocate);
                        }
                        p.cmd = stCmd;
                        if (io.isOffline)
                        {
                            retCode = NoError;
                            // The canned "!01" stays local: p.rec and p.responseTime are not
                            // filled on the offline path.
                            stRet = "!01";
                        }
                        else
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, stCmd, ref stRet, ref responseTime);
                            if (retCode == NoError)
                            {                            
                                p.responseTime = responseTime;
                                p.rec = stRet;
                                if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                            }
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    short start = 5;
                    // Function 05 on coil 0x8C, always with FF 00.
                    p.cmd = string.Format("{0:X2} {1:X2} 00 8C FF 00", io.netAddress, start);
                    byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] aBuf = new byte[1024];
                    retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                    if (retCode == NoError)
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        retCode = NoError;
                    }
                    else
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                    }
                    break;

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }

	    //*********************************
	    // 清除計數值
	    //*********************************
	    public static short ClearCounter_CF(CIO io, ref CmdDebug p, short chIndex)
	    {
            // Resets channel chIndex's count. The DCON command is recorded like a setter's under
            // "CH{n}_COUNTER"; over Modbus a fixed single-coil frame is chosen by the module ID,
            // without a mapping request.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p = new CmdDebug("");
            p.cmdType = (byte)CmdType.CLEAR;
            p.cmdName = String.Format("CH{0}_COUNTER", chIndex);
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // '$', address, '6', channel: address 0x01 and channel 3 give "$0163".
                            stCmd = "$" + string.Format("{0:X2}6{1:X1}", io.netAddress, chIndex);
                        }
                        else//remote
                        {
                            // Slot form "$01S2C36" for slot 2, channel 3.
                            stCmd = "$" + string.Format("{0:X2}S{1:X1}C{2:X1}6", io.netAddress, io.slotLocate,chIndex);
                        }
                        p.cmd = stCmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int slotNum = -1;
                            string val = stCmd.Substring(3);
                            stRet = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref slotNum, string.Format("{0:X2}", Convert.ToByte(stCmd[0])), (p.cmdName), val);
                            if (slotNum < 0) retCode = (short)ErrorCode.TimeOut;
                            else retCode = 0;
                        }
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    short start = 5;
                    // Function 05 with FF 00 to a coil chosen by ID. An ID containing "7088" uses
                    // 64 + n, an ID exactly equal to "7084" uses 0x0200 + n, and every other ID
                    // uses 132 + n, so channel 3 hits coil 0x43, 0x0203 or 0x87. The first test
                    // matches anywhere in the ID, the second only the whole ID.
                    if ((io.module.ID.IndexOf("7088") >= 0)) p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} FF 00", io.netAddress, start, 64 + (byte)chIndex);
                    else if (io.module.ID == "7084") p.cmd = String.Format("{0:X2} {1:X2} 02 {2:X2} FF 00", io.netAddress, start, (byte)chIndex);
                    else p.cmd = String.Format("{0:X2} {1:X2} 00 {2:X2} FF 00", io.netAddress, start, 132 + (byte)chIndex);
                    byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] aBuf = new byte[1024];
                    retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                    if (retCode == NoError)
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        retCode = NoError;
                    }
                    else
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                    }
                    break;

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }

	    //*********************************
	    // 設定告警Hi Limit 值
	    //*********************************
	    public static short SetAlarmHiLimit_CF(CIO io, ref CmdDebug p, short chIndex, uint limit)
	    {
            // Writes the alarm limit. DCON tells apart only channel 0, sent with 'PA', from every
            // other channel, sent with 'SA'. Modbus writes registers 128 + 2n with a fixed frame
            // and no mapping request.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p = new CmdDebug("");
            p.cmdType = (byte)CmdType.SET;
            p.cmdName = String.Format("CH{0}_CF_ALARM_VALUE", chIndex);
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            if (chIndex == 0)
                            {
                                // Limit 500 on channel 0 at address 0x01 gives "@01PA000001F4";
                                // any other chIndex gives "@01SA000001F4".
                                stCmd = String.Format("@{0:X2}PA{1:X8}", io.netAddress, limit);
                            }
                            else
                            {
                                stCmd = String.Format("@{0:X2}SA{1:X8}", io.netAddress, limit);
                            }
                        }
                        else//remote
                        {
                            if (chIndex == 0)
                            {
                                stCmd = String.Format("@{0:X2}S{1:X1}PA{2:X8}", io.netAddress, io.slotLocate, limit);
                            }
                            else
                            {
                                stCmd = String.Format("@{0:X2}S{1:X1}SA{2:X8}", io.netAddress, io.slotLocate, limit);
                            }
                        }
                        p.cmd = stCmd;
                        // The record key contains chIndex, so channels 1, 2 and up each get their
                        // own record even though they all send the same 'SA' text.
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int slotNum = -1;
                            string val = stCmd.Substring(3);
                            stRet = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref slotNum, string.Format("{0:X2}", Convert.ToByte(stCmd[0])), (p.cmdName), val);
                            if (slotNum < 0) retCode = (short)ErrorCode.TimeOut;
                            else retCode = 0;
                        }
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {                            
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    short start = 16;
                    ushort tmp = 0;
                    byte h = 0, l = 0, hh = 0, hl = 0;
                    // The limit is split into words and bytes as for the preset: 500 gives h 01, l
                    // F4, hh 00, hl 00.
                    tmp = (ushort)(limit % 65536);
                    h = (byte)((tmp / 256) & 0xFF);
                    l = (byte)((tmp % 256) & 0xFF);
                    tmp = (ushort)(limit / 65536);
                    hh = (byte)((tmp / 256) & 0xFF);
                    hl = (byte)((tmp % 256) & 0xFF);
                    // Function 16 to register 128 + 2n: channel 0 gives "01 10 00 80 00 02 04 01
                    // F4 00 00".
                    p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 02 04 {3:X2} {4:X2} {5:X2} {6:X2}", io.netAddress, start, 128 + chIndex * 2, h, l, hh, hl);
                    byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] aBuf = new byte[1024];
                    retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                    if (retCode == NoError)
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        retCode = NoError;
                    }
                    else
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                    }
                    break;

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }

	    //*********************************
	    // 取得告警Hi Limit 值
	    //*********************************
	    public static short GetAlarmHiLimit_CF(CIO io, ref CmdDebug p, short chIndex, ref uint limit)
	    {
            // Reads the alarm limit with the 'RP' request for channel 0 or 'RA' for any other
            // channel, or over Modbus with a fixed function 03 read of registers 128 + 2n.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p= new CmdDebug("");
            p.cmdType = (byte)CmdType.GET;
            p.cmdName = String.Format("CH{0}_CF_ALARM_VALUE", chIndex);
            if (io.useProtocol < Protocol.Modbus)//dcon
            {
                string stCmd = String.Empty;
                string stRet = String.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    if (chIndex == 0)
                    {
                        // Address 0x01 gives "@01RP" here and "@01RA" in the other branch.
                        stCmd = String.Format("@{0:X2}RP", io.netAddress);
                    }
                    else
                    {
                        stCmd = String.Format("@{0:X2}RA", io.netAddress);
                    }
                }
                else//remote
                {
                    if (chIndex == 0)
                    {
                        stCmd = String.Format("@{0:X2}S{1:X1}RP", io.netAddress, io.slotLocate);
                    }
                    else
                    {
                        stCmd = String.Format("@{0:X2}S{1:X1}RA", io.netAddress, io.slotLocate);
                    }
                }
                p.cmd = stCmd;
                int slotNum = -1;
                string str = String.Empty;
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    slotNum = -1;
                    // Record rebuild as in the other 32-bit getters, taking eight characters from
                    // index 4.
                    str = OffLineIO.GetCmd(io.slotLocate, p.cmdName, ref slotNum);
                    if ((str == String.Empty) || (slotNum < 0)) retCode = (short)ErrorCode.TimeOut;
                    else
                    {
                        string str1 = Convert.ToChar(Convert.ToByte(str.Substring(str.Length - 3, 2), 16)).ToString();
                        string str4 = str.Substring(4, 8);
                        stRet = String.Format("{0}{1:X2}{2}", str1, io.netAddress, str4);
                        retCode = (short)0;
                    }
                }
                if (!io.isOffline)
                {
                    retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                }
                if (retCode == NoError)
                {
                    p.responseTime = responseTime;
                    p.rec = stRet;
                    if (stRet[0] == '!')
                    {
                        // "!01000001F4" gives 500.
                        limit = Convert.ToUInt32(stRet.Substring(3, 8), 16);
                        if (io.slotLocate >= 0 && !io.module.remote8K) 
                        {
                            slotNum = -1;
						    str = OffLineIO.GetCmd(io.slotLocate, (p.cmdName), ref slotNum);
						    string str1=stRet.Substring(3);
                            // The record prefix follows the setter's channel split: "40PA" for
                            // channel 0 and "40SA" otherwise, each followed by the reply data and
                            // "21F".
                            if (chIndex == 0) str = "40PA" + str1 + "21F";
						    else str = "40SA" + str1 + "21F";
						    string str2 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, p.cmdName, str);
                        }
                        retCode = NoError;
                    }
                    else retCode = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                short start = 3;
                // The (byte) cast keeps the low eight bits of 128 + 2n before formatting; channel
                // 1 reads "01 03 00 82 00 02".
                p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 02", io.netAddress, start, (byte)(128 + chIndex * 2));
                byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                byte[] aBuf = new byte[1024];
                retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                if (retCode == NoError)
                {
                    limit = (uint)((uint)(aBuf[3] * 256) + aBuf[4] + (uint)(aBuf[5] * 0x1000000) + (uint)(aBuf[6] * 65536));
                    p.responseTime = responseTime;
                    p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                    retCode = NoError;
                }
                else
                {
                    p.responseTime = responseTime;
                    p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                }
            }

		    return retCode;
	    }

	    //*********************************
	    // 設定告警DO(reserved)
	    //*********************************
	    public static short SetDOOutput_CF(CIO io, ref CmdDebug p, short DOut )
	    {
            // Sets the alarm digital outputs from DOut. p is not replaced. DCON sends DOut as two
            // hex digits; Modbus writes io.module.doCh coils from the low byte of DOut.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.SET;
            p.cmdName = "CF_DO_OUTPUT";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                             // DOut 5 at address 0x01 gives "@01DO05".
                             stCmd = "@" + string.Format("{0:X2}DO{1:X2}", io.netAddress,DOut);
                        }
                        else//remote
                        {
                            stCmd = "@" + string.Format("{0:X2}S{1:X1}DO{2:X2}", io.netAddress, io.slotLocate, DOut);
                        }
                        p.cmd = stCmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int slotNum = -1;
                            string val = stCmd.Substring(3);
                            stRet = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref slotNum, string.Format("{0:X2}", Convert.ToByte(stCmd[0])), (p.cmdName), val);
                            if (slotNum < 0) retCode = (short)ErrorCode.TimeOut;
                            else retCode = 0;
                        }
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {                            
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort start = 0x0F;
                    ushort len=0;
                    
                    // Module-wide mapping request, chIndex -1 and count 1. start is preset to
                    // 0x0F, and the fallback frame uses whatever start holds after the call as its
                    // function code.
                    if (!ModbusTool.GetModbusCmd(io,ref p, (short)-1,1, ref start, ref len))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // Function 0x0F, Write Multiple Coils, from coil 0 for doCh coils with one
                        // data byte. DOut 5 with doCh 2 gives "01 0F 00 00 00 02 01 05", which
                        // turns coil 0 on and coil 1 off.
                        p.cmd = string.Format("{0:X2} {1:X2} 00 00 00 {2:X2} 01 {3:X2}", io.netAddress, start, io.module.doCh, (byte)(DOut & 0xFF));
                        byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] aBuf = new byte[1024];
                     
                        retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                            retCode = NoError;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        }
                    }
                    else
                    {
                        // The mapped path writes the same single byte through
                        // ModFun.modWriteCoils, passing io.module.doCh with the one-byte buffer.
                        byte[] xx = new byte[1];
                        xx[0]=(byte)(DOut & 0xFF);
                        short ch = io.module.doCh;
                        retCode = ModFun.modWriteCoils(io, ref p,len, ch, 1, xx);
                    }
                    break;

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }


	    //*********************************
	    // 設定告警模式
	    //*********************************
	    public static short SetAlarmStatus_CF(CIO io, ref CmdDebug p, byte mode, byte status)
	    {
            // Enables or disables counter alarms. With mode 0, two per-channel commands go out,
            // one for channel 0 and one for channel 1. With any other mode, a single module
            // command selects 'M', 'L' or disabled. On the DCON path p is replaced for each
            // command, so it ends up describing the last one sent; the Modbus path writes into the
            // caller's p.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        string stCmd1 = String.Empty;
                        string stRet1 = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // In mode 0 status is a two-bit mask: bit 0 enables channel 0 and bit
                            // 1 enables channel 1, so status 2 sends "@01DA0" and then "@01EA1".
                            if (mode == 0)
                            {
                                switch (status)
                                {
                                    case 0: stCmd = "@" + string.Format("{0:X2}DA0", io.netAddress);
                                        stCmd1 = "@" + string.Format("{0:X2}DA1", io.netAddress);
                                        break;
                                    case 1: stCmd = "@" + string.Format("{0:X2}EA0", io.netAddress);
                                        stCmd1 = "@" + string.Format("{0:X2}DA1", io.netAddress);
                                        break;
                                    case 2: stCmd = "@" + string.Format("{0:X2}DA0", io.netAddress);
                                        stCmd1 = "@" + string.Format("{0:X2}EA1", io.netAddress);
                                        break;
                                    case 3: stCmd = "@" + string.Format("{0:X2}EA0", io.netAddress);
                                        stCmd1 = "@" + string.Format("{0:X2}EA1", io.netAddress);
                                        break;
                                }
                                p = new CmdDebug("");
                                p.cmd = stCmd;
                                p.cmdType = (byte)CmdType.SET;
                                p.cmdName = "CH0_CF_ALARM_STATUS";
                                // The first command is recorded under "CH0_CF_ALARM_STATUS" when
                                // the slot or offline condition holds.
                                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                                {
                                    int slotNum = -1;
                                    string val = stCmd.Substring(3);
                                    stRet = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref slotNum, string.Format("{0:X2}", Convert.ToByte(stCmd[0])), (p.cmdName), val);
                                    if (slotNum < 0) retCode = (short)ErrorCode.TimeOut;
                                    else retCode = 0;
                                }
                                if (!io.isOffline)
                                {
                                    retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                                }
                                if (retCode == NoError)
                                {                                    
                                    p.responseTime = responseTime;
                                    p.rec = stRet;
                                    if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                                }
                                // A 10 ms pause separates the two commands.
                                Thread.Sleep(10);
                                // A new CmdDebug for the second command, so the first command's
                                // debug data is not handed back to the caller.
                                p = new CmdDebug("");
                                p.cmd = stCmd1;
                                p.cmdType = (byte)CmdType.SET;
                                p.cmdName = "CH1_CF_ALARM_STATUS";
                                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                                {
                                    int slotNum = -1;
                                    string val = stCmd1.Substring(3);
                                    // The second command is recorded under "CH1_CF_ALARM_STATUS";
                                    // both commands start with '@', so the lead-character hex is
                                    // "40" for both.
                                    stRet = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref slotNum, string.Format("{0:X2}", Convert.ToByte(stCmd[0])), "CH1_CF_ALARM_STATUS", val);
                                    if (slotNum < 0) retCode = (short)ErrorCode.TimeOut;
                                    else retCode = 0;
                                }
                                if (!io.isOffline)
                                {
                                    // The status of this second exchange replaces the first one's,
                                    // and it is the one returned.
                                    retCode = IOAPI.doDCONCmd(io, p, ref dataLen, stCmd1, ref stRet1, ref responseTime);
                                }
                                if (retCode == NoError)
                                {                                    
                                    p.responseTime = responseTime;
                                    p.rec = stRet1;
                                    if (stRet1[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                                }
                            }
                            else
                            {
                                // Outside mode 0, status 0 sends "@01DA", status 77 sends
                                // "@01EAM", and any other value sends "@01EAL".
                                if (status == 0) stCmd = "@" + string.Format("{0:X2}DA", io.netAddress);
                                else
                                {
                                    if (status == 77) stCmd = "@" + string.Format("{0:X2}EAM", io.netAddress);
                                    else stCmd = "@" + string.Format("{0:X2}EAL", io.netAddress);
                                }
                                p = new CmdDebug("");
                                p.cmd = stCmd;
                                p.cmdType = (byte)CmdType.SET;
                                p.cmdName = "CH0_CF_ALARM_STATUS";
                                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                                {
                                    int slotNum = -1;
                                    string val = stCmd.Substring(3);
                                    stRet = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref slotNum, string.Format("{0:X2}", Convert.ToByte(stCmd[0])), "CH0_CF_ALARM_STATUS", val);
                                    if (slotNum < 0) retCode = (short)ErrorCode.TimeOut;
                                    else retCode = 0;
                                }
                                if (!io.isOffline)
                                {
                                    retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                                }
                                if (retCode == NoError)
                                {                                    
                                    p.responseTime = responseTime;
                                    p.rec = stRet;
                                    if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                                }
                            }

                        }
                        else//remote
                        {
                            // The slot form sends the same sequences with 'S' and the slot digit
                            // after the address, but without offline records or an isOffline
                            // check.
                            if (mode == 0)
                            {
                                switch (status)
                                {
                                    case 0: stCmd = "@" + string.Format("{0:X2}S{1:X1}DA0", io.netAddress, io.slotLocate);
                                        stCmd1 = "@" + string.Format("{0:X2}S{1:X1}DA1", io.netAddress, io.slotLocate);
                                        break;
                                    case 1: stCmd = "@" + string.Format("{0:X2}S{1:X1}EA0", io.netAddress, io.slotLocate);
                                        stCmd1 = "@" + string.Format("{0:X2}S{1:X1}DA1", io.netAddress, io.slotLocate);
                                        break;
                                    case 2: stCmd = "@" + string.Format("{0:X2}S{1:X1}DA0", io.netAddress, io.slotLocate);
                                        stCmd1 = "@" + string.Format("{0:X2}S{1:X1}EA1", io.netAddress, io.slotLocate);
                                        break;
                                    case 3: stCmd = "@" + string.Format("{0:X2}S{1:X1}EA0", io.netAddress, io.slotLocate);
                                        stCmd1 = "@" + string.Format("{0:X2}S{1:X1}EA1", io.netAddress, io.slotLocate);
                                        break;
                                }
                                p = new CmdDebug("");
                                p.cmd = stCmd;
                                p.cmdType = (byte)CmdType.SET;
                                p.cmdName = "CH0_CF_ALARM_STATUS";
                                retCode = IOAPI.doDCONCmd(io, p, ref dataLen, stCmd, ref stRet, ref responseTime);
                                if (retCode == NoError)
                                {
                                    p.responseTime = responseTime;
                                    p.rec = stRet;
                                    if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                                }
                                // Same 10 ms pause between the channel 0 and channel 1 commands on
                                // the slot form.
                                Thread.Sleep(10);
                                p = new CmdDebug("");
                                p.cmd = stCmd1;
                                p.cmdType = (byte)CmdType.SET;
                                p.cmdName = "CH1_CF_ALARM_STATUS";
                                retCode = IOAPI.doDCONCmd(io, p, ref dataLen, stCmd1, ref stRet1, ref responseTime);
                                if (retCode == NoError)
                                {
                                    p.responseTime = responseTime;
                                    p.rec = stRet1;
                                    if (stRet1[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                                }
                            }
                            else
                            {
                                if (status == 0) stCmd = "@" + string.Format("{0:X2}S{1:X1}DA", io.netAddress, io.slotLocate);
                                else
                                {
                                    if (status == 77) stCmd = "@" + string.Format("{0:X2}S{1:X1}EAM", io.netAddress, io.slotLocate);
                                    else stCmd = "@" + string.Format("{0:X2}S{1:X1}EAL", io.netAddress, io.slotLocate);
                                }
                                p = new CmdDebug("");
                                p.cmd = stCmd;
                                p.cmdType = (byte)CmdType.SET;
                                p.cmdName = "CH0_CF_ALARM_STATUS";
                                retCode = IOAPI.doDCONCmd(io, p, ref dataLen, stCmd, ref stRet, ref responseTime);
                                if (retCode == NoError)
                                {
                                    p.responseTime = responseTime;
                                    p.rec = stRet;
                                    if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                                }
                            }
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort start = 0;
                    ushort len = 0;
                    p.cmdType = (byte)CmdType.SET;
                    p.cmdName = "CF_ALARM_MODE_STATUS";                    
                    // The Modbus path names the request "CF_ALARM_MODE_STATUS" and asks for a
                    // module-wide mapping, chIndex -1 with count 1.
                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref start, ref len))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        start = 0x0F;
                        // Function 0x0F to coil 0x88 for two coils with one data byte. In mode 0
                        // the status mask goes out unchanged, so status 3 sets both coils.
                        if (mode == 0) p.cmd = string.Format("{0:X2} {1:X2} 00 88 00 02 01 {2:X2}", io.netAddress, start, status);
                        else 
                        {
                            // Outside mode 0 the value is translated: 0 sends 00, 77 sends 01 and
                            // 76 sends 03. In its mode 1, GetOutputAlarmState_CF maps 01 back to 1
                            // and 03 back to 2.
                            if (status == 0) p.cmd = string.Format("{0:X2} {1:X2} 00 88 00 02 01 00", io.netAddress, start);
					        else
                            {
                                if (status == 77) p.cmd = string.Format("{0:X2} {1:X2} 00 88 00 02 01 01", io.netAddress, start);
					            else if (status == 76) p.cmd = string.Format("{0:X2} {1:X2} 00 88 00 02 01 03", io.netAddress, start);			            
                            }
                        }
                        byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] aBuf = new byte[1024];
                        retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                            retCode = NoError;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        }
                    }
                    else
                    {
                        // The mapped path builds the same byte in a one-element buffer, with n 2
                        // matching the fallback's two coils. aBuf[0] stays 0 for any status other
                        // than 0, 77 and 76.
                        short n = 2;
                        short aoCh = 1;
                        byte[] aBuf = new byte[aoCh];
                        p.cmdType = (byte)CmdType.SET;
                        if (mode == 0) aBuf[0] = (byte)status;
                        else
                        {
                            if (status == 0) aBuf[0] = 0;
                            else
                            {
                                if (status == 77) aBuf[0] = 1;
                                else if (status == 76) aBuf[0] = 3;
                            }
                        }
                        retCode = ModFun.modWriteCoils(io, ref p, len, n, aoCh, aBuf);
                    }
                 
                    break;


                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }

	    //*********************************
	    // 取得 DO及模式告警狀態
	    //*********************************
	    public static short GetOutputAlarmState_CF(CIO io, ref CmdDebug p,  short mode, ref short status, byte[] DOBitArr)
	    {
            // Reads the alarm status digit and the alarm output bits. DCON gets both from one
            // "@AADI" reply. Modbus needs two reads, output coils first and alarm coils second, 10
            // ms apart. DOBitArr is filled by Utility.toBinary with io.module.doCh as the bit
            // count.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            // The DCON path writes into the caller's p; the Modbus path replaces p before each of
            // its two reads.
            p.cmdType = (short)CmdType.READ;
            p.cmdName = "CF_ALARM_DO_STATUS";
            if (io.useProtocol < Protocol.Modbus)//dcon
            {
                string stCmd = String.Empty;
                string stRet = String.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    // Address 0x01 gives "@01DI"; the slot form is "@01S2DI".
                    stCmd = "@" + string.Format("{0:X2}DI", io.netAddress);
                }
                else//remote
                {
                    stCmd = "@" + string.Format("{0:X2}S{1:X1}DI", io.netAddress, io.slotLocate);
                }
                p.cmd = stCmd;
                string str3 = String.Empty;
                string str4 = String.Empty;
                int slotNum = -1;
                // The "CF_ALARM_DO_STATUS" record supplies only the output byte, from index 4. The
                // rebuilt reply puts a '0' status digit in front of it, for example "!01005".
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    slotNum = -1;
                    string str = OffLineIO.GetCmd(io.slotLocate, p.cmdName, ref slotNum);
                    if ((str == String.Empty) || (slotNum < 0)) retCode = (short)ErrorCode.TimeOut;
                    else
                    {
                        string str1 = Convert.ToChar(Convert.ToByte(str.Substring(str.Length - 3, 2), 16)).ToString();
                        str3 = str.Substring(4, 2);
                        string str6 = "0" + str3;
                        stRet = String.Format("{0}{1:X2}{2}", str1, io.netAddress, str6);
                        retCode = (short)0;
                    }
                }
                if (!io.isOffline)
                {
                    retCode=IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                }
                if (retCode == NoError)
                {
                    p.responseTime = responseTime;
                    p.rec = stRet;
                    if (stRet[0] == '!')
                    {
                        // Reply layout: one hex status digit at index 3 and two hex output digits
                        // at indexes 4 and 5, so "!01305" gives status 3 and outputs 0x05.
                        status = Convert.ToInt16(stRet.Substring(3, 1), 16);
                        short HL = Convert.ToInt16(stRet.Substring(4, 2), 16);
                        // HL is spread into DOBitArr as doCh bits.
                        Utility.toBinary((uint)HL, io.module.doCh, DOBitArr);
                        
                        if ((io.slotLocate >= 0) && (!io.module.remote8K))
                        {
                            str3 = "";
						    string str5 = "";
						    string str6 = "";
						    slotNum = -1;
						    // The CF_ALARM_MODE record, written by SetModuleMode_CF and
						    // GetModuleMode_CF, picks the record layout: a "0" at character 3
						    // means the per-channel mode, where status is the two-bit mask.
						    str5 = OffLineIO.GetCmd(io.slotLocate, "CF_ALARM_MODE", ref slotNum);
						    if(str5.Substring(3, 1)=="0") {
							    // Per-channel mode: each status bit refreshes one channel record
							    // with an enable ("EA") or disable ("DA") text plus the channel
							    // digit. Status 1 gives "40EA021F" for channel 0 and "40DA121F"
							    // for channel 1.
							    switch (status)
							    { 
							    case 0:
								    // As in the other write-backs, each GetCmd result is
								    // overwritten at once; what remains is the slotNum it sets for
								    // the following UpdateCmd.
								    str3 =OffLineIO.GetCmd(io.slotLocate, "CH0_CF_ALARM_STATUS", ref slotNum);
								    str3 = "40DA021F";
								    str6 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, "CH0_CF_ALARM_STATUS", str3);
								    str3 = OffLineIO.GetCmd(io.slotLocate, "CH1_CF_ALARM_STATUS", ref slotNum);
								    str3 = "40DA121F";
								    str6 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, "CH1_CF_ALARM_STATUS", str3);
								    break;
							    case 1:
								    str3 = OffLineIO.GetCmd(io.slotLocate, "CH0_CF_ALARM_STATUS", ref slotNum);
								    str3 = "40EA021F";
								    str6 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, "CH0_CF_ALARM_STATUS", str3);
								    str3 = OffLineIO.GetCmd(io.slotLocate, "CH1_CF_ALARM_STATUS", ref slotNum);
								    str3 = "40DA121F";
								    str6 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, "CH1_CF_ALARM_STATUS", str3);
								    break;
							    case 2:
								    str3 =OffLineIO.GetCmd(io.slotLocate, "CH0_CF_ALARM_STATUS", ref slotNum);
								    str3 = "40DA021F";
								    str6 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, "CH0_CF_ALARM_STATUS", str3);
								    str3 = OffLineIO.GetCmd(io.slotLocate, "CH1_CF_ALARM_STATUS", ref slotNum);
								    str3 = "40EA121F";
								    str6 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, "CH1_CF_ALARM_STATUS", str3);
								    break;
							    case 3:
								    str3 = OffLineIO.GetCmd(io.slotLocate, "CH0_CF_ALARM_STATUS", ref slotNum);
								    str3 = "40EA021F";
								    str6 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, "CH0_CF_ALARM_STATUS", str3);
								    str3 = OffLineIO.GetCmd(io.slotLocate, "CH1_CF_ALARM_STATUS", ref slotNum);
								    str3 = "40EA121F";
								    str6 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, "CH1_CF_ALARM_STATUS", str3);
								    break;
							    }
						    } else {
							    // Other modes: both channel records get the same module-level
							    // text, "DA" for status 0, "EAM" for 1 and "EAL" for 2. This
							    // matches the Modbus mode 1 mapping, where status 1 and 2 come
							    // from coil values 01 and 03, which SetAlarmStatus_CF sends for 77
							    // and 76.
							    switch (status)
							    { 
							    case 0:
								    str3 =OffLineIO.GetCmd(io.slotLocate, "CH0_CF_ALARM_STATUS", ref slotNum);
								    str3 = "40DA21F";
								    str6 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, "CH0_CF_ALARM_STATUS", str3);
								    str3 = OffLineIO.GetCmd(io.slotLocate, "CH1_CF_ALARM_STATUS", ref slotNum);
								    str3 = "40DA21F";
								    str6 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, "CH1_CF_ALARM_STATUS", str3);
								    break;
							    case 1:
								    str3 = OffLineIO.GetCmd(io.slotLocate, "CH0_CF_ALARM_STATUS", ref slotNum);
								    str3 = "40EAM21F";
								    str6 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, "CH0_CF_ALARM_STATUS", str3);
								    str3 = OffLineIO.GetCmd(io.slotLocate, "CH1_CF_ALARM_STATUS", ref slotNum);
								    str3 = "40EAM21F";
								    str6 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, "CH1_CF_ALARM_STATUS", str3);
								    break;
							    case 2:
								    str3 =OffLineIO.GetCmd(io.slotLocate, "CH0_CF_ALARM_STATUS", ref slotNum);

								    str3 = "40EAL21F";
								    str6 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, "CH0_CF_ALARM_STATUS", str3);
								    str3 = OffLineIO.GetCmd(io.slotLocate, "CH1_CF_ALARM_STATUS", ref slotNum);
								    str3 = "40EAL21F";
								    str6 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, "CH1_CF_ALARM_STATUS", str3);
								    break;
							    }				
						    }
						    if (str3 == String.Empty || slotNum < 0) retCode = (short)ErrorCode.TimeOut;
						    else {
							    str4 = Convert.ToChar(Convert.ToByte(str3.Substring(str3.Length - 3, 2), 16)).ToString();
							    string str1 = str3.Substring(4, 2);
							    str6 = "0" + str1;
							    stRet = String.Format("{0}{1:X2}{2}", str4, io.netAddress, str6);
							    retCode = (short)0;
						    }
                        }
                        // Once the reply has passed the '!' check the method reports success,
                        // whatever the record refresh above produced.
                        retCode = NoError;
                    }
                    else retCode = (short)ErrorCode.ResultStrCheckError;
                }

                return retCode;
            }
            else
            {
                // First Modbus read: the alarm outputs, under the name "CF_ALARM_DO_STATUS".
                p = new CmdDebug("");
                p.cmdType = (short)CmdType.READ;
		        p.cmdName = "CF_ALARM_DO_STATUS";
                ushort start = 0;
                ushort len = 0;
                string str = String.Empty;

                if (!ModbusTool.GetModbusCmd(io, ref p, (short)-1, 1, ref start, ref len))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    start = 0x01;
                    // Function 01 from coil 0 for two coils, "01 01 00 00 00 02"; the first data
                    // byte holds both coil bits.
                    p.cmd = string.Format("{0:X2} {1:X2} 00 00 00 02", io.netAddress, start);
                    byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] aBuf = new byte[1024];
                    retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                    if (retCode == NoError)
                    {
                        // aBuf[3] is spread into doCh bits; a data byte of 02 means coil 1 on and
                        // coil 0 off.
                        Utility.toBinary(aBuf[3], io.module.doCh, DOBitArr);

						p.responseTime = responseTime;
						p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
					    retCode = NoError;
                    }
                    else
                    {
						p.responseTime = responseTime;
						p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                    }
                }
                else
                {
                    byte[] bits=new byte[1];
                    // The mapped path passes io.module.doCh as len1 and reads into one byte.
                    short len1=io.module.doCh;
                    retCode = ModFun.modReadCoils(io, ref p, start, len, len1, (short)1, bits);
                    if (retCode == NoError)
                    {
                        Utility.toBinary(bits[0], io.module.doCh, DOBitArr);
                    }
                }
                // A 10 ms pause before the second read, like the pause between the two DCON writes
                // in SetAlarmStatus_CF.
                System.Threading.Thread.Sleep(10);
                p = new CmdDebug("");
                p.cmdType = (short)CmdType.READ;
		        p.cmdName = "CF_ALARM_MODE_STATUS";
                // Second read: the alarm state, under "CF_ALARM_MODE_STATUS", the name
                // SetAlarmStatus_CF uses for its Modbus write.
                if (!ModbusTool.GetModbusCmd(io, ref p, (short)-1, 1, ref start, ref len))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    start = 0x01;
                    // Function 01 on coils 0x88 and 0x89, the two coils that SetAlarmStatus_CF's
                    // fallback writes.
                    p.cmd = string.Format("{0:X2} {1:X2} 00 88 00 02", io.netAddress, start);
                    byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] aBuf = new byte[1024];
                    retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                    if (retCode == NoError)
                    {
                        // Mode 1 translates coil values: 01 becomes 1, 03 becomes 2 and anything
                        // else 0. Mode 0 returns the raw two-bit mask.
                        if (mode == 1)
                        {
                            if (aBuf[3] == 1) status = 1;
                            else if (aBuf[3] == 3) status = 2;
                            else status = 0;
                        }
                        else 
                        {
                            status = aBuf[3];
                        }

                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        retCode = NoError;
                    }
                    else
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                    }
                }
                else
                {
                    byte[] bits=new byte[1];
                    short len1 = 2;
                    retCode = ModFun.modReadCoils(io, ref p, start, len, len1, (short)1,bits);
                    if (retCode == NoError)
                    {
                        if (mode == 1)
                        {
                            if (bits[0] == 1) status = 1;
                            else if (bits[0] == 3) status = 2;
                            else status = 0;
                        }
                        else 
                        {
                            status = bits[0];
                        }                        
                    }
                }
            }
            // On the Modbus path this is the status of the second read.
            return retCode;
	    }
        //*********************************
	    // 設定計數器致能
	    //*********************************
	    public static short SetCounterStatus_CF(CIO io, ref CmdDebug p, short chIndex, short status)
	    {
            // Enables or disables counting. Eight-channel DCON modules take a two-hex-digit status
            // for the whole module; other modules take a channel digit and one status digit. Over
            // Modbus the ID "7084" writes a holding register, and every other ID writes one coil
            // per channel.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p = new CmdDebug("");
            p.cmdType = (byte)CmdType.SET;
            // chIndex -1 gives the module-wide name, and below it also selects the
            // "ENABLE_COUNTSTATUS" record.
            if (chIndex == -1) p.cmdName = "COUNTER_ENABLE_STATUS";
            else p.cmdName = Var.CHStr(chIndex) + "COUNTER_ENABLE_STATUS";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            if (io.module.cfCh == 8)
                            {
                                // Eight channels: status in two hex digits and no channel, so
                                // status 0x0F at address 0x01 gives "$0150F".
                                stCmd = "$" + string.Format("{0:X2}5{1:X2}", io.netAddress, status); 
                            }
                            else
                            {
                                // Other modules: channel, then one status digit, so channel 2 and
                                // status 1 give "$01521".
                                stCmd = "$" + string.Format("{0:X2}5{1:X1}{2:X1}", io.netAddress, chIndex, status); 
                            }
                        }
                        else//remote
                        {
                            // Slot form "$01S3C251" for slot 3, channel 2, status 1.
                            stCmd = "$" + string.Format("{0:X2}S{1:X1}C{2:X1}5{3:X1}", io.netAddress, io.slotLocate, chIndex, status);
                        }
                        p.cmd = stCmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int slotNum = -1;
                            string val = stCmd.Substring(3);
						    string str = String.Empty;
						    // Record key "ENABLE_COUNTSTATUS" for chIndex -1, else
						    // "CH{n}_COUNT_STATUS"; it differs from p.cmdName, and
						    // GetCounterStatus_CF uses the same keys.
						    if (chIndex == -1) str = "ENABLE_COUNTSTATUS";
						    else str = String.Format("CH{0}_COUNT_STATUS", chIndex);
                            stRet = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref slotNum, string.Format("{0:X2}", Convert.ToByte(stCmd[0])), (str), val);
                            if (slotNum < 0) retCode = (short)ErrorCode.TimeOut;
                            else retCode = NoError;
                        }
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {                            
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort start = 5;
                    ushort len = 0;

                    if (!ModbusTool.GetModbusCmd(io, ref p,(short) chIndex, 1, ref start, ref len))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // Fallback for the ID "7084": function 06, Write Single Register, at
                        // register 489 (0x01E9) with status as a 16-bit value. Status 255 at
                        // address 1 gives "01 06 01 E9 00 FF".
                        if (io.module.ID == "7084")
                        {
                            start = 6;
                            len = 489;
                            p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, start, len / 256, len % 256, ((status / 256) & 0xFF), (status % 256) & 0xFF);
                        }
                        else
                        {
                            // Other IDs: function 05 to coil 134 + n, FF 00 for any non-zero
                            // status and 00 00 for zero; channel 0 uses coil 0x86.
                            start = 5;
                            if (status == 0) p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 00", io.netAddress, start, (byte)(134 + chIndex));
                            else p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} FF 00", io.netAddress, start, (byte)(134 + chIndex));
                        }
                        byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] aBuf = new byte[1024];
                        retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                            retCode = NoError;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        }
                    }
                    else
                    {
                        // The mapped path makes the same ID choice: a register write for "7084",
                        // otherwise one coil switched on or off.
                        if (io.module.ID == "7084")
                        {
                            retCode = ModFun.modWriteInt(io, ref p, len, status);
                        }
                        else
                        {
                            if (status == 0) retCode = ModFun.modWriteSingleCoil(io, ref p, len, false);
                            else retCode = ModFun.modWriteSingleCoil(io, ref p, len, true);
                        }
                    }

                    break;

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 取得計數器致能
	    //*********************************
	    public static short GetCounterStatus_CF(CIO io, ref CmdDebug p, short chIndex, ref short status)
	    {
            // Reads the counting enable state. Eight-channel DCON modules send "$AA6" and get two
            // hex digits for the module; others send "$AA5N" and get one digit. Modbus reads
            // register 489 for the ID "7084" or coil 134 + n for any other ID.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p = new CmdDebug("");
            p.cmdType = (byte)CmdType.GET;
            if (chIndex == -1) p.cmdName = "COUNTER_ENABLE_STATUS";
            else p.cmdName = Var.CHStr(chIndex) + "COUNTER_ENABLE_STATUS";
            if (io.useProtocol < Protocol.Modbus)//dcon
            {
                string stCmd = String.Empty;
                string stRet = String.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    if (io.module.cfCh == 8)
                    {
                        // Eight channels: "$016" for address 0x01, with no channel digit.
                        stCmd = String.Format("${0:X2}6", io.netAddress);
                    }
                    else
                    {
                        stCmd = String.Format("${0:X2}5{1:X1}", io.netAddress, chIndex);
                    }
                }
                else//remote
                {
                    stCmd = String.Format("${0:X2}S{1:X1}C{2:X1}5", io.netAddress, io.slotLocate, chIndex);
                }
                p.cmd = stCmd;
                int slotNum = -1;
                string str1 = String.Empty;
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    slotNum = -1;
				    string str = String.Empty;
				    if (chIndex == -1) str = "ENABLE_COUNTSTATUS";
				    else str = string.Format("CH{0}_COUNT_STATUS", chIndex);
                    // The record keys match SetCounterStatus_CF's.
                    str1 = OffLineIO.GetCmd(io.slotLocate, str, ref slotNum);
                    if ((str1 == String.Empty) || (slotNum < 0)) retCode = (short)ErrorCode.TimeOut;
                    else
                    {
                        string str2 = Convert.ToChar(Convert.ToByte(str1.Substring(str1.Length - 3, 2), 16)).ToString();
					    string str3 = String.Empty;
					    // The module record yields two characters from index 3 and a channel
					    // record one character from index 4, matching where the write-back below
					    // puts the data: right after "245", or after "245" and the channel digit.
					    if (chIndex == -1) str3 = str1.Substring(3, 2);
					    else str3 = str1.Substring(4, 1);
                        stRet = String.Format("{0}{1:X2}{2}", str2, io.netAddress, str3);
                        retCode = (short)0;
                    }
                }
                if (!io.isOffline)
                {
                    retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                }
                if (retCode == NoError)
                {
                    p.responseTime = responseTime;
                    p.rec = stRet;
                    if (stRet[0] == '!')
                    {
                        // Two hex digits for eight-channel modules that are not remote8K, so
                        // "!010F" gives 15; one hex digit otherwise.
                        if (io.module.cfCh == 8 && !io.module.remote8K)
						    status =Convert.ToInt16(stRet.Substring(3, 2), 16);
                        else
						    status =Convert.ToInt16(stRet.Substring(3, 1), 16);
                        if ((io.slotLocate >= 0) && (!io.module.remote8K))
                        {
                            slotNum = -1;
						    str1 = String.Empty;
						    string str4 = stRet.Substring(3);
						    string str2=String.Empty;
						    if (chIndex == -1) {
							    str1 = "ENABLE_COUNTSTATUS";
							    str2 = OffLineIO.GetCmd(io.slotLocate, str1, ref slotNum);
							    // Record text is "245", the decimal channel when one is given, the
							    // reply data after the address, and "21F".
							    str2 = "245" + str4 + "21F";
						    } else {
							    str1 = String.Format("CH{0}_COUNT_STATUS", chIndex);
							    str2 = OffLineIO.GetCmd(io.slotLocate, str1, ref slotNum);
							    str2 = "245" + chIndex.ToString() + str4 + "21F";
						    }
						    str1 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, str1, str2);
                        }
                        retCode = NoError;
                    }
                    else retCode = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                ushort start = 1;
                ushort len = 0;
                string str = String.Empty;
                if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref start, ref len))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    if (io.module.ID == "7084")
                    {
                        // Fallback for "7084": function 03 on register 489 for one register, "01
                        // 03 01 E9 00 01".
                        start = 3;
                        len = 489;
                        ushort chc = 1;
                        p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, start, len / 256, len % 256, ((chc / 256) & 0xFF), (chc % 256) & 0xFF);
                    }
                    else
                    {
                        start = 1;
                        // Other IDs: function 01 on coil 134 + n for one coil.
                        p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 01", io.netAddress, start, (byte)(134 + chIndex));
                    }

                    byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] aBuf = new byte[1024];
                    retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                    if (retCode == NoError)
                    {
                        // start tells the two fallbacks apart afterwards. A 3 means a register
                        // reply, read as a big-endian 16-bit value, so 00 01 gives 1; otherwise
                        // the coil byte is used as is.
                        if (start == 3)
						    status=(short)(aBuf[3]*256+aBuf[4]);
					    else
						    status = aBuf[3];

					    p.responseTime = responseTime;
					    p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
					    retCode = NoError;
                    }
                    else
                    {
					    p.responseTime = responseTime;
					    p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                    }
                }
                else
                {
                    if (io.module.ID == "7084")
                    {
					    ushort outdata=0;
                        // The "7084" mapped path reads through ModFun.modReadInt; other IDs read
                        // one coil.
                        retCode= ModFun.modReadInt(io, ref p, start, len, ref outdata);
					    if(retCode==NoError) {
						    status=(short)outdata;
					    }
                    }
                    else
                    {
					    byte[] bits=new byte[1];
                        short len1=1;
                        retCode = ModFun.modReadCoils(io, ref p, start, len, len1, 1, bits);
					    if(retCode==NoError) {
						    status = bits[0] ;
						    retCode = NoError; 
					    }
                    }
                }
            }
            return retCode;
	    }
	    //*********************************
	    // 設定輸入訊號型態
	    //*********************************
	    public static short SetInputSignalMode_CF(CIO io,ref CmdDebug p, short chIndex, short isolate)
	    {
            // Sets the input signal type from isolate for the whole module; chIndex only shapes
            // the name and the mapping request. p is not replaced. DCON sends the value digit
            // directly, while Modbus writes two coils whose values 1 and 3 are swapped relative to
            // isolate.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.SET;
            p.cmdName = Var.CHStr(chIndex) + "INPUT_SIGNAL";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // Address 0x01 and isolate 1 give "$01B1"; the slot form doubles the
                            // letter, "$01S2BB1".
                            stCmd = "$" + string.Format("{0:X2}B{1:X1}", io.netAddress, isolate);
                        }
                        else//remote
                        {
                            stCmd = "$" + string.Format("{0:X2}S{1:X1}BB{2:X1}", io.netAddress, io.slotLocate, isolate);
                        }
                        p.cmd = stCmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int slotNum = -1;
                            string val = stCmd.Substring(3);
                            // Record key "INPUT_MODE", shared with GetInputSignalMode_CF, not the
                            // channel-specific p.cmdName.
                            stRet = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref slotNum, string.Format("{0:X2}", Convert.ToByte(stCmd[0])), "INPUT_MODE", val);
                            if (slotNum < 0) retCode = (short)ErrorCode.TimeOut;
                            else retCode = 0;
                        }
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {                            
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort start = 0x0F;
                    ushort len=0;
                    if (!ModbusTool.GetModbusCmd(io,ref p, chIndex, 1, ref start, ref len))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        // Function 0x0F to coils 128 and 129 (0x80), one data byte. isolate 0
                        // sends 00, 1 sends 03, 2 sends 02 and 3 sends 01. GetInputSignalMode_CF
                        // applies the inverse, so isolate 1 written as 03 reads back as 1.
                        switch (isolate)
                        {
                            case 0: p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 02 01 00", io.netAddress, start, 128); break;
                            case 1: p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 02 01 03", io.netAddress, start, 128); break;
                            case 2: p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 02 01 02", io.netAddress, start, 128); break;
                            case 3: p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 02 01 01", io.netAddress, start, 128); break;
                        }
                        byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] aBuf = new byte[1024];
                        retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                            retCode = NoError;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        }
                    }
                    else
                    {
                        // The mapped path uses the same translation with NN 2, the coil count of
                        // the fallback frame.
                        byte[] xx = new byte[1];
						short NN=2;
						switch (isolate)
						{
						case 0:
							xx[0] = 0;
							break;
						case 1:
							xx[0] = 3;
							break;
						case 2:
							xx[0] = 2;
							break;
						case 3:
							xx[0] = 1;
							break;
						}
                        retCode = ModFun.modWriteCoils(io, ref p, len, NN, (short)1, xx);
                    }
                    break;

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 取得輸入訊號型態
	    //*********************************
	    public static short GetInputSignalMode_CF(CIO io, ref CmdDebug p, short chIndex, ref short signal)
	    {
            // Reads the input signal type, module-wide like the setter; the DCON value digit is
            // read as hex.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.GET;
            p.cmdName = Var.CHStr(chIndex) + "INPUT_SIGNAL";
            if (io.useProtocol < Protocol.Modbus)//dcon
            {
                string stCmd = String.Empty;
                string stRet = String.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    stCmd = String.Format("${0:X2}B", io.netAddress);
                }
                else//remote
                {
                    stCmd = String.Format("${0:X2}S{1:X1}BB", io.netAddress, io.slotLocate);
                }
                p.cmd = stCmd;
                int slotNum = -1;
                string str = String.Empty;
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    slotNum = -1;
                    // The "INPUT_MODE" record is rebuilt from its single character at index 3,
                    // where "24B" plus the value digit puts it.
                    str = OffLineIO.GetCmd(io.slotLocate, "INPUT_MODE", ref slotNum);
                    if ((str == String.Empty) || (slotNum < 0)) retCode = (short)ErrorCode.TimeOut;
                    else
                    {
                        string str1 = Convert.ToChar(Convert.ToByte(str.Substring(str.Length - 3, 2), 16)).ToString();
                        string str4 = str.Substring(3, 1);
                        stRet = String.Format("{0}{1:X2}{2}", str1, io.netAddress, str4);
                        retCode = (short)0;
                    }
                }
                if (!io.isOffline)
                {
                    retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                }
                if (retCode == NoError)
                {
                    p.responseTime = responseTime;
                    p.rec = stRet;
                    if (stRet[0] == '!')
                    {
                        // "!011" gives 1.
                        signal = Convert.ToInt16(stRet.Substring(3, 1), 16);
                        if ((io.slotLocate >= 0) && (!io.module.remote8K))
                        {
                            slotNum = -1;
						    str = OffLineIO.GetCmd(io.slotLocate, "INPUT_MODE", ref slotNum);
						    string str1 = stRet.Substring(3);
						    str = "24B" + str1 + "21F";
						    string str2 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, "INPUT_MODE", str);
                        }
                        retCode = NoError;
                    }
                    else retCode = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                ushort start = 2;
                ushort len = 0;
                string str = String.Empty;
                if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref start, ref len))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    start = 2;
                    // Function 02, Read Discrete Inputs, at address 128 (0x80) for two inputs: "01
                    // 02 00 80 00 02".
                    p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 02", io.netAddress, start, 128);
                    byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] aBuf = new byte[1024];
                    retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                    if (retCode == NoError)
                    {
						// Inverse of the setter's translation: 1 and 3 swap back, while 0 and 2
						// stay.
						switch(aBuf[3])
						{
						case 0: signal = 0; break;
						case 1: signal = 3; break;
						case 2: signal = 2; break;
						case 3: signal = 1; break;
						default:
							retCode = (short)ErrorCode.CmdError;
							break;
						}

                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        retCode = NoError;
                    }
                    else
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                    }
                }
                else
                {
                    byte[] bits=new byte[1];
                    short len1=2;
                    retCode = ModFun.modReadCoils(io, ref p, start, len, len1, (short)1, bits);
                    if (retCode == NoError)
                    {
						switch(bits[0])
						{
						case 0: signal = 0; break;
						case 1: signal = 3; break;
						case 2: signal = 2; break;
						case 3: signal = 1; break;
						default:
							retCode = (short)ErrorCode.CmdError;
							break;
						}
                        retCode = NoError;
                    }
                }
            }
            return retCode;
	    }
	    //*********************************
	    // 設定輸入訊號準位
	    //*********************************
	    public static short SetTriggerLevelVolt_CF(CIO io, ref CmdDebug p, byte hilo, float trigger)
	    {
            // Sets the low (hilo 0) or high (any other hilo) trigger level in volts, sent as
            // tenths of a volt truncated to an integer. Values above 5.0 V or below 0 are refused
            // before anything is sent or recorded. p is not replaced.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            short tmp=0;
            p.cmdType = (byte)CmdType.SET;
            // hilo indexes Var.HiLoStr, so it must lie within that array; the commands below only
            // compare it with 0.
            p.cmdName = Var.HiLoStr[hilo] + "TRIGGER_LEVEL_VOLTAGE";
            float trigger1=trigger *10f;
            // The upper check is on the scaled value, so 5.0 gives 50 and passes while 5.05 gives
            // 50.5 and is refused; the lower check is on the unscaled trigger.
            if (trigger1>50) return (short)ErrorCode.ExceedInputRange;
            else if (trigger<0) return (short)ErrorCode.UnderInputRange;
            else {
                // The cast truncates toward zero: 2.37 V becomes 23.7 and then 23, so the module
                // receives 2.3 V.
                tmp = (short)trigger1; 
            }
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            if (hilo == 0)
                            {
                                // Two decimal digits: address 0x01 and a low level of 2.3 V give
                                // "$011L23".
                                stCmd = String.Format("${0:X2}1L{1:D2}", io.netAddress, tmp);
                            }
                            else
                            {
                                stCmd = String.Format("${0:X2}1H{1:D2}", io.netAddress, tmp);
                            }
                        }
                        else//remote
                        {
                            if (hilo == 0)
                            {
                                stCmd = String.Format("${0:X2}S{1:X1}1L{2:D2}", io.netAddress, io.slotLocate, tmp);
                            }
                            else
                            {
                                stCmd = String.Format("${0:X2}S{1:X1}1H{2:D2}", io.netAddress, io.slotLocate, tmp);
                            }

                        }
                        p.cmd = stCmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int slotNum = -1;
                            string val = stCmd.Substring(3);
                            // Records "LOW_TRIGGER_LEVEL" or "HIGH_TRIGGER_LEVEL" by hilo;
                            // GetTriggerLevelVolt_CF reads the same keys.
                            if (hilo == 0) stRet = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref slotNum, string.Format("{0:X2}", Convert.ToByte(stCmd[0])), "LOW_TRIGGER_LEVEL", val);
                            else stRet = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref slotNum, string.Format("{0:X2}", Convert.ToByte(stCmd[0])), "HIGH_TRIGGER_LEVEL", val);
                            if (slotNum < 0) retCode = (short)ErrorCode.TimeOut;
                            else retCode = 0;
                        }
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {                            
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort start = 0x06;
                    ushort len=0;
                    
                    if (!ModbusTool.GetModbusCmd(io, ref p, (short)-1, 1, ref start, ref len))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        start = 0x06;
                        // Function 06 to register 162 + hilo (0xA2 or 0xA3) with the tenths value:
                        // 23 gives "01 06 00 A2 00 17". A hilo above 1 moves to a higher register
                        // here, while the DCON branch treats it as high.
                        p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} {3:X2} {4:X2}", io.netAddress, start, 162 + hilo, (byte)(tmp / 256) & 0xFF, (byte)(tmp % 256) & 0xFF);
                        byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] aBuf = new byte[1024];
                        retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                            retCode = NoError;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        }
                    }
                    else
                    {

                        // The mapped write sends the same tenths value through ModFun.modWriteInt.
                        retCode = ModFun.modWriteInt(io, ref p, len, (short)tmp);
                    }

                    break;

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 取得輸入訊號準位
	    //*********************************
	    public static short GetTriggerLevelVolt_CF(CIO io, ref CmdDebug p, byte hilo, ref float trigger)
	    {
            // Reads a trigger level back in volts by dividing the stored tenths by 10.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.GET;
            p.cmdName = Var.HiLoStr[hilo] + "TRIGGER_LEVEL_VOLTAGE";
            if (io.useProtocol < Protocol.Modbus)//dcon
            {
                string stCmd = String.Empty;
                string stRet = String.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    if (hilo == 0)
                    {
                        stCmd = String.Format("${0:X2}1L", io.netAddress);
                    }
                    else
                    {
                        stCmd = String.Format("${0:X2}1H", io.netAddress);
                    }
                }
                else//remote
                {
                    if (hilo == 0)
                    {
                        stCmd = String.Format("${0:X2}S{1:X1}1L", io.netAddress, io.slotLocate);
                    }
                    else
                    {
                        stCmd = String.Format("${0:X2}S{1:X1}1H", io.netAddress, io.slotLocate);
                    }

                }
                p.cmd = stCmd;
                int slotNum = -1;
                string str = String.Empty;
                string str1 = String.Empty;
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    slotNum = -1;
                    str = String.Empty;
                    if (hilo == 0) str = "LOW_TRIGGER_LEVEL";
                    else str = "HIGH_TRIGGER_LEVEL";
                    // The record is rebuilt from two characters at index 4, after "241L" or
                    // "241H".
                    str1 = OffLineIO.GetCmd(io.slotLocate, str, ref slotNum);
                    if ((str1 == String.Empty) || (slotNum < 0)) retCode = (short)ErrorCode.TimeOut;
                    else
                    {
                        string str2 = Convert.ToChar(Convert.ToByte(str1.Substring(str1.Length - 3, 2), 16)).ToString();
                        string str4 = str1.Substring(4, 2);
                        stRet = String.Format("{0}{1:X2}{2}", str2, io.netAddress, str4);
                        retCode = (short)0;
                    }
                }
                if (!io.isOffline)
                {
                    retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                }
                if (retCode == NoError)
                {
                    p.responseTime = responseTime;
                    p.rec = stRet;
                    if (stRet[0] == '!')
                    {
                        // Two decimal digits, not hex: "!0123" gives 2.3.
                        trigger = Convert.ToSingle(stRet.Substring(3, 2), Var.provider) / 10;
                        if ((io.slotLocate >= 0) && (!io.module.remote8K))
                        {
                            slotNum = -1;
						    str1 = "";
						    str = "";
						    string str5 = "";
						    string str4 = stRet.Substring(3);
						    if (hilo == 0) {
							    str = "LOW_TRIGGER_LEVEL";
							    str1 = OffLineIO.GetCmd(io.slotLocate, str, ref slotNum);
							    str1 = "241L" + str4 + "21F";
							    str5 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, str, str1);
						    } else {
							    str = "HIGH_TRIGGER_LEVEL";
							    str1 = OffLineIO.GetCmd(io.slotLocate, str, ref slotNum);
							    str1 = "241H" + str4 + "21F";
							    str5 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, str, str1);
						    }
                        }
                        retCode = NoError;
                    }
                    else retCode = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                ushort start = 0;
                ushort len = 0;
                string str = String.Empty;
                if (!ModbusTool.GetModbusCmd(io, ref p, (short)-1, 1, ref start, ref len))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    start = 3;
                    // Function 03 on register 162 + hilo for one register.
                    p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 01", io.netAddress, start, 162 + hilo);
                    byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] aBuf = new byte[1024];
                    retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                    if (retCode == NoError)
                    {
						// Big-endian register value: 00 17 gives 23, so 2.3 V.
						ushort val=(ushort)(aBuf[3]*256+aBuf[4]);
						trigger =val/10f;

                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        retCode = NoError;
                    }
                    else
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                    }
                }
                else
                {
                    ushort outdata = 0;
                    retCode= ModFun.modReadInt(io, ref p, start, len, ref outdata);
					if(retCode==NoError) {
						trigger=outdata/10f;
                    }
                }
            }
            return retCode;
	    }

	    //*********************************
	    // 設定最小寬度
	    //*********************************
	    public static short SetMinSignalWidth_CF(CIO io, ref CmdDebug p, byte hilo, uint width)
	    {
            // Sets the minimum low-level (hilo 0) or high-level signal width, as a five-digit
            // decimal number over DCON or a 16-bit register over Modbus.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.SET;
            p.cmdName = Var.HiLoStr[hilo] + "SIGNAL_WIDTH";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            if (hilo == 0)
                            {
                                // D5 pads to at least five digits: width 100 gives "$010L00100",
                                // while 100000 would already need six.
                                stCmd = String.Format("${0:X2}0L{1:D5}", io.netAddress, width);
                            }
                            else
                            {
                                stCmd = String.Format("${0:X2}0H{1:D5}", io.netAddress, width);
                            }
                        }
                        else//remote
                        {
                            if (hilo == 0)
                            {
                                stCmd = String.Format("${0:X2}S{1:X1}0L{2:D5}", io.netAddress, io.slotLocate, width);
                            }
                            else
                            {
                                stCmd = String.Format("${0:X2}S{1:X1}0H{2:D5}", io.netAddress, io.slotLocate, width);
                            }

                        }
                        p.cmd = stCmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int slotNum = -1;
                            string val = stCmd.Substring(3);
                            // Record keys "LOW_LEVEL_MIN_WIDTH" and "HIGH_LEVEL_MAX_WIDTH", which
                            // GetMinSignalWidth_CF reads back under the same names.
                            if (hilo == 0) stRet = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref slotNum, string.Format("{0:X2}", Convert.ToByte(stCmd[0])), "LOW_LEVEL_MIN_WIDTH", val);
                            else stRet = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref slotNum, string.Format("{0:X2}", Convert.ToByte(stCmd[0])), "HIGH_LEVEL_MAX_WIDTH", val);
                            if (slotNum < 0) retCode = (short)ErrorCode.TimeOut;
                            else retCode = 0;
                        }
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {                            
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort start = 0x00;
                    ushort len=0;
                    
                    if (!ModbusTool.GetModbusCmd(io, ref p, (short)-1, 1, ref start, ref len))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        start = 0x06;
                        // Function 06 to register 160 + hilo with the width in two bytes: width
                        // 100 gives "01 06 00 A0 00 64".
                        p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} {3:X2} {4:X2}", io.netAddress, start, 160+hilo, (byte)(width / 256) & 0xFF, (byte)(width % 256) & 0xFF);
                        byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] aBuf = new byte[1024];
                        retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                            retCode = NoError;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        }
                    }
                    else
                    {
                        // The mapped path casts width to short, keeping only its low 16 bits.
                        retCode = ModFun.modWriteInt(io, ref p, len, (short)width);
                    }

                    break;

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 取得最小寬度
	    //*********************************
	    public static short GetMinSignalWidth_CF(CIO io, ref CmdDebug p, byte hilo, ref uint width)
	    {
            // Reads a signal width back: five decimal digits over DCON, one register over Modbus.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.GET;
            p.cmdName = Var.HiLoStr[hilo] + "SIGNAL_WIDTH";
            if (io.useProtocol < Protocol.Modbus)//dcon
            {
                string stCmd = String.Empty;
                string stRet = String.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    if (hilo == 0)
                    {
                        stCmd = String.Format("${0:X2}0L", io.netAddress);
                    }
                    else
                    {
                        stCmd = String.Format("${0:X2}0H", io.netAddress);
                    }
                }
                else//remote
                {
                    if (hilo == 0)
                    {
                        stCmd = String.Format("${0:X2}S{1:X1}0L", io.netAddress, io.slotLocate);
                    }
                    else
                    {
                        stCmd = String.Format("${0:X2}S{1:X1}0H", io.netAddress, io.slotLocate);
                    }

                }
                p.cmd = stCmd;
                int slotNum = -1;
                string str = String.Empty;
                string str1 = String.Empty;
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    slotNum = -1;
                    str = String.Empty;
                    if (hilo == 0) str = "LOW_LEVEL_MIN_WIDTH";
                    else str = "HIGH_LEVEL_MAX_WIDTH";
                    // The record is rebuilt from five characters at index 4, after "240L" or
                    // "240H".
                    str1 = OffLineIO.GetCmd(io.slotLocate, str, ref slotNum);
                    if ((str1 == String.Empty) || (slotNum < 0)) retCode = (short)ErrorCode.TimeOut;
                    else
                    {
                        string str2 = Convert.ToChar(Convert.ToByte(str1.Substring(str1.Length - 3, 2), 16)).ToString();
                        string str4 = str1.Substring(4, 5);
                        stRet = String.Format("{0}{1:X2}{2}", str2, io.netAddress, str4);
                        retCode = (short)0;
                    }
                }
                if (!io.isOffline)
                {
                    retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                }
                if (retCode == NoError)
                {
                    p.responseTime = responseTime;
                    p.rec = stRet;
                    if (stRet[0] == '!')
                    {
                        // "!0100100" gives 100.
                        width = Convert.ToUInt32(stRet.Substring(3, 5));
                        if ((io.slotLocate >= 0) && (!io.module.remote8K))
                        {
                            slotNum = -1;
						    str1 = "";
						    str = "";
						    string str5 = "";
						    string str4 = stRet.Substring(3);
						    if (hilo == 0) {
							    str = "LOW_LEVEL_MIN_WIDTH";
							    str1 = OffLineIO.GetCmd(io.slotLocate, str, ref slotNum);
							    str1 = "240L" + str4 + "21F";
							    str5 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, str, str1);
						    } else {
							    str = "HIGH_LEVEL_MAX_WIDTH";
							    str1 = OffLineIO.GetCmd(io.slotLocate, str, ref slotNum);
							    str1 = "240H" + str4 + "21F";
							    str5 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, str, str1);
						    }
                        }
                        retCode = NoError;
                    }
                    else retCode = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                ushort start = 0x0;
                ushort len = 0;
                string str = String.Empty;
                if (!ModbusTool.GetModbusCmd(io, ref p, (short)-1, 1, ref start, ref len))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    start = 3;
                    // Function 03 on register 160 + hilo for one register.
                    p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 01", io.netAddress, start, 160+hilo);
                    byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] aBuf = new byte[1024];
                    retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                    if (retCode == NoError)
                    {
						// Big-endian: 00 64 gives 100.
						width=(uint)(aBuf[3]*256+aBuf[4]);

                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        retCode = NoError;
                    }
                    else
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                    }
                }
                else
                {
                    ushort outdata = 0;
						retCode=ModFun.modReadInt(io, ref p, start, len, ref outdata);
						if(retCode==NoError) {
                            width = outdata;
							retCode=NoError;
						}
                }
            }
            return retCode;
	    }

	    //*********************************
	    // 設定閘門型態
	    //*********************************
	    public static short SetGateMode_CF(CIO io, ref CmdDebug p, short mode)
	    {
            // Sets the gate mode. DCON sends one hex digit; Modbus writes two coils from the low
            // byte of mode.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.SET;
            p.cmdName = "GATE_MODE";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // Address 0x01 and mode 2 give "$01A2"; the record key is "GATE_MODE".
                            stCmd = "$" + string.Format("{0:X2}A{1:X1}", io.netAddress, mode);
                        }
                        else//remote
                        {
                            stCmd = "$" + string.Format("{0:X2}S{1:X1}A{2:X1}", io.netAddress, io.slotLocate, mode);
                        }
                        p.cmd = stCmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int slotNum = -1;
                            string val = stCmd.Substring(3);
						    string str = "GATE_MODE";
                            stRet = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref slotNum, string.Format("{0:X2}", Convert.ToByte(stCmd[0])), (str), val);
                            if (slotNum < 0) retCode = (short)ErrorCode.TimeOut;
                            else retCode = 0;
                        }
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {                            
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort start = 0x0F;
                    ushort len=0;
                    if (!ModbusTool.GetModbusCmd(io, ref p, (short)-1, 1, ref start, ref len))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        start = 0x0F;
                        // Function 0x0F to coil 130 (0x82) for two coils with one data byte: mode
                        // 2 gives "01 0F 00 82 00 02 01 02".
                        p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 02 01 {3:X2}", io.netAddress, start, 130, (byte)(mode & 0xFF));
                        byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] aBuf = new byte[1024];
                        retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                            retCode = NoError;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        }
                    }
                    else
                    {
						byte[] xx = new byte[1];
						xx[0]=(byte)(mode & 0xFF);
						short NN=2;
						retCode = ModFun.modWriteCoils(io, ref p, len, NN, (short)1, xx);
                    }
                    break;

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 取得閘門型態
	    //*********************************
	    public static short GetGateMode_CF(CIO io, ref CmdDebug p, ref short mode)
	    {
            // Reads the gate mode from the record or module over DCON, or from two coils over
            // Modbus.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.GET;
            p.cmdName = "GATE_MODE";
            if (io.useProtocol < Protocol.Modbus)//dcon
            {
                string stCmd = String.Empty;
                string stRet = String.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    stCmd = String.Format("${0:X2}A", io.netAddress);
                }
                else//remote
                {
                    stCmd = String.Format("${0:X2}S{1:X1}A", io.netAddress, io.slotLocate);
                }
                p.cmd = stCmd;
                int slotNum = -1;
                string str = String.Empty;
                string str1 = String.Empty;
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    slotNum = -1;
				    str = String.Empty;
				    str = "GATE_MODE";
                    str1 = OffLineIO.GetCmd(io.slotLocate, str, ref slotNum);
                    if ((str1 == String.Empty) || (slotNum < 0)) retCode = (short)ErrorCode.TimeOut;
                    else
                    {
                        string str2 = Convert.ToChar(Convert.ToByte(str1.Substring(str1.Length - 3, 2), 16)).ToString();
                        string str4 = str1.Substring(3, 1);
                        stRet = String.Format("{0}{1:X2}{2}", str2, io.netAddress, str4);
                        retCode = (short)0;
                    }
                }
                if (!io.isOffline)
                {
                    retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                }
                if (retCode == NoError)
                {
                    p.responseTime = responseTime;
                    p.rec = stRet;
                    if (stRet[0] == '!')
                    {
                        // One decimal digit: "!012" gives 2.
                        mode = Convert.ToInt16(stRet.Substring(3, 1));
                        if ((io.slotLocate >= 0) && (!io.module.remote8K))
                        {
                            slotNum = -1;
						    str = "GATE_MODE";
						    str1 = OffLineIO.GetCmd(io.slotLocate, str, ref slotNum);
						    string str4 = stRet.Substring(3);
						    str1 = "24A" + str4 + "21F";
						    string str5 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, str, str1);
                        }
                        retCode = NoError;
                    }
                    else retCode = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                ushort start = 0x0;
                ushort len = 0;
                string str = String.Empty;
                if (!ModbusTool.GetModbusCmd(io, ref p, (short)-1, 1, ref start, ref len))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    start = 1;
                    // Function 01 on coils 0x82 and 0x83, the coils the setter's fallback writes;
                    // one data byte holds both bits, so mode ranges from 0 to 3.
                    p.cmd = string.Format("{0:X2} {1:X2} 00 82 00 02", io.netAddress, start);
                    byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] aBuf = new byte[1024];
                    retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                    if (retCode == NoError)
                    {
						mode=aBuf[3];

                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        retCode = NoError;
                    }
                    else
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                    }
                }
                else
                {
                    byte[] bits=new byte[1];
                    short len1=2;
                    retCode = ModFun.modReadCoils(io, ref p, start, len, len1, (short)1, bits);
                    if (retCode == NoError)
                    {
                        mode = bits[0];
                        retCode = NoError;
                    }
                }
            }
            return retCode;
	    }
	    //*********************************
	    // 設定濾波器致能
	    //*********************************
	    public static short SetFilterStatus_CF(CIO io, ref CmdDebug p, short status)
	    {
            // Enables or disables the low-pass filter. Eight-channel DCON modules take two hex
            // digits and others one. Modbus writes coils from 896 for the ID "7084" and the single
            // coil 138 for any other ID.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.SET;
            p.cmdName = "LOW_PASS_FILTER_ENABLE_STATUS";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            if (io.module.cfCh == 8)
                            {
                                // Eight channels: "$0140F" for status 0x0F; other modules get
                                // "$0141" for status 1.
                                stCmd = "$" + string.Format("{0:X2}4{1:X2}", io.netAddress, status); 
                            }
                            else
                            {
                                stCmd = "$" + string.Format("{0:X2}4{1:X1}", io.netAddress, status); 
                            }
                        }
                        else//remote
                        {
                            stCmd = "$" + string.Format("{0:X2}S{1:X1}4{2:X1}", io.netAddress, io.slotLocate, status);
                        }
                        p.cmd = stCmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int slotNum = -1;
                            string val = stCmd.Substring(3);
						    string str = String.Empty;
						    str = "FILTER_STATUS";
                            // Record key "FILTER_STATUS", shared with GetFilterStatus_CF.
                            stRet = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref slotNum, string.Format("{0:X2}", Convert.ToByte(stCmd[0])), (str), val);
                            if (slotNum < 0) retCode = (short)ErrorCode.TimeOut;
                            else retCode = NoError;
                        }
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {                            
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort start = 0;
                    ushort len = 0;
                    if (!ModbusTool.GetModbusCmd(io, ref p,-1, 1, ref start, ref len))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        start = 0;
                        if (io.module.ID == "7084")
                        {
                            // Fallback for "7084": function 0x0F from coil 896 (0x0380) for cfCh
                            // coils with one data byte. cfCh 8 and status 0xFF give "01 0F 03 80
                            // 00 08 01 FF".
                            start = 15;
                            len = 896;
                            short chc = io.module.cfCh;
                            p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2} {6:X2} {7:X2}", io.netAddress, start, len / 256, len % 256, ((chc / 256) & 0xFF), (chc % 256) & 0xFF, 1, status);
                        }
                        else
                        {
                            // Other IDs: function 05 to coil 138 (0x8A), on for any non-zero
                            // status.
                            start = 5;
                            if (status == 0) p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 00", io.netAddress, start, 138);
                            else p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} FF 00", io.netAddress, start, 138);
                        }
                        byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] aBuf = new byte[1024];
                        retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                            retCode = NoError;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        }
                    }
                    else
                    {
                        // The mapped path follows the same ID split: cfCh coils for "7084", one
                        // coil otherwise.
                        if (io.module.ID == "7084")
                        {
                            byte[] xx = new byte[1];
						    xx[0]= (byte) status;
						    short NN=io.module.cfCh;
                            retCode = ModFun.modWriteCoils(io, ref p, len, NN, (short)1, xx);
                        }
                        else
                        {
                            start = 5;
                            if (status == 0) retCode = ModFun.modWriteSingleCoil(io, ref p, len, false);
                            else retCode = ModFun.modWriteSingleCoil(io, ref p, len, true);
                        }
                    }

                    break;

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 取得濾波器致能
	    //*********************************
	    public static short GetFilterStatus_CF(CIO io, ref CmdDebug p, ref short status)
	    {
            // Reads the filter enable state: two hex digits for eight-channel DCON modules, one
            // decimal digit for others.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.GET;
            p.cmdName = "LOW_PASS_FILTER_ENABLE_STATUS";
            if (io.useProtocol < Protocol.Modbus)//dcon
            {
                string stCmd = String.Empty;
                string stRet = String.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    stCmd = String.Format("${0:X2}4", io.netAddress);
                }
                else//remote
                {
                    stCmd = String.Format("${0:X2}S{1:X1}4", io.netAddress, io.slotLocate);
                }
                p.cmd = stCmd;
                int slotNum = -1;
                string str = String.Empty;
                string str1 = String.Empty;
                if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                {
                    slotNum = -1;
				    str = String.Empty;
				    str = "FILTER_STATUS";
                    str1 = OffLineIO.GetCmd(io.slotLocate, str, ref slotNum);
                    if ((str1 == String.Empty) || (slotNum < 0)) retCode = (short)ErrorCode.TimeOut;
                    else
                    {
                        string str2 = Convert.ToChar(Convert.ToByte(str1.Substring(str1.Length - 3, 2), 16)).ToString();
                        string str3 = String.Empty;
                        // The record width follows the channel count: two characters for eight
                        // channels, one otherwise, both from index 3 after "244".
                        if(io.module.cfCh==8) str3 = str1.Substring(3, 2);
                        else str3 = str1.Substring(3, 1);
                        stRet = String.Format("{0}{1:X2}{2}", str2, io.netAddress, str3);
                        retCode = (short)0;
                    }
                }
                if (!io.isOffline)
                {
                    retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                }
                if (retCode == NoError)
                {
                    p.responseTime = responseTime;
                    p.rec = stRet;
                    if (stRet[0] == '!')
                    {
                        // "!010F" gives 15 on an eight-channel module; "!011" gives 1 elsewhere.
                        if (io.module.cfCh == 8)
                            status =Convert.ToInt16(stRet.Substring(3, 2), 16);
                        else
                            status = Convert.ToInt16(stRet.Substring(3, 1));
                        if ((io.slotLocate >= 0) && (!io.module.remote8K))
                        {
                            slotNum = -1;
						    str = "FILTER_STATUS";
						    str1 = OffLineIO.GetCmd(io.slotLocate, str, ref slotNum);
						    string str4 = stRet.Substring(3);
						    str1 = "244" + str4 + "21F";
						    string str5 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, str, str1);
                        }
                        retCode = NoError;
                    }
                    else retCode = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                ushort start = 0;
                ushort len = 0;
                string str = String.Empty;
                if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref start, ref len))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    if (io.module.ID == "7084")
                    {
                        // Fallback for "7084": function 01 from coil 896 for cfCh coils; one data
                        // byte holds up to eight of them.
                        start = 1;
                        len = 896;
                        short chc = io.module.cfCh;
                        p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, start, len / 256, len % 256, ((chc / 256) & 0xFF), (chc % 256) & 0xFF);
                    }
                    else
                    {
                        start = 1;
                        // Other IDs: one coil at 138.
                        p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 01", io.netAddress, start, 138);
                    }
                    byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] aBuf = new byte[1024];
                    retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                    if (retCode == NoError)
                    {
						// Only the first data byte is kept.
						status = aBuf[3];

                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        retCode = NoError;
                    }
                    else
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                    }
                }
                else
                {
					byte[] bits=new byte[1];
                    short len1 = 0;
                    if(io.module.ID=="7084") {
                        len1 = io.module.cfCh;
                    } else {
                        len1 = 1;
                    }
                    retCode = ModFun.modReadCoils(io, ref p, start, len, len1, (short)1, bits);
					if(retCode==NoError) {
						status = bits[0];
						retCode = NoError; 
					}
                }
            }
            return retCode;
	    }
	    //*********************************
	    // 設定閘門時間模式
	    //*********************************
	    public static short SetFreqGateTime_CF(CIO io, ref CmdDebug p, short gateTimeType)
	    {
            // Sets the frequency gate time choice. Only Modbus supports it, so DCON returns
            // CmdError without sending.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.SET;
            p.cmdName = "FREQ_GATE_TIME";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        retCode = (short)ErrorCode.CmdError;
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort start = 0;
                    ushort len = 0;
                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref start, ref len))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        start = 5;
                        // Function 05 on coil 141 (0x8D): 0 sends 00 00 and any other value FF 00.
                        if (gateTimeType == 0) p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 00", io.netAddress, start, 141);
                        else p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} FF 00", io.netAddress, start, 141);
                        byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] aBuf = new byte[1024];
                        retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                            retCode = NoError;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        }
                    }
                    else
                    {
                        if (gateTimeType == 0) retCode = ModFun.modWriteSingleCoil(io, ref p, len, false);
                        else retCode = ModFun.modWriteSingleCoil(io, ref p, len, true);
                    }
                    break;


                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 取得閘門時間模式
	    //*********************************
	    public static short GetFreqGateTime_CF(CIO io, ref CmdDebug p, ref short gateTimeType)
	    {
            // Reads the gate time choice from coil 141; DCON returns CmdError without sending.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.GET;
            p.cmdName = "FREQ_GATE_TIME";
            if (io.useProtocol < Protocol.Modbus)//dcon
            {
                retCode = (short)ErrorCode.CmdError;
            }
            else
            {
                ushort start = 0;
                ushort len = 0;
                if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref start, ref len))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    start = 1;
                    // Fallback request "01 01 00 8D 00 01" for address 1.
                    p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 01", io.netAddress, start, 141);
                    byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] aBuf = new byte[1024];
                    retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                    if (retCode == NoError)
                    {
                        gateTimeType = aBuf[3];

                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        retCode = NoError;
                    }
                    else
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                    }
                }
                else
                {
                    byte[] bits=new byte[1];
                    short len1= 1;
                    retCode = ModFun.modReadCoils(io, ref p, start, len, len1, (short)1, bits);
                    if (retCode == NoError)
                    {
                        gateTimeType = bits[0];
                        retCode = NoError;
                    }
                }
            }
            return retCode;
	    }
	    //*********************************
	    // 設定LED顯示模式
	    //*********************************
	    public static short SetLEDMode_CF(CIO io, ref CmdDebug p, short mode)
	    {
            // Sets the LED display mode. DCON supports only non-slot modules; the slot form
            // returns CmdError before anything is sent.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.SET;
            p.cmdName = "LED_MODE";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                             // Mode 1 at address 0x01 gives "$0181".
                             stCmd = "$" + string.Format("{0:X2}8{1:X1}", io.netAddress,mode);
                        }
                        else//remote
                        {
                            // break leaves the case with CmdError and nothing sent.
                            retCode = (short)ErrorCode.CmdError;
                            break;
                        }
                        p.cmd = stCmd;
                        retCode = IOAPI.doDCONCmd(io, p, ref dataLen, stCmd, ref stRet, ref responseTime);
                        if (retCode == NoError)
                        {                            
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort start = 0;
                    ushort len = 0;
                    if (!ModbusTool.GetModbusCmd(io, ref p,-1, 1, ref start, ref len))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        start = 5;
                        // Function 05 on coil 142 (0x8E).
                        if (mode == 0) p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 00", io.netAddress, start, 142);
                        else p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} FF 00", io.netAddress, start, 142);
                        byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] aBuf = new byte[1024];
                        retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                            retCode = NoError;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        }
                    }
                    else
                    {
                        if (mode == 0) retCode = ModFun.modWriteSingleCoil(io, ref p, len, false);
                        else retCode = ModFun.modWriteSingleCoil(io, ref p, len, true);
                    }

                    break;

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 取得LED顯示模式
	    //*********************************
	    public static short GetLEDMode_CF(CIO io, ref CmdDebug p, ref short mode)
	    {
            // Reads the LED mode; slot modules get CmdError at once.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.GET;
            p.cmdName = "LED_MODE";
            if (io.useProtocol < Protocol.Modbus)//dcon
            {
                string stCmd = String.Empty;
                string stRet = String.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    stCmd = String.Format("${0:X2}8", io.netAddress);
                }
                else//remote
                {
                    return (short)ErrorCode.CmdError;
                }
                p.cmd = stCmd;
                retCode = IOAPI.doDCONCmd(io, p, ref dataLen, stCmd, ref stRet, ref responseTime);
                if (retCode == NoError)
                {
                    p.responseTime = responseTime;
                    p.rec = stRet;
                    if (stRet[0] == '!')
                    {
                        // One decimal digit after the address.
                        mode = Convert.ToInt16(stRet.Substring(3, 1));
                        retCode = NoError;
                    }
                    else retCode = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                ushort start = 0;
                ushort len = 0;
                if (!ModbusTool.GetModbusCmd(io, ref p,-1, 1, ref start, ref len))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    start = 1;
                    // Function 01 on coil 142 for one coil.
                    p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 01", io.netAddress, start, 142);
                    byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] aBuf = new byte[1024];
                    retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                    if (retCode == NoError)
                    {
                        mode = aBuf[3];

                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        retCode = NoError;
                    }
                    else
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                    }
                }
                else
                {
                    byte[] bits=new byte[1];
                    short len1=1;
                    retCode = ModFun.modReadCoils(io, ref p, start, len, len1, (short)1, bits);
                    if (retCode == NoError)
                    {
                        mode = bits[0];
                        retCode = NoError;
                    }
                }
            }
            return retCode;
	    }
	    //*********************************
	    // 設定LED顯示資料
	    //*********************************
	    public static short SetLEDData_CF(CIO io, ref CmdDebug p, string data)
	    {
            // Sends LED display data over DCON by appending data to "$AA9" unchanged, so its
            // format is up to the caller. Modbus returns CmdError.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.SET;
            p.cmdName = "LED_DATA";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                             // data "1234" at address 0x01 gives "$0191234".
                             stCmd = "$" + String.Format("{0:X2}9{1}", io.netAddress, data);
                        }
                        else//remote
                        {
                            retCode = (short)ErrorCode.CmdError;
                            break;
                        }
                        p.cmd = stCmd;
                        retCode = IOAPI.doDCONCmd(io, p, ref dataLen, stCmd, ref stRet, ref responseTime);
                        if (retCode == NoError)
                        {                            
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 取得LED輸出資料
	    //*********************************
	    public static short GetLEDData_CF(CIO io, ref CmdDebug p, ref short ledData)
	    {
            // Reads the LED data as two hex digits over DCON, non-slot modules only.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.GET;
            p.cmdName = "LED_DATA";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                             stCmd = String.Format("${0:X2}9", io.netAddress);
                        }
                        else//remote
                        {
                            retCode = (short)ErrorCode.CmdError;
                            break;
                        }
                        p.cmd = stCmd;
                        retCode = IOAPI.doDCONCmd(io, p, ref dataLen, stCmd, ref stRet, ref responseTime);
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                            else
                            {
                                // "!01FF" gives 255.
                                ledData = Convert.ToInt16(stRet.Substring(3, 2), 16);
                            }
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 設定頻率模式
	    //*********************************
	    public static short SetFreqMode_CF(CIO io, ref CmdDebug p, short freqMode)
	    {
            // Sets the frequency mode as two hex digits. Non-slot modules use an '@' command and
            // slot modules a '$' command; Modbus writes cfCh coils from 0x340.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.SET;
            p.cmdName = "FREQ_MODE";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                             // freqMode 3 at address 0x01 gives "@01FH03"; the slot form is
                             // "$01S2FH03".
                             stCmd = "@" + string.Format("{0:X2}FH{1:X2}", io.netAddress, freqMode);
                        }
                        else//remote
                        {
                            stCmd = "$" + string.Format("{0:X2}S{1:X1}FH{2:X2}", io.netAddress, io.slotLocate , freqMode);
                        }
                        p.cmd = stCmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        { 
                            int slotNum = -1;
                            string val = stCmd.Substring(3);
						    string str = String.Empty;
						    str = "MODULE_FREQMODE";
                            // Record key "MODULE_FREQMODE"; the lead-character hex passed to
                            // SetCmd is "40" or "24", depending on the form.
                            stRet = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref slotNum, string.Format("{0:X2}", Convert.ToByte(stCmd[0])), (str), val);
                            if (slotNum < 0) retCode = (short)ErrorCode.TimeOut;
                            else retCode = NoError;
                        }
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {                            
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort start = 0;
                    ushort len = 0;
                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref start, ref len))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        start = 0x0F;
                        len = 0x340;
                        short chc = io.module.cfCh;
                        // Function 0x0F from coil 0x340 for cfCh coils with one data byte: cfCh 8
                        // and freqMode 0x0F give "01 0F 03 40 00 08 01 0F".
                        p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2} {6:X2} {7:X2}", io.netAddress, start, len / 256, len % 256, ((chc / 256) & 0xFF), (chc % 256) & 0xFF, 1, freqMode);
                        byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] aBuf = new byte[1024];
                        retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                            retCode = NoError;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        }
                    }
                    else
                    {
						byte[] xx = new byte[1];
						xx[0]= (byte) freqMode;
                        short chc = io.module.cfCh;
						retCode = ModFun.modWriteCoils(io, ref p, len, chc, (short)1, xx);
                    }
                    break;

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 取得頻率模式
	    //*********************************
	    public static short GetFreqMode_CF(CIO io, ref CmdDebug p, ref short freqMode)
	    {
            // Reads the frequency mode: two hex digits over DCON, cfCh coils over Modbus.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.GET;
            p.cmdName = "FREQ_MODE";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // Non-slot request "@01FH"; the slot form is "@01S2H".
                            stCmd = String.Format("@{0:X2}FH", io.netAddress);
                        }
                        else//remote
                        {
                            stCmd = String.Format("@{0:X2}S{1:X1}H", io.netAddress, io.slotLocate);
                        }
                        p.cmd = stCmd;
                        int slotNum = -1;
                        string str = String.Empty;
                        string str1 = String.Empty;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            slotNum = -1;
				            str = String.Empty;
				            str = "MODULE_FREQMODE";
                            str1 = OffLineIO.GetCmd(io.slotLocate, str, ref slotNum);
                            if ((str1 == String.Empty) || (slotNum < 0)) retCode = (short)ErrorCode.TimeOut;
                            else
                            {
                                string str2 = Convert.ToChar(Convert.ToByte(str1.Substring(str1.Length - 3, 2), 16)).ToString();
                                // Record: two characters from index 4, after "40FH".
                                string str3 = str1.Substring(4, 2);
                                stRet = String.Format("{0}{1:X2}{2}", str2, io.netAddress, str3);
                                retCode = (short)0;
                            }
                        }
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                            else
                            {
                                // "!0103" gives 3.
                                freqMode = Convert.ToInt16(stRet.Substring(3, 2), 16);
                                if ((io.slotLocate >= 0) && (!io.module.remote8K))
                                {
                                    slotNum = -1;
						            str = "MODULE_FREQMODE";
						            str1 = OffLineIO.GetCmd(io.slotLocate, str, ref slotNum);
						            string str4 = stRet.Substring(3);
						            str1 = "40FH" + str4 + "21F";
						            string str5 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, str, str1);
                                }
                            }
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    {
                        ushort start = 0;
                        ushort len = 0;
                        if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref start, ref len))
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");
                            start = 1;
                            len = 0x340;
                            short chc = io.module.cfCh;
                            // Function 01 from coil 0x340 for cfCh coils: "01 01 03 40 00 08" for
                            // eight channels.
                            p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, start, len / 256, len % 256, ((chc / 256) & 0xFF), (chc % 256) & 0xFF);
                            byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                            byte[] aBuf = new byte[1024];
                            retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                            if (retCode == NoError)
                            {
                                freqMode = aBuf[3];

                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                                retCode = NoError;
                            }
                            else
                            {
                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                            }
                        }
                        else
                        {
                            byte[] bits=new byte[1];
                            short len1=io.module.cfCh;
                            retCode = ModFun.modReadCoils(io, ref p, start, len, len1, (short)1, bits);
                            if (retCode == NoError)
                            {
                                freqMode = bits[0];
                            }
                        }
                        break;
                    }

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 設定頻率逾時
	    //*********************************
	    public static short SetFreqTimeout_CF(CIO io, ref CmdDebug p, short freqTimeout)
	    {
            // Sets the frequency timeout: two hex digits over DCON, one register over Modbus.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.SET;
            p.cmdName = "FREQ_TIMEOUT";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // Timeout 10 gives "@01FT0A"; the slot form is "$01S2H0A".
                            stCmd = "@" + string.Format("{0:X2}FT{1:X2}", io.netAddress, freqTimeout);
                        }
                        else//remote
                        {
                            stCmd = "$" + string.Format("{0:X2}S{1:X1}H{2:X2}", io.netAddress, io.slotLocate, freqTimeout);
                        }
                        p.cmd = stCmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int slotNum = -1;
                            string val = stCmd.Substring(3);
						    string str = String.Empty;
						    str = "MODULE_FREQTIMEOUT";
                            // Record key "MODULE_FREQTIMEOUT", shared with GetFreqTimeout_CF.
                            stRet = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref slotNum, string.Format("{0:X2}", Convert.ToByte(stCmd[0])), (str), val);
                            if (slotNum < 0) retCode = (short)ErrorCode.TimeOut;
                            else retCode = NoError;
                        }
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {                            
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort start = 0;
                    ushort len = 0;
                    if (!ModbusTool.GetModbusCmd(io,ref p, (short)-1, 1, ref start, ref len))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        start = 0x06;
                        len = 0xA0;
                        // Function 06 to register 160 (0xA0), the same fallback register
                        // SetMinSignalWidth_CF uses for hilo 0: timeout 10 gives "01 06 00 A0 00
                        // 0A".
                        p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} {3:X2} {4:X2}", io.netAddress, start, 160, (byte)(freqTimeout / 256) & 0xFF, (byte)(freqTimeout % 256) & 0xFF);
                        byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] aBuf = new byte[1024];
                        retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                            retCode = NoError;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        }
                    }
                    else
                    {
                        // Mapped write of the 16-bit timeout.
                        retCode = ModFun.modWriteInt(io,ref p,len, freqTimeout);
                    }
                    break;

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 取得頻率逾時
	    //*********************************
	    public static short GetFreqTimeout_CF(CIO io, ref CmdDebug p, ref short freqTimeout)
	    {
            // Reads the frequency timeout.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.GET;
            p.cmdName = "FREQ_TIMEOUT";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            stCmd = String.Format("@{0:X2}FT", io.netAddress);
                        }
                        else//remote
                        {
                            stCmd = String.Format("@{0:X2}S{1:X1}FT", io.netAddress, io.slotLocate);
                        }
                        p.cmd = stCmd;
                        int slotNum = -1;
                        string str = String.Empty;
                        string str1 = String.Empty;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            slotNum = -1;
				            str = String.Empty;
				            str = "MODULE_FREQTIMEOUT";
                            str1 = OffLineIO.GetCmd(io.slotLocate, str, ref slotNum);
                            if ((str1 == String.Empty) || (slotNum < 0)) retCode = (short)ErrorCode.TimeOut;
                            else
                            {
                                string str2 = Convert.ToChar(Convert.ToByte(str1.Substring(str1.Length - 3, 2), 16)).ToString();
                                string str4 = str1.Substring(4, 2);
                                stRet = String.Format("{0}{1:X2}{2}", str2, io.netAddress, str4);
                                retCode = (short)0;
                            }
                        }
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                            else
                            {
                                // "!010A" gives 10.
                                freqTimeout = Convert.ToInt16(stRet.Substring(3, 2), 16);
                                if ((io.slotLocate >= 0) && (!io.module.remote8K))
                                {
                                    slotNum = -1;
						            str = "MODULE_FREQTIMEOUT";
						            str1 = OffLineIO.GetCmd(io.slotLocate, str, ref slotNum);
						            string str4 = stRet.Substring(3);
						            str1 = "40FT" + str4 + "21F";
						            string str5 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, str, str1);
                                }
                            }
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    {
                        ushort start = 0;
                        ushort len = 0;
                        if (!ModbusTool.GetModbusCmd(io, ref p, (short)-1, 1, ref start, ref len))
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");
                            start = 0x03;
                            len = 0xA0;
                            // Function 03 on register 160 for one register, read big-endian.
                            p.cmd = string.Format("{0:X2} {1:X2} 00 {2:X2} 00 01", io.netAddress, start, 160);
                            byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                            byte[] aBuf = new byte[1024];
                            retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                            if (retCode == NoError)
                            {
                                freqTimeout = (short)(aBuf[3] * 256 + aBuf[4]);

                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                                retCode = NoError;
                            }
                            else
                            {
                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                            }
                        }
                        else
                        {
					        ushort outdata=0;
                            retCode = ModFun.modReadInt(io, ref p, start, len, ref outdata);
					        if(retCode==NoError) {
						        freqTimeout = (short)outdata;
                            }
                        }
                        break;
                    }

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }

	    //*********************************
	    // 設定XOR
	    //*********************************
	    public static short SetXOR_CF(CIO io, ref CmdDebug p, short xor)
	    {
            // Sets the XOR value: two hex digits over DCON, or cfCh coils from 0x3A0 over Modbus.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.SET;
            p.cmdName = "CF_XOR";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // xor 5 gives "$01X05"; record key "MODULE_XOR".
                            stCmd = "$" + string.Format("{0:X2}X{1:X2}", io.netAddress, xor);
                        }
                        else//remote
                        {
                            stCmd = "$" + string.Format("{0:X2}S{1:X1}X{2:X2}", io.netAddress, io.slotLocate, xor);
                        }
                        p.cmd = stCmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int slotNum = -1;
                            string val = stCmd.Substring(3);
						    string str = String.Empty;
						    str = "MODULE_XOR";
                            stRet = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref slotNum, string.Format("{0:X2}", Convert.ToByte(stCmd[0])), (str), val);
                            if (slotNum < 0) retCode = (short)ErrorCode.TimeOut;
                            else retCode = NoError;
                        }
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {                            
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort start = 0;
                    ushort len = 0;
                    if (!ModbusTool.GetModbusCmd(io, ref p,-1, 1, ref start, ref len))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        start = 0x0F;
                        len = 0x3A0;
                        short chc = io.module.cfCh;
                        // Function 0x0F from coil 0x3A0 for cfCh coils with one data byte: "01 0F
                        // 03 A0 00 08 01 05" for eight channels and xor 5.
                        p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2} {6:X2} {7:X2}", io.netAddress, start, len / 256, len % 256, ((chc / 256) & 0xFF), (chc % 256) & 0xFF, 1, xor);
                        byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] aBuf = new byte[1024];
                        retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                            retCode = NoError;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        }
                    }
                    else
                    {
						byte[] data = new byte[1];
						data[0]= (byte) xor;
						short chc= io.module.cfCh;
						retCode = ModFun.modWriteCoils(io, ref p,len, chc, (short)1, data);
                    }
                    break;

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 取得XOR
	    //*********************************
	    public static short GetXOR_CF(CIO io, ref CmdDebug p, ref short xor)
	    {
            // Reads the XOR value.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.GET;
            p.cmdName = "CF_XOR";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            stCmd = String.Format("${0:X2}X", io.netAddress);
                        }
                        else//remote
                        {
                            stCmd = String.Format("${0:X2}S{1:X1}X", io.netAddress, io.slotLocate);
                        }
                        p.cmd = stCmd;
                        int slotNum = -1;
                        string str = String.Empty;
                        string str1 = String.Empty;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            slotNum = -1;
				            str = String.Empty;
				            str = "MODULE_XOR";
                            str1 = OffLineIO.GetCmd(io.slotLocate, str, ref slotNum);
                            if ((str1 == String.Empty) || (slotNum < 0)) retCode = (short)ErrorCode.TimeOut;
                            else
                            {
                                string str2 = Convert.ToChar(Convert.ToByte(str1.Substring(str1.Length - 3, 2), 16)).ToString();
                                // Record: two characters from index 3, after "24X".
                                string str3 = str1.Substring(3, 2);
                                stRet = String.Format("{0}{1:X2}{2}", str2, io.netAddress, str3);
                                retCode = (short)0;
                            }
                        }
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                            else
                            {
                                // "!0105" gives 5.
                                xor = Convert.ToInt16(stRet.Substring(3, 2), 16);
                                if ((io.slotLocate >= 0) && (!io.module.remote8K))
                                {
                                    slotNum = -1;
						            str = "MODULE_XOR";
						            str1 = OffLineIO.GetCmd(io.slotLocate, str, ref slotNum);
						            string str4 = stRet.Substring(3);
						            str1 = "24X" + str4 + "21F";
						            string str5 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, str, str1);
                                }
                            }
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    {
                        ushort start = 0;
                        ushort len = 0;
                        if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref start, ref len))
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");
                            start = 1;
                            len = 0x3A0;
                            short chc = io.module.cfCh;
                            // Function 01 from coil 0x3A0 for cfCh coils.
                            p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, start, len / 256, len % 256, ((chc / 256) & 0xFF), (chc % 256) & 0xFF);
                            byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                            byte[] aBuf = new byte[1024];
                            retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                            if (retCode == NoError)
                            {
                                xor = aBuf[3];

                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                                retCode = NoError;
                            }
                            else
                            {
                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                            }
                        }
                        else
                        {
                            byte[] data=new byte[1];
                            short chc= io.module.cfCh;
                            retCode = ModFun.modReadCoils(io, ref p, start, len, chc, 1, data);
                            if (retCode == NoError)
                            {
                                xor = data[0];
                            }
                        }
                        break;
                    }

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 設定溢位時停止計數
	    //*********************************
	    public static short SetStopCntOnOvflow_CF(CIO io, ref CmdDebug p, short ovf)
	    {
            // Sets the stop-on-overflow flags as two hex digits. Non-slot modules use '@' and slot
            // modules '$'; Modbus writes cfCh coils from 0x360.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.SET;
            p.cmdName = "STOP_ON_OVERFLOW";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // ovf 1 gives "@01SC01"; the slot form is "$01S2SC01".
                            stCmd = "@" + string.Format("{0:X2}SC{1:X2}", io.netAddress, ovf);
                        }
                        else//remote
                        {
                            stCmd = "$" + string.Format("{0:X2}S{1:X1}SC{2:X2}", io.netAddress, io.slotLocate, ovf);
                        }
                        p.cmd = stCmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int slotNum = -1;
                            string val = stCmd.Substring(3);
						    string str = String.Empty;
						    str = "MODULE_STOPONOVERFLOW";
                            stRet = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref slotNum, string.Format("{0:X2}", Convert.ToByte(stCmd[0])), (str), val);
                            if (slotNum < 0) retCode = (short)ErrorCode.TimeOut;
                            else retCode = NoError;
                        }
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {                            
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort start = 0;
                    ushort len = 0;

                    if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref start, ref len))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        start = 0x0F;
                        len = 0x360;
                        short chc = io.module.cfCh;
                        // Function 0x0F from coil 0x360: cfCh 8 and ovf 1 give "01 0F 03 60 00 08
                        // 01 01".
                        p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2} {6:X2} {7:X2}", io.netAddress, start, len / 256, len % 256, ((chc / 256) & 0xFF), (chc % 256) & 0xFF, 1, ovf);
                        byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] aBuf = new byte[1024];
                        retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                            retCode = NoError;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        }
                    }
                    else
                    {
						byte[] data = new byte[1];
						data[0]= (byte) ovf;
						short chc= io.module.cfCh;
						retCode = ModFun.modWriteCoils(io, ref p,len, chc, (short)1, data);
                    }
                    break;

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 取得溢位時停止計數
	    //*********************************
	    public static short GetStopCntOnOvflow_CF(CIO io, ref CmdDebug p, ref short ovf)
	    {
            // Reads the stop-on-overflow flags.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.GET;
            p.cmdName = "STOP_ON_OVERFLOW";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            stCmd = String.Format("@{0:X2}SC", io.netAddress);
                        }
                        else//remote
                        {
                            stCmd = String.Format("@{0:X2}S{1:X1}SC", io.netAddress, io.slotLocate);
                        }
                        p.cmd = stCmd;
                        int slotNum = -1;
                        string str = String.Empty;
                        string str1 = String.Empty;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            slotNum = -1;
				            str = String.Empty;
				            str = "MODULE_STOPONOVERFLOW";
                            str1 = OffLineIO.GetCmd(io.slotLocate, str, ref slotNum);
                            if ((str1 == String.Empty) || (slotNum < 0)) retCode = (short)ErrorCode.TimeOut;
                            else
                            {
                                string str2 = Convert.ToChar(Convert.ToByte(str1.Substring(str1.Length - 3, 2), 16)).ToString();
                                // Record: two characters from index 4, after "40SC".
                                string str4 = str1.Substring(4, 2);
                                stRet = String.Format("{0}{1:X2}{2}", str2, io.netAddress, str4);
                                retCode = (short)0;
                            }
                        }
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                            else
                            {
                                // "!0101" gives 1.
                                ovf = Convert.ToInt16(stRet.Substring(3, 2), 16);
                                if ((io.slotLocate >= 0) && (!io.module.remote8K))
                                {
                                    slotNum = -1;
						            str = "MODULE_STOPONOVERFLOW";
						            str1 = OffLineIO.GetCmd(io.slotLocate, str, ref slotNum);
						            string str4 = stRet.Substring(3);
						            str1 = "40SC" + str4 + "21F";
						            string str5 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, str, str1);
                                }
                            }
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    {
                        ushort start = 0;
                        ushort len = 0;
                        if (!ModbusTool.GetModbusCmd(io, ref p, -1, 1, ref start, ref len))
                        {
                            Document.TLog(io.module.ID, p.cmdName + " not supported");
                            start = 1;
                            len = 0x360;
                            short chc = io.module.cfCh;
                            // Function 01 from coil 0x360 for cfCh coils.
                            p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, start, len / 256, len % 256, ((chc / 256) & 0xFF), (chc % 256) & 0xFF);
                            byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                            byte[] aBuf = new byte[1024];
                            retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                            if (retCode == NoError)
                            {
                                ovf = aBuf[3];

                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                                retCode = NoError;
                            }
                            else
                            {
                                p.responseTime = responseTime;
                                p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                            }
                        }
                        else
                        {
                            byte[] data=new byte[1];
                            short chc= io.module.cfCh;
                            retCode = ModFun.modReadCoils(io, ref p, start, len, chc, 1, data);
                            if (retCode == NoError)
                            {
                                ovf = data[0];
                            }
                        }
                        break;
                    }

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }

	    //*********************************
	    // 設定低通濾波器
	    //*********************************
	    public static short SetLowPassFilter_CF(CIO io, ref CmdDebug p, short chIndex, int filter)
	    {
            // Sets channel chIndex's low-pass filter value, as five decimal digits over DCON or
            // one register over Modbus, where channels share fallback registers in pairs or groups
            // of four.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.SET;
            p.cmdName = "CH" + chIndex.ToString()+"_LOW_PASS_FILTER";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            // Channel 2 and filter 300 give "$010200300".
                            stCmd = "$" + string.Format("{0:X2}0{1:X1}{2:D5}", io.netAddress, chIndex, filter);
                        }
                        else//remote
                        {
                            stCmd = "$" + string.Format("{0:X2}S{1:X1}C{2:X1}0{3:D5}", io.netAddress, io.slotLocate, chIndex, filter);
                        }
                        p.cmd = stCmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int slotNum = -1;
                            string val = stCmd.Substring(3);
						    string str = String.Empty;
						    // Record key "CH{n}_LOWPASS_FILTERTIME", shared with
						    // GetLowPassFilter_CF.
						    str = string.Format("CH{0}_LOWPASS_FILTERTIME", chIndex);
                            stRet = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref slotNum, string.Format("{0:X2}", Convert.ToByte(stCmd[0])), (str), val);
                            if (slotNum < 0) retCode = (short)ErrorCode.TimeOut;
                            else retCode = NoError;
                        }
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {                            
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort start = 0;
                    ushort len = 0;
                    if (!ModbusTool.GetModbusCmd(io, ref p,chIndex, 1, ref start, ref len))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        start = 6;
                        len = 0xA1;
                        // Register by channel: 0 and 1 use 0xA1, 2 and 3 use 0xA2, 4 to 7 use
                        // 0xA3; any other channel keeps 0xA1.
                        switch (chIndex)
                        {
                            case 0:
                            case 1:
                                len = 0xA1;
                                break;
                            case 2:
                            case 3:
                                len = 0xA2;
                                break;
                            case 4:
                            case 5:
                            case 6:
                            case 7:
                                len = 0xA3;
                                break;
                        }
                        // Function 06 with the filter in two bytes: channel 5 and filter 300 give
                        // "01 06 00 A3 01 2C".
                        p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, start, len / 256, len % 256, (byte)(filter / 256) & 0xFF, (byte)(filter % 256) & 0xFF);
                        byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] aBuf = new byte[1024];
                        retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                            retCode = NoError;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        }
                    }
                    else
                    {
                        // The mapped write casts filter to short, keeping its low 16 bits.
                        retCode = ModFun.modWriteInt(io,ref p, len, (short)filter);
                    }
                    break;

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 取得低通濾波器
	    //*********************************
	    public static short GetLowPassFilter_CF(CIO io, ref CmdDebug p, short chIndex, ref int filter)
	    {
            // Reads a channel's low-pass filter value.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.GET;
            p.cmdName = Var.CHStr(chIndex) + "LOW_PASS_FILTER";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            stCmd = String.Format("${0:X2}0{1:X1}", io.netAddress, chIndex);
                        }
                        else//remote
                        {
                            stCmd = String.Format("${0:X2}S{1:X1}C{2:X1}0", io.netAddress, io.slotLocate, chIndex);
                        }
                        p.cmd = stCmd;
                        int slotNum = -1;
                        string str = String.Empty;
                        string str1 = String.Empty;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            slotNum = -1;
						    str = String.Empty;
						    str = string.Format("CH{0}_LOWPASS_FILTERTIME", chIndex);
                            str1 = OffLineIO.GetCmd(io.slotLocate, str, ref slotNum);
                            if ((str1 == String.Empty) || (slotNum < 0)) retCode = (short)ErrorCode.TimeOut;
                            else
                            {
                                string str2 = Convert.ToChar(Convert.ToByte(str1.Substring(str1.Length - 3, 2), 16)).ToString();
                                // Record: five characters from index 4, after "240" and the
                                // channel digit.
                                string str4 = str1.Substring(4, 5);
                                stRet = String.Format("{0}{1:X2}{2}", str2, io.netAddress, str4);
                                retCode = (short)0;
                            }
                        }
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                            else
                            {
                                // Five decimal digits: "!0100300" gives 300.
                                filter = Convert.ToUInt16(stRet.Substring(3, 5));
                                if ((io.slotLocate >= 0) && (!io.module.remote8K))
                                {
                                    slotNum = -1;
						            str = String.Format("CH{0}_LOWPASS_FILTERTIME",chIndex);
						            str1 = OffLineIO.GetCmd(io.slotLocate, str, ref slotNum);
						            string str4 = stRet.Substring(3);
						            str1 = "240" + chIndex.ToString() + str4 + "21F";
						            string str5 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, str, str1);
                                }
                            }
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort start = 0;
                    ushort len = 0;
                    if (!ModbusTool.GetModbusCmd(io, ref p, chIndex, 1, ref start, ref len))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        start = 3;
                        len = 0xA1;
                        // Same channel-to-register table as the setter.
                        switch (chIndex)
                        {
                            case 0:
                            case 1:
                                len = 0xA1;
                                break;
                            case 2:
                            case 3:
                                len = 0xA2;
                                break;
                            case 4:
                            case 5:
                            case 6:
                            case 7:
                                len = 0xA3;
                                break;
                        }
                        // Function 03 for one register: channel 5 gives "01 03 00 A3 00 01".
                        p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, start, len / 256, len % 256, 0x00, 0x01);
                        byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                        byte[] aBuf = new byte[1024];
                        retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                        if (retCode == NoError)
                        {
                            // The big-endian value passes through short, so 01 2C gives 300 while
                            // values from 0x8000 up come out negative.
                            filter = (short)(aBuf[3] * 256 + aBuf[4]);

                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                            retCode = NoError;
                        }
                        else
                        {
                            p.responseTime = responseTime;
                            p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        }
                    }
                    else
                    {
						ushort outdata=0;
                        retCode = ModFun.modReadInt(io, ref p, start, len, ref outdata);
						if(retCode==NoError) {
							filter = (short)outdata;
                        }
                    }

                    break;

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 回復原廠值
	    //*********************************
	    public static short RecoverDefault_CF(CIO io, ref CmdDebug p)
	    {
            // Restores factory defaults on slot modules only; non-slot modules and Modbus get
            // CmdError. The caller's p is used without setting its name or type.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            retCode = (short)ErrorCode.CmdError;
                            break;
                        }
                        else
                        {
                             // Address 0x01 and slot 2 give "$01S2XR".
                             stCmd = "$" + String.Format("{0:X2}S{1:X1}XR", io.netAddress, io.slotLocate);
                        }
                        p.cmd = stCmd;
                        retCode = IOAPI.doDCONCmd(io, p, ref dataLen, stCmd, ref stRet, ref responseTime);
                        if (retCode == NoError)
                        {                            
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 設定Encoder模式
	    //*********************************
	    public static short SetEncoderMode_CF(CIO io, ref CmdDebug p, short chIndex, byte mode)
	    {
            // Sets a channel's encoder mode on non-slot DCON modules, recorded under
            // "CH{n}_ENCODER_MODE"; slot modules and Modbus get CmdError.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.SET;
            p.cmdName = Var.CHStr(chIndex) + "ENCODER_MODE";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                             // Channel 1 and mode 3 give "$01D13".
                             stCmd = "$" + String.Format("{0:X2}D{1:X1}{2:X1}", io.netAddress,chIndex,mode);
                        }
                        else//remote
                        {
                            retCode = (short)ErrorCode.CmdError;
                            break;
                        }
                        p.cmd = stCmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        { 
                            int slotNum = -1;
                            string val = stCmd.Substring(3);
						    string str = string.Format("{0:X2}",Convert.ToByte(stCmd[0]));
						    string str1 = "CH" + chIndex.ToString()+"_ENCODER_MODE";
                            stRet = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref slotNum, str, (str1), val);
                            if (slotNum < 0) retCode = (short)ErrorCode.TimeOut;
                            else retCode = NoError;
                        }
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, stCmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {                            
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 傳送同步命令
	    //*********************************
	    public static short SetSync(CIO io, ref CmdDebug p)
	    {
            // Sends the DCON "#**" command on non-slot modules. The reply is not checked, and
            // p.rec is not filled.
            short DataLen = 0;
            short retCode = 0;
            short ResponseTime = 0;
            p.cmdType = (short)CmdType.READ;
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            stCmd = "#**";
                        }
                        else//remote
                        {
                            retCode = (short)ErrorCode.CmdError;
                            break;
                        }
                        p.cmd = stCmd;
                        // io.delayTime is set to 20 before the send and keeps that value on io
                        // after the call.
                        io.delayTime = 20;
                        retCode = IOAPI.doDCONCmd(io, p, ref DataLen, stCmd, ref stRet, ref ResponseTime);
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 取得寫入次數
	    //*********************************
	    public static short GetWriteCnt(CIO io, ref CmdDebug p, ref ushort cnt)
	    {
            // Reads a write counter from slot modules with "$AASiW"; the value is five decimal
            // digits, so "!0100012" gives 12.
            short DataLen = 0;
            short retCode = 0;
            short ResponseTime = 0;
            p.cmdType = (byte)CmdType.GET;
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            retCode = (short)ErrorCode.CmdError;
                            break;
                        }
                        else
                        {
                            stCmd = "$" + String.Format("{0:X2}S{1:X1}W", io.netAddress, io.slotLocate);
                        }
                        p.cmd = stCmd;
                        retCode = IOAPI.doDCONCmd(io, p, ref DataLen, stCmd, ref stRet, ref ResponseTime);
                        if (retCode == NoError)
                        {
                            p.responseTime = ResponseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                            else
                            {
                                // ToUInt16 on five digits covers 0 to 65535.
                                cnt = Convert.ToUInt16(stRet.Substring(3, 5));
                            }
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 讀取指定的Z
	    //*********************************
	    public static short Get93ZIndex(CIO io, ref CmdDebug p, short chIndex, ref short status)
	    {
            // Reads a one-digit value for channel chIndex on slot modules; the digit at index 3 is
            // read as decimal.
            short DataLen = 0;
            short retCode = 0;
            short ResponseTime = 0;
            p.cmdType = (short)CmdType.READ;
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            retCode = (short)ErrorCode.CmdError;
                            break;
                        }
                        else
                        {
                             // Slot 2 and channel 1 give "$01S2C1Z".
                             stCmd = "$" + string.Format("{0:X2}S{1:X1}C{2:X1}Z", io.netAddress, io.slotLocate, chIndex);
                        }
                        p.cmd = stCmd;
                        retCode = IOAPI.doDCONCmd(io, p, ref DataLen, stCmd, ref stRet, ref ResponseTime);
                        if (retCode == NoError)
                        {
                            p.responseTime = ResponseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                            else
                            {
                                status = Convert.ToInt16(stRet.Substring(3, 1));
                            }
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }

	    //*********************************
	    // 取得Encoder模式
	    //*********************************
	    public static short GetEncoderMode_CF(CIO io, ref CmdDebug p, short chIndex, byte[] mode,byte[] status)
	    {
            // Reads encoder mode and status flags for channel chIndex into the caller's mode and
            // status arrays, four entries each.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (short)CmdType.READ;
            p.cmdName = "ENCODER_MODE";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                             // Channel 1 gives "$01S1".
                             stCmd = "$" + String.Format("{0:X2}S{1:X1}", io.netAddress,chIndex);
                        }
                        p.cmd = stCmd;
                        int slotNum = -1;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        { 
                            slotNum = -1;
						    string str1 = "CH" + chIndex.ToString()+"_ENCODER_MODE";
						    // Offline records exist only for channels 0 to 2; channel 3 and above
						    // get the fixed reply "!0100", which reads as mode 0 and status 0.
						    if (chIndex < 3) {
							    string str = OffLineIO.GetCmd(io.slotLocate, (str1), ref slotNum);
							    if ((str == String.Empty) || (slotNum < 0)) retCode = (short)ErrorCode.TimeOut;
							    else {
								    string str2 = Convert.ToChar(Convert.ToByte(str.Substring(str.Length - 3, 2), 16)).ToString();
								    string str3 = str.Substring(4, 1);
								    // The rebuilt reply appends "0" as the status digit after the
								    // record's mode character at index 4.
								    stRet = String.Format("{0}{1:X2}{2}0", str2, io.netAddress, str3);
								    retCode = (short)0;
							    }
						    } else {
							    stRet = "!0100";
							    retCode = (short)0;
						    }
                        }
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, stCmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                            else
                            {
                                // Mode digit at index 3 and status digit at index 4, both hex,
                                // each spread into four entries: "!01A3" gives mode 0xA and status
                                // 3.
                                uint tmp = Convert.ToUInt32(stRet.Substring(3, 1), 16);
                                Utility.toBinary(tmp, 4, mode);
                                tmp = Convert.ToUInt32(stRet.Substring(4, 1), 16);
                                Utility.toBinary(tmp, 4, status);
						        if (chIndex < 3) {
                                    if ((io.slotLocate >= 0) && (!io.module.remote8K))
                                    {
                                        slotNum = -1;
								        string str1 = "CH" + chIndex.ToString()+"_ENCODER_MODE";
								        string str = OffLineIO.GetCmd(io.slotLocate, str1, ref slotNum);
								        string str4 = stRet.Substring(3, 1);
								        // Record "24D", the channel, the mode digit and "21F"; the
								        // status digit is not stored.
								        str = "24D" + chIndex.ToString() + str4 + "21F";
								        string str5 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, str1, str);
                                    }
                                }
                                retCode = NoError;
                            }
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 讀取DIs, XOR, LOW_PASS_FILTER
	    //*********************************
	    public static short ReadDI_XOR_LPF(CIO io, ref CmdDebug p, ref uint diXOR, ref uint diLPF, byte[] diXORBit, byte[] diLPFBit)
	    {
            // Reads the XOR and low-pass filter settings as bit masks and spreads each into cfCh
            // entries of diXORBit and diLPFBit. DCON gets both from one "@AADI" reply; Modbus
            // reads them separately and replaces p for each read.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;

            p.cmdType = (short)CmdType.READ;
            p.cmdName = "DI_XOR_LOW_PASS_FILTER";
            if (io.useProtocol < Protocol.Modbus)//dcon
            {
                string stCmd = String.Empty;
                string stRet = String.Empty;
                if (io.module.moduleType == (short)ModuleType.normalIO)
                {
                    stCmd = "@" + string.Format("{0:X2}DI", io.netAddress);
                }
                p.cmd = stCmd;
                // Offline, a slot-mounted module that is not remote8K gets the canned reply
                // "!010000", which parses as both masks 0.
                if (io.isOffline)
                {
                    if (io.slotLocate >= 0 && !io.module.remote8K)
                    {
                        retCode = NoError;
                        stRet = "!010000";
                    }
                }
                else
                {
                    retCode = IOAPI.doDCONCmd(io, p, ref dataLen, stCmd, ref stRet, ref responseTime);
                }
                if (retCode == NoError)
                {
                    p.responseTime = responseTime;
                    p.rec = stRet;
                    if (io.module.moduleType == (short)ModuleType.normalIO)//ex:87080
                    {
                        if (stRet[0] == '!')
                        {
                            // Two hex digits each: "!010F03" gives an XOR mask of 0x0F and a
                            // filter mask of 0x03.
                            diXOR = Convert.ToUInt32(stRet.Substring(3, 2), 16);
                            diLPF = Convert.ToUInt32(stRet.Substring(5, 2), 16);

                            retCode = 0;
                        }
                        else return (short)ErrorCode.ResultStrCheckError;
                    }
                    // For slot modules the reply is not parsed, so diXOR and diLPF keep their
                    // incoming values before being spread into bits.
                    Utility.toBinary(diXOR, io.module.cfCh, diXORBit);
                    Utility.toBinary(diLPF, io.module.cfCh, diLPFBit);
                }
                return retCode;
            }
            else
            {
                p = new CmdDebug("");
                p.cmdName = "CF_DI_XOR";
                p.cmdType = (short)CmdType.READ;
                ushort start = 1;
                ushort len = 32;
                ushort NN = 1;
                if (!ModbusTool.GetModbusCmd(io, ref p, (short)-1, 1, ref start, ref len))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    start = 1;
                    len = 0x20;
                    // Fallback: function 01 at coil 32 (0x20) for one coil, "01 01 00 20 00 01".
                    p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, start, len / 256, len % 256, (byte)(NN / 256) & 0xFF, (byte)(NN % 256) & 0xFF);
                    byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] aBuf = new byte[1024];
                    retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                    if (retCode == NoError)
                    {
                        diXOR = aBuf[3];
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        retCode = NoError;
                    }
                    else
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                    }
                }
                else
                {
                    byte[] bits=new byte[1];
                    // The mapped path passes cfCh and reads into one byte.
                    retCode = ModFun.modReadCoils(io, ref p, start, len, io.module.cfCh, (short)1, bits);
                    if (retCode == NoError)
                    {
                        diXOR = bits[0];
                        retCode = NoError;
                    }
                }

                // The second read uses coil 40 (0x28) and a new CmdDebug; its status is the one
                // returned.
                start = 1;
                len = 40;
                NN = 1;
                p = new CmdDebug("");
                p.cmdName = "CF_DI_LOW_PASS_FILTER";
                p.cmdType = (short)CmdType.READ;
                if (!ModbusTool.GetModbusCmd(io, ref p, (short)-1, 1, ref start, ref len))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");
                    start = 1;
                    len = 0x28;
                    p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}", io.netAddress, start, len / 256, len % 256, (byte)(NN / 256) & 0xFF, (byte)(NN % 256) & 0xFF);
                    byte[] aCmd = Protocol.ModbusStrToByte(p.cmd);
                    byte[] aBuf = new byte[1024];
                    retCode = IOAPI.doModbusCmd(io, p, (short)aCmd.Length, aCmd, ref dataLen, aBuf, ref responseTime);
                    if (retCode == NoError)
                    {
                        diLPF = aBuf[3];

                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                        retCode = NoError;
                    }
                    else
                    {
                        p.responseTime = responseTime;
                        p.rec = Protocol.ModbusByteToStr(aBuf, dataLen);
                    }
                }
                else
                {
                    byte[] bits=new byte[1];
                    retCode = ModFun.modReadCoils(io, ref p, start, len, io.module.cfCh, (short)1, bits);
                    if (retCode == NoError)
                    {
                        diLPF = bits[0];
                        retCode = NoError;
                    }
                }
                // Both masks are spread into bits whether or not the reads succeeded.
                Utility.toBinary(diXOR, io.module.cfCh,diXORBit);
                Utility.toBinary(diLPF, io.module.cfCh,diLPFBit);
                return retCode;
            }
	    }
	    //*********************************
	    // 致能電池備份
	    //*********************************
	    public static short EnableBatteryBackup_CF(CIO io, ref CmdDebug p, short status)
	    {
            // Enables or disables battery backup. DCON sends two hex digits from non-slot modules.
            // The Modbus branch always writes through ModFun; GetModbusCmd's answer only decides
            // whether a "not supported" line is logged and the defaults 0x0F and 0x0300 are
            // restored.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.SET;
            p.cmdName = "BATTERY_BACKUP_ENABLE_STATUS";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                             // status 1 gives "@01BB01"; record key "BATTERY_BACKUP_STATUS".
                             stCmd = "@" + string.Format("{0:X2}BB{1:X2}", io.netAddress,status);
                        }
                        p.cmd = stCmd;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            int slotNum = -1;
                            string val = stCmd.Substring(3);
						    string str = String.Empty;
						    str = "BATTERY_BACKUP_STATUS";
                            stRet = OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref slotNum, string.Format("{0:X2}", Convert.ToByte(stCmd[0])), (str), val);
                            if (slotNum < 0) retCode = (short)ErrorCode.TimeOut;
                            else retCode = NoError;
                        }
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {                            
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort start = 0x0F;
                    ushort len = 0x0300;
                    if (!ModbusTool.GetModbusCmd(io, ref p, (short)-1, 1, ref start, ref len))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        start = 0x0F;
                        len = 0x0300;
                    }
                    short chc = io.module.cfCh;
                    byte[] data=new byte[1];
                    data[0]= (byte) status;
                    // The count passed is aoCh when it is positive, otherwise cfCh.
                    if (io.module.aoCh > 0) retCode = ModFun.modWriteCoils(io,ref p, len, io.module.aoCh, (short)1, data);
                    else retCode = ModFun.modWriteCoils(io,ref p, len, io.module.cfCh, (short)1, data);
                    if (retCode == NoError)
                    {
                        retCode = NoError;
                    }
                    break;

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	    //*********************************
	    // 取得電池備份致能
	    //*********************************
	    public static short GetBatteryBackup_CF(CIO io, ref CmdDebug p, ref int status)
	    {
            // Reads the battery backup state.
            short dataLen = 0;
            short retCode = 0;
            short responseTime = 0;
            p.cmdType = (byte)CmdType.GET;
            p.cmdName = "BATTERY_BACKUP_ENABLE_STATUS";
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            stCmd = String.Format("@{0:X2}BB", io.netAddress);
                        }
                        p.cmd = stCmd;
                        int slotNum = -1;
                        string str = String.Empty;
                        string str1 = String.Empty;
                        if ((io.slotLocate >= 0 || io.isOffline) && !io.module.remote8K)
                        {
                            slotNum = -1;
						    str = String.Empty;
						    str = "BATTERY_BACKUP_STATUS";
                            str1 = OffLineIO.GetCmd(io.slotLocate, str, ref slotNum);
                            if ((str1 == String.Empty) || (slotNum < 0)) retCode = (short)ErrorCode.TimeOut;
                            else
                            {
                                string str2 = Convert.ToChar(Convert.ToByte(str1.Substring(str1.Length - 3, 2), 16)).ToString();
                                string str4 = str1.Substring(4, 2);
                                stRet = String.Format("{0}{1:X2}{2}", str2, io.netAddress, str4);
                                retCode = (short)0;
                            }
                        }
                        if (!io.isOffline)
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref dataLen, p.cmd, ref stRet, ref responseTime);
                        }
                        if (retCode == NoError)
                        {
                            p.responseTime = responseTime;
                            p.rec = stRet;
                            if (stRet[0] != '!') retCode = (short)ErrorCode.ResultStrCheckError;
                            else
                            {
                                // "!0101" gives 1.
                                status = Convert.ToInt16(stRet.Substring(3, 2), 16);
                                if ((io.slotLocate >= 0) && (!io.module.remote8K))
                                {
                                    slotNum = -1;
							        str = "BATTERY_BACKUP_STATUS";
							        str1 = OffLineIO.GetCmd(io.slotLocate, str, ref slotNum);
							        string str4 = stRet.Substring(3);
							        str1 = "40BB" + str4 + "21F";
							        string str5 = OffLineIO.UpdateCmd(io, io.netAddress, io.slotLocate, ref slotNum, str, str1);
                                }
                            }
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    ushort start = 0x01;
                    ushort len = 0x300;
                    if (!ModbusTool.GetModbusCmd(io, ref p, (short)-1, 1, ref start, ref len))
                    {
                        Document.TLog(io.module.ID, p.cmdName + " not supported");
                        start = 1;
                        len = 0x300;
                    }
                    byte[] data=new byte[1];
                    // Same count choice as the setter, through ModFun.modReadCoils.
                    if (io.module.aoCh > 0) retCode = ModFun.modReadCoils(io, ref p, start, len, io.module.aoCh, (short)1, data);
                    else retCode = ModFun.modReadCoils(io, ref p, start, len, io.module.cfCh, (short)1, data);
                    if (retCode == NoError)
                    {
                        status = data[0];
                        retCode = NoError;
                    }
                    break;

                default:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
		
		//*********************************
	    // 取得同步Encoder值
	    //*********************************
	    public static short GetSync_Encode(CIO io, ref CmdDebug p, short chIndex,ref int EncoderVal)
	    {
            // Reads the value returned for "$AAZN" on non-slot modules, the same request text as
            // GetSynEncoderData_CF's DCON path; the reply is '>' and eight hex digits.
            short DataLen = 0;
            short retCode = 0;
            short ResponseTime = 0;
            p.cmdType = (short)CmdType.READ;
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                             stCmd = "$" + string.Format("{0:X2}Z{1:X1}", io.netAddress, chIndex);
                        }
                        else//remote
                        {
                        }
                        p.cmd = stCmd;
                        // Module IDs starting with "87" get CmdError before any exchange.
                        if (io.module.ID.Substring(0,2) == "87")
                        {
                            retCode = (short)ErrorCode.CmdError;
                        }
                        else
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref DataLen, p.cmd, ref stRet, ref ResponseTime);
                        }
                        if (retCode == NoError)
                        {
                            p.responseTime = ResponseTime;
                            p.rec = stRet;
                            if (stRet[0] != '>') retCode = (short)ErrorCode.ResultStrCheckError;
                            else
                            {
                                // Signed parse: ">FFFFFFFF" gives -1.
                                EncoderVal = Convert.ToInt32(stRet.Substring(1, 8), 16);
                            }
                        }
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
		
		//*********************************
	    // 傳送同步命令 (重試)
	    //*********************************
	    public static short SetSyncData(CIO io, ref CmdDebug p)
	    {
            // Sends "#**" after setting io.delayTime to 20, io.retry to 1 and io.useTimeout to 50;
            // these values stay on io after the call.
            short DataLen = 0;
            short retCode = 0;
            short ResponseTime = 0;
            p.cmdType = (short)CmdType.READ;
            switch (io.useProtocol)
            {
                case Protocol.Invalid:
                case Protocol.DCON:
                    {
                        string stCmd = String.Empty;
                        string stRet = String.Empty;
                        if (io.module.moduleType == (short)ModuleType.normalIO)
                        {
                            stCmd = "#**";
                        }
                        else//remote
                        {
                        }
                        io.delayTime = 20;
                        io.retry = 1;
                        io.useTimeout = 50;
                        p.cmd = stCmd;
                        // Module IDs starting with "87" skip the exchange.
                        if (io.module.ID.Substring(0,2) == "87")
                        {
                        }
                        else
                        {
                            retCode = IOAPI.doDCONCmd(io, p, ref DataLen, p.cmd, ref stRet, ref ResponseTime);
                        }
                        // The DCON branch reports 0 whatever the exchange returned.
                        retCode = 0;
                        break;
                    }
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                case Protocol.ModbusTCP:
                    retCode = (short)ErrorCode.CmdError;
                    break;
            }
            return retCode;
	    }
	
	
	}
}
