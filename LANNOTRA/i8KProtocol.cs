/*
 * Builds DCON command strings for a controller and the modules in its slots, sends each one
 * through IOAPI.doDCONCmd and parses the fixed-position reply. Each method writes its command text
 * into p.cmd before sending, and most also set p.cmdType for that call. The address comes from
 * io.netAddress and, for slot commands, the slot from io.slotLocate, which the caller sets
 * beforehand. A non-NoError result from doDCONCmd is returned unchanged. A reply whose first
 * character is not the expected '!' (or '>' for GetSlotType) becomes ResultStrCheckError.
 * GetSlotType fills SlotIO.type, which GetSlotIO reads to skip slots of type 0x0F, so GetSlotType
 * runs first.
 */
using System;           // for type system
using System.IO;        // for StreamReader Class.
using System.Threading;   // for Thread.Sleep
using System.Runtime.InteropServices;   // for GetModuleFileName.
using System.Text;      // for encording.

namespace LANNOTRA
{
    public static class i8KProtocol
    {
        /// <summary>
        /// Writes two configuration bytes, tt and ff, to the module in slot io.slotLocate. chIndex
        /// -1 addresses the slot as a whole; any other value addresses one channel. With netAddress
        /// 1, slot 2, tt 0x0A and ff 0x02, chIndex -1 gives "$01S2A0A02" and chIndex 3 gives
        /// "$01S2C3A0A02". Get8KConfig reads the same pair back.
        /// </summary>
        public static short Set8KConfig(CIO io, ref CmdDebug p, Int16 chIndex, Int16 tt, Int16 ff)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;

            p.cmdType = (int)CmdType.SET;
            if (chIndex == -1)//for DIO status
            {
                // Masking with 0xFF turns each Int16 into a value from 0 to 255, so X2 yields
                // exactly two hex digits. A negative Int16 formatted without the mask would print
                // four digits, such as "FFFF".
                cmd = string.Format("${0:X2}S{1:X1}A{2:X2}{3:X2}", io.netAddress, io.slotLocate, tt & 0xff, ff & 0xff);
            }
            else// for AIO configuation
            {
                cmd = string.Format("${0:X2}S{1:X1}C{2:X1}A{3:X2}{4:X2}", io.netAddress, io.slotLocate, chIndex, tt & 0xff, ff & 0xff);
            }
            p.cmd = cmd;
            // wlen and statuslen receive values from doDCONCmd that this method does not read;
            // only ret and cmdResponse decide the result.
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            // The reply is inspected only when the call itself succeeded; any other code from
            // doDCONCmd is what the caller gets.
            if (ret == (short)ErrorCode.NoError)//only right NG deal with error other wise no return error.
            {
                // Only the first character is checked: '!' is taken as acceptance and anything
                // else becomes ResultStrCheckError.
                if (cmdResponse[0] == '!')
                    ret = (short)ErrorCode.NoError;
                else
                    ret = (short)ErrorCode.ResultStrCheckError;
            }
            return ret;
        }
        /// <summary>
        /// Reads back the two bytes Set8KConfig writes, using the same chIndex rule (-1 for the
        /// slot, otherwise a channel). For address 1 and slot 2 the requests are "$01S2B" and, for
        /// channel 3, "$01S2C3B".
        /// </summary>
        public static short Get8KConfig(CIO io, ref CmdDebug p, Int16 chIndex, ref Int16 tt, ref Int16 ff)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;
           
            p.cmdType = (int)CmdType.GET;
            if (chIndex == -1)//for DIO status
            {
                cmd = string.Format("${0:X2}S{1:X1}B", io.netAddress, io.slotLocate);

            }
            else// for AIO configuation
            {
                cmd = string.Format("${0:X2}S{1:X1}C{2:X1}B", io.netAddress, io.slotLocate, chIndex);
            }
            p.cmd = cmd;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)//only right NG deal with error other wise no return error.
            {
                if (cmdResponse[0] != '!')
                    ret = (short)ErrorCode.ResultStrCheckError;
                else
                {
                    // The reply is '!' and two address characters, followed by tt and ff as two
                    // hex digits each, so "!010A02" gives tt 10 and ff 2. A reply shorter than
                    // seven characters makes Substring throw, and non-hex digits make Convert
                    // throw FormatException.
                    tt = Convert.ToInt16(cmdResponse.Substring(3, 2), 16);
                    ff = Convert.ToInt16(cmdResponse.Substring(5, 2), 16);
                    ret = (short)ErrorCode.NoError;
                }
            }
            return ret;
        }
        /// <summary>
        /// Writes data to address add with "~AAE1". Both values are masked to their low byte, so
        /// add 5 and data 0x30 at address 1 give "~01E10530". ReadWDTEEP reads the byte back.
        /// </summary>
        public static short WriteWDTEEP(CIO io, ref CmdDebug p, Int16 add, Int16 data)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;

            p.cmdType = (int)CmdType.SET;
            // The cast to byte keeps the address to a value X2 prints as two hex digits, matching
            // the masks on add and data.
            cmd = string.Format("~{0:X2}E1{1:X2}{2:X2}", (byte)io.netAddress, add & 0xff, data & 0xFF);
            p.cmd = cmd;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)//only right NG deal with error other wise no return error.
            {
                if (cmdResponse[0] == '!')
                {
                    ret = (short)ErrorCode.NoError;
                }
                else
                    ret = (short)ErrorCode.ResultStrCheckError;
            }
            return ret;
        }
        /// <summary>
        /// Reads one byte from address add with "~AAE0", for example "~01E005". The reply carries
        /// the byte as two hex digits after "!AA", so "!0130" sets data to 0x30. p.cmdType is left
        /// as the caller set it.
        /// </summary>
        public static short ReadWDTEEP(CIO io, ref CmdDebug p, Int16 add, ref Int16 data)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;

            cmd = string.Format("~{0:X2}E0{1:X2}", (byte)io.netAddress, add & 0xff);
            p.cmd = cmd;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)//only right NG deal with error other wise no return error.
            {
                if (cmdResponse[0] == '!')
                {
                    // Convert.ToInt16 with base 16 throws FormatException if the two characters
                    // are not hex.
                    data = Convert.ToInt16(cmdResponse.Substring(3, 2), 16);
                    ret = (short)ErrorCode.NoError;
                }
                else
                    ret = (short)ErrorCode.ResultStrCheckError;
            }
            return ret;
        }
        /// <summary>
        /// status 0 sends "~AAE3"; every other value, negatives included, sends "~AAE2".
        /// </summary>
        public static short SetWDTEEP_Enstatus(CIO io, ref CmdDebug p, Int16 status)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;

            p.cmdType = (int)CmdType.SET;
            if (status == 0)
            {
                cmd = string.Format("~{0:X2}E3", (byte)io.netAddress);
            }
            else
            {
                cmd = string.Format("~{0:X2}E2", (byte)io.netAddress);
            }
            p.cmd = cmd;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)//only right NG deal with error other wise no return error.
            {
                if (cmdResponse[0] == '!')
                {
                    ret = (short)ErrorCode.NoError;
                }
                else
                    ret = (short)ErrorCode.ResultStrCheckError;
            }
            return ret;
        }
        /// <summary>
        /// The command text is a literal, so it goes to address 01 whatever io.netAddress holds.
        /// p.cmdType is left as the caller set it.
        /// </summary>
        public static short TerminateWinPac(CIO io, ref CmdDebug p)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;

            cmd = "$01EX1";
            p.cmd = cmd;

            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            // The 200 ms pause comes before the result is checked, so the caller waits even when
            // the command failed.
            System.Threading.Thread.Sleep(200);

            if (ret != (short)ErrorCode.NoError)
                return ret;

            if (cmdResponse[0] == '!')
            {
                ret = (short)ErrorCode.NoError;
            }
            else
                ret = (short)ErrorCode.ResultStrCheckError;
            return ret;
        }
        /// <summary>
        /// status above zero sends "$01ETT1"; zero or a negative value sends "$01ETT0". Like
        /// TerminateWinPac, it uses the fixed address 01 and pauses 200 ms whatever the outcome.
        /// </summary>
        public static short Enable30Count(CIO io, ref CmdDebug p, int status)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;

            if (status > 0)
            {
                cmd = "$01ETT1";
            }
            else
            {
                cmd = "$01ETT0";
            }

            p.cmd = cmd;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            System.Threading.Thread.Sleep(200);

            if (ret != (short)ErrorCode.NoError)
                return ret;

            if (cmdResponse[0] == '!')
            {
                ret = (short)ErrorCode.NoError;
            }
            else
                ret = (short)ErrorCode.ResultStrCheckError;
            return ret;
        }
        /// <summary>
        /// Sends "$AAZs" for the slot in io.slotLocate, for example "$01Z3" for slot 3, so
        /// io.slotLocate must hold the wanted slot before the call. p.cmdType is left unchanged.
        /// </summary>
        public static short WINChangeToSlot(CIO io, ref CmdDebug p)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;

            cmd = string.Format("${0:X2}Z{1:X1}", io.netAddress, io.slotLocate);
            p.cmd = cmd;

            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);

            if (ret != (short)ErrorCode.NoError)
                return ret;

            if (cmdResponse[0] == '!')
            {
                ret = (short)ErrorCode.NoError;
            }
            else
                ret = (short)ErrorCode.ResultStrCheckError;
            return ret;
        }
        /// <summary>
        /// Sends "~AAK" and parses four single decimal digits at reply positions 3 to 6 into
        /// skey[0] to skey[3], so skey needs at least four elements. For example, "!011234" gives
        /// 1, 2, 3 and 4.
        /// </summary>
        public static short Get8KSystemKey(CIO io, ref CmdDebug p, short[] skey)
        {
            short ret = -1, wlen = 0, statuslen = 0;
            p.cmdType = -1;
            string cmd = string.Empty, cmdResponse = string.Empty;

            cmd = string.Format("~{0:X2}K", io.netAddress);
            p.cmd = cmd;

            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)//only right NG deal with error other wise no return error.
            {
                if (cmdResponse[0] == '!')
                {
                    // Convert.ToInt16 on a one-character string parses decimal, so a hex letter
                    // here throws FormatException.
                    skey[0] = Convert.ToInt16(cmdResponse.Substring(3, 1));
                    skey[1] = Convert.ToInt16(cmdResponse.Substring(4, 1));
                    skey[2] = Convert.ToInt16(cmdResponse.Substring(5, 1));
                    skey[3] = Convert.ToInt16(cmdResponse.Substring(6, 1));

                    ret = (short)ErrorCode.NoError;
                }
                else
                    ret = (short)ErrorCode.ResultStrCheckError;
            }
            return ret;
        }
        /// <summary>
        /// skey is written as one hex digit after "~AAKC", so skey 2 at address 1 gives "~01KC2".
        /// </summary>
        public static short Set8KSystemKey(CIO io, ref CmdDebug p, Int16 skey)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;

            p.cmdType = (int)CmdType.SET;
            cmd = string.Format("~{0:X2}KC{1:X1}", io.netAddress, skey);
            p.cmd = cmd;

            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)//only right NG deal with error other wise no return error.
            {
                if (cmdResponse[0] == '!')
                {
                    ret = (short)ErrorCode.NoError;
                }
                else
                    ret = (short)ErrorCode.ResultStrCheckError;
            }
            return ret;
        }

        /// <summary>
        /// Sends "~AALR" and parses three single decimal digits at reply positions 3, 4 and 5 into
        /// led[0] to led[2], so led needs at least three elements.
        /// </summary>
        public static short Get8KLED(CIO io, ref CmdDebug p, short[] led)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;

            p.cmdType = (int)CmdType.GET;
            cmd = string.Format("~{0:X2}LR", io.netAddress);
            p.cmd = cmd;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)
            {
                if (cmdResponse[0] == '!')
                {
                    led[0] = Convert.ToInt16(cmdResponse.Substring(3, 1));
                    led[1] = Convert.ToInt16(cmdResponse.Substring(4, 1));
                    led[2] = Convert.ToInt16(cmdResponse.Substring(5, 1));

                    ret = (short)ErrorCode.NoError;
                }
                else
                {
                    ret = (short)ErrorCode.ResultStrCheckError;
                }
            }
            return ret;
        }
        /// <summary>
        /// index and onoff each go out as one hex digit, so index 2 with onoff 1 at address 1 gives
        /// "~01L21".
        /// </summary>
        public static short Set8KLED(CIO io, ref CmdDebug p, Int16 index, Int16 onoff)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;

            p.cmdType = (int)CmdType.SET;

            cmd = string.Format("~{0:X2}L{1:X1}{2:X1}", io.netAddress, index, onoff);
            p.cmd = cmd;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)
            {
                if (cmdResponse[0] == '!')
                {
                    ret = (short)ErrorCode.NoError;
                }
                else
                {
                    ret = (short)ErrorCode.ResultStrCheckError;
                }
            }
            return ret;
        }
        /// <summary>
        /// Sends "~AADR" and splits the text after "!AA" into one entry per character. A '.' that
        /// follows a character is attached to that character instead of taking an entry of its own.
        /// </summary>
        public static short Get8K5LED(CIO io, ref CmdDebug p, string[] led5)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;

            p.cmdType = (int)CmdType.GET;
            cmd = string.Format("~{0:X2}DR", io.netAddress);
            p.cmd = cmd;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)
            {
                if (cmdResponse[0] == '!')
                {
                    string tem = cmdResponse.Substring(3);
                    int iCount = 0;
                    // Trace for "!0112.34": tem is "12.34". At i=0 the entry is "1"; at i=1 the
                    // next character is '.', so the entry is "2." and i skips past it; at i=3 the
                    // entry is "3"; at i=4 it is "4". led5 must hold as many entries as the reply
                    // produces, here four.
                    for (int i = 0; i < tem.Length; i++)
                    {
                        if ((i + 1) < tem.Length && tem.Substring(i + 1, 1) == ".")
                        {
                            led5[iCount] = tem.Substring(i, 1) + ".";
                            // Advancing i here, together with the loop's own increment, moves past
                            // the '.' already attached to the previous entry.
                            i++;
                        }
                        else
                        {
                            led5[iCount] = tem.Substring(i, 1);
                        }
                        iCount++;
                    }
                    ret = (short)ErrorCode.NoError;
                }
                else
                {
                    ret = (short)ErrorCode.ResultStrCheckError;
                }
            }
            return ret;
        }
        /// <summary>
        /// led5 is appended verbatim after "~AADV"; no length or character check is made here.
        /// </summary>
        public static short Set8K5LED(CIO io, ref CmdDebug p, string led5)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;

            p.cmdType = (int)CmdType.SET;
            cmd = string.Format("~{0:X2}DV{1}", io.netAddress, led5);
            p.cmd = cmd;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)
            {
                if (cmdResponse[0] == '!')
                {
                    ret = (short)ErrorCode.NoError;
                }
                else
                {
                    ret = (short)ErrorCode.ResultStrCheckError;
                }
            }
            return ret;
        }
        /// <summary>
        /// Sends "$AAB" and returns everything after "!AA" as dateStr, without parsing it.
        /// </summary>
        public static short GetBuidDate(CIO io, ref CmdDebug p, ref string dateStr)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;

            p.cmdType = (int)CmdType.GET;

            cmd = string.Format("${0:X2}B", io.netAddress);
            p.cmd = cmd;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)//only right NG deal with error other wise no return error.
            {
                if (cmdResponse[0] == '!')
                {
                    dateStr = cmdResponse.Substring(3);
                    ret = (short)ErrorCode.NoError;
                }
                else
                    ret = (short)ErrorCode.ResultStrCheckError;
            }
            return ret;
        }
        /// <summary>
        /// Sends "$AAO" and, like GetBuidDate, returns the reply text after "!AA" unparsed.
        /// </summary>
        public static short GetOSDate(CIO io, ref CmdDebug p, ref string dateStr)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;

            p.cmdType = (int)CmdType.GET;
            cmd = string.Format("${0:X2}O", io.netAddress);
            p.cmd = cmd;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)//only right NG deal with error other wise no return error.
            {
                if (cmdResponse[0] == '!')
                {
                    dateStr = cmdResponse.Substring(3);
                    ret = (short)ErrorCode.NoError;
                }
                else
                    ret = (short)ErrorCode.ResultStrCheckError;
            }
            return ret;
        }
        /// <summary>
        /// comportIndex and status go out as one hex digit each, so port 1 with status 0 at address
        /// 1 gives "$01V10". GetVxCommStatus reads the value back.
        /// </summary>
        public static short SetVxCommStatus(CIO io, ref CmdDebug p, Int16 comportIndex, Int16 status)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;

            p.cmdType = (int)CmdType.SET;
            cmd = string.Format("${0:X2}V{1:X1}{2:X1}", (byte)io.netAddress, comportIndex, status);
            p.cmd = cmd;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)//only right NG deal with error other wise no return error.
            {
                if (cmdResponse[0] == '!')
                {
                    ret = (short)ErrorCode.NoError;
                }
                else
                    ret = (short)ErrorCode.ResultStrCheckError;
            }
            return ret;
        }
        public static short GetVxCommStatus(CIO io, ref CmdDebug p, Int16 comportIndex, ref Int16 status)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;

            p.cmdType = (int)CmdType.GET;
            cmd = string.Format("${0:X2}V{1:X1}", (byte)io.netAddress, comportIndex);
            p.cmd = cmd;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)//only right NG deal with error other wise no return error.
            {
                if (cmdResponse[0] == '!')
                {
                    // The status is the single decimal digit at reply position 3, so "!011" gives
                    // 1.
                    status = Convert.ToInt16(cmdResponse.Substring(3, 1));
                    ret = (short)ErrorCode.NoError;
                }
                else
                    ret = (short)ErrorCode.ResultStrCheckError;
            }
            return ret;
        }
        /// <summary>
        /// Sends "$AAEV"; p.cmdType is left as the caller set it.
        /// </summary>
        public static short EnableVxCommom(CIO io, ref CmdDebug p)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;

            cmd = string.Format("${0:X2}EV", (byte)io.netAddress);
            p.cmd = cmd;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)//only right NG deal with error other wise no return error.
            {
                if (cmdResponse[0] == '!')
                {
                    ret = (short)ErrorCode.NoError;
                }
                else
                    ret = (short)ErrorCode.ResultStrCheckError;
            }
            return ret;
        }
        /// <summary>
        /// mode 0 sends "~AADMS"; any other value sends "~AADMU".
        /// </summary>
        public static short Set8K5LEDMode(CIO io, ref CmdDebug p, Int16 mode)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;

            p.cmdType = (int)CmdType.SET;

            if (mode == 0)
            {
                cmd = string.Format("~{0:X2}DMS", (byte)io.netAddress);
            }
            else
            {
                cmd = string.Format("~{0:X2}DMU", (byte)io.netAddress);
            }
            p.cmd = cmd;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)
            {
                if (cmdResponse[0] == '!')
                {
                    ret = (short)ErrorCode.NoError;
                }
                else
                {
                    ret = (short)ErrorCode.ResultStrCheckError;
                }
            }
            return ret;
        }

        /// <summary>
        /// Reads one hex digit per slot into s.type, for io.module.slotCount slots, so s.type needs
        /// room for that many. GetSlotIO uses these values to skip slots whose type is 0x0F.
        /// </summary>
        public static short GetSlotType(CIO io, ref CmdDebug p, SlotIO s)
        {
            short ret = -1, i = 0, wLen = 0, sLen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;

            p.cmdType = 100;
            cmd = string.Format("${0:X2}T2", (byte)io.netAddress);
            p.cmd = cmd;

            ret = IOAPI.doDCONCmd(io, p, ref wLen, cmd, ref cmdResponse, ref sLen);
            if (ret != (short)ErrorCode.NoError)
                return ret;

            // This reply starts with '>' and carries no address, so the slot digits begin at
            // position 1. With four slots, ">1F20" gives types 1, 15, 2 and 0.
            if (cmdResponse[0] != '>')
                ret = (short)ErrorCode.ResultStrCheckError;
            else
            {
                for (i = 0; i < io.module.slotCount; i++)
                {
                    s.type[i] = Convert.ToInt16(cmdResponse.Substring(i + 1, 1), 16);
                }
                ret = (short)ErrorCode.NoError;
            }
            return ret;
        }
        /// <summary>
        /// Reads per-slot ids into s.id, with uType choosing the request. 0 sends "$AAT" for slots
        /// 0 to 3, 1 sends "$AAT1" for slots 4 to 7, and 2 sends "$AAT3" for all
        /// io.module.slotCount slots. Any other uType sends nothing and returns -1. For uType 0 and
        /// 1, s.type must already hold GetSlotType's result.
        /// </summary>
        public static short GetSlotIO(CIO io, ref CmdDebug p, SlotIO s, short uType)
        {
            short ret = -1, i = 0, wLen = 0, sLen = 0;

            string cmd = string.Empty, cmdResponse = string.Empty, segStr = string.Empty;

            p.cmdType = 100;

            switch (uType)
            {
                case 0:
                    cmd = string.Format("${0:X2}T", (byte)io.netAddress);
                    p.cmd = cmd;
                    ret = IOAPI.doDCONCmd(io, p, ref wLen, cmd, ref cmdResponse, ref sLen);
                    if (ret != (short)ErrorCode.NoError)
                        return ret;

                    if (cmdResponse[0] != '!')
                        ret = (short)ErrorCode.ResultStrCheckError;
                    else
                    {
                        for (i = 0; i < 4; i++)
                        {
                            if (s.type[i] != 0x0f)
                            {
                                // Each slot takes two characters after "!AA". Slot i starts at 3 +
                                // 2i, so slot 2 is read from positions 7 and 8.
                                segStr = cmdResponse.Substring(3 + (i * 2), 2);
                                // Three codes are mapped before any hex parsing: "7H" to 0x7F,
                                // "5T" to 0x5F and "FF" to 0. Any other pair must be valid hex, or
                                // Convert throws FormatException.
                                if (segStr == "7H")
                                    s.id[i] = 0x7f;
                                else if (segStr == "5T")
                                    s.id[i] = 0x5f;
                                else if (segStr == "FF")
                                    s.id[i] = 0x00;
                                else
                                {
                                    s.id[i] = Convert.ToInt16(segStr, 16);
                                }
                            }
                            else
                            {
                                // A slot whose type is 0x0F gets id 0 without its characters being
                                // read.
                                s.id[i] = 0;
                            }
                        }
                        ret = (short)ErrorCode.NoError;
                    }
                    break;
                case 1:
                    cmd = string.Format("${0:X2}T1", (byte)io.netAddress);
                    p.cmd = cmd;
                    ret = IOAPI.doDCONCmd(io, p, ref wLen, cmd, ref cmdResponse, ref sLen);
                    if (ret == (short)ErrorCode.NoError)
                    {
                        if (cmdResponse[0] != '!')
                            ret = (short)ErrorCode.ResultStrCheckError;
                        else
                        {
                            // Slots 4 to 7 reuse the same two-character layout with the offset
                            // counted from slot 4, so slot 5 is read from positions 5 and 6.
                            for (i = 4; i < 8; i++)
                            {
                                if (s.type[i] != 0x0f)
                                {
                                    segStr = cmdResponse.Substring(3 + ((i - 4) * 2), 2);
                                    if (segStr == "7H")
                                        s.id[i] = 0x7f;
                                    else if (segStr == "5T")
                                        s.id[i] = 0x5f;
                                    else if (segStr == "FF")
                                        s.id[i] = 0x00;
                                    else
                                    {
                                        s.id[i] = Convert.ToInt16(segStr, 16);
                                    }
                                }
                                else
                                {
                                    s.id[i] = 0;
                                }
                            }
                            ret = (short)ErrorCode.NoError;
                        }
                    }
                    break;
                case 2:
                    cmd = string.Format("${0:X2}T3", (byte)io.netAddress);
                    p.cmd = cmd;
                    ret = IOAPI.doDCONCmd(io, p, ref wLen, cmd, ref cmdResponse, ref sLen);
                    if (ret == (short)ErrorCode.NoError)
                    {
                        if (cmdResponse[0] != '!')
                            ret = (short)ErrorCode.ResultStrCheckError;
                        else
                        {
                            for (i = 0; i < io.module.slotCount; i++)
                            {
                                // Each slot takes three hex characters here, and slot i starts at
                                // 3 + 3i. With two slots, "!01017FFF" sets s.id[0] to 0x017 (23)
                                // and leaves s.id[1] as it was.
                                segStr = cmdResponse.Substring(3 + (i * 3), 3);

                                // "FFF" keeps whatever id the slot already holds in s.id; only
                                // other values overwrite it.
                                if (segStr == "FFF")
                                {
                                    if (s.id[i] == 0)
                                        s.id[i] = 0;
                                }
                                else
                                {
                                    s.id[i] = Convert.ToInt16(segStr, 16);
                                }
                            }
                            ret = (short)ErrorCode.NoError;
                        }
                    }
                    break;
            }
            return ret;
        }
        /// <summary>
        /// Sends "$AASsN" for io.slotLocate and returns the reply text after "!AA" unparsed.
        /// </summary>
        public static short GetMCURealSlotID(CIO io, ref CmdDebug p, ref string slotid)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;

            cmd = string.Format("${0:X2}S{1:X1}N", (byte)io.netAddress, io.slotLocate);
            p.cmd = cmd;
            p.cmdType = 100;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)//only right NG deal with error other wise no return error.
            {
                if (cmdResponse[0] == '!')
                {
                    slotid = cmdResponse.Substring(3);
                    ret = (short)ErrorCode.NoError;
                }
                else
                    ret = (short)ErrorCode.ResultStrCheckError;
            }
            return ret;
        }

        #region for alarm mode and connection
        /// <summary>
        /// hilo 1 selects "H" and any other value "L". mode indexes ch, so 0, 1 and 2 give "D", "M"
        /// and "L", and any other value throws IndexOutOfRangeException. With address 1, slot 2,
        /// channel 3, hilo 1 and mode 1, the command is "$01S2C3AHM".
        /// </summary>
        public static short Set_8K_AlarmMode(CIO io, ref CmdDebug p, Int16 chIndex, Int16 hilo, Int16 mode)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;
            string hl = string.Empty;
            string[] ch = new string[3] { "D", "M", "L" };

            p.cmdType = (int)CmdType.SET;

            if (hilo == 1) hl = "H"; else hl = "L";
            // The slot is written with {1}, as a plain decimal number, while the channel uses one
            // hex digit.
            cmd = string.Format("${0:X2}S{1}C{2:X1}A{3}{4}", (byte)io.netAddress, io.slotLocate, chIndex, hl, ch[(int)mode]);

            p.cmd = cmd;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)
            {
                if (cmdResponse[0] == '!')
                    ret = (short)ErrorCode.NoError;
                else
                    ret = (short)ErrorCode.ResultStrCheckError;
            }
            return ret;
        }
        /// <summary>
        /// Reads the mode Set_8K_AlarmMode writes from reply position 3: 'D' gives 0, 'M' gives 1
        /// and 'L' gives 2. Any other letter leaves mode as the caller passed it, and the method
        /// still returns NoError.
        /// </summary>
        public static short Get_8K_AlarmMode(CIO io, ref CmdDebug p, Int16 chIndex, Int16 hilo, ref Int16 mode)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;
            string hl = string.Empty;

            p.cmdType = (int)CmdType.GET;

            if (hilo == 1) hl = "H"; else hl = "L";
            cmd = string.Format("${0:X2}S{1}C{2:X1}A{3}", (byte)io.netAddress, io.slotLocate, chIndex, hl);
            p.cmd = cmd;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)//only right NG deal with error other wise no return error.
            {
                if (cmdResponse[0] == '!')
                {
                    if (cmdResponse.Substring(3, 1) == "D") mode = 0;
                    else if (cmdResponse.Substring(3, 1) == "M") mode = 1;
                    else if (cmdResponse.Substring(3, 1) == "L") mode = 2;
                    ret = (short)ErrorCode.NoError;
                }
                else
                    ret = (short)ErrorCode.ResultStrCheckError;
            }
            return ret;
        }
        /// <summary>
        /// enStatus 0 appends "ED" and 1 appends "EE" to "$AASsCcA" plus H or L, following the same
        /// hilo rule as the other alarm calls.
        /// </summary>
        public static short Set_8K_AlarmEnStatus(CIO io, ref CmdDebug p, Int16 chIndex, Int16 hilo, Int16 enStatus)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;
            string hl = string.Empty;

            p.cmdType = (int)CmdType.SET;

            if (hilo == 1) hl = "H"; else hl = "L";
            switch (enStatus)
            {
                case 0:
                    cmd = string.Format("${0:X2}S{1}C{2:X1}A{3}ED", (byte)io.netAddress, io.slotLocate, chIndex, hl);
                    break;
                case 1:
                    cmd = string.Format("${0:X2}S{1}C{2:X1}A{3}EE", (byte)io.netAddress, io.slotLocate, chIndex, hl);
                    break;
            }

            p.cmd = cmd;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)
            {
                if (cmdResponse[0] == '!')
                    ret = (short)ErrorCode.NoError;
                else
                    ret = (short)ErrorCode.ResultStrCheckError;
            }
            return ret;
        }
        /// <summary>
        /// Reads reply position 3: 'D' sets enstatus to 0, 'E' sets it to 1, and any other letter
        /// leaves it unchanged.
        /// </summary>
        public static short Get_8K_AlarmEnStatus(CIO io, ref CmdDebug p, Int16 chIndex, Int16 hilo, ref Int16 enstatus)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;
            string hl = string.Empty;

            p.cmdType = (int)CmdType.GET;

            if (hilo == 1) hl = "H"; else hl = "L";
            cmd = string.Format("${0:X2}S{1}C{2:X1}A{3}E", (byte)io.netAddress, io.slotLocate, chIndex, hl);
            p.cmd = cmd;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)//only right NG deal with error other wise no return error.
            {
                if (cmdResponse[0] == '!')
                {
                    if (cmdResponse.Substring(3, 1) == "D") enstatus = 0;
                    else if (cmdResponse.Substring(3, 1) == "E") enstatus = 1;
                    ret = (short)ErrorCode.NoError;
                }
                else
                    ret = (short)ErrorCode.ResultStrCheckError;
            }
            return ret;
        }
        /// <summary>
        /// Sends "$AASsCcC" plus H or L, for example "$01S2C3CH" for hilo 1 on channel 3. p.cmdType
        /// is left as the caller set it.
        /// </summary>
        public static short Clear_8K_AlarmLatch(CIO io, ref CmdDebug p, Int16 chIndex, Int16 hilo)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;
            string hl = string.Empty;

            if (hilo == 1) hl = "H"; else hl = "L";
            cmd = string.Format("${0:X2}S{1}C{2:X1}C{3}", (byte)io.netAddress, io.slotLocate, chIndex, hl);
            p.cmd = cmd;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)
            {
                if (cmdResponse[0] == '!')
                    ret = (short)ErrorCode.NoError;
                else
                    ret = (short)ErrorCode.ResultStrCheckError;
            }
            return ret;
        }
        /// <summary>
        /// When both DOSlot and DOCh are zero or above, each is written as one hex digit, so slot 4
        /// and channel 1 end the command with "CS4C1". If either is negative, '*' goes out in both
        /// places. Get_8K_AlarmConnection maps '*' back to -1.
        /// </summary>
        public static short Set_8K_AlarmConnection(CIO io, ref CmdDebug p, Int16 chIndex, Int16 hilo, Int16 DOSlot, Int16 DOCh)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;
            string hl = string.Empty;

            p.cmdType = (int)CmdType.SET;

            if (hilo == 1) hl = "H"; else hl = "L";
            if (DOSlot >= 0 && DOCh >= 0)
                cmd = string.Format("${0:X2}S{1}C{2:X1}A{3}CS{4:X1}C{5:X1}", (byte)io.netAddress, io.slotLocate, chIndex, hl, DOSlot, DOCh);
            else
                cmd = string.Format("${0:X2}S{1}C{2:X1}A{3}CS*C*", (byte)io.netAddress, io.slotLocate, chIndex, hl);
            p.cmd = cmd;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)
            {
                if (cmdResponse[0] == '!')
                    ret = (short)ErrorCode.NoError;
                else
                    ret = (short)ErrorCode.ResultStrCheckError;
            }
            return ret;
        }
        public static short Get_8K_AlarmConnection(CIO io, ref CmdDebug p, Int16 chIndex, Int16 hilo, ref Int16 doslt, ref Int16 doch)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;
            string hl = string.Empty;

            p.cmdType = (int)CmdType.GET;

            if (hilo == 1) hl = "H"; else hl = "L";
            cmd = string.Format("${0:X2}S{1}C{2:X1}R{3}C", (byte)io.netAddress, io.slotLocate, chIndex, hl);
            p.cmd = cmd;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)//only right NG deal with error other wise no return error.
            {
                if (cmdResponse[0] == '!')
                {
                    // The slot digit sits at reply position 4 and the channel at position 6;
                    // positions 3 and 5 are not checked. '*' becomes -1, and any other character
                    // is parsed as a decimal digit.
                    if (cmdResponse.Substring(4, 1) == "*") doslt = -1;
                    else doslt = Convert.ToInt16(cmdResponse.Substring(4, 1));
                    if (cmdResponse.Substring(6, 1) == "*") doch = -1;
                    else doch = Convert.ToInt16(cmdResponse.Substring(6, 1));
                    ret = (short)ErrorCode.NoError;
                }
                else
                    ret = (short)ErrorCode.ResultStrCheckError;
            }
            return ret;
        }
        /// <summary>
        /// Sends "$AASsCcR" plus H or L and "U". Seven reply characters from position 3 are parsed
        /// as a float with Var.provider, the same width Set_8K_AlarmLimit writes, so "+0010.0"
        /// gives 10.
        /// </summary>
        public static short Get_8K_AlarmLimit(CIO io, ref CmdDebug p, Int16 chIndex, Int16 hilo, ref float limit)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;
            string hl = string.Empty;

            p.cmdType = (int)CmdType.GET;

            if (hilo == 1) hl = "H"; else hl = "L";
            cmd = string.Format("${0:X2}S{1:X1}C{2:X1}R{3}U", io.netAddress, io.slotLocate, chIndex, hl);
            p.cmd = cmd;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)//only right NG deal with error other wise no return error.
            {
                if (cmdResponse[0] == '!')
                {
                    limit = Convert.ToSingle(cmdResponse.Substring(3, 7), Var.provider);
                    ret = (short)ErrorCode.NoError;
                }
                else
                    ret = (short)ErrorCode.ResultStrCheckError;
            }
            return ret;
        }
        /// <summary>
        /// Sends "$AASsCcS" and reads two single decimal digits: reply position 3 into hialarm and
        /// position 4 into loalarm.
        /// </summary>
        public static short Get_8K_AlarmStatus(CIO io, ref CmdDebug p, Int16 chIndex, ref Int16 hialarm, ref Int16 loalarm)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;

            p.cmdType = -1;

            cmd = string.Format("${0:X2}S{1:X1}C{2:X1}S", io.netAddress, io.slotLocate, chIndex);
            p.cmd = cmd;

            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)//only right NG deal with error other wise no return error.
            {
                if (cmdResponse[0] == '!')
                {
                    hialarm = Convert.ToInt16(cmdResponse.Substring(3, 1));
                    loalarm = Convert.ToInt16(cmdResponse.Substring(4, 1));

                    ret = (short)ErrorCode.NoError;
                }
                else
                    ret = (short)ErrorCode.ResultStrCheckError;
            }
            return ret;
        }
        /// <summary>
        /// Sends "$AASsJ" and returns the single decimal digit at reply position 3.
        /// </summary>
        public static short Get_8017H_Jump(CIO io, ref CmdDebug p, ref short jmp)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;

            p.cmdType = 100;
            cmd = string.Format("${0:X2}S{1:X1}J", io.netAddress, io.slotLocate);
            p.cmd = cmd;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)//only right NG deal with error other wise no return error.
            {
                if (cmdResponse[0] == '!')
                {
                    jmp = Convert.ToInt16(cmdResponse.Substring(3, 1));
                    ret = (short)ErrorCode.NoError;
                }
                else
                    ret = (short)ErrorCode.ResultStrCheckError;
            }
            return ret;
        }
        /// <summary>
        /// Clamps limit to the range code's bounds, then writes it as a sign plus six characters,
        /// with the number of decimals chosen by the range's type. Get_8K_AlarmLimit reads back the
        /// same seven-character form.
        /// </summary>
        public static short Set_8K_AlarmLimit(CIO io, ref CmdDebug p, Int16 chIndex, Int16 rangeCode, Int16 hilo, float limit)
        {
            Int16 ret = -1, wlen = 0, statuslen = 0;
            string cmd = string.Empty, cmdResponse = string.Empty;
            string hl = string.Empty;
            string strLimit = string.Empty;

            float max = 0f;
            float min = 0f;
            int value1 = 0;
            int value2 = 0;
            short type = 0;
            bool bipolar = false;
            int span = 0;
            short unit = 0;

            p.cmdType = (int)CmdType.SET;

            if (hilo == 1) hl = "H"; else hl = "L";

            // calibrate the limit value.
            Protocol.GetRangeLimit(io, 1, rangeCode, ref max, ref min, ref type, ref bipolar, ref span, ref unit, ref value1, ref value2);
            // max and min come from Var.gTypeMax and Var.gTypeMin for the low byte of rangeCode,
            // so an out-of-range limit is sent as the nearest bound rather than rejected.
            if (limit > max) limit = max;
            if (limit < min) limit = min;

            // type is the rounded log10 of the range's Var.gMEnginSize entry, so a span of 10
            // gives type 1. Each case pads the number to six characters after the sign; for type
            // 1, a limit of -12.34 becomes "-0012.3".
            switch (type)
            {
                case 1:
                    if (limit >= 0)
                        strLimit = string.Format("+{0:0000.0}", Math.Abs(limit));
                    else
                        strLimit = string.Format("-{0:0000.0}", Math.Abs(limit));
                    break;
                case (int)Var.tDOUBLE:
                    if (limit >= 0)
                        strLimit = string.Format("+{0:000.00}", Math.Abs(limit));
                    else
                        strLimit = string.Format("-{0:000.00}", Math.Abs(limit));
                    break;
                case (int)Var.tTRIPLE:
                    if (limit >= 0)
                        strLimit = string.Format("+{0:00.000}", Math.Abs(limit));
                    else
                        strLimit = string.Format("-{0:00.000}", Math.Abs(limit));
                    break;
                case (int)Var.tQUARTET:
                    if (limit >= 0)
                        strLimit = string.Format("+{0:0.0000}", Math.Abs(limit));
                    else
                        strLimit = string.Format("-{0:0.0000}", Math.Abs(limit));
                    break;
            }

            // With address 1, slot 2, channel 3, hilo 1 and "-0012.3", the command is
            // "$01S2C3AHU-0012.3".
            cmd = string.Format("${0:X2}S{1:X1}C{2:X1}A{3}U{4}", io.netAddress, io.slotLocate, chIndex, hl, strLimit);
            p.cmd = cmd;
            ret = IOAPI.doDCONCmd(io, p, ref wlen, cmd, ref cmdResponse, ref statuslen);
            if (ret == (short)ErrorCode.NoError)
            {
                if (cmdResponse[0] == '!')
                    ret = (short)ErrorCode.NoError;
                else
                    ret = (short)ErrorCode.ResultStrCheckError;
            }
            return ret;
        }
        #endregion
    }
}
