/*
 * Builds ASCII request strings for a module, each addressed by its network address as two hex
 * digits. Each request is sent through IOAPI.doDCONCmd, and a reply counts only if its first
 * character is '!'; the getters read their data from index 3 onward. Requests that are sent also
 * store their text in the caller's CmdDebug, and most store the reply and the wlen value from the
 * send as responseTime. Protocols from Protocol.Modbus upward, or Modbus and ModbusASCII in the
 * switch-based setters, return CmdError. SetHotSwapSlotCmd frames a slot command with a byte count
 * and checksum, which GetHotSwapSlotCMD checks again on readback.
 */
using System;
using System.Threading;
namespace LANNOTRA
{
	public static class RU87Protocol
    {
		/// <summary>
		/// Read ET CONFIG
		/// </summary>
		/// <param name="io"></param>
		/// <param name="p"></param>
		/// <param name="type">0: Type/Voltage; 1: Measurement; 2: Gain & Offset</param>
		/// <param name="configStr"></param>
		/// <returns></returns>
		public static short GetETConfig(CIO io, ref CmdDebug p, short type, ref string configStr)
		{
			// err starts as NoError and is replaced by the send result; timeout and wlen are
			// passed by reference, so doDCONCmd can write back into them.
			short err = (short)ErrorCode.NoError;
			short timeout = 0, wlen = 0;

			string cmd = string.Empty, rec = string.Empty;

			p.cmdType = (short)CmdType.GET;
			// type picks one of three read mnemonics after '$' and the address: 0 gives XTI, 1
			// gives XTM, 2 gives XTG. For example, netAddress 0x1A with type 2 gives "$1AXTG".
			switch (type)
			{
				case 0:
					cmd = String.Format("${0:X2}XTI", io.netAddress);
					break;
				case 1:
                    cmd = String.Format("${0:X2}XTM", io.netAddress);
					break;
				case 2:
					cmd = String.Format("${0:X2}XTG", io.netAddress);
					break;
			}
			p.cmd = cmd;
			// Unlike the other readers in this class, this one does not copy the reply or wlen
			// into p.
			err = IOAPI.doDCONCmd(io, p, ref timeout, cmd, ref rec, ref wlen);
			if (err == (short)ErrorCode.NoError)
			{
				// Characters 0 to 2 are the '!' marker and the two characters after it, so
				// Substring(3) keeps the rest as configStr. Any other first character gives
				// ResultStrCheckError and leaves configStr unchanged.
				if (rec[0] == '!')
				{
					configStr = rec.Substring(3);
					err = (short)ErrorCode.NoError;
				}
				else
					err = (short)ErrorCode.ResultStrCheckError;
			}
			return err;		
		}

		/// <summary>
		/// Read Hot Swap slot ID
		/// </summary>
		/// <param name="io"></param>
		/// <param name="p"></param>
		/// <param name="slotIndex"></param>
		/// <param name="tempID"></param>
		/// <returns></returns>
		public static short GetHotSwapSlotID(CIO io, ref CmdDebug p, short slotIndex, ref string tempID)
		{
			short timeout = 0, wlen = 0;
			short err = (short)ErrorCode.NoError;

			p.cmdType = (short)CmdType.GET_QUIET;
			// Protocols ordered before Protocol.Modbus take the ASCII request path. Anything from
			// Modbus upward returns CmdError without sending.
			if (io.useProtocol < Protocol.Modbus)
			{
				string cmd = string.Empty, rec = string.Empty;

				if (io.module.moduleType == (int)ModuleType.normalIO)
				{
					// The slot index is written as one hex digit for 0 to 15, with more digits
					// above that. For example, address 0x02 and slot 3 give "~02HN3".
					cmd = String.Format("~{0:X2}HN{1:X1}", io.netAddress, slotIndex);
				}
				p.cmd = cmd;
				err = IOAPI.doDCONCmd(io, p, ref timeout, cmd, ref rec, ref wlen);
				if (err == (short)ErrorCode.NoError)
				{
					// The wlen from the send and the raw reply are copied into p so the caller can
					// inspect the exchange.
					p.responseTime = wlen;
					p.rec = rec;
					if (rec[0] == '!')
					{
						// On a '!' reply the slot ID is everything after index 2. Otherwise tempID
						// keeps the value it had on entry.
						tempID = rec.Substring(3);
						err = (short)ErrorCode.NoError;
					}
					else
						err = (short)ErrorCode.ResultStrCheckError;
				}
			}
			else
			{
				err = (short)ErrorCode.CmdError;
			}
			return err;
		}

        /// <summary>
        /// Write Slot Default ID
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="slotIndex"></param>
        /// <param name="tempid"></param>
        /// <returns></returns>
        public static short WriteSlotEEPID(CIO io, ref CmdDebug p, short slotIndex, string tempid)
        {
            short timeout = 0, wlen = 0;
            short err = (short)ErrorCode.NoError;

            // Only DCON and Invalid build a request, while Modbus and ModbusASCII return CmdError.
            // p.cmdType is not set in this method, so p keeps the type from its previous use.
            switch (io.useProtocol)
            {
                case Protocol.DCON:
                case Protocol.Invalid:

                    if (io.module.moduleType == (int)ModuleType.normalIO)
                    {
                        string cmd = string.Empty, rec = string.Empty;

                        if (io.module.moduleType == (int)ModuleType.normalIO)
                        {
                            // tempid is appended as given after the slot digit, with no length or
                            // character check. For example, address 0x05, slot 1 and tempid "ABCD"
                            // give "~05HO1ABCD".
                            cmd = String.Format("~{0:X2}HO{1:X1}{2}", io.netAddress, slotIndex, tempid);
                        }
                        p.cmd = cmd;
                        err = IOAPI.doDCONCmd(io, p, ref timeout, cmd, ref rec, ref wlen);
                        if (err == (short)ErrorCode.NoError)
                        {
                            p.responseTime = wlen;
                            p.rec = rec;
                            // The empty branch means a '!' reply leaves err as NoError. The reply
                            // carries nothing else that is read.
                            if (rec[0] == '!')
                            { }
                            else
                                err = (short)ErrorCode.ResultStrCheckError;
                        }
                        // Returning here means the break below is reached only for module types
                        // other than normalIO.
                        return err;
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                    err = (short)ErrorCode.CmdError;
                    break;
            }
            return err;
        }
        /// <summary>
        ///  GetEEPSlotID
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="slotIndex"></param>
        /// <param name="tempID"></param>
        /// <returns></returns>
        public static short GetSlotEEPID(CIO io, ref CmdDebug p, short slotIndex, ref string tempID)
        {
            short timeout = 0, wlen = 0;
            short err = (short)ErrorCode.NoError;

            p.cmdType = (short)CmdType.GET;
            if (io.useProtocol < Protocol.Modbus)
            {
                string cmd = string.Empty, rec = string.Empty;

                if (io.module.moduleType == (int)ModuleType.normalIO)
                {
                    // The request has the same shape as the hot swap ID read but uses HM, for
                    // example "~02HM3". The reply after index 2 becomes tempID.
                    cmd = String.Format("~{0:X2}HM{1:X1}", io.netAddress, slotIndex);
                }
                p.cmd = cmd;
                err = IOAPI.doDCONCmd(io, p, ref timeout, cmd, ref rec, ref wlen);
                if (err == (short)ErrorCode.NoError)
                {
                    p.responseTime = wlen;
                    p.rec = rec;
                    if (rec[0] == '!')
                    {
                        tempID = rec.Substring(3);
                        err = (short)ErrorCode.NoError;
                    }
                    else
                        err = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                err = (short)ErrorCode.CmdError;
            }
            return err;
        }
        /// <summary>
        /// Write Slot Default Firmware Version
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="slotIndex"></param>
        /// <param name="verLng">User Defined Version</param>
        public static short SetEEPSlotFirm(CIO io, ref CmdDebug p, short slotIndex, uint verLng)
        {
            short timeout = 0, wlen = 0;
            short err = (short)ErrorCode.NoError;

            p.cmdType = (short)CmdType.SET;
            switch (io.useProtocol)
            {
                case Protocol.DCON:
                case Protocol.Invalid:

                    if (io.module.moduleType == (int)ModuleType.normalIO)
                    {
                        string cmd = string.Empty, rec = string.Empty;

                        if (io.module.moduleType == (int)ModuleType.normalIO)
                        {
                            // verLng is written as at least four hex digits after the slot digit.
                            // For example, address 0x03, slot 1 and verLng 0x0102 give
                            // "~03CF10102"; values above 0xFFFF add digits.
                            cmd = String.Format("~{0:X2}CF{1:X1}{2:X4}", io.netAddress, slotIndex, verLng);
                        }
                        p.cmd = cmd;
                        err = IOAPI.doDCONCmd(io, p, ref timeout, cmd, ref rec, ref wlen);
                        if (err == (short)ErrorCode.NoError)
                        {
                            p.responseTime = wlen;
                            p.rec = rec;
                            if (rec[0] == '!')
                            { }
                            else
                                err = (short)ErrorCode.ResultStrCheckError;
                        }
                        return err;
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                    err = (short)ErrorCode.CmdError;
                    break;
            }
            return err;
        }

        /// <summary>
        /// Read Slot Default Firmware Version
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="slotIndex"></param>
        /// <param name="verLng">User Defined Version</param>
        /// <returns></returns>
        public static short GetEEPSlotFirm(CIO io, ref CmdDebug p, short slotIndex, ref uint verLng)
        {
            short timeout = 0, wlen = 0;
            short err = (short)ErrorCode.NoError;

            short rlen;
            uint msb, lsb;

            p.cmdType = (short)CmdType.GET_QUIET;
            if (io.useProtocol < Protocol.Modbus)
            {
                string cmd = string.Empty, rec = string.Empty;

                if (io.module.moduleType == (int)ModuleType.normalIO)
                {
                    // This is the read form of SetEEPSlotFirm's request: the same CF mnemonic and
                    // slot digit, but no value.
                    cmd = String.Format("~{0:X2}CF{1:X1}", io.netAddress, slotIndex);
                }
                p.cmd = cmd;
                err = IOAPI.doDCONCmd(io, p, ref timeout, cmd, ref rec, ref wlen);
                if (err == (short)ErrorCode.NoError)
                {
                    p.responseTime = wlen;
                    p.rec = rec;
                    if (rec[0] == '!')
                    {
                        // The version is split around index 5, which is skipped. Index 3 and 4
                        // hold the high part in hex; the low part is one hex digit when the reply
                        // is 7 characters long and two digits otherwise. For example, "!0112.5"
                        // gives msb 0x12 = 18 and lsb 5, so verLng = 18*256+5 = 4613, and
                        // "!0112.05" gives the same value. A '!' reply shorter than 7 characters
                        // makes Substring throw ArgumentOutOfRangeException, which is not caught
                        // here.
                        rlen = (short)rec.Length;
                        if (rlen == 7)
                        {
                            msb = Convert.ToUInt32(rec.Substring(3, 2), 16);
                            lsb = Convert.ToUInt32(rec.Substring(6, 1), 16);
                        }
                        else
                        {
                            msb = Convert.ToUInt32(rec.Substring(3, 2), 16);
                            lsb = Convert.ToUInt32(rec.Substring(6, 2), 16);
                        }
                        verLng = msb * 256 + lsb;
                        err = (short)ErrorCode.NoError;
                    }
                    else
                        err = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                err = (short)ErrorCode.CmdError;
            }
            return err;
        }

		/// <summary>
		/// Read Hot Swap slot command
		/// </summary>
		/// <param name="io"></param>
		/// <param name="p"></param>
		/// <param name="slotIndex"></param>
		/// <param name="addressIndex"></param>
		/// <param name="cmdStatus"></param>
		/// <param name="cmdStr"></param>
		/// <param name="schk">saved CmdChecksum</param>
		/// <param name="slen">Modbus command length</param>
		/// <returns></returns>
		public static short GetHotSwapSlotCMD(CIO io, ref CmdDebug p, short slotIndex, short addressIndex, ref short cmdStatus, ref string cmdStr, ref byte schk, ref short slen)
		{
			short timeout = 0, wlen = 0;
			short err = (short)ErrorCode.NoError;

			int rlen = 0;

			p.cmdType = (short)CmdType.GET;
			if (io.useProtocol < Protocol.Modbus)
			{
				byte[] inbuf;

				string cmd = string.Empty, rec = string.Empty;

				if (io.module.moduleType == (int)ModuleType.normalIO)
				{
					// addressIndex follows the slot digit as two hex digits. For example, address
					// 0x01, slot 2 and addressIndex 5 give "~01HG205".
					cmd = String.Format("~{0:X2}HG{1:X1}{2:X2}", io.netAddress, slotIndex, addressIndex);
				}
				p.cmd = cmd;
				err = IOAPI.doDCONCmd(io, p, ref timeout, cmd, ref rec, ref wlen);
				if (err == (short)ErrorCode.NoError)
				{
					p.responseTime = wlen;
					p.rec = rec;
					if (rec[0] == '!')
					{
						// The reply is parsed as follows. Index 3 and 4 hold the byte count slen
						// in hex. Index 5 up to rlen-5 is the command payload. rlen-4 and rlen-3
						// hold the stored checksum in hex, index rlen-2 is skipped, and the last
						// character is the status digit.
						slen = Convert.ToInt16(rec.Substring(3, 2), 16);
						rlen = rec.Length;
						schk = (byte)(Convert.ToInt16(rec.Substring(rlen - 4, 2), 16) & 0xFF);
						// The payload is the rlen-9 characters between the count field and the
						// checksum, turned into bytes by IOAPI.Str2AscArr.
						inbuf = IOAPI.Str2AscArr(rec.Substring(5, rlen - 9));
						// The checksum is the byte sum of the payload. Byte addition wraps modulo
						// 256 in C#'s default unchecked context, so the sum already lies in 0 to
						// 255 before the mask.
						byte checkSum = 0;
						for (int m = 0; m < inbuf.Length; m++)
						{
							checkSum += inbuf[m];
						}
						checkSum &= 0xFF;

						// The checksum is compared before the length, and both checks return
						// early. schk and slen have already been written at that point, but cmdStr
						// and cmdStatus are left untouched.
						if (schk != checkSum)
						{
							err = (short)ErrorCode.CheckSumError;
							return err;
						}

						// slen must equal the number of payload bytes. It corresponds to the
						// cmdLen-2 prefix that SetHotSwapSlotCmd writes in front of the command.
						if (slen != inbuf.Length)
						{
							err = (short)ErrorCode.ResultStrCheckError;
							return err;
						}
                        // cmdStr is rebuilt from four parts. These are the first payload byte as
                        // two hex digits, then slen-3 reply characters starting at index 6, then
                        // the second-to-last byte as two hex digits, and finally the last byte as
                        // a character.
                        cmdStr = String.Format("{0:X2}", inbuf[0]) +
                            rec.Substring(6, slen - 3) +
                            String.Format("{0:X2}", inbuf[inbuf.Length - 2]) +
                            Convert.ToChar(inbuf[inbuf.Length - 1]);

						// The status is the final reply character read as one hex digit, so it
						// lies between 0 and 15.
						cmdStatus = Convert.ToInt16(rec.Substring(rlen - 1, 1), 16);
						err = (short)ErrorCode.NoError;
					}
					else
						err = (short)ErrorCode.ResultStrCheckError;
				}
			}
			else
			{
				err = (short)ErrorCode.CmdError;
			}
			return err;
		}

		/// <summary>
		/// Write Hot Swap slot command
		/// </summary>
		/// <param name="io"></param>
		/// <param name="p"></param>
		/// <param name="slotIndex"></param>
		/// <param name="reSend"></param>
		/// <param name="cmdStr"></param>
		/// <returns></returns>
		public static short SetHotSwapSlotCmd(CIO io, ref CmdDebug p, short slotIndex, short reSend, string cmdStr)
		{
			short timeout = 0, wlen = 0;
			short err = (short)ErrorCode.NoError;

			byte[] writeBuf;

			int cmdLen = 0, sendChkSum = 0, CmdSum = 0;
			int SC, PC, EC;

            string chkStr = string.Empty, outStr = string.Empty;

			p.cmdType = (short)CmdType.SET;
			switch (io.useProtocol)
			{
				case Protocol.DCON:
				case Protocol.Invalid:
					
					if (io.module.moduleType == (int)ModuleType.normalIO)
					{
						string cmd = string.Empty, rec = string.Empty;

						if (io.module.moduleType == (int)ModuleType.normalIO)
						{
							//compute command checksum
							cmdLen = (int)cmdStr.Length;
							// cmdStr is expected to hold two hex digits at the start (SC) and two
							// hex digits at cmdLen-3 and cmdLen-2 (EC), with text between them and
							// one final character after. A cmdStr shorter than 5 characters makes
							// Substring throw.
							SC = Convert.ToInt16(cmdStr.Substring(0, 2), 16);
                            EC = Convert.ToInt16(cmdStr.Substring(cmdLen - 3, 2), 16);
                            // Only the middle text and the final character go through Str2AscArr
                            // and are summed. SC and EC enter the checksum as their numeric
                            // values, not as characters.
                            chkStr = cmdStr.Substring(2, cmdLen - 5) + cmdStr.Substring(cmdLen - 1, 1);
							writeBuf = IOAPI.Str2AscArr(chkStr);
							for (int m = 0; m < writeBuf.Length; m++)
							{
								CmdSum += (int)writeBuf[m];
							}
							// For example, cmdStr "01AB02Z" gives cmdLen 7, SC 1, EC 2 and chkStr
							// "ABZ", so sendChkSum = (1 + CmdSum + 2) & 0xFF. outStr is then "05"
							// + "01AB02Z" + the checksum as two hex digits. The count 5 = cmdLen-2
							// treats SC, the three summed characters and EC as one unit each.
							sendChkSum = (SC + CmdSum + EC) & 0xFF;
							outStr = String.Format("{0:X2}{1}{2:X2}", cmdLen - 2, cmdStr, sendChkSum);

							// A reSend greater than zero uses HR, and zero or negative uses HC.
							// Both carry the same framed outStr after the slot digit.
							if (reSend > 0)
								cmd = String.Format("~{0:X2}HR{1:X1}{2}", io.netAddress, slotIndex, outStr);
							else
								cmd = String.Format("~{0:X2}HC{1:X1}{2}", io.netAddress, slotIndex, outStr);
                        }
						p.cmd = cmd;
						err = IOAPI.doDCONCmd(io, p, ref timeout, cmd, ref rec, ref wlen);
						if (err == (short)ErrorCode.NoError)
						{
							p.responseTime = wlen;
							p.rec = rec;
							if (rec[0] != '!')
								err = (short)ErrorCode.ResultStrCheckError;
						}
						return err;
					}
					break;
				case Protocol.Modbus:
				case Protocol.ModbusASCII:
					err = (short)ErrorCode.CmdError;
					break;
			}
			return err;
		}
		
		/// <summary>
		/// Read Hot Swap slot Status
		/// </summary>
		/// <param name="status">bit7, bit6: Module type; bit5: DO Timeout; bit4: Hot Swap/Plug; bit3,0: Slot Locate</param>
		/// <returns></returns>
		public static short GetHotSwapSlotStatus(CIO io, ref CmdDebug p, short slotIndex, ref short status)
		{
			short timeout = 0, wlen = 0;
			short err = (short)ErrorCode.NoError;

			p.cmdType = (short)CmdType.GET_QUIET;
			if (io.useProtocol < Protocol.Modbus)
			{
				string cmd = string.Empty, rec = string.Empty;

				if (io.module.moduleType == (int)ModuleType.normalIO)
				{
					// An example request is "~02HZ3". The two hex digits at index 3 and 4 give a
					// status between 0 and 255.
					cmd = String.Format("~{0:X2}HZ{1:X1}", io.netAddress, slotIndex);
				}

				p.cmd = cmd;
				err = IOAPI.doDCONCmd(io, p, ref timeout, cmd, ref rec, ref wlen);
				if (err == (short)ErrorCode.NoError)
				{
					p.responseTime = wlen;
					p.rec = rec;
					if (rec[0] == '!')
					{
						status = Convert.ToInt16(rec.Substring(3, 2), 16);
						err = (short)ErrorCode.NoError;
					}
					else
						err = (short)ErrorCode.ResultStrCheckError;
				}
			}
			else
			{
				err = (short)ErrorCode.CmdError;
			}
			return err;
		}

		/// <summary>
		/// Read system IO reset period time
		/// </summary>
		/// <param name="io"></param>
		/// <param name="p"></param>
		/// <param name="resetTime">(ms)</param>
		/// <returns></returns>
		public static short GetHotSwapIOResetTime(CIO io, ref CmdDebug p, ref short resetTime)
		{
			short timeout = 0, wlen = 0;
			short err = (short)ErrorCode.NoError;

			p.cmdType = (short)CmdType.GET;
            if (io.useProtocol < Protocol.Modbus)
			{
				string cmd = string.Empty, rec = string.Empty;

				if (io.module.moduleType == (int)ModuleType.normalIO)
				{
					// This command takes no slot, for example "~02RC". The reply digits at index 3
					// and 4 are read as hex, giving 0 to 255.
					cmd = String.Format("~{0:X2}RC", io.netAddress);
				}
				p.cmd = cmd;
				err = IOAPI.doDCONCmd(io, p, ref timeout, cmd, ref rec, ref wlen);
				if (err == (short)ErrorCode.NoError)
				{
					p.responseTime = wlen;
					p.rec = rec;
					if (rec[0] == '!')
					{
						resetTime = Convert.ToInt16(rec.Substring(3, 2), 16);
						err = (short)ErrorCode.NoError;
					}
					else
						err = (short)ErrorCode.ResultStrCheckError;
				}
			}
			else
			{
				err = (short)ErrorCode.CmdError;
			}
			return err;
		}

		/// <summary>
		/// Read have defined slot firmware version
		/// </summary>
		/// <param name="io"></param>
		/// <param name="p"></param>
		/// <param name="slotIndex"></param>
		/// <param name="verLng"></param>
		/// <returns></returns>
		public static short GetHotSwapSlotFirm(CIO io, ref CmdDebug p, short slotIndex, ref uint verLng)
		{
			short timeout = 0, wlen = 0;
			short err = (short)ErrorCode.NoError;

			short rlen;
			uint msb, lsb;

			p.cmdType = (short)CmdType.GET_QUIET;
			if (io.useProtocol < Protocol.Modbus)
			{
				string cmd = string.Empty, rec = string.Empty;

				if (io.module.moduleType == (int)ModuleType.normalIO)
				{
					// This HF read parses the reply exactly as GetEEPSlotFirm does. For example,
					// "!0112.5" gives 4613.
					cmd = String.Format("~{0:X2}HF{1:X1}", io.netAddress, slotIndex);
				}
				p.cmd = cmd;
				err = IOAPI.doDCONCmd(io, p, ref timeout, cmd, ref rec, ref wlen);
				if (err == (short)ErrorCode.NoError)
				{
					p.responseTime = wlen;
					p.rec = rec;
					if (rec[0] == '!')
					{
						rlen = (short)rec.Length;
						// A 7-character reply has a one-digit low part; any longer reply uses two
						// digits from index 6.
						if(rlen == 7)
						{
							msb = Convert.ToUInt32(rec.Substring(3, 2), 16);
							lsb = Convert.ToUInt32(rec.Substring(6, 1), 16);
						}
						else
						{
							msb = Convert.ToUInt32(rec.Substring(3, 2), 16);
							lsb = Convert.ToUInt32(rec.Substring(6, 2), 16);
						}
						verLng = msb * 256 + lsb;
						err = (short)ErrorCode.NoError;
					}
					else
						err = (short)ErrorCode.ResultStrCheckError;
				}
			}
			else
			{
				err = (short)ErrorCode.CmdError;
			}
			return err;
		}

		/// <summary>
		/// Write system IO resetTime
		/// </summary>
		/// <param name="io"></param>
		/// <param name="p"></param>
		/// <param name="resetTime">times multiple 500 ms</param>
		/// <returns></returns>
		public static short SetHotSwapIOResetTime(CIO io, ref CmdDebug p, short resetTime)
		{
			short timeout = 0, wlen = 0;
			short err = (short)ErrorCode.NoError;

			p.cmdType = (short)CmdType.SET;    //checkSum
			switch (io.useProtocol)
			{
				case Protocol.DCON:					
				case Protocol.Invalid:

					if (io.module.moduleType == (int)ModuleType.normalIO)
					{
						string cmd = string.Empty, rec = string.Empty;

						if (io.module.moduleType == (int)ModuleType.normalIO)
						{
							// resetTime is appended as at least two hex digits, for example 10
							// gives "~02RC0A". The same RC mnemonic without a value is the read in
							// GetHotSwapIOResetTime.
							cmd = String.Format("~{0:X2}RC{1:X2}", io.netAddress, resetTime);
						}

						p.cmd = cmd;
						err = IOAPI.doDCONCmd(io, p, ref timeout, cmd, ref rec, ref wlen);
						if (err == (short)ErrorCode.NoError)
						{
							p.responseTime = wlen;
							p.rec = rec;
							if (rec[0] != '!')
								err = (short)ErrorCode.ResultStrCheckError;
						}
						// The setter reads no data from the reply. It returns the send result, or
						// ResultStrCheckError when the reply does not start with '!'.
						return err;
					}
					break;
				case Protocol.Modbus:
				case Protocol.ModbusASCII:
					err = (short)ErrorCode.CmdError;
					break;
			}
			return err;
		}

		/// <summary>
		/// set 87P IO in continous mode
		/// </summary>
		/// <param name="io"></param>
		/// <param name="p"></param>
		/// <param name="flag">0: polling; 1: continous</param>
		/// <returns></returns>
		public static short Set87PContinous(CIO io, ref CmdDebug p, short flag)
		{
			short timeout = 0, wlen = 0;
			short err = (short)ErrorCode.NoError;

			p.cmdType = (short)CmdType.SET;    //checkSum
			switch (io.useProtocol)
			{
				case Protocol.DCON:
				case Protocol.Invalid:

					if (io.module.moduleType == (int)ModuleType.normalIO)
					{
						string cmd = string.Empty, rec = string.Empty;

						if (io.module.moduleType == (int)ModuleType.normalIO)
						{
							// flag follows E as one hex digit and is not range-checked. For
							// example, address 0x02 and flag 1 give "$02E1".
							cmd = String.Format("${0:X2}E{1:X1}", io.netAddress, flag);
						}

						p.cmd = cmd;
						err = IOAPI.doDCONCmd(io, p, ref timeout, cmd, ref rec, ref wlen);
						if (err == (short)ErrorCode.NoError)
						{
							p.responseTime = wlen;
							p.rec = rec;
							if (rec[0] != '!')
								err = (short)ErrorCode.ResultStrCheckError;
						}
						return err;
					}
					break;
				case Protocol.Modbus:
				case Protocol.ModbusASCII:
					err = (short)ErrorCode.CmdError;
					break;
			}
			return err;
		}

		/// <summary>
		/// write hot swap slot command flag
		/// </summary>
		/// <param name="io"></param>
		/// <param name="p"></param>
		/// <param name="slotIndex"></param>
		/// <param name="flag">0: disable, 1: enable</param>
		/// <returns></returns>
		public static short SetHotSwapSlotCmdFlag(CIO io, ref CmdDebug p, short slotIndex, short flag)
		{
			short timeout = 0, wlen = 0;
			short err = (short)ErrorCode.NoError;

			p.cmdType = (short)CmdType.SET;    //checkSum
			switch (io.useProtocol)
			{
				case Protocol.DCON:	
				case Protocol.Invalid:

					if (io.module.moduleType == (int)ModuleType.normalIO)
					{
						string cmd = string.Empty, rec = string.Empty;

						if (io.module.moduleType == (int)ModuleType.normalIO)
						{
							// Only flag == 1 sends HS. Every other value, including the documented
							// 0, sends HE.
							if (flag == 1)
							{
								cmd = String.Format("~{0:X2}HS{1:X1}", io.netAddress, slotIndex);
							}
							else
							{
								cmd = String.Format("~{0:X2}HE{1:X1}", io.netAddress, slotIndex);
							}
						}

						p.cmd = cmd ;
						err = IOAPI.doDCONCmd(io, p, ref timeout, cmd, ref rec, ref wlen);
						if (err == (short)ErrorCode.NoError)
						{
							p.responseTime = wlen;
							p.rec = rec;
							if (rec[0] == '!')
							{
								err = (short)ErrorCode.NoError;
							}
							else
							{
								// On a '?' reply the method sends HE for the same slot, reusing
								// cmd, p and rec. The outcome of that second exchange is
								// discarded, and ResultStrCheckError is returned either way.
								if (rec[0] == '?')
								{
									cmd = String.Format("~{0:X2}HE{1:X1}", io.netAddress, slotIndex);
									p.cmd = cmd ;
									err = IOAPI.doDCONCmd(io, p, ref timeout, cmd, ref rec, ref wlen);					
								}
								err = (short)ErrorCode.ResultStrCheckError;
							}							
						}
						return err;
					}
					break;
				case Protocol.Modbus:
				case Protocol.ModbusASCII:
					err = (short)ErrorCode.CmdError;
					break;
			}
			return err;
		}

		/// <summary>
		/// Read slot cmd count
		/// </summary>
		/// <param name="io"></param>
		/// <param name="p"></param>
		/// <param name="slotIndex"></param>
		/// <param name="cmdCnt"></param>
		/// <returns></returns>
		public static short GetHotSwapSlotCmdCnt(CIO io, ref CmdDebug p, short slotIndex, ref UInt16 cmdCnt)
		{
			short timeout = 0, wlen = 0;
			short err = (short)ErrorCode.NoError;

			p.cmdType = (short)CmdType.GET;
			if (io.useProtocol < Protocol.Modbus)
			{
				string cmd = string.Empty, rec = string.Empty;

				if (io.module.moduleType == (int)ModuleType.normalIO)
				{
					// An example request is "~02HT3". The count is read as two hex digits at index
					// 3 and 4, giving 0 to 255.
					cmd = String.Format("~{0:X2}HT{1:X1}", io.netAddress, slotIndex);
				}
				p.cmd = cmd;
				err = IOAPI.doDCONCmd(io, p, ref timeout, cmd, ref rec, ref wlen);
				if (err == (short)ErrorCode.NoError)
				{
					p.responseTime = wlen;
					p.rec = rec;
					if (rec[0] == '!')
					{
						cmdCnt = Convert.ToUInt16(rec.Substring(3, 2), 16);
						err = (short)ErrorCode.NoError;
					}
					else
						err = (short)ErrorCode.ResultStrCheckError;
				}
			}
			else
			{
				err = (short)ErrorCode.CmdError;
			}
			return err;
		}

        /// <summary>
        /// Write slot cmd count
        /// </summary>
        /// <param name="io"></param>
        /// <param name="p"></param>
        /// <param name="slotIndex"></param>
        /// <param name="cmdCnt"></param>
        /// <returns></returns>
        public static short SetHotSwapSlotCmdCnt(CIO io, ref CmdDebug p, short slotIndex, UInt16 cmdCnt)
        {
            short timeout = 0, wlen = 0;
            short err = (short)ErrorCode.NoError;
            p.cmdType = (short)CmdType.SET;
            switch (io.useProtocol)
            {
                case Protocol.DCON:
                case Protocol.Invalid:
                    if (io.module.moduleType == (int)ModuleType.normalIO)
                    {
                        string cmd = string.Empty, rec = string.Empty;
                        if (io.module.moduleType == (int)ModuleType.normalIO)
                        {
                            // This uses the same HT mnemonic as the read, told apart by the
                            // trailing count in at least two hex digits. For example, slot 3 and
                            // count 12 give "~02HT30C"; counts above 255 add digits.
                            cmd = String.Format("~{0:X2}HT{1:X1}{2:X2}", io.netAddress, slotIndex, cmdCnt);
                        }
                        p.cmd = cmd ;
                        err = IOAPI.doDCONCmd(io, p, ref timeout, cmd, ref rec, ref wlen);
                        if (err == (short)ErrorCode.NoError)
                        {
                            p.responseTime = wlen;
                            p.rec = rec;
                            if (rec[0] != '!')
                                err = (short)ErrorCode.ResultStrCheckError;
                        }
                        return err;
                    }
                    break;
                case Protocol.Modbus:
                case Protocol.ModbusASCII:
                    err = (short)ErrorCode.CmdError;
                    break;
            }
            return err;
        }
        /// <summary>
        /// Read RU87 DipSwitch
        /// </summary>
		/// <param name="dipVal">Dip Switch value</param>
		/// <param name="dipBit">Bit of Dip SWitch</param>
		public static short GetRUDipSwitch(CIO io, ref CmdDebug p, ref byte dipVal, byte[] dipBit)
        {
            short timeout = 0, wlen = 0;
            short err = (short)ErrorCode.NoError;

            p.cmdType = (short)CmdType.GET_QUIET;
            if (io.useProtocol < Protocol.Modbus)
            {
                string cmd = string.Empty, rec = string.Empty;

                if (io.module.moduleType == (int)ModuleType.normalIO)
                {
                    // The request has no slot digit and starts with '$', for example "$02L" for
                    // address 0x02.
                    cmd = String.Format("${0:X2}L", io.netAddress);
                }
                p.cmd = cmd;

                err = IOAPI.doDCONCmd(io, p, ref timeout, cmd, ref rec, ref wlen);
                if (err == (short)ErrorCode.NoError)
                {
                    p.responseTime = wlen;
                    p.rec = rec;
                    if (rec[0] == '!')
                    {
                        // The two hex digits at index 3 and 4 are inverted bitwise before use, so
                        // "FE" becomes 0xFE and then 0x01. The inverted value is passed to
                        // Utility.toBinary with a width of 8, together with dipBit.
                        dipVal = (byte)(~Convert.ToByte(rec.Substring(3, 2), 16));
                        Utility.toBinary(dipVal, 8, dipBit);
                        err = (short)ErrorCode.NoError;
                    }
                    else
                        err = (short)ErrorCode.ResultStrCheckError;
                }
            }
            else
            {
                err = (short)ErrorCode.CmdError;
            }
            return err;
         }
    }
}
