/*
 * Reads and writes Modbus coils and registers, and reads one analog input channel over either DCON
 * ASCII or Modbus. Each Modbus request is first written into p.cmd as space-separated two-digit
 * hex bytes. It is then turned into bytes by Protocol.ModbusStrToByte and sent through
 * IOAPI.doModbusCmd, and the reply is decoded from fixed offsets. ReadAI builds on
 * ModFun.modReadInt for Modbus and on IOAPI.doDCONCmd for DCON. It leaves the request and reply
 * text in the CmdDebug record so callers can show them.
 */
using System;



namespace LANNOTRA
{
    /// <summary>
    /// Every ModFun method follows the same sequence: build p.cmd starting with io.netAddress and
    /// the function code, convert it, send it into a 1024-byte reply buffer, then store recLen in
    /// p.responseTime and the reply text in p.rec on both success and failure. The result is
    /// doModbusCmd's code, with 0 for success. Output arguments are written only when that code is
    /// 0.
    /// </summary>
    public static class ModFun
    {
        /// <summary>
        /// Standard Modbus function codes. The values 1 to 6 act on a single item or a read range,
        /// and 15 and 16 write several coils or registers in one request.
        /// </summary>
        public const short readDOCoils       = 1;
        public const short readDICoils       = 2;
        public const short readAORegisters   = 3;
        public const short readAIRegisters   = 4;
        public const short writeSingleDO     = 5;
        public const short writeSingleAO     = 6;
        public const short writeCoils        = 15;
        public const short writeRegisters    = 16;

        /// <summary>
        /// The caller picks fnCode (normally readDOCoils or readDICoils), and bitCnt is the number
        /// of coils requested. byteCnt only controls how many reply bytes are copied out, so
        /// byteArr must hold at least byteCnt bytes.
        /// </summary>
        public static short modReadCoils(
            CIO io,
            ref CmdDebug p,
            ushort fnCode,
            ushort refAddr,
            short bitCnt,
            short byteCnt,
            byte[] byteArr
            )
        {
            short ret                               = -1;
            short sendLen                           = 0;  
            short recLen                            = 0;

            // Addresses and counts are split into high and low bytes with /256 and %256; for
            // example refAddr 300 becomes "01 2C" and bitCnt 16 becomes "00 10".
            p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}",
                io.netAddress, fnCode, refAddr / 256, refAddr % 256,
                (byte)((bitCnt / 256) & 0xff), (byte)((bitCnt % 256) & 0xff));
           
            byte[] sendByteArr = Protocol.ModbusStrToByte(p.cmd);
            byte[] recDataArr = new byte[1024];

            ret = IOAPI.doModbusCmd(
                io,
                p,
                (short)sendByteArr.Length,
                sendByteArr,
                ref sendLen,
                recDataArr,
                ref recLen
                );

            if (ret == 0)
            {
                // Reply bytes 0, 1 and 2 are the unit address, function code and byte count, so
                // the packed coil bits start at offset 3.
                Buffer.BlockCopy(recDataArr, 3, byteArr, 0, byteCnt);
                p.responseTime = recLen;
                // The reply is rendered as text using the sendLen value that doModbusCmd reported,
                // and this happens on the failure path too, so p.rec shows whatever was received.
                p.rec = Protocol.ModbusByteToStr(recDataArr, sendLen);
                ret = 0;
            }
            else
            {
                p.responseTime = recLen;
                p.rec = Protocol.ModbusByteToStr(recDataArr, sendLen);
            }
            return ret;
        }

        /// <summary>
        /// Reads wordCnt consecutive registers with the caller's fnCode (3 or 4) and unpacks them
        /// as unsigned 16-bit words.
        /// </summary>
        public static short modReadRegisters(CIO io, ref CmdDebug p, ushort fnCode, ushort refAddr, short wordCnt, ushort[] uIntArr)
        {
            short ret = -1;
            short sendLen = 0;
            short recLen = 0;

            p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}",
                io.netAddress, fnCode, refAddr / 256, refAddr % 256,
                (byte)((wordCnt / 256) & 0xff), (byte)((wordCnt % 256) & 0xff));

            byte[] sendByteArr = Protocol.ModbusStrToByte(p.cmd);
            byte[] recDataArr = new byte[1024];

            ret = IOAPI.doModbusCmd(io, p, (short)sendByteArr.Length, sendByteArr, ref sendLen, recDataArr, ref recLen);
            if (ret == 0)
            {
                // The loop is bounded by the byte count in the reply (recDataArr[2]), not by
                // wordCnt, so uIntArr must have room for that count divided by two. For example,
                // count 4 with data 01 02 03 04 yields 0x0102 and 0x0304.
                for (int i = 0; i < recDataArr[2]; i+=2)
                {
                    uIntArr[(short)(i/2)] = (ushort)((uint)(recDataArr[3 + i] << 8) + recDataArr[3 + i + 1]);
                }
                p.responseTime = recLen;
                p.rec = Protocol.ModbusByteToStr(recDataArr, sendLen);
                ret = 0;
            }
            else
            {
                p.responseTime = recLen;
                p.rec = Protocol.ModbusByteToStr(recDataArr, sendLen);
            }
            return ret;
        }

        /// <summary>
        /// Reads a 32-bit value from two consecutive registers; the reversed flag selects which
        /// register holds the high word.
        /// </summary>
        public static short modReadLong(CIO io, ref CmdDebug p, ushort fnCode, ushort refAddr, ref uint longData, bool reversed)
        {
            short ret = -1;
            short sendLen = 0;
            short recLen = 0;

            // The register count is fixed at 00 02, so the reply always carries four data bytes at
            // offsets 3 to 6.
            p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 02",
                io.netAddress, fnCode, refAddr / 256, refAddr % 256);

            byte[] sendByteArr = Protocol.ModbusStrToByte(p.cmd);
            byte[] recDataArr = new byte[1024];

            ret = IOAPI.doModbusCmd(io, p, (short)sendByteArr.Length, sendByteArr, ref sendLen, recDataArr, ref recLen);
            if (ret == 0)
            {
                // With data 12 34 56 78, reversed gives 0x12345678 (first register is high).
                // Otherwise the result is 0x56781234, because the first register becomes the low
                // word and the second the high word.
                if (reversed)
                    longData = (uint)(recDataArr[3] << 24) + (uint)(recDataArr[4] << 16) + (uint)(recDataArr[5] << 8) + recDataArr[6];
                else
                    longData = (uint)(recDataArr[3] << 8) + recDataArr[4] + (uint)(recDataArr[5] << 24) + (uint)(recDataArr[6] << 16);
                p.responseTime = recLen;
                p.rec = Protocol.ModbusByteToStr(recDataArr, sendLen);
                ret = 0;
            }
            else
            {
                p.responseTime = recLen;
                p.rec = Protocol.ModbusByteToStr(recDataArr, sendLen);
            }
            return ret;
        }

        /// <summary>
        /// Reads a single register (count fixed at 00 01) and returns it unsigned.
        /// </summary>
        public static short modReadInt(CIO io, ref CmdDebug p, ushort fnCode, ushort refAddr, ref ushort intData)
        {
            short ret = -1;
            short sendLen = 0;
            short recLen = 0;

            p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 01",
                io.netAddress, fnCode, refAddr / 256, refAddr % 256);

            byte[] sendByteArr = Protocol.ModbusStrToByte(p.cmd);
            byte[] recDataArr = new byte[1024];

            ret = IOAPI.doModbusCmd(io, p, (short)sendByteArr.Length, sendByteArr, ref sendLen, recDataArr, ref recLen);
            if (ret == 0)
            {
                // The two data bytes are big-endian: 0x01 0x2C gives 300.
                intData = (ushort)((recDataArr[3] << 8) + recDataArr[4]);
                
                p.responseTime = recLen;
                p.rec = Protocol.ModbusByteToStr(recDataArr, sendLen);
                ret = 0;
            }
            else
            {
                p.responseTime = recLen;
                p.rec = Protocol.ModbusByteToStr(recDataArr, sendLen);
            }
            return ret;
        }

        /// <summary>
        /// Writes one coil with function 5; refAddr is the coil address.
        /// </summary>
        public static short modWriteSingleCoil(CIO io, ref CmdDebug p, ushort refAddr, bool bitStatus)
        {
            short fnCode = writeSingleDO;
            short ret    = -1;
            short sendLen = 0, recLen = 0;

            // On encodes as FF 00 and off as 00 00, the two values Modbus function 5 defines.
            if (bitStatus)
            {
                p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} FF 00",
                    io.netAddress, fnCode, refAddr / 256, refAddr % 256);
            }
            else
            {
                p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} 00 00",
                    io.netAddress, fnCode, refAddr / 256, refAddr % 256);
            }

            byte[] sendByteArr = Protocol.ModbusStrToByte(p.cmd);
            byte[] recDataArr = new byte[1024];

            ret = IOAPI.doModbusCmd(io, p, (short)sendByteArr.Length, sendByteArr, ref sendLen, recDataArr, ref recLen);
            if (ret == 0)
            {
                p.responseTime = recLen;
                p.rec = Protocol.ModbusByteToStr(recDataArr, sendLen);
                ret = 0;
            }
            else
            {
                p.responseTime = recLen;
                p.rec = Protocol.ModbusByteToStr(recDataArr, sendLen);
            }
            return ret;
        }
        
        /// <summary>
        /// Writes several coils with function 15: start address, coil count bitCnt, byte count
        /// byteCnt, then the packed bit bytes.
        /// </summary>
        public static short modWriteCoils(CIO io, ref CmdDebug p, ushort refAddr, short bitCnt, short byteCnt, byte[] byteArr)
        {
            short fnCode = writeCoils;
            short ret    = -1;

            short sendLen = 0, recLen = 0;
            string allDataStr = string.Empty;
            // Every byte of byteArr is appended, not just byteCnt of them. Each piece carries its
            // own leading space, which is why {6:X2}{7} needs no separator.
            for (int i = 0; i < byteArr.Length; i++)
                allDataStr += string.Format(" {0:X2}", byteArr[i]);

            p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2} {6:X2}{7}", 
                io.netAddress, fnCode, refAddr / 256, refAddr % 256, bitCnt / 256, bitCnt % 256, byteCnt, allDataStr);

            byte[] sendByteArr = Protocol.ModbusStrToByte(p.cmd);
            byte[] recDataArr  = new byte[1024];

            ret = IOAPI.doModbusCmd(io, p, (short)sendByteArr.Length, sendByteArr, ref sendLen, recDataArr, ref recLen);
            if (ret == 0)
            {
                p.responseTime = recLen;
                p.rec = Protocol.ModbusByteToStr(recDataArr, sendLen);
                ret = 0;
            }
            else
            {
                p.responseTime = recLen;
                p.rec = Protocol.ModbusByteToStr(recDataArr, sendLen);
            }
            return ret;
        }

        /// <summary>
        /// Writes one register with function 6. The signed input is sent as its 16-bit
        /// two's-complement pattern.
        /// </summary>
        public static short modWriteInt(CIO io, ref CmdDebug p, ushort refAddr, short IntVal)
        {
            short fnCode = writeSingleAO;
            short ret    = -1;
            short sendLen = 0, recLen = 0;
            // The cast keeps the bit pattern, so -1 becomes 0xFFFF and is sent as "FF FF".
            ushort uIntVal = (ushort)IntVal;

            p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}",
                io.netAddress, fnCode, refAddr / 256, refAddr % 256, uIntVal / 256, uIntVal % 256);

            byte[] sendByteArr = Protocol.ModbusStrToByte(p.cmd);
            byte[] recDataArr = new byte[1024];

            ret = IOAPI.doModbusCmd(io, p, (short)sendByteArr.Length, sendByteArr, ref sendLen, recDataArr, ref recLen);
            if (ret == 0)
            {
                p.responseTime = recLen;
                p.rec = Protocol.ModbusByteToStr(recDataArr, sendLen);
                ret = 0;
            }
            else
            {
                p.responseTime = recLen;
                p.rec = Protocol.ModbusByteToStr(recDataArr, sendLen);
            }
            return ret;
        }

        /// <summary>
        /// Writes a 32-bit value into two registers with function 16 (count 2, byte count 4). The
        /// reverse flag chooses the word order.
        /// </summary>
        public static short modWriteLong(CIO io, ref CmdDebug p, ushort refAddr, uint Int32Val, bool reverse)
        {
            short fnCode = writeRegisters;
            short ret    = -1;
            short sendLen = 0, recLen = 0;
            short wordCnt = 2;
     
            ushort right, left;
            byte right_High, right_Low, left_High, left_Low;

            // right is the low 16 bits and left the high 16 bits; for 0x12345678, right is 0x5678
            // and left is 0x1234.
            right = (ushort)(Int32Val % 65536);
            right_High = (byte)((right / 256) & 0xff);
            right_Low = (byte)((right % 256) & 0xff);

            left = (ushort)(Int32Val / 65536);
            left_High = (byte)((left / 256) & 0xff);
            left_Low = (byte)((left % 256) & 0xff);

            // reverse sends the high word first (12 34 56 78); otherwise the low word goes first
            // (56 78 12 34). This mirrors modReadLong's reversed flag, so a value written and then
            // read with matching flags comes back unchanged.
            if (reverse)
            {
                p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2} {6:X2} {7:X2} {8:X2} {9:X2} {10:X2}",
                    io.netAddress, fnCode, refAddr / 256, refAddr % 256, wordCnt / 256, wordCnt % 256, wordCnt * 2, left_High, left_Low, right_High, right_Low);
            }
            else
            {
                p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2} {6:X2} {7:X2} {8:X2} {9:X2} {10:X2}",
                    io.netAddress, fnCode, refAddr / 256, refAddr % 256, wordCnt / 256, wordCnt % 256, wordCnt * 2, right_High, right_Low, left_High, left_Low);
            }

            byte[] sendByteArr = Protocol.ModbusStrToByte(p.cmd);
            byte[] recDataArr = new byte[1024];

            ret = IOAPI.doModbusCmd(io, p, (short)sendByteArr.Length, sendByteArr, ref sendLen, recDataArr, ref recLen);
            if (ret == 0)
            {
                p.responseTime = recLen;
                p.rec = Protocol.ModbusByteToStr(recDataArr, sendLen);
                ret = 0;
            }
            else
            {
                p.responseTime = recLen;
                p.rec = Protocol.ModbusByteToStr(recDataArr, sendLen);
            }
            return ret;
        }
        
        /// <summary>
        /// Writes wordCnt registers with function 16. IntArr must hold at least wordCnt entries.
        /// </summary>
        public static short modWriteRegisters(CIO io, ref CmdDebug p, ushort refAddr, int wordCnt, ushort[] IntArr)
        {
            short fnCode = writeRegisters;
            short ret    = -1;
            short sendLen = 0, recLen = 0;

            byte[] byteArr = new byte[wordCnt*2];
            string allDataStr = string.Empty;
            // Each word is split high byte first, so 0x0102 is sent as 01 02.
            for (int i = 0; i < wordCnt; i++)
            {
                byteArr[i * 2] = (byte)(IntArr[i] >> 8);
                byteArr[i * 2 + 1] = (byte)(IntArr[i] & 0xff);
            }
            for (int i = 0; i < wordCnt * 2; i++)
                allDataStr += string.Format(" {0:X2}", byteArr[i]);


            // The header carries the register count as two bytes, followed by a one-byte data
            // length of wordCnt*2.
            p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2} {6:X2}{7}",
                io.netAddress, fnCode, refAddr / 256, refAddr % 256, wordCnt / 256, wordCnt % 256, wordCnt * 2, allDataStr);

            byte[] sendByteArr = Protocol.ModbusStrToByte(p.cmd);
            byte[] recDataArr = new byte[1024];

            ret = IOAPI.doModbusCmd(
                io, 
                p, 
                (short)sendByteArr.Length, 
                sendByteArr, 
                ref sendLen, 
                recDataArr, 
                ref recLen);

            if (ret == 0)
            {
                p.responseTime = recLen;
                p.rec = Protocol.ModbusByteToStr(recDataArr, sendLen);
                ret = 0;
            }
            else
            {
                p.responseTime = recLen;
                p.rec = Protocol.ModbusByteToStr(recDataArr, sendLen);
            }
            return ret;
        }
    }

    /// <summary>
    /// Analog input reading that chooses between the DCON ASCII protocol and Modbus based on
    /// io.useProtocol.
    /// </summary>
    public static class AICmd
    {
        /// <summary>
        /// lPara[0] is the channel, lPara[1] the mode and lPara[2] the range code. On return
        /// lPara[3] holds the raw integer and fPara[0] the float value. It returns 0 on success, 4
        /// for a wrong DCON reply length, 12 when the reply lacks '&gt;', 19 for under range, 20
        /// for exceed, or the transport's own error code.
        /// </summary>
        public static short ReadAI(CIO io, ref CmdDebug p, int[] lPara, float[] fPara)
        {
            short ret, sendLen, recLen;
            ret = sendLen = recLen = 0;

            short ch = (short)lPara[0];     // AI channel
            short mode = (short)lPara[1];   // DCON: 2 is HEX mode, otherwise Float mode. Modbus: 0 is raw value, otherwise scaled
            short rangeCode = (short)lPara[2];

            // The caller's CmdDebug is replaced with a fresh one, so fields from an earlier
            // command do not carry over.
            p = new CmdDebug("");
            p.cmdType = -1; //Single AI
            p.cmdName = Var.CHStr(ch) + "AI";

            // Values below 1 select DCON, and anything else selects Modbus.
            if (io.useProtocol < 1)      // Use DCON protocol.
            {
                string cmd = string.Empty;
                string rec = string.Empty;

                // For the core module the channel suffix depends on channel count. Modules with 3
                // to 16 channels get one hex digit, so address 1, channel 3 gives "#013", and
                // modules with more than 16 get two digits.
                if (io.module.moduleType == -1)      //the core module
                {
                    if (io.module.aiCh > 2 && io.module.aiCh <= 16)
                    {
                        cmd = "#" + string.Format("{0:X2}", io.netAddress) + string.Format("{0:X1}", ch);
                    }
                    else if (io.module.aiCh > 16)
                    {
                        cmd = "#" + string.Format("{0:X2}", io.netAddress) + string.Format("{0:X2}", ch);
                    }
                    else
                    {
                        // Modules with two or fewer channels are told apart by ID. IDs containing
                        // "87016" add a channel digit. "7016", "7016P" and "tAD2" add one unless
                        // ch is -1, and any other ID sends only "#AA".
                        if (io.module.ID.IndexOf("87016") >= 0)       // 87016
                        {
                            cmd = "#" + string.Format("{0:X2}", io.netAddress) + string.Format("{0:X1}", ch);
                        }
                        else
                        { 
                            if (io.module.ID=="7016" || io.module.ID=="7016P" || io.module.ID=="tAD2")
                            {
                                if (ch == -1)     // 7016
                                    cmd = "#" + string.Format("{0:X2}", io.netAddress);
                                else             // AD2 multi-channel
                                    cmd = "#" + string.Format("{0:X2}", io.netAddress) + string.Format("{0:X1}", ch);
                            }
                            else
                            {                     // 87019
                                cmd = "#" + string.Format("{0:X2}", io.netAddress);
                            }
                        }
                    }
                }
                else    //IO Slot module
                {
                    // Slot modules address the slot and then the channel; for example address 2,
                    // slot 1, channel 5 with up to 16 channels gives "#02S1C5".
                    if (io.module.aiCh > 16)
                    {
                        cmd = "#" + string.Format("{0:X2}S{1:X1}C{2:X2}", io.netAddress, io.slotLocate, ch);
                    }
                    else
                    {
                        cmd = "#" + string.Format("{0:X2}S{1:X1}C{2:X1}", io.netAddress, io.slotLocate, ch);
                    }
                }

                p.cmd = cmd;
                // Offline, the command text is still recorded in p.cmd, but nothing is sent and
                // both outputs are zeroed with success returned.
                if (io.isOffline)
                {
                    fPara[0] = 0;
                    lPara[3] = 0;
                    return 0;
                }
                
                ret = IOAPI.doDCONCmd(
                    io,
                    p, 
                    ref sendLen, 
                    cmd,
                    ref rec,
                    ref recLen
                );

                if (ret == 0)
                {
                    p.responseTime = recLen;
                    p.rec = rec;

                    // A valid DCON data reply starts with '>', and any other leading character is
                    // reported as 12.
                    if (rec[0] != '>')       // check if xxxxxx format
                    { 
                        ret = 12;
                        return ret;
                    }

                    // In hex mode the reply is ">" plus four hex digits, with an optional sign
                    // after the '>'. The sign character is skipped rather than applied, and
                    // Convert.ToInt16 reads the digits as two's complement, so ">8000" gives
                    // -32768 and ">FFFF" gives -1.
                    if (mode == 2)              // HEX
                    {
                        // To hex command
                        if (rec.IndexOf('-') >= 0 || rec.IndexOf('+') >= 0)
                        {
                            if (rec.Length == 6)
                            {
                                lPara[3] = Convert.ToInt16(rec.Substring(2), 16);
                            }
                            else
                            {
                                return 4; // Receive format error.
                            }
                        }
                        else
                        {
                            if(rec.Length == 5)
                            {
                                lPara[3] = Convert.ToInt16(rec.Substring(1), 16);
                            }
                            else
                            {
                                return 4; // Receive format error.
                            }
                        }

                        // The scaled value is computed before the range check, so fPara[0] is set
                        // even when ret later becomes 19 or 20.
                        fPara[0] = Protocol.ScaleHexToFloat(io, 1, rangeCode, (short)lPara[3]);
                        // Only the range codes listed here are checked for under or exceed
                        // replies; every other code keeps ret at 0. Hex mode sets the code but
                        // raises no EventCenter event.
                        if (rangeCode >= 14 && rangeCode <= 25 || rangeCode >= 32 && rangeCode <= 47 || rangeCode >= 96 && rangeCode <= 108 || rangeCode >= 112 && rangeCode <= 119 || rangeCode >= 128 && rangeCode <= 131 || rangeCode == 26 || rangeCode == 7)
                        {
                            if (rec.IndexOf(">-0000") >= 0) // Under
                            {
                                ret = 19;
                            }
                            else if (rec.IndexOf(">8000") >= 0) // Under
                            {
                                ret = 19;
                            }
                            else if (rec.IndexOf(">+9999") >= 0) // Exceed
                            {
                                ret = 20;
                            }
                            else if (rec.IndexOf(">9999") >= 0) // Exceed
                            {
                                ret = 20;
                            }
                            else if (rec.IndexOf(">7FFF") >= 0) // Exceed
                            {
                                ret = 20;
                            }
                        }
                        else
                        {
                            ret = 0;
                        }
                    }
                    else
                    {   // Float
                        // Both branches parse everything after '>' with Var.provider, so a reply
                        // such as ">+012.34" becomes 12.34 whatever its length.
                        if (rec.Length == 8)
                        {
                            fPara[0] = Convert.ToSingle(rec.Substring(1), Var.provider);  // no space 
                        }
                        else
                        {
                            fPara[0] = Convert.ToSingle(rec.Substring(1), Var.provider);   // no space 
                        }

                        // The same range-code set as in hex mode; the exact reply strings
                        // ">-9999.9", ">-999.99" and ">-0000" mean under range, and ">+9999",
                        // ">+9999.9" and ">+999.99" mean exceed. Each of these also raises an
                        // EventCenter event.
                        if (rangeCode >= 14 && rangeCode <= 25 || rangeCode >= 32 && rangeCode <= 47 || rangeCode >= 96 && rangeCode <= 108 || rangeCode >= 112 && rangeCode <= 119 || rangeCode >= 128 && rangeCode <= 131 || rangeCode == 26 || rangeCode == 7)
                        {
                            if ((rec == ">-0000" && rec.Length != 8) || rec == ">-9999.9" || rec == ">-999.99") // Under
                            {
                                ret = 19;
                                EventCenter.ConfigEvent(4, "Analog Input Under Range", "Please connect to input source or check the input connector");
                            }
                            else if (rec == ">+9999" || rec == ">+9999.9" || rec == ">+999.99") // Exceed
                            {
                                ret = 20;
                                EventCenter.ConfigEvent(4, "Analog Input Exceed Range", "Please connect to input source or check the input connector");
                            }
                        }
                        else
                            ret = 0;
                    }
                    // ret is 0, 19 or 20 here, and fPara[0] already holds the parsed number in
                    // every case.
                    return ret;
                }
                else
                    return ret;
            }
            else       // Modbus
            {
                // These are defaults only; GetModbusCmd receives them by reference and may replace
                // both for the module and channel.
                ushort fnCode = (ushort)ModFun.readAIRegisters;
                ushort refAddr = 32;

                // When no mapping is found, the command is logged as unsupported and a fallback
                // request reads one input register at an address equal to the channel number.
                if (!ModbusTool.GetModbusCmd(io, ref p, ch, 1, ref fnCode, ref refAddr))
                {
                    Document.TLog(io.module.ID, p.cmdName + " not supported");

                    // For address 1 and channel 3 the fallback request is "01 04 00 03 00 01".
                    p.cmd = string.Format("{0:X2} {1:X2} {2:X2} {3:X2} {4:X2} {5:X2}",
                                io.netAddress, ModFun.readAIRegisters, 0, ch, 0, 1);

                    byte[] sendByteArr = Protocol.ModbusStrToByte(p.cmd);
                    byte[] recDataArr = new byte[1024];
                    if (io.isOffline)
                    {
                        fPara[0] = 0;
                        lPara[3] = 0;
                        return 0;
                    }
                    ret = IOAPI.doModbusCmd(io, p, (short)sendByteArr.Length, sendByteArr, ref sendLen, recDataArr, ref recLen);
                    if (ret == 0)
                    {
                        // The register is big-endian and cast to short, so 0xFFFF becomes -1.
                        lPara[3] = (short)((recDataArr[3] << 8) + recDataArr[4]);
                        // This set omits codes 7, 26 and 240, unlike the other checks. 32767 means
                        // exceed and -32768 under, and fPara[0] is still filled afterward.
                        if (rangeCode >= 14 && rangeCode <= 25 || rangeCode >= 32 && rangeCode <= 47 || rangeCode >= 96 && rangeCode <= 108 || rangeCode >= 112 && rangeCode <= 119 || rangeCode >= 128 && rangeCode <= 131)
                        {
                            if (lPara[3] == 32767)
                            {
                                ret = 20;
                                EventCenter.ConfigEvent(4, "Analog Input Exceed Range", "Please connect to input source or check the input connector");
                            }
                            if (lPara[3] == -32768)
                            {
                                ret = 19;
                                EventCenter.ConfigEvent(4, "Analog Input Under Range", "Please connect to input source or check the input connector");
                            }
                        }
                        // Mode 0 returns the raw register value as a float; any other mode scales
                        // it with ScaleHexToFloat for the range code.
                        if (mode == 0)
                        {
                            fPara[0] = (float)(short)lPara[3];
                        }
                        else
                        {
                            fPara[0] = Protocol.ScaleHexToFloat(io, 1, rangeCode, (short)lPara[3]);
                        }
                        p.responseTime = recLen;
                        p.rec = Protocol.ModbusByteToStr(recDataArr, sendLen);
                        return ret;
                    }
                    else
                    {
                        p.responseTime = recLen;
                        p.rec = Protocol.ModbusByteToStr(recDataArr, sendLen);
                        return ret;
                    }
                }
                // The supported path starts here, using the fnCode and refAddr that GetModbusCmd
                // returned.
                ushort uIntData = 0;
                if (io.isOffline)
                {
                    fPara[0] = 0;
                    lPara[3] = 0;
                    return 0;
                }
                // modReadInt rebuilds p.cmd from fnCode and refAddr and fills p.rec and
                // p.responseTime itself, so ReadAI does not set them on this path.
                ret = ModFun.modReadInt(io, ref p, fnCode, refAddr, ref uIntData);
                if (ret == 0)
                {
                    lPara[3] = (short)uIntData;
                    // Here the set adds 240 but, unlike the DCON checks, does not include 7 or 26.
                    if (rangeCode >= 14 && rangeCode <= 25 || rangeCode >= 32 && rangeCode <= 47 || rangeCode >= 96 && rangeCode <= 108 || rangeCode >= 112 && rangeCode <= 119 || rangeCode >= 128 && rangeCode <= 131 || rangeCode == 240)     // 240 is defined to percent range
                    {
                        // On an out-of-range value fPara[0] is not written, so it keeps whatever
                        // the caller's array held. lPara[3] still carries 32767 or -32768.
                        if (lPara[3] == 32767)
                        {
                            ret = 20;
                            EventCenter.ConfigEvent(4, "Analog Input Exceed Range", "Please connect to input source or check the input connector");
                        }
                        else if (lPara[3] == -32768)
                        {
                            ret = 19;
                            EventCenter.ConfigEvent(4, "Analog Input Under Range", "Please connect to input source or check the input connector");
                        }
                        else
                        {
                            if (mode == 0)
                            {
                                fPara[0] = (float)(short)lPara[3];
                                ret = 0;
                            }
                            else
                            {
                                fPara[0] = Protocol.ScaleHexToFloat(io, 1, rangeCode, (short)lPara[3]);
                                ret = 0;
                            }
                        }
                    }
                    else
                    {
                        if (mode == 0)
                        {
                            fPara[0] = (float)(short)lPara[3];
                            ret = 0;
                        }
                        else
                        {
                            fPara[0] = Protocol.ScaleHexToFloat(io, 1, rangeCode, (short)lPara[3]);
                            ret = 0;
                        }
                    }
                }
                // Reached with 0 after a normal conversion, 19 or 20 for an out-of-range value, or
                // modReadInt's error code when the read failed.
                return ret;
            }
            
        }

    }
}
