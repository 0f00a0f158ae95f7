/*
 * Builds DCON ASCII commands that read or change a module's settings and sends them through
 * IOAPI.doDCONCmd. The settings are its start address, its checksum mode and, per port, baud rate,
 * data bits, parity, stop bits, end character, ID and delimiter; a bypass call sends caller-built
 * text as is. Every method first fills the shared CmdDebug record p with cmdType (10 for reads, 11
 * for writes, 20 for bypass, matching CmdType GET, SET and CLEAR) and cmdName, then formats the
 * command from io.netAddress. When io.isOffline is set nothing is sent, the result stays 0 and the
 * out values are left untouched. After a successful send, p gets the reply and response time, and
 * a reply not led by '!' becomes result 12.
 */
namespace LANNOTRA

{
	public static class I752NProtocol
	{
        #region

        /// <summary>
        /// Sends "$&lt;net&gt;A&lt;aa&gt;" with both addresses as two hex digits, e.g. netAddress
        /// 0x01 and aa 0x10 give "$01A10". The command text is built only when io.module.moduleType
        /// is -1; for any other type p.cmd stays empty and that empty text is what doDCONCmd
        /// receives. On a '!' reply EventCenter.UpdateAddress(aa) is told the new address; on any
        /// other reply, or a send failure, it is not called.
        /// </summary>
        public static short SetStartAA(CIO io, ref CmdDebug p, byte aa)
        {
            short icpCode = 0;
            short responseTime = 0;
            short funcResult = 0;
            string cmd = string.Empty;
            string rec = string.Empty;

            // 11 is CmdType.SET; IOAPI uses it for the "SET_" log prefix and the event grade of a
            // failure.
            p.cmdType = 11;
            p.cmdName = "START_AA";
            if (io.module.moduleType == -1)
            {
                cmd = string.Format("${0:X2}A{1:X2}", io.netAddress, aa);
            }

            p.cmd = cmd;
            // Offline, funcResult keeps its initial 0, so callers see success although no command
            // went out.
            if (!io.isOffline)
            {
                funcResult = IOAPI.doDCONCmd(io, p, ref icpCode, p.cmd, ref rec, ref responseTime);
            }
            // The offline test is repeated so that an offline call never reads rec, which is still
            // empty.
            if (funcResult == 0 && !io.isOffline)
            {
                p.responseTime = responseTime;
                p.rec = rec;
                // Substring(0, 1) throws ArgumentOutOfRangeException if doDCONCmd returned 0 with
                // an empty reply.
                if (rec.Substring(0, 1) != "!")
                {
                    // 12 is the result these methods give for a reply that does not start with
                    // '!', such as a '?' reply (RspChar.RSP_ILLEGAL_COMMAND).
                    funcResult = 12;
                }
                else
                {
                    EventCenter.UpdateAddress(aa);
                }
            }

            return funcResult;
        }

        /// <summary>
        /// Sends "$&lt;net&gt;K&lt;value&gt;" with the value in hex without padding, so checksum 1
        /// gives "$01K1" and 0x1A would give "$01K1A". As in SetStartAA, the text exists only for
        /// moduleType -1; a '!' reply is the whole success test.
        /// </summary>
        public static short SetChecksum(CIO io, ref CmdDebug p, byte checksum)
        {
            short icpCode = 0;
            short responseTime = 0;
            short funcResult = 0;
            string cmd = string.Empty;
            string rec = string.Empty;

            p.cmdType = 11;
            p.cmdName = "CHECKSUM";
            if (io.module.moduleType == -1)
            {
                cmd = string.Format("${0:X2}K{1:X}", io.netAddress, checksum);
            }

            p.cmd = cmd;
            if (!io.isOffline)
            {
                funcResult = IOAPI.doDCONCmd(io, p, ref icpCode, p.cmd, ref rec, ref responseTime);
            }
            if (funcResult == 0 && !io.isOffline)
            {
                p.responseTime = responseTime;
                p.rec = rec;
                if (rec.Substring(0, 1) != "!")
                {
                    funcResult = 12;
                }
            }

            return funcResult;
        }

        /// <summary>
        /// Sends "$&lt;net&gt;K" and parses the reply from its fourth character on, the first three
        /// being '!' and the two-digit address. For example "!011" gives checksum 1.
        /// </summary>
        public static short GetChecksum(CIO io, ref CmdDebug p, ref byte checksum)
        {
            short icpCode = 0;
            short responseTime = 0;
            short funcResult = 0;
            string cmd = string.Empty;
            string rec = string.Empty;

            p.cmdType = 10;
            p.cmdName = "CHECKSUM";
            if (io.module.moduleType == -1)
            {
                cmd = string.Format("${0:X2}K", io.netAddress);
            }

            p.cmd = cmd;
            if (!io.isOffline)
            {
                funcResult = IOAPI.doDCONCmd(io, p, ref icpCode, p.cmd, ref rec, ref responseTime);
            }
            if (funcResult == 0 && !io.isOffline)
            {
                p.responseTime = responseTime;
                p.rec = rec;
                if (rec.Substring(0, 1) != "!")
                {
                    funcResult = 12;
                }
                else
                {
                    // Convert.ToByte reads the text as decimal, so a value above 255 throws
                    // OverflowException and non-digits throw FormatException; a reply shorter than
                    // three characters makes Substring throw.
                    checksum = System.Convert.ToByte(rec.Substring(3));
                }
            }

            return funcResult;
        }

        /// <summary>
        /// Reads one port's baud rate with "$&lt;addr&gt;B&lt;flag&gt;". The port number picks both
        /// the address and the flag digit, and the value comes back as decimal text after the first
        /// three reply characters.
        /// </summary>
        public static short GetCOMBaud(CIO io, ref CmdDebug p, int port, ref int baud)
        {
            short icpCode = 0;
            short responseTime = 0;
            short funcResult = 0;
            short present = 0;
            int addr = 0;
            string cmd = string.Empty;
            string rec = string.Empty;

            p.cmdType = 10;
            p.cmdName = "BAUDRATE";
            // Port 2 uses the module's own address with flag 0; port 1 uses the same address with
            // flag 1; any other port n uses address netAddress + n - 2 with flag 1. With
            // netAddress 0x01, port 2 gives "$01B0", port 1 gives "$01B1" and port 4 gives
            // "$03B1".
            if (port == 2) //com1
            {
                present = 0;
                addr = io.netAddress;
            }
            else
            {
                if (port == 1) //com2
                {
                    addr = io.netAddress;
                }
                else
                {
                    // Port 0 would give netAddress - 2, and with netAddress 0 that is -2, which
                    // {0:X2} prints as FFFFFFFE.
                    addr = port - 2 + io.netAddress;//other
                }
                present = 1;
            }

            cmd = string.Format("${0:X2}B{1}", addr, present);

            p.cmd = cmd;
            if (!io.isOffline)
            {
                funcResult = IOAPI.doDCONCmd(io, p, ref icpCode, p.cmd, ref rec, ref responseTime);
            }
            if (funcResult == 0 && !io.isOffline)
            {
                p.responseTime = responseTime;
                p.rec = rec;
                if (rec.Substring(0, 1) != "!")
                {
                    funcResult = 12;
                }
                else
                {
                    // For example "!019600" parses to 9600; Convert.ToInt32 throws on non-numeric
                    // text.
                    baud=System.Convert.ToInt32(rec.Substring(3));
                }
            }

            return funcResult;
        }


        /// <summary>
        /// Same address and flag rules as GetCOMBaud, with the baud rate appended as plain decimal.
        /// For example port 3 with netAddress 0x01 and 9600 gives "$02B19600". The reply is checked
        /// only for its leading '!'; nothing is read back.
        /// </summary>
        public static short SetCOMBaud(CIO io, ref CmdDebug p, int port, int baud)
        {
            short icpCode = 0;
            short responseTime = 0;
            short funcResult = 0;
            short present = 0;
            int addr = 0;
            string cmd = string.Empty;
            string rec = string.Empty;

            p.cmdType = 11;
            p.cmdName = "BAUDRATE";
            if (port == 2) //com1
            {
                present = 0;
                addr = io.netAddress;
            }
            else
            {
                if (port == 1) //com2
                {
                    addr = io.netAddress;
                }
                else
                {
                    addr = port - 2 + io.netAddress;//other
                }
                present = 1;
            }

            cmd = string.Format("${0:X2}B{1}{2}", addr, present, baud);

            p.cmd = cmd;
            if (!io.isOffline)
            {
                funcResult = IOAPI.doDCONCmd(io, p, ref icpCode, p.cmd, ref rec, ref responseTime);
            }
            if (funcResult == 0 && !io.isOffline)
            {
                p.responseTime = responseTime;
                p.rec = rec;
                if (rec.Substring(0, 1) != "!")
                {
                    funcResult = 12;
                }
            }

            return funcResult;
        }

        /// <summary>
        /// Reads data bits with "$&lt;addr&gt;D&lt;flag&gt;", using the same port-to-address and
        /// flag mapping as GetCOMBaud. The flag digit is what tells this apart from
        /// GetCOMDelimiter's "$&lt;addr&gt;D", which has none.
        /// </summary>
        public static short GetCOMDataBit(CIO io, ref CmdDebug p, int port, ref byte databit)
        {
            short icpCode = 0;
            short responseTime = 0;
            short funcResult = 0;
            short present = 0;
            int addr = 0;
            string cmd = string.Empty;
            string rec = string.Empty;

            p.cmdType = 10;
            p.cmdName = "DATABIT";
            if (port == 2) //com1
            {
                present = 0;
                addr = io.netAddress;
            }
            else
            {
                if (port == 1) //com2
                {
                    addr = io.netAddress;
                }
                else
                {
                    addr = port - 2 + io.netAddress;//other
                }
                present = 1;
            }

            cmd = string.Format("${0:X2}D{1}", addr, present);

            p.cmd = cmd;
            if (!io.isOffline)
            {
                funcResult = IOAPI.doDCONCmd(io, p, ref icpCode, p.cmd, ref rec, ref responseTime);
            }
            if (funcResult == 0 && !io.isOffline)
            {
                p.responseTime = responseTime;
                p.rec = rec;
                if (rec.Substring(0, 1) != "!")
                {
                    funcResult = 12;
                }
                else
                {
                    // For example "!018" gives 8; the value is decimal text and must fit in a
                    // byte.
                    databit=System.Convert.ToByte(rec.Substring(3));
                }
            }

            return funcResult;
        }

       /// <summary>
       /// Writes data bits as "$&lt;addr&gt;D&lt;flag&gt;&lt;bits&gt;", e.g. port 2, netAddress
       /// 0x01 and 7 bits give "$01D07". The bit count is written in decimal with no padding.
       /// </summary>
       public static short SetCOMDataBit(CIO io,ref CmdDebug p,int port,byte databit)
        {
            short icpCode = 0;
            short responseTime = 0;
            short funcResult = 0;
            short present = 0;
            int addr = 0;
            string cmd = string.Empty;
            string rec = string.Empty;

            p.cmdType = 11;
            p.cmdName = "DATABIT";
            if (port == 2) //com1
            {
                present = 0;
                addr = io.netAddress;
            }
            else
            {
                if (port == 1) //com2
                {
                    addr = io.netAddress;
                }
                else
                {
                    addr = port - 2 + io.netAddress;//other
                }
                present = 1;
            }

            cmd = string.Format("${0:X2}D{1}{2}", addr, present, databit);

            p.cmd = cmd;
            if (!io.isOffline)
            {
                funcResult = IOAPI.doDCONCmd(io, p, ref icpCode, p.cmd, ref rec, ref responseTime);
            }
            if (funcResult == 0 && !io.isOffline)
            {
                p.responseTime = responseTime;
                p.rec = rec;
                if (rec.Substring(0, 1) != "!")
                {
                    funcResult = 12;
                }
            }

            return funcResult;
        }

       /// <summary>
       /// Reads parity with "$&lt;addr&gt;P&lt;flag&gt;" under the same port mapping. The number
       /// returned is stored as is; no mapping to a parity name is done here.
       /// </summary>
       public static short GetCOMParity(CIO io, ref CmdDebug p,int port,ref byte parity)
       {
           short icpCode = 0;
           short responseTime = 0;
           short funcResult = 0;
           short present = 0;
           int addr = 0;
           string cmd = string.Empty;
           string rec = string.Empty;

           p.cmdType = 10;
           p.cmdName = "PARITY";
           if (port == 2) //com1
           {
               present = 0;
               addr = io.netAddress;
           }
           else
           {
               if (port == 1) //com2
               {
                   addr = io.netAddress;
               }
               else
               {
                   addr = port - 2 + io.netAddress;//other
               }
               present = 1;
           }

           cmd = string.Format("${0:X2}P{1}", addr, present);

           p.cmd = cmd;
           if (!io.isOffline)
           {
               funcResult = IOAPI.doDCONCmd(io, p, ref icpCode, p.cmd, ref rec, ref responseTime);
           }
           if (funcResult == 0 && !io.isOffline)
           {
               p.responseTime = responseTime;
               p.rec = rec;
               if (rec.Substring(0, 1) != "!")
               {
                   funcResult = 12;
               }
               else
               {
                   // The digits after the first three reply characters are parsed as decimal, e.g.
                   // "!010" gives 0.
                   parity = System.Convert.ToByte(rec.Substring(3));
               }
           }

           return funcResult;
       }

       /// <summary>
       /// Writes parity as "$&lt;addr&gt;P&lt;flag&gt;&lt;value&gt;", with the value in decimal.
       /// For example port 1, netAddress 0x05 and parity 2 give "$05P12".
       /// </summary>
       public static short SetCOMParity(CIO io, ref CmdDebug p, int port, byte parity)
       {
           short icpCode = 0;
           short responseTime = 0;
           short funcResult = 0;
           short present = 0;
           int addr = 0;
           string cmd = string.Empty;
           string rec = string.Empty;

           p.cmdType = 11;
           p.cmdName = "PARITY";
           if (port == 2) //com1
           {
               present = 0;
               addr = io.netAddress;
           }
           else
           {
               if (port == 1) //com2
               {
                   addr = io.netAddress;
               }
               else
               {
                   addr = port - 2 + io.netAddress;//other
               }
               present = 1;
           }

           cmd = string.Format("${0:X2}P{1}{2}", addr, present, parity);

           p.cmd = cmd;
           if (!io.isOffline)
           {
               funcResult = IOAPI.doDCONCmd(io, p, ref icpCode, p.cmd, ref rec, ref responseTime);
           }
           if (funcResult == 0 && !io.isOffline)
           {
               p.responseTime = responseTime;
               p.rec = rec;
               if (rec.Substring(0, 1) != "!")
               {
                   funcResult = 12;
               }
           }

           return funcResult;
       }

       /// <summary>
       /// Reads stop bits with "$&lt;addr&gt;O&lt;flag&gt;", using the same port-to-address and
       /// flag mapping as the other COM getters.
       /// </summary>
       public static short GetCOMStopBit(CIO io, ref CmdDebug p,int port, ref byte stopbit)
       {
           short icpCode = 0;
           short responseTime = 0;
           short funcResult = 0;
           short present = 0;
           int addr = 0;
           string cmd = string.Empty;
           string rec = string.Empty;

           p.cmdType = 10;
           p.cmdName = "STOPBIT";
           if (port == 2) //com1
           {
               present = 0;
               addr = io.netAddress;
           }
           else
           {
               if (port == 1) //com2
               {
                   addr = io.netAddress;
               }
               else
               {
                   addr = port - 2 + io.netAddress;//other
               }
               present = 1;
           }

           cmd = string.Format("${0:X2}O{1}", addr, present);

           p.cmd = cmd;
           if (!io.isOffline)
           {
               funcResult = IOAPI.doDCONCmd(io, p, ref icpCode, p.cmd, ref rec, ref responseTime);
           }
           if (funcResult == 0 && !io.isOffline)
           {
               p.responseTime = responseTime;
               p.rec = rec;
               if (rec.Substring(0, 1) != "!")
               {
                   funcResult = 12;
               }
               else
               {
                   stopbit = System.Convert.ToByte(rec.Substring(3));
               }
           }

           return funcResult;
       }

       /// <summary>
       /// Writes stop bits as "$&lt;addr&gt;O&lt;flag&gt;&lt;value&gt;". For example port 2,
       /// netAddress 0x01 and 1 stop bit give "$01O01".
       /// </summary>
       public static short SetCOMStopBit(CIO io, ref CmdDebug p,int port,byte stopbit)
       {
           short icpCode = 0;
           short responseTime = 0;
           short funcResult = 0;
           short present = 0;
           int addr = 0;
           string cmd = string.Empty;
           string rec = string.Empty;

           p.cmdType = 11;
           p.cmdName = "STOPBIT";
           if (port == 2) //com1
           {
               present = 0;
               addr = io.netAddress;
           }
           else
           {
               if (port == 1) //com2
               {
                   addr = io.netAddress;
               }
               else
               {
                   addr = port - 2 + io.netAddress;//other
               }
               present = 1;
           }

           cmd = string.Format("${0:X2}O{1}{2}", addr, present, stopbit);

           p.cmd = cmd;
           if (!io.isOffline)
           {
               funcResult = IOAPI.doDCONCmd(io, p, ref icpCode, p.cmd, ref rec, ref responseTime);
           }
           if (funcResult == 0 && !io.isOffline)
           {
               p.responseTime = responseTime;
               p.rec = rec;
               if (rec.Substring(0, 1) != "!")
               {
                   funcResult = 12;
               }
           }

           return funcResult;
       }


       /// <summary>
       /// Reads the end-character setting with "$&lt;addr&gt;T&lt;flag&gt;" and parses the reply's
       /// tail as a decimal number, not as a character. So "!01" followed by "13" gives 13.
       /// </summary>
       public static short GetCOMEndChar(CIO io,ref CmdDebug p,int port,ref byte endc)
       {
           short icpCode = 0;
           short responseTime = 0;
           short funcResult = 0;
           short present = 0;
           int addr = 0;
           string cmd = string.Empty;
           string rec = string.Empty;

           p.cmdType = 10;
           p.cmdName = "ENDCHAR";
           if (port == 2) //com1
           {
               present = 0;
               addr = io.netAddress;
           }
           else
           {
               if (port == 1) //com2
               {
                   addr = io.netAddress;
               }
               else
               {
                   addr = port - 2 + io.netAddress;//other
               }
               present = 1;
           }

           cmd = string.Format("${0:X2}T{1}", addr, present);

           p.cmd = cmd;
           if (!io.isOffline)
           {
               funcResult = IOAPI.doDCONCmd(io, p, ref icpCode, p.cmd, ref rec, ref responseTime);
           }
           if (funcResult == 0 && !io.isOffline)
           {
               p.responseTime = responseTime;
               p.rec = rec;
               if (rec.Substring(0, 1) != "!")
               {
                   funcResult = 12;
               }
               else
               {
                   endc = System.Convert.ToByte(rec.Substring(3));
               }
           }

           return funcResult;
       }


       /// <summary>
       /// Writes the end-character setting as "$&lt;addr&gt;T&lt;flag&gt;&lt;value&gt;" with the
       /// value in decimal. For example port 2, netAddress 0x01 and 13 give "$01T013".
       /// </summary>
       public static short SetCOMEndChar(CIO io,ref CmdDebug p,int port,byte endc)
       {
           short icpCode = 0;
           short responseTime = 0;
           short funcResult = 0;
           short present = 0;
           int addr = 0;
           string cmd = string.Empty;
           string rec = string.Empty;

           p.cmdType = 11;
           p.cmdName = "ENDCHAR";
           if (port == 2) //com1
           {
               present = 0;
               addr = io.netAddress;
           }
           else
           {
               if (port == 1) //com2
               {
                   addr = io.netAddress;
               }
               else
               {
                   addr = port - 2 + io.netAddress;//other
               }
               present = 1;
           }

           cmd = string.Format("${0:X2}T{1}{2}", addr, present, endc);

           p.cmd = cmd;
           if (!io.isOffline)
           {
               funcResult = IOAPI.doDCONCmd(io, p, ref icpCode, p.cmd, ref rec, ref responseTime);
           }
           if (funcResult == 0 && !io.isOffline)
           {
               p.responseTime = responseTime;
               p.rec = rec;
               if (rec.Substring(0, 1) != "!")
               {
                   funcResult = 12;
               }
           }

           return funcResult;
       }


       /// <summary>
       /// Reads a port's ID with "$&lt;addr&gt;7", which has no flag digit. The text after the
       /// first three reply characters is returned unparsed, so its length and content are whatever
       /// the module sends.
       /// </summary>
       public static short GetCOMID(CIO io, ref CmdDebug p, int port, ref string id)
       {
           short icpCode = 0;
           short responseTime = 0;
           short funcResult = 0;
           short present = 0;
           int addr = 0;
           string cmd = string.Empty;
           string rec = string.Empty;

           p.cmdType = 10;
           p.cmdName = "ID";
           // Only port 1 is special-cased here, so port 2 falls to the general rule and gets
           // netAddress + 0, the same address as port 1.
           if (port == 1) //com2
           {
               addr = io.netAddress;
           }
           else
           {
               addr = port - 2 + io.netAddress;//other
           }

           cmd = string.Format("${0:X2}7", addr);

           p.cmd = cmd;
           if (!io.isOffline)
           {
               funcResult = IOAPI.doDCONCmd(io, p, ref icpCode, p.cmd, ref rec, ref responseTime);
           }
           if (funcResult == 0 && !io.isOffline)
           {
               p.responseTime = responseTime;
               p.rec = rec;
               if (rec.Substring(0, 1) != "!")
               {
                   funcResult = 12;
               }
               else
               {
                   id = rec.Substring(3);
               }
           }

           return funcResult;
       }

       /// <summary>
       /// Writes an ID as "$&lt;addr&gt;6&lt;id&gt;". The id string is inserted as is, with no
       /// length or character check before sending. The address follows the same rule as GetCOMID.
       /// </summary>
       public static short SetCOMID(CIO io,ref CmdDebug p,int port,string id)
       {
           short icpCode = 0;
           short responseTime = 0;
           short funcResult = 0;
           int addr = 0;
           string cmd = string.Empty;
           string rec = string.Empty;

           p.cmdType = 11;
           p.cmdName = "ID";
           if (port == 1) //com2
           {
               addr = io.netAddress;
           }
           else
           {
               addr = port - 2 + io.netAddress;//other
           }

           cmd = string.Format("${0:X2}6{1}", addr, id);

           p.cmd = cmd;
           if (!io.isOffline)
           {
               funcResult = IOAPI.doDCONCmd(io, p, ref icpCode, p.cmd, ref rec, ref responseTime);
           }
           if (funcResult == 0 && !io.isOffline)
           {
               p.responseTime = responseTime;
               p.rec = rec;
               if (rec.Substring(0, 1) != "!")
               {
                   funcResult = 12;
               }
           }

           return funcResult;
       }


       /// <summary>
       /// Reads the delimiter with "$&lt;addr&gt;D" and returns the reply text after its first
       /// three characters unparsed. Ports 1 and 2 both resolve to netAddress.
       /// </summary>
       public static short GetCOMDelimiter(CIO io,ref CmdDebug p,int port,ref string head)
       {
           short icpCode = 0;
           short responseTime = 0;
           short funcResult = 0;
           short present = 0;
           int addr = 0;
           string cmd = string.Empty;
           string rec = string.Empty;

           p.cmdType = 10;
           p.cmdName = "DELIMITER";
           if (port == 1) //com2
           {
               addr = io.netAddress;
           }
           else
           {
               addr = port - 2 + io.netAddress;//other
           }

           cmd = string.Format("${0:X2}D", addr);

           p.cmd = cmd;
           if (!io.isOffline)
           {
               funcResult = IOAPI.doDCONCmd(io, p, ref icpCode, p.cmd, ref rec, ref responseTime);
           }
           if (funcResult == 0 && !io.isOffline)
           {
               p.responseTime = responseTime;
               p.rec = rec;
               if (rec.Substring(0, 1) != "!")
               {
                   funcResult = 12;
               }
               else
               {
                   head = rec.Substring(3);
               }
           }

           return funcResult;
       }

       /// <summary>
       /// Writes the delimiter with "$&lt;addr&gt;C&lt;head&gt;", a different letter from the "D"
       /// used to read it. head is appended without any check.
       /// </summary>
       public static short SetCOMDelimiter(CIO io, ref CmdDebug p, int port, string head)
       {
           short icpCode = 0;
           short responseTime = 0;
           short funcResult = 0;
           int addr = 0;
           string cmd = string.Empty;
           string rec = string.Empty;

           p.cmdType = 11;
           p.cmdName = "DELIMITER";
           if (port == 1) //com2
           {
               addr = io.netAddress;
           }
           else
           {
               addr = port - 2 + io.netAddress;//other
           }

           cmd = string.Format("${0:X2}C{1}", addr, head);

           p.cmd = cmd;
           if (!io.isOffline)
           {
               funcResult = IOAPI.doDCONCmd(io, p, ref icpCode, p.cmd, ref rec, ref responseTime);
           }
           if (funcResult == 0 && !io.isOffline)
           {
               p.responseTime = responseTime;
               p.rec = rec;
               if (rec.Substring(0, 1) != "!")
               {
                   funcResult = 12;
               }
           }

           return funcResult;
       }


       /// <summary>
       /// Sends data exactly as given; the address computed below does not go into the command, so
       /// the caller's text must already carry any address and framing. The reply goes straight
       /// into recvData. There is no '!' check and no result 12, and p.rec and p.responseTime are
       /// not updated. The result is whatever doDCONCmd returns, or 0 when offline.
       /// </summary>
       public static short SendByPass(CIO io, ref CmdDebug p,int port,string data, ref string recvData)
       {
           short icpCode = 0;
           short responseTime = 0;
           short funcResult = 0;
           int addr = 0;
           string cmd = string.Empty;
           string rec = string.Empty;


           // 20 is CmdType.CLEAR, so IOAPI logs bypass traffic under the "CLEAR_" prefix.
           p.cmdType = 20;
           p.cmdName = "BYPASS";
           if (port == 1)
           {
               addr = io.netAddress;
           }
           else
           {
               addr = port - 2 + io.netAddress;
           }

           cmd = data;

           p.cmd = cmd;
           if (!io.isOffline)
           {
               funcResult = IOAPI.doDCONCmd(io, p, ref icpCode, p.cmd, ref recvData, ref responseTime);
           }

           return funcResult;
       }

        #endregion
    }
}
