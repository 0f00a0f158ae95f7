/*
 * Manages the serial ports, plus a Modbus TCP path, used to talk to I/O modules over the DCON text
 * protocol and over Modbus RTU, ASCII and TCP. LoadPacPortList builds pacPortList from the OS port
 * names, and GetPacPortPath turns a COMn name back into its OS path. The uart_* methods create,
 * open, reconfigure and close SerialPort objects held in the shared InterfaceContainer list, keyed
 * by interface type and port index, so a port must be registered there before any command runs on
 * it. doDCONCmd, doDCONBinary and doModbusCmd find that entry with GetClient, frame and send a
 * request, then hand the port to ReadResp, ReadModus, ReadASCII or ReadMTCP, which poll until a
 * complete reply arrives or io.useTimeout passes. Results come back as short codes and outcomes
 * are raised through EventCenter. LogDCONResp and LogDCON only listen on an open port and log the
 * timing of the DCON traffic they see.
 */
using System.Collections.Generic;
using System;
using System.Reflection;
using System.IO.Ports;
using System.Net.Sockets;
using System.Threading;
using System.IO;

namespace LANNOTRA
{
    public static class IOAPI
    {
        /// <summary>
        /// Rebuilt from scratch by LoadPacPortList. The lookups below scan it in order and return
        /// the first entry whose name or number matches, so they find nothing until LoadPacPortList
        /// has run at least once.
        /// </summary>
        public static List<pacCOM> pacPortList = new List<pacCOM>();  // maintain all the uart port list under the current pac model.
        /// <summary>
        /// These are read once, when the class is first used; assemVer holds the same text that
        /// GetVersion returns on each call.
        /// </summary>
        static Assembly assem = Assembly.GetExecutingAssembly();
        static AssemblyName assemN = assem.GetName();
        public static string assemName = assemN.Name;
        public static string assemVer = assemN.Version.ToString();
        /// <summary>
        /// Starts at the tick count taken when the class is initialised. Only the debug logging in
        /// doDCONCmd reads and resets it, to print the ticks that passed since the previous reply
        /// it logged.
        /// </summary>
        public static UInt32 gTicks = Platform.TicksCount();      // record last time when communication succeed. 

        /// <summary>
        /// Maps a name such as COM3 to the path the OS reported for it, as stored by
        /// LoadPacPortList. When no entry matches, the empty string is returned, and the uart_*
        /// openers assign that as SerialPort.PortName.
        /// </summary>
        public static string GetPacPortPath(string portName)
        {
            string comPath = string.Empty;
            foreach (pacCOM p in pacPortList)
            {
                if (p.portName == portName)
                    return p.comPath;
            }

            return comPath;
        }

        /// <summary>
        /// Returns the first pacPortList entry with exactly this name, compared case-sensitively,
        /// or null when none matches.
        /// </summary>
        public static pacCOM GetPacCOM(string portName)
        {
            foreach (pacCOM p in pacPortList)
            {
                if (p.portName == portName)
                    return p;
            }

            return null;
        }

        /// <summary>
        /// The same lookup keyed by the number parsed from the name, so 12 finds the entry named
        /// COM12.
        /// </summary>
        public static pacCOM GetPacCOM(short portNum)
        {
            foreach (pacCOM p in pacPortList)
            {
                if (p.portNum == portNum)
                    return p;
            }

            return null;
        }

        /// <summary>
        /// Rebuilds pacPortList from SerialPort.GetPortNames, giving each OS path a normalised name
        /// of the form COM plus one to three digits, the numeric portNum and a backplane flag. An
        /// OS name that cannot be normalised leaves portName null and is dropped before it is
        /// added.
        /// </summary>
        public static void LoadPacPortList()
        {
            string scompath;
            string[] portNames = SerialPort.GetPortNames();
            // Clearing first means a repeated call replaces the list instead of appending
            // duplicate entries.
            pacPortList.Clear();
            string s = string.Empty;
            string[] sArr;
            pacCOM p;

            for (int i = 0; i < portNames.Length; i++)
            {
                scompath = portNames[i];
                // A name that contains a backslash is split and its last path segment must start
                // with COM. Names without a backslash, such as /dev/ttyUSB7 or COM3, take the else
                // branch below.
                sArr = scompath.Split('\\');
                p = new pacCOM();
                p.comPath = portNames[i];

                if (sArr.Length > 1)
                {
                    s = sArr[sArr.Length - 1];

                    // Only a segment of 4, 5 or 6 characters is handled. Each length keeps the
                    // longest leading run of digits after COM; any other length leaves portName
                    // null.
                    if (s.Substring(0, 3).ToUpper() == "COM")
                    {
                        switch (s.Length)
                        {
                            case 4:
                                if (Var.IsNumeric(s.Substring(3, 1)))
                                {
                                    p.portName = s;
                                }
                                break;
                            // Five characters: COM12 is kept whole, while a segment such as COM1:
                            // is cut to its first four characters, COM1.
                            case 5:
                                if (Var.IsNumeric(s.Substring(3, 1)) && Var.IsNumeric(s.Substring(4, 1)))
                                {
                                    p.portName = s;
                                }
                                else
                                {
                                    p.portName = s.Substring(0, 4);
                                }
                                break;
                            // Six characters: COM123 stays whole, COM12: becomes COM12 and COM1ab
                            // becomes COM1. If the character after COM is not a digit, none of the
                            // branches sets portName.
                            case 6:
                                if (Var.IsNumeric(s.Substring(3, 1)) && Var.IsNumeric(s.Substring(4, 1)) && Var.IsNumeric(s.Substring(5, 1)))
                                {
                                    p.portName = s;
                                }
                                else if (Var.IsNumeric(s.Substring(3, 1)) && Var.IsNumeric(s.Substring(4, 1)))
                                {
                                    p.portName = s.Substring(0, 5);
                                }
                                else if (Var.IsNumeric(s.Substring(3, 1)))
                                {
                                    p.portName = s.Substring(0, 4);
                                }
                                break;
                        }
                    }
                }
                else   // linux system
                {
                    // Only the trailing digits of the whole OS name count, so the path before them
                    // is ignored. For example, /dev/ttyS1 and /dev/ttyUSB1 would both yield COM1,
                    // and the name lookups then return whichever was listed first.
                    s = "COM" + System.Text.RegularExpressions.Regex.Match(portNames[i], @"\d+$").Value;     // /dev/ttyUSB7 -> COM7

                    // With no trailing digits, s is just COM and matches no case below, so
                    // portName stays null and the entry is skipped; four or more digits likewise
                    // match no case.
                    if (s.Substring(0, 3).ToUpper() == "COM")
                    {
                        switch (s.Length)
                        {
                            case 4:
                                if (Var.IsNumeric(s.Substring(3, 1)))
                                    p.portName = s;
                                break;
                            case 5:
                                if (Var.IsNumeric(s.Substring(3, 1)) && Var.IsNumeric(s.Substring(4, 1)))
                                {
                                    p.portName = s;
                                }
                                else
                                {
                                    p.portName = s.Substring(0, 4);
                                }
                                break;
                            case 6:
                                if (Var.IsNumeric(s.Substring(3, 1)) && Var.IsNumeric(s.Substring(4, 1)) && Var.IsNumeric(s.Substring(5, 1)))
                                {
                                    p.portName = s;
                                }
                                else if (Var.IsNumeric(s.Substring(3, 1)) && Var.IsNumeric(s.Substring(4, 1)))
                                {
                                    p.portName = s.Substring(0, 5);
                                }
                                else if (Var.IsNumeric(s.Substring(3, 1)))
                                {
                                    p.portName = s.Substring(0, 4);
                                }
                                break;
                        }
                    }
                }

                // Which port counts as the backplane port depends on Utility.OSPlatform. Value 1
                // marks COM0. Values 2 and 3 mark COM1, but only when Platform.GetSlotCount
                // reports slots. Value 4 marks COM1. Value 5 marks COM0 except for one PacName.
                // Any other value marks no port.
                if (Utility.OSPlatform == 1)
                {
                    if (p.portName == "COM0")
                        p.isBackplaneCOM = true;
                    else
                        p.isBackplaneCOM = false;
                }
                else if (Utility.OSPlatform == 2)
                {
                    // With no slots reported there is no backplane, so even COM1 is flagged false
                    // on these platform values.
                    if (Platform.GetSlotCount() > 0)
                    {
                        if (p.portName == "COM1")
                            p.isBackplaneCOM = true;
                        else
                            p.isBackplaneCOM = false;
                    }
                    else
                        p.isBackplaneCOM = false;
                }
                else if (Utility.OSPlatform == 3)
                {
                    if (Platform.GetSlotCount() > 0)
                    {
                        if (p.portName == "COM1")
                            p.isBackplaneCOM = true;
                        else
                            p.isBackplaneCOM = false;
                    }
                    else
                        p.isBackplaneCOM = false;
                }
                else if (Utility.OSPlatform == 4)
                {
                    if (p.portName == "COM1")
                        p.isBackplaneCOM = true;
                    else
                        p.isBackplaneCOM = false;
                }
                else if (Utility.OSPlatform == 5)
                {
                    if (p.portName == "COM0")
                    {
                        // One specific model name is excluded from treating COM0 as its backplane
                        // port.
                        if (Utility.PacName == "WP5231")
                            p.isBackplaneCOM = false;
                        else
                            p.isBackplaneCOM = true;
                    }
                    else
                        p.isBackplaneCOM = false;
                }
                else
                {
                    p.isBackplaneCOM = false;
                }

                // Entries whose name could not be normalised are discarded here, after the
                // backplane test, so they never reach the list.
                if (p.portName == null)
                    continue;
                // The number is parsed from the text after COM, for example COM12 gives 12;
                // GetPacCOM(short) matches on this value.
                p.portNum = Convert.ToInt16(p.portName.Substring(3));
                pacPortList.Add(p);
            }
        }

        /// <summary>
        /// Reads the executing assembly's version on every call and returns the same text as
        /// assemVer.
        /// </summary>
        public static string GetVersion()
        {
            Assembly asm = Assembly.GetExecutingAssembly();
            AssemblyName p = asm.GetName();
            return p.Version.ToString();
        }

        #region Open/Close COM Port
        /// <summary>
        /// Shared registry of created or opened ports. Serial entries use interfaceType 0 and a
        /// portIndex equal to the COM number. GetClient finds entries by these two keys, and the
        /// command methods return -2 when none matches.
        /// </summary>
        public static List<ClientInterface> InterfaceContainer = new List<ClientInterface>();
        /// <summary>
        /// Opens COM&lt;port&gt; with the given format, reusing a registered entry if there is one.
        /// Returns 0 on success and -3 when opening raises an IOException. A newly created port is
        /// added to InterfaceContainer only after it has opened.
        /// </summary>
        public static short uart_Open(short port, int baudrate, byte databit, byte parity, byte stopbit)
        {
            try
            {
                ClientInterface client;
                bool found = false;
                // The loop does not stop at the first match, so every serial entry with this port
                // index receives the new settings.
                for (int i = 0; i < InterfaceContainer.Count; i++)
                {
                    client = InterfaceContainer[i];
                    if (client != null)
                    {
                        if (client.interfaceType == 0 && client.portIndex == (short)port)
                        {
                            found = true;
                            client._IOPort.BaudRate = baudrate;
                            client._IOPort.DataBits = (int)databit;
                            // Stop bits 1 and 2 map to One and Two. Any other value, including 0,
                            // falls back to One.
                            if (stopbit == 1)
                            {
                                client._IOPort.StopBits = StopBits.One;
                            }
                            else if (stopbit == 2)
                            {
                                client._IOPort.StopBits = StopBits.Two;
                            }
                            else
                            {
                                client._IOPort.StopBits = StopBits.One;
                            }

                            // Parity 0, 1 and 2 map to None, Odd and Even. Any other value falls
                            // back to None.
                            if (parity == 0)
                            {
                                client._IOPort.Parity = Parity.None;
                            }
                            else if (parity == 1)
                            {
                                client._IOPort.Parity = Parity.Odd;
                            }
                            else if (parity == 2)
                            {
                                client._IOPort.Parity = Parity.Even;
                            }
                            else
                            {
                                client._IOPort.Parity = Parity.None;
                            }

                            // Settings are applied before Open, so a closed port opens with them;
                            // an already open port takes them at once.
                            if (!client._IOPort.IsOpen)
                            {
                                try
                                {
                                    client._IOPort.Open();
                                }
                                catch (IOException e)
                                {
                                    EventCenter.Raise("Open COM Port " + port + " Error", e.Message);
                                    return -3;
                                }
                            }

                            // Both buffers are emptied so that bytes left over from earlier
                            // traffic are not read as the reply to the next command.
                            client._IOPort.DiscardInBuffer();
                            client._IOPort.DiscardOutBuffer();
                        }
                    }
                }

                if (!found)
                {
                    // For a new port the numbers are cast straight to the enums. Stop bits 1 and 2
                    // and parity 0 to 2 give the same settings as the mapping above; other values
                    // are passed through unchanged.
                    SerialPort p = new SerialPort();
                    // The OS path comes from pacPortList, so LoadPacPortList must have run for
                    // COM<port> to resolve to a path.
                    p.PortName = LANNOTRA.IOAPI.GetPacPortPath("COM" + port.ToString());
                    if (p.IsOpen)
                        p.Close();
                    p.BaudRate = baudrate;
                    p.DataBits = (int)databit;
                    p.StopBits = (StopBits)stopbit;
                    p.Parity = (Parity)parity;

                    try
                    {
                        p.Open();
						Thread.Sleep(20);
                    }
                    catch (IOException e)
                    {
                        EventCenter.Raise("Open COM Port " + p.PortName + " Error", e.Message);
                        return -3;
                    }

                    p.DiscardInBuffer();
                    p.DiscardOutBuffer();
                    // Registered with interfaceType 0, so both GetClient(0, port) and
                    // GetClient(io) with useInterface 0 find it.
                    client = new ClientInterface(0, port, p);
                    InterfaceContainer.Add(client);
                }
            }
            catch (IOException e)
            {
                // An IOException raised during the search or setup is reported once, with the full
                // requested format in the message, and is mapped to -3.
                EventCenter.Raise("Exception to open Comport " + port.ToString() + "(" + baudrate.ToString() + "," + databit.ToString() + "," + parity.ToString() + "," +stopbit.ToString() + ") Error\n  " + e.Message, "Open Comport Failed ");
                return -3;
            }

            return 0;
        }

        /// <summary>
        /// Opens COM&lt;port&gt; without touching its format. An existing entry is just reopened if
        /// it is closed. A new entry is created at 115200 baud, 8 data bits, no parity and one stop
        /// bit, and is marked connected.
        /// </summary>
        public static short uart_Open(short port)
        {
            try
            {
                ClientInterface client;
                bool found = false;
                for (int i = 0; i < InterfaceContainer.Count; i++)
                {
                    // find client by interface type and main port index
                    client = InterfaceContainer[i];
                    if (client.interfaceType == 0 && client.portIndex == (short)port)
                    {
                        found = true;

                        // Reopening keeps whatever baud rate and format the entry last had, and
                        // the buffers are not cleared on this path.
                        if (!client._IOPort.IsOpen)
                        {
                            client._IOPort.Open();
                        }
                        break;
                    }
                }

                if (!found)
                {
                    SerialPort p = new SerialPort();
                    p.PortName = IOAPI.GetPacPortPath("COM" + port.ToString());
                    if (p.IsOpen)
                        p.Close();
                    p.BaudRate = 115200;
                    p.DataBits = 8;
                    p.StopBits = StopBits.One;
                    p.Parity = Parity.None;
                    try
                    {
                        p.Open();
                        p.DiscardInBuffer();
                        p.DiscardOutBuffer();
                        client = new ClientInterface(0, port, p);
                        // This overload sets connectedState true for a new entry; uart_Close sets
                        // it false again.
                        client.connectedState = true;

                        InterfaceContainer.Add(client);
                    }
                    catch (IOException e)
                    {
                        EventCenter.Raise("Exception to open Comport " + port.ToString() + "  " + e.Message, "Open Comport Failed ");
                        return -3;
                    }
                }
            }
            catch (IOException e)
            {
                EventCenter.Raise("Exception to get client interface" + e.Message, "Get Client Interface failed");
                return -3;
            }

            return 0;
        }

        /// <summary>
        /// Registers a serial entry without opening it, so a later uart_Open finds it and opens it
        /// with these settings. Returns false, and registers nothing, when an entry for the port
        /// already exists.
        /// </summary>
        public static bool uart_Create(short port, int baudrate, byte databit, byte parity, byte stopbit)
        {
            bool found = false;
            ClientInterface client;
            for (int i = 0; i < InterfaceContainer.Count; i++)
            {
                client = InterfaceContainer[i];
                if (client.interfaceType == 0 && client.portIndex == (short)port)
                {
                    return false;
                }
            }

            if (!found)
            {
                SerialPort p = new SerialPort();
                p.PortName = IOAPI.GetPacPortPath("COM" + port.ToString());
                p.BaudRate = baudrate;
                p.DataBits = (int)databit;
                // The values are cast directly to the enums, as in the new-port path of uart_Open.
                p.StopBits = (StopBits)stopbit;
                p.Parity = (Parity)parity;
                client = new ClientInterface(0, port, p);
                InterfaceContainer.Add(client);
            }

            return true;
        }

        #endregion

        #region Communication Format
        /// <summary>
        /// Changes only the baud rate of a registered port. An unregistered port is ignored and the
        /// call still returns 0; an IOException gives -3. The command methods call this whenever
        /// the port's rate differs from the rate their io selects.
        /// </summary>
        public static short uart_ChangeBaudrate(short port, int baudrate)
        {
            try
            {
                ClientInterface client = IOAPI.GetClient(0, port);
                if (client != null)
                {
                    client._IOPort.BaudRate = baudrate;
                    Thread.Sleep(2);
                }
            }
            catch (IOException e)
            {
                EventCenter.Raise("Exception to change Comport " + port.ToString() + "Baud Rate " + baudrate.ToString() + " " + e.Message, "Change baud rate failed");

                return -3;
            }

            return 0;
        }

        /// <summary>
        /// Changes data bits, parity and stop bits using the same value mapping as uart_Open. Like
        /// uart_ChangeBaudrate, it returns 0 when no entry exists and -3 on an IOException.
        /// </summary>
        public static short uart_ChangeFormat(short port, byte databit, byte parity, byte stopbit)
        {
            try
            {
                ClientInterface client = IOAPI.GetClient(0, port);

                if (client != null)
                {
                    // change data bit
                    try { client._IOPort.ParityReplace = 0x46; } catch (NotImplementedException) { }   // 0x46='F', replace null in comport stream (Mono has no ParityReplace)
                    client._IOPort.DataBits = (int)databit;

                    // change stop bit
                    if (stopbit == 1)
                    {
                        client._IOPort.StopBits = StopBits.One;
                    }
                    else if (stopbit == 2)
                    {
                        client._IOPort.StopBits = StopBits.Two;
                    }
                    else
                    {
                        client._IOPort.StopBits = StopBits.One;
                    }

                    // change parity data
                    if (parity == 0)
                    {
                        client._IOPort.Parity = Parity.None;
                    }
                    else if (parity == 1)
                    {
                        client._IOPort.Parity = Parity.Odd;
                    }
                    else if (parity == 2)
                    {
                        client._IOPort.Parity = Parity.Even;
                    }
                    else
                    {
                        client._IOPort.Parity = Parity.None;
                    }

                    Thread.Sleep(10);
                }
            }
            catch (IOException e)
            {
                EventCenter.Raise("Change Data Format of COM" + port.ToString() + "(,"+ databit.ToString() + "," + parity.ToString() + "," + stopbit.ToString() + ") Error " + e.Message, "Change communication dataformat failed");

                return -3;
            }

            return 0;
        }

        /// <summary>
        /// Closes every open serial entry for the port and reports whether any was closed. The
        /// entries stay in InterfaceContainer, so uart_Open(port) can later reopen the same
        /// SerialPort with its last settings.
        /// </summary>
        public static bool uart_Close(short port)
        {
            bool isFound = false;

            if (InterfaceContainer.Count > 0)
            {
                for (int i = 0; i < InterfaceContainer.Count; i++)
                {
                    ClientInterface client = InterfaceContainer[i];
                    if (client.interfaceType == 0 && client.portIndex == port && client._IOPort.IsOpen)
                    {
                        Document.TLog("", "Close COM " + port.ToString());
                        client.connectedState = false;          // reset wdt flag of exporting thread and connectionMonitor thread if any
                        client._IOPort.Close();
                        isFound = true;
                    }
                }
            }

            return isFound;
        }
        #endregion

        #region Commands

        /// <summary>
        /// Sends a DCON command given as raw bytes and reads its reply, retrying on timeouts and
        /// checksum errors. Unlike doDCONCmd, it does not first bring the port's baud rate or
        /// format in line with io. Returns 0 on success, -2 with no registered client, 8 when the
        /// port is closed, 28 when io is not set to DCON, -3 when sending or receiving fails, 13
        /// for a reply starting with ?, and otherwise the last attempt's error code.
        /// </summary>
        public static short doDCONBinary(CIO io, CmdDebug p, ref short readCnt, byte[] cmd, ref string rec, ref short wT)
        {
            short errorCode = 0;
            // The retry count is read before the module-ID adjustment below, so a retry value set
            // there takes effect on the next call, not this one.
            int retryCnt = io.retry;
            // Each buffer holds 128 bytes, so the command plus up to two checksum characters, the
            // CR and a terminator must fit; bCommand receives the reply.
            byte[] cof = new byte[128];
            byte[] asf = new byte[128];
            byte[] bCommand = new byte[1024];

            // The prefix records the kind of command for logs and events: -1 is READ, 10 and 100
            // are GET, 1 and 11 are SET, 2 is OUTPUT and 20 is CLEAR. Any other type keeps
            // whatever logName p already had.
            switch (p.cmdType)
            {
                case -1:
                    p.logName = "READ_" + p.cmdName;
                    break;
                case 10:
                case 100:
                    p.logName = "GET_" + p.cmdName;
                    break;
                case 1:
                case 11:
                    p.logName = "SET_" + p.cmdName;
                    break;
                case 2:
                    p.logName = "OUTPUT_" + p.cmdName;
                    break;
                case 20:
                    p.logName = "CLEAR_" + p.cmdName;
                    break;
                default:
                    break;
            }

            ClientInterface client = IOAPI.GetClient(io);       // Get IO context of this IO

            // A missing registry entry returns -2 before anything is sent, so uart_Open or
            // uart_Create must have run for io.usePort.
            if (client == null)
            {
                return -2;
            }

            if (client._IOPort.IsOpen)
            {
                rec = string.Empty;
                
                // change default timeout time&sleep time for ADAM-2000 modules
                if (io.module.ID != null)
                {
                    if (io.module.ID.Length > 0)
                    {
                        if (io.module.ID.Substring(0, 2) == "20" || io.module.ID.Substring(0, 1) == "Z")
                        {
                            io.useTimeout = 250;

                            if (io.module.ID.Substring(0, 1) == "Z")
                                io.delayTime = 50;
                            else
                                io.delayTime = 150;
                            io.retry = 3;
                        }
                    }
                    
                }

                if (io.useProtocol == 0)
                {
                    if (client != null)
                    {
                        // A zero or negative retry setting still gives one attempt.
                        if (retryCnt <= 0)
                            retryCnt = 1;

                        // Each pass rebuilds the frame, sends it and waits for one reply. A
                        // continue jumps straight to the retryCnt test, so every path that
                        // decrements the counter and continues starts another attempt while
                        // attempts remain.
                        do
                        {
                            for (int i = 0; i < cmd.Length; i++)
                                cof[i] = cmd[i];

                            int len = cmd.Length;

                            // DCON checksum: the low 8 bits of the sum of the command bytes, sent
                            // as two uppercase hex characters before the CR. Example: $01M is
                            // 0x24+0x30+0x31+0x4D = 0xD2, so the frame becomes $01MD2 followed by
                            // CR, 7 bytes in all.
                            if (io.useChecksum == 1)
                            {
                                #region checksum

                                byte sum, high, low;
                                sum = 0;
                                for (int i = 0; i < len; i++)
                                {
                                    sum += cof[i];
                                    asf[i] = cof[i];
                                }

                                sum &= 0xFF;
                                // Each nibble becomes '0' to '9' (0x30 plus the value) or 'A' to
                                // 'F' (0x41 plus the value minus 10).
                                low = (byte)(sum & 0x0F);

                                sum >>= 4;
                                high = (byte)(sum & 0x0F);
                                if (high < 10)
                                    high = (byte)(high + 0x30);
                                else
                                    high = (byte)(high - 10 + 0x41);
                                asf[len] = high;

                                if (low < 10)
                                    low = (byte)(low + 0x30);
                                else
                                    low = (byte)(low - 10 + 0x41);
                                asf[len + 1] = low;
                                // CR ends the frame. The zero after it is not sent, because len
                                // grows by 3 to cover only the two checksum characters and the CR.
                                asf[len + 2] = 0x0D;
                                asf[len + 3] = 0x00;
                                len += 3;

                                #endregion
                            }
                            else
                            {
                                for (int i = 0; i < len; i++)
                                {
                                    asf[i] = cof[i];
                                }

                                // Without a checksum only the CR is appended, and len grows by
                                // one.
                                asf[len] = 0x0D;
                                asf[len + 1] = 0x00;
                                len += 1;
                            }

                            if (io.useInterface == 0)
                            {
                                try
                                {
                                    if (client._IOPort.IsOpen)
                                    {
                                        // io.delayTime is a pause before every send, including the
                                        // first attempt, and is followed by clearing both buffers.
                                        System.Threading.Thread.Sleep((int)io.delayTime);
                                        client._IOPort.DiscardOutBuffer();         // clear port transmit buffer before send dcon command
                                        client._IOPort.DiscardInBuffer();           // clear port receive buffer before send dcon command
                                        client._IOPort.Write(asf, 0, len);        // send dcon command
                                    }
                                }
                                catch (IOException e)
                                {
                                    // The logged command leaves out the last byte, the CR, so the
                                    // text prints on one line.
                                    byte[] ss = new byte[len - 1];
                                    for (int i = 0; i < len - 1; i++)
                                        ss[i] = asf[i];
                                    EventCenter.OnIORase(io, "Send Command[" + AscArr2Str(ss) + "] to COM" + io.usePort.ToString() + " Error", e.Message);
                                    return -3;
                                }
                            }
                            else if (io.useInterface == 1)
                            {
                                // For interface 1 the frame is written to io.netStream instead; a
                                // stream that cannot be written ends the call with -3.
                                if (io.netStream.CanWrite)
                                    io.netStream.Write(asf, 0, len);
                                else
                                    return -3;
                            }

                            try
                            {
                                // ReadResp fills bCommand with the reply minus its CR and sets
                                // readCnt to that length. A non-zero code means a timeout, an
                                // invalid reply or a reply starting with ?.
                                errorCode = ReadResp(client, io, ref readCnt, bCommand, ref wT);

                                if (errorCode != 0)   // timeout occured, resend DCON cmd
                                {
                                    // A partial or rejected reply is still converted and logged
                                    // when protocol logging is on, and it remains in rec if this
                                    // turns out to be the last attempt.
                                    if (readCnt != 0)
                                    {
                                        rec = AscArr2Str(bCommand).TrimEnd('\0');

                                        if (Utility.Debug || Utility.LogProtocol)
                                        {   
                                            Document.TLog("", Var.protocolStr[io.useProtocol] + " " + p.logName + ",B[" + Var.BaudRateSelection[io.useBaudrate].ToString() + "],F[" + Var.parityString[io.useParity] + "], C[" + Var.checksumStr[io.useChecksum] + "], Cmd [" + cmd + "], Rec [" + rec + "]");
                                    	}
                                    }
                                    --retryCnt;
                                    continue;
                                }
                                else
                                {
                                    if (readCnt != 0)
                                    {
                                        int sum = 0;
                                        string sss = AscArr2Str(bCommand).TrimEnd('\0');
                                        p.rec = sss;
		                                rec = sss;

                                        if (Utility.Debug)
                                        {
                                            Document.TLog("", Var.protocolStr[io.useProtocol] + " " + p.logName + ",B[" + Var.BaudRateSelection[io.useBaudrate].ToString() + "],F[" + Var.parityS[io.parityIndex] + "], C[" + Var.checksumStr[io.useChecksum] + "], Cmd [" + cmd + "], Rec [" + rec + "]");
                                        }
                                        
                                        // A reply starting with ? is reported as a command error
                                        // and ends the call with 13, without any retry.
                                        if (sss.Substring(0, 1) == "?")
                                        {
                                            if (Utility.Debug)
                                            {
                                            	Document.TLog("", Var.protocolStr[io.useProtocol] + "  CmdError_" + p.logName + ",B[" + Var.BaudRateSelection[io.useBaudrate].ToString() + "],F[" + Var.parityS[io.parityIndex] + "], C[" + Var.checksumStr[io.useChecksum] + "], Cmd [" + cmd + "], Rec [" + rec + "]");
                                            }

                                            EventCenter.OnIOConfigEvent(io, 1, DateTime.Now.ToShortTimeString() + " :: " + p.logName + "[ " + p.cmd + " ]; [ " + p.rec + " ]; [ " + wT.ToString() + " ms]", "Command Error");
                                            return 13;
                                        }
                                        
	
                                        // Reply checksum: the low 8 bits of the sum of all but the
                                        // last two characters must equal those two characters as
                                        // uppercase hex. Example: !01 sums to 0x82, so !0182
                                        // passes and rec becomes !01. A mismatch costs a retry and
                                        // leaves error 17.
                                        if (io.useChecksum == 1)
                                        {
                                            for (int i = 0; i < readCnt - 2; i++)
                                                sum += bCommand[i];
                                            sum &= 0xFF;

                                            // The comparison is case-sensitive against uppercase
                                            // hex, so lowercase checksum characters count as a
                                            // mismatch.
                                            if (String.Format("{0:X2}", sum) == sss.Substring(readCnt - 2, 2))
                                            {
                                                rec = sss.Substring(0, (readCnt - 2));
                                            }
                                            else
                                            {
                                               --retryCnt;
                                               rec = sss;
                                               
                                               if (Utility.Debug)
                                               {
                                               		Document.TLog("", Var.protocolStr[io.useProtocol] + "  ChecksumError_" + p.logName + "Cmd [" + cmd + "]Rec [" + sss + "]");
                                               }

                                               errorCode = 17;
                                               continue;
                                            }
                                        }
                                        else
                                        {
                                            rec = sss;
                                        }
			

                                        // Types 1, 100 and 255 succeed silently. The other types
                                        // raise a configuration event carrying the command, the
                                        // reply and the wait time.
                                        if (p.cmdType != 1 && p.cmdType != 100 && p.cmdType != 255)
                                        {
                                            if (p.cmdType == 10)
                                            {
                                                // A GET reply shorter than four characters is
                                                // reported with error 12 in the event text.
                                                if (rec.Length < 4)
                                                {
                                                     errorCode = 12;
                                                     if (Utility.Debug)
                                                     {
                                                        Document.TLog("", Var.protocolStr[io.useProtocol] + "  ResponseLengthError_" + p.logName + "Cmd [" + cmd + "]Rec [" + sss + "]");
                                                     }
                                                     EventCenter.OnIOConfigEvent(io, 1, DateTime.Now.ToShortTimeString() + " :: " + p.logName + "[ " + cmd + " ]; [ " + rec + " ]; [ " + wT.ToString() + " ms]", " (" + Var.ErrorCodeStr[errorCode] + ")");
                                                }
                                                else
                                                {                                                   
                                                    errorCode = 0;
                                                    EventCenter.OnIOConfigEvent(io, 0, DateTime.Now.ToShortTimeString() + " ::" + p.logName + "[ " + cmd + " ]; [ " + rec + " ]; [ " + wT.ToString() + " ms]", "OK");
                                                }
                                            }
                                            else if (p.cmdType == 11 || p.cmdType == 20)
                                            {
                                                EventCenter.OnIOConfigEvent(io, 0, DateTime.Now.ToShortTimeString() + " ::" + p.logName + "[ " + cmd + " ]; [ " + rec + " ]; [ " + wT.ToString() + " ms]", "OK");
                                            }
                                            else if (p.cmdType == 2)
                                            {
                                                EventCenter.OnIOConfigEvent(io, 0, DateTime.Now.ToShortTimeString() + " :: " + p.logName + "[ " + cmd + " ]; [ " + rec + " ]; [ " + wT.ToString() + " ms]", "OK");
                                            }
                                            else if (p.cmdType == 0)
                                            {
                                                EventCenter.OnIOConfigEvent(io, 0, DateTime.Now.ToShortTimeString() + " :: " + p.logName + "[ " + cmd + " ]; [ " + rec + " ]; [ " + wT.ToString() + " ms]", "OK");
                                            }
                                        }

                                        return 0;
                                    }
                                    else if (p.cmdType == 255)
                                    {
                                        return 0;
                                    }
                                    else
                                    {
                                        --retryCnt;
                                        continue;
                                    }
                                }
                            }
                            catch (IOException e)
                            {
                                EventCenter.OnIORase(io, "Exception Receive DCON Response from COM" + io.usePort.ToString() + " Failed", e.Message);

                                return -3;
                            }
                        } while (retryCnt > 0);

                        // Reached only after every attempt failed. errorCode holds the last
                        // attempt's code, for example 15 after a final timeout or 17 after a final
                        // checksum mismatch.
                        if (Utility.Debug)
                        {
                            Document.TLog("", Var.protocolStr[io.useProtocol] + " Error_"  + p.logName + ",B[" + Var.BaudRateSelection[io.useBaudrate].ToString() + "],F[" + Var.parityS[io.parityIndex] + "], C[" + Var.checksumStr[io.useChecksum] + "], Cmd [" + cmd + "], Rec [" + rec + "]");
                        }

                        // The failure is reported according to command type. SET raises a config
                        // event with value 3, or a remote configuration error when io.isRemote is
                        // set. READ raises value 4. OUTPUT, CLEAR, GET and type 11 raise value 1
                        // unless io.wdtTimeout is set.
                        if (p.cmdType == 1)
                        {
                            if (io.isRemote == false)
                                EventCenter.OnIOConfigEvent(io, 3, DateTime.Now.ToShortTimeString() + " :: " + p.logName + "[ " + cmd + " ]; [ " + rec + " ]; [ " + wT.ToString() + " ms]", " (" + Var.ErrorCodeStr[errorCode] + ")");
                            else
                                EventCenter.OnIORase(io, Var.remoteINIConfigError, Var.ErrorCodeStr[errorCode] + " for Command " + p.cmd);
                        }
                        else if (p.cmdType == -1)
                        {
                            EventCenter.OnIOConfigEvent(io, 4, DateTime.Now.ToShortTimeString() + " :: " + p.logName + "[ " + cmd + " ]; [ " + rec + " ]; [ " + wT.ToString() + " ms]", " (" + Var.ErrorCodeStr[errorCode] + ")");
                        }
                        else if (p.cmdType == 2 || p.cmdType == 20 || p.cmdType == 10 || p.cmdType == 11)
                        {
                            if (!io.wdtTimeout)
                                EventCenter.OnIOConfigEvent(io, 1, DateTime.Now.ToShortTimeString() + " :: " + p.logName + "[ " + cmd + " ]; [ " + rec + " ]; [ " + wT.ToString() + " ms]", " (" + Var.ErrorCodeStr[errorCode] + ")");
                        }

                        return errorCode;
                    }
                    else
                    {
                        return -3;
                    }
                }
                else
                {
                    // Protocols other than DCON (0) are rejected with 28.
                    return 28;
                }
            }
            else
            {
                // A registered but closed port gives 8, and nothing is sent.
                return 8;
            }
        }

        /// <summary>
        /// Sends a DCON command given as text and reads the reply, with the same framing, retries,
        /// events and return codes as doDCONBinary. Before sending, it brings the port's baud rate
        /// and format in line with io. It also records the raw reply bytes as hex in p.binaryRec.
        /// </summary>
        public static short doDCONCmd(CIO io, CmdDebug p, ref short readCnt, string cmd, ref string rec, ref short wT)
        {
            short errorCode = 0;
            int len;
            int retryCnt = io.retry;
            byte[] cof = new byte[128];
            byte[] asf = new byte[128];
            byte[] bCommand = new byte[1024];

            // replace "," with "."
            string tmp = cmd;
            // Every comma is replaced, so for example #01+1,5 is sent as #01+1.5.
            if (tmp.IndexOf(",") >= 0)
                cmd = tmp.Replace(',', '.');

            switch (p.cmdType)
            {
                case -1:
                    p.logName = "READ_" + p.cmdName;
                    break;
                case 10:
                case 100:
                    p.logName = "GET_" + p.cmdName;
                    break;
                case 1:
                case 11:
                    p.logName = "SET_" + p.cmdName;
                    break;
                case 2:
                    p.logName = "OUTPUT_" + p.cmdName;
                    break;
                case 20:
                    p.logName = "CLEAR_" + p.cmdName;
                    break;
                default:
                    break;
            }

            ClientInterface client = IOAPI.GetClient(io);       // Get IO context of this IO

            if (client == null)
            {
                return -2;
            }

            if (!client._IOPort.IsOpen)
            {
                return 8;
            }

            // Set up baud rate if needed
            if (client._IOPort.BaudRate != Var.BaudRateSelection[io.useBaudrate])
            {
                // Several io objects with the same usePort share one registry entry, so each
                // command resets the port to the rate its own io selects before sending.
                IOAPI.uart_ChangeBaudrate(io.usePort, Var.BaudRateSelection[io.useBaudrate]);
                Thread.Sleep(10);
            }

            // Set up dataformat if needed
            if (client._IOPort.DataBits != io.useDataBit || client._IOPort.Parity != (Parity)io.useParity || client._IOPort.StopBits != (StopBits)io.useStopBit)
            {
                // The check compares against raw casts of io's values, while uart_ChangeFormat
                // maps them; both agree for parity 0 to 2 and for stop bits 1 and 2.
                IOAPI.uart_ChangeFormat(io.usePort, (byte)io.useDataBit, (byte)io.useParity, (byte)io.useStopBit);
                Thread.Sleep(10);
            }
            
            rec = string.Empty;

            // change default timeout time&sleep time for ADAM-2000 modules
            if (io.module.ID != null)
            {
                if (io.module.ID.Length > 0)
                {
                    // The same module-ID adjustment as in doDCONBinary. retryCnt was already read
                    // above, so the new retry value only applies from the next call.
                    if (io.module.ID.Substring(0, 2) == "20" || io.module.ID.Substring(0, 1) == "Z")
                    {
                        io.useTimeout = 250;

                        if (io.module.ID.Substring(0, 1) == "Z")
                            io.delayTime = 50;
                        else
                            io.delayTime = 150;
                        io.retry = 3;
                    }
                }
            }

            if (io.useProtocol == 0)
            {
                if (client != null)
                {
                    if (retryCnt <= 0)
                        retryCnt = 1;

                    do
                    {
                        // Str2AscArr produces one byte per character, with any non-ASCII character
                        // becoming ?, so len taken from the string matches the byte count.
                        cof = Str2AscArr(cmd);
                        len = cmd.Length;

                        // The same checksum framing as doDCONBinary; for example, $01M goes out as
                        // $01MD2 followed by CR.
                        if (io.useChecksum == 1)
                        {
                            #region checksum

                            byte sum, high, low;
                            sum = 0;
                            for (int i = 0; i < len; i++)
                            {
                                sum += cof[i];
                                asf[i] = cof[i];
                            }

                            sum &= 0xFF;
                            low = (byte)(sum & 0x0F);

                            sum >>= 4;
                            high = (byte)(sum & 0x0F);
                            if (high < 10)
                                high = (byte)(high + 0x30);
                            else
                                high = (byte)(high - 10 + 0x41);
                            asf[len] = high;

                            if (low < 10)
                                low = (byte)(low + 0x30);
                            else
                                low = (byte)(low - 10 + 0x41);
                            asf[len + 1] = low;
                            asf[len + 2] = 0x0D;
                            asf[len + 3] = 0x00;
                            len += 3;

                            #endregion
                        }
                        else
                        {
                            for (int i = 0; i < len; i++)
                            {
                                asf[i] = cof[i];
                            }
                            asf[len] = 0x0D;
                            asf[len + 1] = 0x00;
                            len += 1;
                        }

                        if (io.useInterface == 0)
                        {
                            try
                            {
                                if (client._IOPort.IsOpen)
                                {
                                    // The pre-send delay and buffer clearing match doDCONBinary,
                                    // so leftover bytes on a shared line are not mistaken for this
                                    // reply.
                                    System.Threading.Thread.Sleep((int)io.delayTime);
                                    client._IOPort.DiscardOutBuffer();         // clear port transmit buffer before send dcon command
                                    client._IOPort.DiscardInBuffer();           // clear port receive buffer before send dcon command
                                    client._IOPort.Write(asf, 0, len);        // send dcon command
                                }
                            }
                            catch (IOException e)
                            {
                                byte[] ss = new byte[len - 1];
                                for (int i = 0; i < len - 1; i++)
                                    ss[i] = asf[i];
                                EventCenter.OnIORase(io, "Send Command[" + AscArr2Str(ss) + "] to COM" + io.usePort.ToString() + " Error", e.Message);
                                return -3;
                            }
                        }
                        else if (io.useInterface == 1)
                        {
                            if (io.netStream.CanWrite)
                                io.netStream.Write(asf, 0, len);
                            else
                                return -3;
                        }


                        try
                        {
                            errorCode = ReadResp(client, io, ref readCnt, bCommand, ref wT);
                            // p.binaryRec lists every byte ReadResp stored, as hex pairs each
                            // followed by a space, for example 21 30 31. It is rebuilt on every
                            // attempt.
                            p.binaryRec = string.Empty;
                            for (int i = 0; i < readCnt; i++)
                            {
                                p.binaryRec += bCommand[i].ToString("X2") + " ";
                            }
                            if (errorCode != 0)   // timeout occured,resend DCON cmd
                            {
                                if (readCnt != 0)
                                {
                                    rec = AscArr2Str(bCommand).TrimEnd('\0');

                                    if (Utility.Debug || Utility.LogProtocol)
                                    {
                                        Document.TLog("", Var.protocolStr[io.useProtocol] + " " + p.logName + ",B[" + Var.BaudRateSelection[io.useBaudrate].ToString() + "],F[" + Var.parityString[io.useParity] + "], C[" + Var.checksumStr[io.useChecksum] + "], Cmd [" + cmd + "], Rec [" + rec + "]Raw [" + p.binaryRec + "]");
                                    }
                                }
                                // This branch has no continue, but the rest of the loop body sits
                                // in the else branch, so control still reaches the retryCnt test.
                                --retryCnt;
                            }
                            else
                            {
                                if (readCnt != 0)
                                {
                                    int sum = 0;
                                    string sss = AscArr2Str(bCommand).TrimEnd('\0');
                                    p.rec = sss;
                                    rec = sss;

                                    if (Utility.Debug)
                                    {
                                        // Ticks since the previous debug-logged reply are shown in
                                        // brackets, and gTicks is then reset for the next one.
                                        uint ticks = (Platform.TicksCount() - IOAPI.gTicks);
                                        Document.TLog("", "[" + ticks + "]" + Var.protocolStr[io.useProtocol] + " " + p.logName + ",B[" + Var.BaudRateSelection[io.useBaudrate].ToString() + "],F[" + Var.parityS[io.parityIndex] + "], C[" + Var.checksumStr[io.useChecksum] + "], Cmd [" + cmd + "], Rec [" + rec + "]Raw [" + p.binaryRec + "]");
                                        IOAPI.gTicks = Platform.TicksCount();     // record last time for debug
                                    }

                                    if (sss.Substring(0, 1) == "?")
                                    {
                                        if (Utility.Debug)
                                        {
                                            Document.TLog("", Var.protocolStr[io.useProtocol] + "  CmdError_" + p.logName + ",B[" + Var.BaudRateSelection[io.useBaudrate].ToString() + "],F[" + Var.parityS[io.parityIndex] + "], C[" + Var.checksumStr[io.useChecksum] + "], Cmd [" + cmd + "], Rec [" + rec + "]Raw [" + p.binaryRec + "]");
                                        }

                                        EventCenter.OnIOConfigEvent(io, 1, DateTime.Now.ToShortTimeString() + " :: " + p.logName + "[ " + p.cmd + " ]; [ " + p.rec + " ]; [ " + wT.ToString() + " ms]", "Command Error");
                                        return 13;
                                    }

                                    // The same reply checksum rule as doDCONBinary: !0182 passes
                                    // and becomes !01, while a mismatch leaves 17 and retries.
                                    if (io.useChecksum == 1)
                                    {
                                        for (int i = 0; i < readCnt - 2; i++)
                                            sum += bCommand[i];
                                        sum &= 0xFF;

                                        if (String.Format("{0:X2}", sum) == sss.Substring(readCnt - 2, 2))
                                        {
                                            rec = sss.Substring(0, (readCnt - 2));
                                        }
                                        else
                                        {
                                            --retryCnt;
											rec = sss;

                                            if (Utility.Debug)
                                            {
                                                Document.TLog("", Var.protocolStr[io.useProtocol] + "  ChecksumError_" + p.logName + "Cmd [" + cmd + "]Rec [" + sss + "]Raw [" + p.binaryRec + "]");
                                            }

                                            errorCode = 17;
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        rec = sss;
                                    }


                                    // Success events are raised only for types 10, 11, 20, 2 and
                                    // 0; types 1, 100 and 255 return 0 without one.
                                    if (p.cmdType != 1 && p.cmdType != 100 && p.cmdType != 255)
                                    {
                                        if (p.cmdType == 10)
                                        {
                                            if (rec.Length < 4)
                                            {
                                                errorCode = 12;
                                                if (Utility.Debug)
                                                {
                                                    Document.TLog("", Var.protocolStr[io.useProtocol] + "  ResponseLengthError_" + p.logName + "Cmd [" + cmd + "]Rec [" + sss + "]Raw [" + p.binaryRec + "]");
                                                }
                                                EventCenter.OnIOConfigEvent(io, 1, DateTime.Now.ToShortTimeString() + " :: " + p.logName + "[ " + cmd + " ]; [ " + rec + " ]; [ " + wT.ToString() + " ms]", " (" + Var.ErrorCodeStr[errorCode] + ")");
                                            }
                                            else
                                            {
                                                errorCode = 0;
                                                EventCenter.OnIOConfigEvent(io, 0, DateTime.Now.ToShortTimeString() + " ::" + p.logName + "[ " + cmd + " ]; [ " + rec + " ]; [ " + wT.ToString() + " ms]", "OK");
                                            }
                                        }
                                        else if (p.cmdType == 11 || p.cmdType == 20)
                                        {
                                            EventCenter.OnIOConfigEvent(io, 0, DateTime.Now.ToShortTimeString() + " ::" + p.logName + "[ " + cmd + " ]; [ " + rec + " ]; [ " + wT.ToString() + " ms]", "OK");
                                        }
                                        else if (p.cmdType == 2)
                                        {
                                            EventCenter.OnIOConfigEvent(io, 0, DateTime.Now.ToShortTimeString() + " :: " + p.logName + "[ " + cmd + " ]; [ " + rec + " ]; [ " + wT.ToString() + " ms]", "OK");
                                        }
                                        else if (p.cmdType == 0)
                                        {
                                            EventCenter.OnIOConfigEvent(io, 0, DateTime.Now.ToShortTimeString() + " :: " + p.logName + "[ " + cmd + " ]; [ " + rec + " ]; [ " + wT.ToString() + " ms]", "OK");
                                        }
                                    }

                                    return 0;
                                }
                                else if (p.cmdType == 255)
                                {
                                    return 0;
                                }
                                else
                                {
                                    --retryCnt;
                                    continue;
                                }
                            }
                        }
                        catch (IOException e)
                        {
                            EventCenter.OnIORase(io, "Exception Receive DCON Response from COM" + io.usePort.ToString() + " Failed", e.Message);

                            return -3;
                        }
                    } while (retryCnt > 0);

                    // Every attempt failed; the final failure is reported by command type, exactly
                    // as in doDCONBinary.
                    if (Utility.Debug)
                    {
                        Document.TLog("", Var.protocolStr[io.useProtocol] + " Error_" + p.logName + ",B[" + Var.BaudRateSelection[io.useBaudrate].ToString() + "],F[" + Var.parityS[io.parityIndex] + "], C[" + Var.checksumStr[io.useChecksum] + "], Cmd [" + cmd + "], Rec [" + rec + "]Raw [" + p.binaryRec + "]");
                    }

                    if (p.cmdType == 1)
                    {
                        if (io.isRemote == false)
                            EventCenter.OnIOConfigEvent(io, 3, DateTime.Now.ToShortTimeString() + " :: " + p.logName + "[ " + cmd + " ]; [ " + rec + " ]; [ " + wT.ToString() + " ms]", " (" + Var.ErrorCodeStr[errorCode] + ")");
                        else
                            EventCenter.OnIORase(io, Var.remoteINIConfigError, Var.ErrorCodeStr[errorCode] + " for Command " + p.cmd);
                    }
                    else if (p.cmdType == -1)
                    {
                        EventCenter.OnIOConfigEvent(io, 4, DateTime.Now.ToShortTimeString() + " :: " + p.logName + "[ " + cmd + " ]; [ " + rec + " ]; [ " + wT.ToString() + " ms]", " (" + Var.ErrorCodeStr[errorCode] + ")");
                    }
                    else if (p.cmdType == 2 || p.cmdType == 20 || p.cmdType == 10 || p.cmdType == 11)
                    {
                        if (!io.wdtTimeout)
                            EventCenter.OnIOConfigEvent(io, 1, DateTime.Now.ToShortTimeString() + " :: " + p.logName + "[ " + cmd + " ]; [ " + rec + " ]; [ " + wT.ToString() + " ms]", " (" + Var.ErrorCodeStr[errorCode] + ")");
                    }

                    return errorCode;
                }
                else
                {
                    return -3;
                }
            }
            else
            {
                return 28;
            }
        }

        /// <summary>
        /// Sends one Modbus request, given as bytes starting with the address and function code and
        /// without checksum or header, and copies the reply into recBuf. On a serial port
        /// (useInterface 0) it frames RTU (useProtocol 1) with a CRC or ASCII (3) with an LRC;
        /// otherwise it sends Modbus TCP (2) behind an MBAP header. Returns 0 on success, -2 with
        /// no client, 8 for a closed port, 15 when no reply came, or the last reader error code.
        /// </summary>
        public static short doModbusCmd(CIO io, CmdDebug p, short sendCnt, byte[] cmdByte, ref short readCnt, byte[] recBuf, ref short wT)
        {
            short err = -1;
            byte[] crcInput = new byte[1024];
            byte[] receive = new byte[1024];
            // Room for the request plus the two CRC bytes of an RTU frame; the ASCII and TCP
            // framings replace this array.
            byte[] sendFrame = new byte[sendCnt + 2];
            byte[] cRCBuf;
            string tb;
            int i;

            switch (p.cmdType)
            {
                case -1:
                    p.logName = "READ_" + p.cmdName;
                    break;
                case 10:
                case 100:
                    p.logName = "GET_" + p.cmdName;
                    break;
                case 1:
                case 11:
                    p.logName = "SET_" + p.cmdName;
                    break;
                case 2:
                    p.logName = "OUTPUT_" + p.cmdName;
                    break;
                case 20:
                    p.logName = "CLEAR_" + p.cmdName;
                    break;
                default:
                    break;
            }

            if (io.useInterface == 0)       // COM port: Modbus RTU / Modbus ASCII
            {
                ClientInterface client = IOAPI.GetClient(io);       // Get IO context of this IO

                // The command's function code and register address are recorded in io.modPool even
                // when no client is found below.
                ModbusReg memReg = io.modPool.GetModReg(p);
                memReg.cmdName = p.logName;
                memReg.funCode = cmdByte[1];

                // Function 0x46 carries a sub-code in byte 2 and no register address. Other
                // functions take a big-endian address from bytes 2 and 3; for example, 0x00 0x10
                // gives 16.
                if (memReg.funCode == 0x46)
                {
                    memReg.subCode = cmdByte[2];
                    memReg.refAddr = 0xFFFF;
                }
                else
                {
                    memReg.subCode = 0xFFFF;
                    memReg.refAddr = (UInt16)(((UInt16)cmdByte[2] << 8) | (UInt16)cmdByte[3]);
                }

                memReg.hasDefined = true;

                if (!memReg.hasRecorded)
                {
                    io.modPool.Add(memReg);
                }

                if (client == null)
                {
                    return -2;
                }

                if (client._IOPort.IsOpen)
                {
                    // Set up baud rate if needed
                    if (client._IOPort.BaudRate != Var.BaudRateSelection[io.useBaudrate])
                    {
                        IOAPI.uart_ChangeBaudrate(io.usePort, Var.BaudRateSelection[io.useBaudrate]);
                        Thread.Sleep(10);
                    }

                    // Set up dataformat if needed
                    if (client._IOPort.DataBits != io.useDataBit || client._IOPort.Parity != (Parity)io.useParity || client._IOPort.StopBits != (StopBits)io.useStopBit)
                    {
                        IOAPI.uart_ChangeFormat(io.usePort, (byte)io.useDataBit, (byte)io.useParity, (byte)io.useStopBit);
                        Thread.Sleep(10);
                    }

                    p.rec = string.Empty;

                    // change default timeout time&sleep time for ADAM-2000 modules
                    if (io.module.ID != null)
                    {
                        if (io.module.ID.Length > 0)
                        {
                            // The same module-ID adjustment as the DCON methods, but with a
                            // timeout of 500. retryCnt is read after it, so the three retries
                            // apply to this call.
                            if (io.module.ID.Substring(0, 2) == "20" || io.module.ID.Substring(0, 1) == "Z")
                            {
                                io.useTimeout = 500;

                                if (io.module.ID.Substring(0, 1) == "Z")
                                    io.delayTime = 50;
                                else
                                    io.delayTime = 150;
                                io.retry = 3;
                            }
                        }
                    }

                    p.cmd = string.Empty;
                    int retryCnt = io.retry;
                    // At least one attempt is made.
                    if (retryCnt <= 0)
                    {
                        retryCnt = 1;
                    }

                    do
                    {
                        p.cmd = string.Empty;
                        // The counter drops at the start of each pass, so io.retry 3 gives at most
                        // three sends.
                        --retryCnt;
                        // RTU frame: the request bytes followed by the two CRC bytes from
                        // Modbus.CalculateCrc, element 0 first. p.cmd keeps the hex text for logs.
                        // For example, six request bytes make an eight-byte frame.
                        if (io.useProtocol == 1)
                        {
                            crcInput = new byte[sendCnt];
                            cRCBuf = new byte[2];

                            for (i = 0; i < sendCnt; i++)
                            {
                                sendFrame[i] = cmdByte[i];
                                crcInput[i] = cmdByte[i];
                                p.cmd += sendFrame[i].ToString("X2") + " ";
                            }

                            cRCBuf = Modbus.CalculateCrc(crcInput, sendCnt);
                            p.cmd += string.Format("{0:X2} {1:X2}", cRCBuf[0], cRCBuf[1]);

                            sendFrame[sendCnt] = cRCBuf[0];
                            sendFrame[sendCnt + 1] = cRCBuf[1];


                            if (client._IOPort.IsOpen)
                            {
                                client._IOPort.DiscardOutBuffer();         // clear port transmit buffer before send modbus command
                                client._IOPort.DiscardInBuffer();           // clear port receive buffer before send modbus command
                                client._IOPort.Write(sendFrame, 0, sendCnt + 2); // send modbus cmd
                            }
                        }
                        else if (io.useProtocol == 3)
                        {
                            // ASCII frame: ':' then each byte as two hex characters, then the LRC
                            // as two more characters, then CR LF. Six request bytes give 1 + 12 +
                            // 2 + 2 = 17 characters; p.cmd keeps the text without CR LF.
                            tb = ":";
                            crcInput = new byte[sendCnt];

                            for (i = 0; i < sendCnt; i++)
                            {
                                tb = tb + string.Format("{0:X2}", cmdByte[i]);
                                crcInput[i] = cmdByte[i];
                            }

                            string s = tb + string.Format("{0:X2}", Modbus.CalculateLrc(crcInput));
                            p.cmd = s;
                            s = s + "\r\n";
                            // sendFrame is replaced by the ASCII bytes, so from here on its length
                            // is s.Length.
                            sendFrame = Str2AscArr(s);

                            if (client._IOPort.IsOpen)
                            {
                                client._IOPort.DiscardOutBuffer();         // clear port transmit buffer before send modbus command
                                client._IOPort.DiscardInBuffer();           // clear port receive buffer before send modbus command
                                client._IOPort.Write(sendFrame, 0, s.Length);  // write modbus cmd
                            }
                        }

                        // Response                
                        Thread.Sleep(2); // Normally,modbus RTU protocol will return response after 1~2 ms.
                        // RTU replies are gathered by ReadModus, which uses a silence gap and the
                        // expected length; ASCII replies are gathered by ReadASCII, which stops at
                        // LF.
                        if (io.useProtocol == 1)
                            err = ReadModus(client, io, sendFrame, ref readCnt, receive, ref wT);
                        else if (io.useProtocol == 3)
                        {
                            err = ReadASCII(client, io, sendFrame, ref readCnt, receive, ref wT);
                        }

                        #region response error process
                        // No bytes at all count as a timeout, code 15, whatever the reader
                        // returned.
                        if (readCnt == 0)
                        {
                            if (Utility.Debug)
                            {
                                Document.TLog("", Var.protocolStr[io.useProtocol] + " Timeout  " + p.logName + ",B[" + Var.BaudRateSelection[io.useBaudrate].ToString() + "],F[" + Var.parityS[io.parityIndex] + "], , CmdType [" + p.cmdType.ToString() + "], Cmd [" + p.cmd + "], wT = " + wT.ToString());
                            }
                            err = 15;
                        }
                        else
                        {
                            p.rec = string.Empty;

                            if (io.useProtocol == 1)
                            {
                                // RTU bytes are copied as received, CRC included, up to the size
                                // of recBuf.
                                for (i = 0; i < readCnt && i < recBuf.Length; i++)
                                {
                                    recBuf[i] = receive[i];
                                    p.rec += string.Format("{0:X2} ", recBuf[i]);
                                }
                            }
                            else if (io.useProtocol == 3)
                            {
                                // modbus ascii
                                p.rec = AscArr2Str(receive).TrimEnd('\0');

                                // convert hex string to bytes
                                int ri = 0;
                                // The hex text is decoded after the leading colon and before the
                                // two LRC characters. For example, :01030200 plus the LRC (11
                                // characters) yields 01 03 02 00, and readCnt becomes that byte
                                // count.
                                for (i = 1; i < p.rec.Length - 3 && ri < recBuf.Length; i += 2)
                                {
                                    recBuf[ri] = System.Convert.ToByte(p.rec.Substring(i, 2), 16);
                                    ri++;
                                }
                                readCnt = (short)ri;
                            }

                            // A reader error is only logged here; the loop then retries if
                            // attempts remain.
                            if (err != 0)
                            {
                                if (Utility.Debug)
                                {
                                    Document.TLog("", Var.protocolStr[io.useProtocol] + " Cmd Error  " + err + "," + p.logName + ",B[" + Var.BaudRateSelection[io.useBaudrate].ToString() + "],F[" + Var.parityS[io.parityIndex] + "], , CmdType [" + p.cmdType.ToString() + "], Cmd [" + p.cmd + "], Rec [" + p.rec + "]wT = " + wT.ToString());
                                }
                            }
                            else
                            {
                                if (Utility.Debug)
                                {
                                    Document.TLog("", Var.protocolStr[io.useProtocol] + " OK  " + p.logName + ",B[" + Var.BaudRateSelection[io.useBaudrate].ToString() + "],F[" + Var.parityS[io.parityIndex] + "], , CmdType [" + p.cmdType.ToString() + "], Cmd [" + p.cmd + "], Rec [" + p.rec + "]wT = " + wT.ToString());
                                }

                                // On success an OK event is raised for types 10, 11, 20, 2 and 0,
                                // and the call returns 0; types 100 and 255 are outside this
                                // block.
                                if (p.cmdType != 100 && p.cmdType != 255)
                                {
                                    if (p.cmdType == 10)
                                    {
                                        EventCenter.OnIOConfigEvent(io, 0, DateTime.Now.ToShortTimeString() + " ::" + p.logName + "[ " + p.cmd + " ]; [ " + p.rec + " ]; [ " + wT.ToString() + " ms]", "OK");
                                    }
                                    else if (p.cmdType == 11 || p.cmdType == 20)
                                    {
                                        EventCenter.OnIOConfigEvent(io, 0, DateTime.Now.ToShortTimeString() + " ::" + p.logName + "[ " + p.cmd + " ]; [ " + p.rec + " ]; [ " + wT.ToString() + " ms]", "OK");
                                    }
                                    else if (p.cmdType == 2)
                                    {
                                        EventCenter.OnIOConfigEvent(io, 0, DateTime.Now.ToShortTimeString() + " :: " + p.logName + "[ " + p.cmd + " ]; [ " + p.rec + " ]; [ " + wT.ToString() + " ms]", "OK");
                                    }
                                    else if (p.cmdType == 0)
                                    {
                                        EventCenter.OnIOConfigEvent(io, 0, DateTime.Now.ToShortTimeString() + " :: " + p.logName + "[ " + p.cmd + " ]; [ " + p.rec + " ]; [ " + wT.ToString() + " ms]", "OK");
                                    }

                                    return 0;
                                }
                            }
                        }
                        #endregion

                    } while (retryCnt > 0);

                    // After the last attempt, failures are reported by command type as in the DCON
                    // methods, except that a SET failure on a remote io raises nothing.
                    if (p.cmdType == 1)
                    {
                        if (io.isRemote == false)
                        {
                            EventCenter.OnIOConfigEvent(io, 3, DateTime.Now.ToShortTimeString() + " :: " + p.logName + "[ " + p.cmd + " ]; [ " + p.rec + " ]; [ " + wT.ToString() + " ms]", " (" + Var.ErrorCodeStr[err] + ")");
                        }
                    }
                    else if (p.cmdType == -1)
                    {
                        EventCenter.OnIOConfigEvent(io, 4, DateTime.Now.ToShortTimeString() + " :: " + p.logName + "[ " + p.cmd + " ]; [ " + p.rec + " ]; [ " + wT.ToString() + " ms]", " (" + Var.ErrorCodeStr[err] + ")");
                    }
                    else if (p.cmdType == 2 || p.cmdType == 20 || p.cmdType == 10 || p.cmdType == 11)
                    {
                        if (!io.wdtTimeout)
                            EventCenter.OnIOConfigEvent(io, 1, DateTime.Now.ToShortTimeString() + " :: " + p.logName + "[ " + p.cmd + " ]; [ " + p.rec + " ]; [ " + wT.ToString() + " ms]", " (" + Var.ErrorCodeStr[err] + ")");
                    }

                    // err is the last attempt's code, 15 if the final attempt received no bytes.
                    return err;
                }
                else
                {
                    return 8;
                }
            }
            else
            {
                // The TCP path defaults to three attempts, not one, when io.retry is zero or less.
                int retryCnt = io.retry;
                if (retryCnt <= 0)
                {
                    retryCnt = 3;
                }

                do
                {
                    // Only Modbus TCP, useProtocol 2, is framed in this branch.
                    if (io.useProtocol == 2)
                    {
                        --retryCnt;

                        // MBAP header: transaction id bytes 0x01 0x02, protocol id 0, then the
                        // request's byte count in big-endian order. For example, a six-byte
                        // request gives 00 06 and a 12-byte frame.
                        sendFrame = new byte[sendCnt + 6];
                        //MBAP head
                        sendFrame[0] = 0x01;
                        sendFrame[1] = 0x02;
                        sendFrame[2] = 0;
                        sendFrame[3] = 0;
                        sendFrame[4] = (byte)(sendCnt / 256);
                        sendFrame[5] = (byte)(sendCnt % 256);

                        //Modbus Function Code
                        p.cmd = string.Empty;
                        for (i = 0; i < sendCnt; i++)
                        {
                            sendFrame[i + 6] = cmdByte[i];
                        }

                        for (i = 0; i < 6 + sendCnt; i++)
                        {
                            p.cmd += sendFrame[i].ToString("X2") + " ";
                        }

                        // If the stream cannot be written, the frame is not sent. The connection
                        // is rebuilt after a 3 s pause, and ReadMTCP still runs for this attempt.
                        if (io.netStream.CanWrite)
                        {
                            io.netStream.Write(sendFrame, 0, sendCnt + 6);
                        }
                        else
                        {
                            // reconnect TCP
                            System.Threading.Thread.Sleep(3000);
                            io.CloseTCP();
                            io.OpenTCP();
                        }

                        // Response

                        if (io.useProtocol == 2)
                            err = ReadMTCP(io, sendFrame, ref readCnt, receive, ref wT);

                        // No reply also costs a 3 s pause and a reconnect before the next attempt.
                        if (readCnt == 0)
                        {
                            // reconnect TCP
                            System.Threading.Thread.Sleep(3000);
                            io.CloseTCP();
                            io.OpenTCP();
                            if (Utility.Debug)
                            {
                                Document.TLog("", Var.protocolStr[io.useProtocol] + " Timeout  " + p.logName + ",B[" + Var.BaudRateSelection[io.useBaudrate].ToString() + "],F[" + Var.parityS[io.parityIndex] + "], , CmdType [" + p.cmdType.ToString() + "], Cmd [" + p.cmd + "], wT = " + wT.ToString());
                            }
                            err = 15;
                        }
                        else
                        {
                            p.rec = string.Empty;
                            // p.rec shows the whole reply including its 6-byte header, while
                            // recBuf gets only the bytes after the header, starting with the unit
                            // id.
                            for (i = 0; i < readCnt; i++)
                            {
                                if (i >= 6 && i - 6 < recBuf.Length)
                                    recBuf[i - 6] = receive[i];
                                p.rec += string.Format("{0:X2} ", receive[i]);
                            }
                            // readCnt becomes the low byte of the header's length field, which
                            // counts the bytes after the header. For example, a two-register read
                            // reply gives 1 + 1 + 1 + 4 = 7.
                            readCnt = receive[5];

                            if (err != 0)
                            {
                                if (Utility.Debug)
                                {
                                    Document.TLog("", Var.protocolStr[io.useProtocol] + " Cmd Error  " + err + "," + p.logName + ",B[" + Var.BaudRateSelection[io.useBaudrate].ToString() + "],F[" + Var.parityS[io.parityIndex] + "], , CmdType [" + p.cmdType.ToString() + "], Cmd [" + p.cmd + "], Rec [" + p.rec + "]wT = " + wT.ToString());
                                }
                            }
                            else
                            {
                                if (Utility.Debug)
                                {
                                    Document.TLog("", Var.protocolStr[io.useProtocol] + " OK  " + p.logName + ",B[" + Var.BaudRateSelection[io.useBaudrate].ToString() + "],F[" + Var.parityS[io.parityIndex] + "], , CmdType [" + p.cmdType.ToString() + "], Cmd [" + p.cmd + "], Rec [" + p.rec + "]wT = " + wT.ToString());
                                }

                                if (p.cmdType != 100 && p.cmdType != 255)
                                {
                                    if (p.cmdType == 10)
                                    {
                                        EventCenter.OnIOConfigEvent(io, 0, DateTime.Now.ToShortTimeString() + " ::" + p.logName + "[ " + p.cmd + " ]; [ " + p.rec + " ]; [ " + wT.ToString() + " ms]", "OK");
                                    }
                                    else if (p.cmdType == 11 || p.cmdType == 20)
                                    {
                                        EventCenter.OnIOConfigEvent(io, 0, DateTime.Now.ToShortTimeString() + " ::" + p.logName + "[ " + p.cmd + " ]; [ " + p.rec + " ]; [ " + wT.ToString() + " ms]", "OK");
                                    }
                                    else if (p.cmdType == 2)
                                    {
                                        EventCenter.OnIOConfigEvent(io, 0, DateTime.Now.ToShortTimeString() + " :: " + p.logName + "[ " + p.cmd + " ]; [ " + p.rec + " ]; [ " + wT.ToString() + " ms]", "OK");
                                    }
                                    else if (p.cmdType == 0)
                                    {
                                        EventCenter.OnIOConfigEvent(io, 0, DateTime.Now.ToShortTimeString() + " :: " + p.logName + "[ " + p.cmd + " ]; [ " + p.rec + " ]; [ " + wT.ToString() + " ms]", "OK");
                                    }

                                    return 0;
                                }
                            }
                        }
                    }
                } while (retryCnt > 0);


                // Reached when every attempt failed; err is the last attempt's code.
                return err;
            }
        }
        #endregion

        #region Read Responses
        /// <summary>
        /// Collects one Modbus RTU reply from the serial port until a silence gap ends the frame or
        /// io.useTimeout passes. It checks the echoed function code, works out the expected length
        /// from the request in sendBuf, and verifies the CRC. Returns 0 for a good reply, 13 for an
        /// exception reply or an unexpected-length frame with a valid CRC, 1 for another function
        /// code, 7 if the last CRC check failed, 15 on timeout or too few bytes, and -1 when the
        /// port closes mid-read or there is no client.
        /// </summary>
        public static short ReadModus(ClientInterface client, CIO io, byte[] sendBuf, ref short recCnt, byte[] recBuf, ref short wT)
        {
            HiPerfTimer t = new HiPerfTimer();
            double bt = 0;
            double wt = 0;
            double ctime = 0;
            short bytesRead = 0;
            short err = 15;
            UInt32 mintime = 0;
            int received_count = 0;
            byte sendfun;
			byte sendsubfun;
			short exlength = 0;
			short responseReceived = 0;

            // mintime is the silence, in timer ticks, that must follow the last byte before the
            // frame is judged. It is chosen by baud index: index 10 gives 8, index 3 gives 65, and
            // any index not listed gives 16.
            switch (io.useBaudrate)
            {
                case 10: mintime = 8; break;
                case 9: mintime = 12; break;
                case 8: mintime = 15; break;
                case 7: mintime = 17; break;
                case 6: mintime = 20; break;
                case 5: mintime = 40; break;
                case 4: mintime = 50; break;
                case 3: mintime = 65; break;
                default:
                    mintime = 16;
                    break;
            }

            bytesRead = 0;
            recBuf[0] = 0;
            bt = t.GetTicks();
            ctime = t.GetTicks();
            err = 15;

            if (client != null)
            {
                // Polls without sleeping. ctime is refreshed on each pass, so the loop ends once
                // io.useTimeout has passed since the start.
                while ((ctime - bt) <= io.useTimeout)   // Timeout wait
                {
                    int readCount = 0;

                    try
                    {
                        if (client._IOPort.IsOpen)
                        {
                            ctime = t.GetTicks();
                            string tt = string.Empty;
                            byte[] recvCrc = new byte[2];

                            // sendBuf[1] is the request's function code; byte 0 is the address.
                            sendfun = sendBuf[0];
                            sendsubfun = sendBuf[1];

                            // Only bytes already buffered are read, so a pass that finds none
                            // falls through to the silence check below.
                            readCount = client._IOPort.BytesToRead;
                            byte[] byt = new byte[readCount];
                            if (readCount > 0)
                            {
                                if (client._IOPort.IsOpen)
                                {
                                    client._IOPort.Read(byt, 0, readCount);
                                }
                                else
                                {
                                    return -1;
                                }

                                for (int i = 0; i < readCount; i++)
                                {
                                    // Bytes beyond the size of recBuf are dropped, but the bytes
                                    // already counted are still judged.
                                    if (bytesRead >= recBuf.Length)
                                        break;
                                    recBuf[bytesRead] = byt[i];
                                    tt += string.Format("{0}:{1:X2}_", bytesRead, byt[i]);
                                    bytesRead++;
                                    // wt marks the time of the newest byte, which is where the
                                    // silence gap starts.
                                    wt = t.GetTicks();
                                    responseReceived = 1;
                                }
                            }
                            else
                            {
                                if (t.GetTicks() - wt > mintime)
                                {
                                    // Fewer than four bytes after a gap gives 15 and restarts the
                                    // gap timer; four is the smallest frame judged, an address, a
                                    // function code and two CRC bytes.
                                    if (bytesRead >= 4 )  // Min Response = Addr+RegNo+RegCnt+CRC
                                    {
                                        // The function code check and the expected length run only
                                        // once, on the first gap after at least four bytes; later
                                        // gaps reuse exlength.
                                        if(received_count == 0)
                                        {
                                            received_count =1;
                                                if (responseReceived==1)
                                                {
                                                    // A reply whose function code equals the request's
                                                    // plus 128 is a Modbus exception, 13; any other
                                                    // mismatch is 1. Either one ends the wait.
                                                    if (recBuf[1] != sendsubfun)
                                                    {
                                                        if (recBuf[1] == (sendsubfun+128))  // modbus exception response: function code + 128
                                                            err = 13;
                                                        else
                                                            err = 1;

                                                        break;
                                                    }
                                                    short iter = 0;

                                                    switch (sendsubfun)
                                                    {
                                                        case 0x01:        //Read Coils
                                                        case 0x02:        //ReadInput
                                                            // Coil and input reads expect an address, a function
                                                            // code, a byte count, quantity/8 rounded up data
                                                            // bytes, and the CRC; for example, 10 coils give 3 +
                                                            // 2 + 2 = 7. If fewer than six bytes had arrived,
                                                            // exlength stays 0 and only the CRC is checked.
                                                            if (bytesRead >= 6)
                                                            {
                                                                iter = (short)(sendBuf[4] * 256 + sendBuf[5]);
                                                                exlength = (short)(3 + toByte(iter) + 2);
                                                            }
                                                            break;
                                                        case 0x03:        //Read Holding Registers
                                                        case 0x04:        //Read input Registers
                                                            // Register reads expect two data bytes per register,
                                                            // so 2 registers give 3 + 4 + 2 = 9.
                                                            if (bytesRead >= 6)
                                                            {
                                                                iter = (short)(2 * (sendBuf[4] * 256 + sendBuf[5]));
                                                                exlength = (short)(3 + iter + 2);
                                                            }
                                                            break;
                                                        case 0x05:        //Write Single Coil
                                                        case 0x06:        //Write Single Register
                                                        case 0x0F:        //Write Coils
                                                        case 0x10:       //Write Registers
                                                            // Write replies echo the address, function code,
                                                            // register address and value or count, plus the CRC:
                                                            // 8 bytes.
                                                            exlength = 8;
                                                            break;
                                                        case 0x46:       //Get Clear
                                                            // Function 0x46 has no fixed length, so -1 sends it
                                                            // to the CRC-only check; unlisted function codes
                                                            // keep 0 and go the same way.
                                                            exlength = -1;
                                                            break;
                                                    }
                                                }
                                        }

                                        // With Utility.USB set, only the function code is checked,
                                        // and the frame is accepted without any length or CRC
                                        // test.
                                        if (Utility.USB == true)
                                        {
                                            if (recBuf[1] != sendsubfun)
                                            {
                                                if (recBuf[1] == (sendsubfun + 128))
                                                    err = 13;
                                                else
                                                    err = 1;

                                                break;
                                            }
                                            err = 0;
                                            break;
                                        }

                                        else
                                        {
                                            if (exlength > 0)
                                            {
                                                // At exactly the expected length, a matching CRC
                                                // ends the wait with 0. A mismatch gives 7, restarts
                                                // the gap timer and keeps waiting for more bytes.
                                                if (bytesRead == exlength)
                                                {
                                                    byte[] b = new byte[bytesRead - 2];
                                                    for (int i = 0; i < bytesRead - 2; i++)
                                                    {
                                                        b[i] = recBuf[i];
                                                    }
                                                    // The CRC is computed over all bytes except the last
                                                    // two, and compared in the order it is sent, element
                                                    // 0 first.
                                                    recvCrc = Modbus.CalculateCrc(b, bytesRead - 2);
                                                    if (recBuf[bytesRead - 2] != recvCrc[0] || recBuf[bytesRead - 1] != recvCrc[1])
                                                    {
                                                        err = 7;
                                                        wt = t.GetTicks();
                                                    }
                                                    else
                                                    {
                                                        if (recBuf[1] == (recBuf[1] + 128))
                                                            err = 13;
                                                        else
                                                            err = 0;

                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    // At any other length, a frame with a valid CRC is
                                                    // taken as a shorter complete reply, such as a
                                                    // five-byte exception reply, and ends with 13. A bad
                                                    // CRC gives 7 and keeps waiting.
                                                    byte[] b = new byte[bytesRead - 2];
                                                    for (int i = 0; i < bytesRead - 2; i++)
                                                    {
                                                        b[i] = recBuf[i];
                                                    }
                                                    recvCrc = Modbus.CalculateCrc(b, bytesRead - 2);
                                                    if (recBuf[bytesRead - 2] != recvCrc[0] || recBuf[bytesRead - 1] != recvCrc[1])
                                                    {
                                                        err = 7;
                                                        wt = t.GetTicks();
                                                    }
                                                    else
                                                    {
                                                        err = 13;
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Without an expected length the CRC alone decides:
                                                // a good CRC ends the wait, and a bad one gives 7
                                                // and keeps waiting.
                                                byte[] b = new byte[bytesRead - 2];
                                                for (int i = 0; i < bytesRead - 2; i++)
                                                {
                                                    b[i] = recBuf[i];
                                                }
                                                recvCrc = Modbus.CalculateCrc(b, bytesRead - 2);
                                                if (recBuf[bytesRead - 2] != recvCrc[0] || recBuf[bytesRead - 1] != recvCrc[1])
                                                {
                                                    wt = t.GetTicks();
                                                    err = 7;
                                                }
                                                else
                                                {
                                                    if (recBuf[1] == (recBuf[1] + 128))
                                                        err = 13;
                                                    else
                                                        err = 0;

                                                    break;
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        err = 15;
                                        wt = t.GetTicks();
                                    }
                                }
                            }
                        }

                        ctime = t.GetTicks();
                    }
                    catch (IOException e)
                    {
                        // An IOException is reported and polling continues until the timeout.
                        EventCenter.OnIORase(io, "Exception to Read Comport data " + e.Message, "Read Comport read bytes Error");
                    }

                } // End of while(ctime-bt) <= io.useTimeout (Timeout wait )

                // wT is the time spent since the wait started, and recCnt is the number of bytes
                // stored.
                wT = (short)(t.GetTicks() - bt);
                recCnt = bytesRead;
                bytesRead = 0;

                return err;

            } // End of if (client != null)

            return -1;

        }


        /// <summary>
        /// Reads one Modbus TCP reply from io.netStream. It returns 0 only when a single read
        /// returns exactly the 6-byte header plus the expected length. Other results are 4 for a
        /// read under 10 bytes, 13 or 1 for a wrong function code, -15 after an IOException and
        /// reconnect, and 15 on timeout.
        /// </summary>
        public static short ReadMTCP(CIO io, byte[] sendBuf, ref short recCnt, byte[] recBuf, ref short wT)
        {
            HiPerfTimer t = new HiPerfTimer();
            double bt = 0, wt = 0;
            short bytesRead = 0; short err = 15;
            byte sendfun;
			byte sendsubfun;
			short exlength = 0;
			short headlength = 0;

            bytesRead = 0;
            recBuf[0] = 0;
            bt = t.GetTicks();
            wt = t.GetTicks();
            err = 15;

            while ((wt - bt) <= io.useTimeout)
            {
                wt = t.GetTicks();
                int readCount = 0;

                try
                {
                    // A stream Read waits until data arrives, so the io.useTimeout check only runs
                    // between reads.
                    if (io.netStream.CanRead)
                    {
                        byte[] byt = new byte[256];
                        string str = string.Empty;

                        headlength = 6;
                        // The request's unit id and function code sit right after the 6-byte
                        // header.
                        sendfun = sendBuf[0 + headlength];
                        sendsubfun = sendBuf[1 + headlength];

                        // At most 200 bytes are taken per read.
                        readCount = io.netStream.Read(byt, 0, 200);

                        if (readCount > 0)
                        {
                            // A read shorter than 10 bytes, the header plus four, is rejected with
                            // 4 before any other check.
                            if (readCount < 10)
                                return 4;  // Command fromat Error

                            for (int i = 0; i < readCount; i++)
                            {
                                // Bytes from further reads are appended to recBuf until it is
                                // full.
                                if (bytesRead >= recBuf.Length)
                                    break;
                                recBuf[bytesRead] = byt[i];
                                str += string.Format("{0}:{1:X2}_", bytesRead, byt[i]);
                                bytesRead++;
                            }

                            if (recBuf[1 + headlength] != sendsubfun)
                            {
                                if (recBuf[1 + headlength] == (sendsubfun + 128))  // modbus exception response: function code + 128
                                    err = 13;
                                else
                                    err = 1;

                                break;
                            }

                            short iter = 0;
                            // Expected lengths count the unit id but not the header, and there is
                            // no CRC. A two-register read gives 3 + 4 = 7, completed by a 13-byte
                            // read; write replies give 6, completed by a 12-byte read.
                            switch (sendsubfun)
                            {
                                case 0x01:      //Read Coils
                                case 0x02:      //ReadInput
                                    iter = (short)(sendBuf[4 + headlength] * 256 + sendBuf[5 + headlength]);
                                    exlength = (short)(3 + toByte(iter));

                                    break;
                                case 0x03:      //Read Holding Registers
                                case 0x04:      //Read input Registers
                                    iter = (short)(2 * (sendBuf[4 + headlength] * 256 + sendBuf[5 + headlength]));
                                    exlength = (short)(3 + iter);
                                    break;
                                case 0x05:      //Write Single Coil
                                case 0x06:      //Write Single Register
                                case 0x0F:      //Write Coils
                                case 0x10:     //Write Registers
                                    exlength = 6;
                                    break;
                                case 0x46:     //Get Clear
                                    exlength = -1;
                                    break;
                            }

                            recCnt = bytesRead;

                            // Completion is judged on the size of this read alone; otherwise the
                            // loop reads again.
                            if (exlength + headlength == readCount)
                                return 0;  // received all data of response now

                        }// End of if (readCount > 0)

                    }// End of if (io.netstream.CanRead)

                }
                catch (IOException e)
                {
                    // An IOException is reported, and the connection is rebuilt after a 3 s pause.
                    // The call then returns -15 with recCnt 0 and wT left as it was.
                    EventCenter.OnIORase(io, "Exception to TCP data " + e.Message, "Read TCP bytes Error");

                    // reconnect TCP
                    System.Threading.Thread.Sleep(3000);
                    io.CloseTCP();
                    io.OpenTCP();

                    recCnt = 0;

                    return -15;
                }

            } // End of while((wt-bt) <= io.useTimeout) 

            wT = (short)(t.GetTicks() - bt);
            recCnt = bytesRead;

            return err;
        }


        /// <summary>
        /// Collects one Modbus ASCII reply from the serial port. Zero bytes are skipped, the first
        /// byte must be ':' and the frame ends at LF. Returns 0 with recBuf holding the frame
        /// without CR LF, 12 for a frame that does not start with ':' or exceeds 1024 bytes, 15 on
        /// timeout or a closed port, and -1 if the port closes between the byte count and the read.
        /// </summary>
        public static short ReadASCII(ClientInterface client, CIO io, byte[] sendBuf, ref short recCnt, byte[] recBuf, ref short wT)
        {
            HiPerfTimer t = new HiPerfTimer();
            double bt = 0;
            double wt = 0;
            short bytesRead = 0;
            short err = 15;

            bytesRead = 0;
            recBuf[0] = 0;
            bt = t.GetTicks();
            wt = t.GetTicks();

            if (client != null)
            {
                if (io.useInterface == 0)
                {
                    byte[] readBuff = new byte[1024];
                    while ((wt - bt) <= io.useTimeout)  // Timeout wait
                    {
                        int readCount = 0;

                        try
                        {
                            if (client._IOPort.IsOpen)
                            {
                                wt = t.GetTicks();

                                readCount = client._IOPort.BytesToRead;
                                byte[] byt = new byte[readCount];
                                string tt = string.Empty;
                                if (readCount > 0)
                                {
                                    if (client._IOPort.IsOpen)
                                    {
                                        client._IOPort.Read(byt, 0, readCount);
                                    }
                                    else
                                    {
                                        return -1;
                                    }

                                    for (int i = 0; i < byt.Length; i++)
                                    {
                                        if (byt[i] != 0x00)
                                        {
                                            if (bytesRead >= readBuff.Length)
                                            {
                                                readBuff[0] = 0;
                                                bytesRead = 0;
                                                wT = (short)(t.GetTicks() - bt);
                                                return 12;  // cmd format error
                                            }
                                            readBuff[bytesRead] = byt[i];
                                            if (byt[i] == 0x0a)  // '\n'
                                            {
                                                // At LF, bytesRead is the LF's index, so bytesRead -
                                                // 1 leaves out both CR and LF. For example, :0103
                                                // followed by CR LF (7 bytes) gives recCnt 5.
                                                recCnt = (short)(bytesRead - 1);
                                                for (int j = 0; j < recCnt; j++)
                                                    recBuf[j] = readBuff[j];
                                                bytesRead = 0;
                                                wT = (short)(t.GetTicks() - bt);
                                                if (recBuf[0] != 0x3a)
                                                    return 12;  // cmd format error
                                                else
                                                    return 0;   // successfully
                                            }
                                            else if (readBuff[0] != 0x3a)
                                            {
                                                // A stored first byte that is not ':' ends the read
                                                // at once with 12.
                                                readBuff[0] = 0;
                                                bytesRead = 0;
                                                wT = (short)(t.GetTicks() - bt);
                                                return 12;  // cmd format error
                                            }
                                            else
                                            {
                                                bytesRead++;
                                            }
                                        }  // if (byt[i] != 0x00)  
                                    } // for...

                                }
                                else
                                {
                                    wt = t.GetTicks();

                                }
                                wt = t.GetTicks();

                            }
                            else
                            { break; } // port is closed
                        }
                        catch (IOException e)
                        {
                            // An IOException is reported and polling continues until the timeout.
                            EventCenter.OnIORase(io, "Exception to Read Comport data " + e.Message, "Read Comport read bytes Error");
                        }
                    } // End of while(ctime-bt) <= io.useTimeout (Timeout wait )

                    wT = (short)(t.GetTicks() - bt);

                    return err;

                } // End of if (io.useInterface == 0 , COM port )

            } // End of if (client != null)

            return err;
        }

        /// <summary>
        /// Collects one reply from the serial port for DCON (useProtocol 0), Modbus RTU (1) or
        /// Modbus ASCII (3), polling until the protocol's end condition or io.useTimeout. For DCON
        /// and ASCII, recBuf receives the text with its CR turned into a zero terminator and recCnt
        /// its length; for RTU it receives the raw bytes. Returns 0 on success, 4 or 12 for an
        /// invalid or rejected reply, 15 on timeout or a closed port, and -1 if the port closes
        /// between the count and the read.
        /// </summary>
        public static short ReadResp(ClientInterface client, CIO io, ref short recCnt, byte[] recBuf, ref short wT)
        {
            HiPerfTimer t = new HiPerfTimer();
            double bt = 0;
            double wt = 0;
            double ctime = 0;
            short bytesRead = 0;
            short err = 15;
            UInt32 mintime = 0;
            short responseReceived = 0;

            bytesRead = 0;
            recBuf[0] = 0;
            bt = t.GetTicks();
            ctime = t.GetTicks();

            if (client != null)
            {
                if (io.useInterface == 0)
                {


                    while ((ctime - bt) <= io.useTimeout)  // Timeout wait
                    {
                        int readCount = 0;

                        try
                        {
                            if (client._IOPort.IsOpen)
                            {
                                ctime = t.GetTicks();
                                readCount = client._IOPort.BytesToRead;
                                byte[] byt = new byte[readCount];
                                string tt = string.Empty;

                                if (readCount > 0)
                                {
                                    if (client._IOPort.IsOpen)
                                    {
                                        client._IOPort.Read(byt, 0, readCount);
                                    }
                                    else
                                    {
                                        return -1;  // port is disconnnect
                                    }

                                    for (int i = 0; i < byt.Length; i++)
                                    {
                                        //dcon
                                        if (io.useProtocol == 0)
                                        {
                                            // Zero bytes are ignored for DCON and do not count
                                            // toward the length.
                                            if (byt[i] != 0x00)
                                            {
                                                // A reply that fills recBuf without a CR is rejected
                                                // with 4.
                                                if (bytesRead >= recBuf.Length)
                                                {
                                                    recBuf[0] = 0;
                                                    bytesRead = 0;
                                                    wT = (short)(t.GetTicks() - bt);
                                                    return 4; //invalid response
                                                }
                                                recBuf[bytesRead] = byt[i];
                                                // At CR, recCnt is the CR's index, which is the
                                                // length without it. For example, !01 followed by CR
                                                // gives recCnt 3 and recBuf holding !01 and a zero.
                                                if (byt[i] == 0x0D)  //receive EOS = '\r'
                                                {
                                                    recCnt = bytesRead;
                                                    recBuf[bytesRead] = 0x00;
                                                    // Every character before the CR must lie between
                                                    // 0x0D and 0x7E; otherwise the whole reply is
                                                    // rejected with 4.
                                                    for (int j = 0; j < recCnt; j++)
                                                    {
                                                        // identify dcon cmd response which is invalid
                                                        if ((recBuf[j] >= 0x0D) && (recBuf[j] <= 0x7E))//=='\r'..'~'
                                                        {
                                                            //valid response,do not need to read anything
                                                        }
                                                        else
                                                        {
                                                            return 4; //invalid response
                                                        }
                                                    }//for
                                                    bytesRead = 0;
                                                    wT = (short)(t.GetTicks() - bt);
                                                    // A reply starting with ? returns 12, which
                                                    // doDCONCmd and doDCONBinary treat like a timeout
                                                    // and retry.
                                                    if (recBuf[0] == 0x3f)// equal to '?'
                                                        return 12; // command failed
                                                    else
                                                        return 0;
                                                }
                                                else					//read the next bytes
                                                {
                                                    // With io.useTerminal or io.ifDebug set, any first
                                                    // character is accepted. Otherwise it must be !, >
                                                    // or ?, and any other character ends the read with
                                                    // 12 as soon as it is stored.
                                                    if (io.useTerminal || io.ifDebug != 0)
                                                    {
                                                        bytesRead++;
                                                    }
                                                    else
                                                    {
                                                        if (recBuf[0] != 0x21 && recBuf[0] != 0x3E && recBuf[0] != 0x3F)  // first symbol of response must be '!' or '>' or '?'
                                                        {
                                                            recBuf[0] = (byte)0;
                                                            bytesRead = 0;
                                                            wT = (short)(t.GetTicks() - bt);
                                                            return 12;
                                                        }
                                                        else
                                                        {
                                                            bytesRead++;
                                                        }
                                                    }

                                                }
                                            }// end of if (byt[i] != 0x00)
                                        }
                                        //modbus
                                        else if (io.useProtocol == 1)
                                        {
                                            // RTU bytes are stored as they come and wt marks the
                                            // newest one; the end of the frame is decided in the
                                            // no-bytes branch below.
                                            if (bytesRead >= recBuf.Length)
                                                break;
                                            recBuf[bytesRead] = byt[i];
                                            tt += string.Format("{0}:{1:X2}_", bytesRead, byt[i]);
                                            bytesRead++;
                                            wt = t.GetTicks();
                                            responseReceived = 1;
                                        }
                                        else if (io.useProtocol == 3)
                                        {
                                            if (byt[i] != 0x00)
                                            {
                                                if (bytesRead >= recBuf.Length)
                                                {
                                                    recBuf[0] = 0;
                                                    bytesRead = 0;
                                                    wT = (short)(t.GetTicks() - bt);
                                                    return 12;
                                                }
                                                recBuf[bytesRead] = byt[i];
                                                if (byt[i] == 0x0a)  // '\n'
                                                {
                                                    recCnt = (short)(bytesRead - 1);  // modbus ascii returns bytesRead-1, dropping the '\r'
                                                    recBuf[bytesRead - 1] = 0x00;
                                                    bytesRead = 0;
                                                    wT = (short)(t.GetTicks() - bt);
                                                    if (recBuf[0] != 0x3a)
                                                        return 12;
                                                    else
                                                        return 0;
                                                }
                                                else if (recBuf[0] != 0x3a)
                                                {
                                                    // Modbus ASCII frames must start with ':', so any
                                                    // other first byte ends the read with 12.
                                                    recBuf[0] = 0;
                                                    bytesRead = 0;
                                                    wT = (short)(t.GetTicks() - bt);
                                                    return 12;
                                                }
                                                else
                                                {
                                                    bytesRead++;
                                                }
                                            }
                                        }  // end of if modbus

                                    }
                                }
                                else            // bytes to read are zero
                                {
                                    if (io.useProtocol == 1)
                                    {
                                        // The silence test only starts once a byte has arrived;
                                        // before that, the loop waits for the timeout.
                                        if (responseReceived == 1)  // at least first byte of response is received
                                        {
                                            // mintime stays 0 in this method, so any measurable
                                            // pause after the last byte ends the RTU frame with 0.
                                            if ((t.GetTicks() - wt) > mintime)
                                            {
                                                wT = (short)(t.GetTicks() - bt);
                                                recCnt = bytesRead;
                                                bytesRead = 0;
                                                return 0;
                                            }
                                            else
                                            {
                                                ctime = t.GetTicks();
                                            }
                                        }
                                        ctime = t.GetTicks();
                                    }
                                    ctime = t.GetTicks();
                                }

                                ctime = t.GetTicks();
                            }
                            else
                            {
                                break;  // while...
                            }

                        }
                        catch (IOException e)
                        {
                            EventCenter.OnIORase(io, "Exception to Read Comport data " + e.Message, "Read Comport read bytes Error");
                        }

                    } // End of while(ctime-bt) <= io.useTimeout (Timeout wait )

                    wT = (short)(t.GetTicks() - bt);

                    // A timeout, or a port found closed, gives 15.
                    return err;

                } // End of if (io.useInterface == 0 , COM port )

            } // End of if (client != null)

            // A null client or a non-serial interface returns 15 without reading anything.
            return err;
        }

        /// <summary>
        /// Listens on io's serial port and logs the DCON traffic seen on the line: each command,
        /// the reply to it and the time between them. It also logs timeouts when a command gets no
        /// reply or the line stays idle. It runs until the port closes or timeoutLimitCnt idle
        /// timeouts occur in a row, then returns 1.
        /// </summary>
        public static short LogDCONResp(CIO io, int timeout, int timeoutLimitCnt)
        {
            HiPerfTimer t = new HiPerfTimer();
            double bt = 0;
            short elapsed = 0;
            DateTime timeStamp;
            int errorCnt = 0;
            string logStr = string.Empty;
            short bytesRead = 0;
            byte[] byt;
            byte[] reqBuf = new byte[1024];
            // cmdStarted is set by a command's first character and cleared at its CR. pendingCmd
            // is 1 from a command's CR until its reply's CR, which is how an unanswered command is
            // detected.
            bool cmdStarted = false;
            bool recording = false;
            string tempCmd = string.Empty;
            int timeoutCnt = 0;
            string timeInfo = string.Empty;
            int pendingCmd = 0;
			bool repeat = false;

            ClientInterface client = IOAPI.GetClient(io);
            bytesRead = 0;
            reqBuf[0] = 0;
            bt = t.GetTicks();

            if (client != null)
            {
                if (io.useInterface == 0) //COM port
                {
                    // Timeout wait
                    while (client._IOPort.IsOpen)
                    {
                        int readCount = 0;

                        try
                        {
                            readCount = client._IOPort.BytesToRead;
                            byt = new byte[readCount];

                            if (readCount > 0)
                            {
                                client._IOPort.Read(byt, 0, readCount);

                                for (int i = 0; i < readCount; i++)
                                {
                                    if (io.useProtocol == 0)
                                    {
                                        if (byt[i] != 0x00)
                                        {
                                            // If 1023 bytes build up without a CR, the buffer is
                                            // replaced and counting restarts.
                                            if (bytesRead >= reqBuf.Length - 1)
                                            {
                                                reqBuf = new byte[reqBuf.Length];
                                                bytesRead = 0;
                                            }

                                            if ((byt[i] == 0x23 || byt[i] == 0x24 || byt[i] == 0x25 || byt[i] == 0x40) || byt[i] == 0x7e)
                                            {
                                                // a new command arrives while the previous one is still unanswered
                                                if (recording && pendingCmd == 1)
                                                {
                                                    // The earlier command is logged as timed out, with
                                                    // whatever text logStr holds. repeat makes the next
                                                    // OK reply print on a new console line.
                                                    timeStamp = System.DateTime.Now;
                                                    logStr += timeStamp.ToLongTimeString();
                                                    System.Console.WriteLine("Timeout \n");
                                                    Document.TLog("Timeout", logStr);
                                                    bt = t.GetTicks();
                                                    logStr = string.Empty;
                                                    timeInfo = string.Empty;
                                                    pendingCmd = 0;
                                                    repeat = true;
                                                }

                                                pendingCmd = 0;
                                                recording = true;//start to record the runtime of response                                               
                                                bt = t.GetTicks();
                                                reqBuf[bytesRead] = byt[i];
                                                bytesRead++;
                                                cmdStarted = true;//first char of the CMD, include '#' '$' '%' '@' or '~'.
                                            }
                                            else if (byt[i] == 0x3F || byt[i] == 0x21)//== '?' ||'!'
                                            {
                                                reqBuf[bytesRead] = byt[i];
                                                bytesRead++;								
                                            }
                                            else if (byt[i] == 0x0D)  //receive EOS = '\r'
                                            {
                                                reqBuf[bytesRead] = 0x00;
                                                string tb = AscArr2Str(reqBuf);			//ascii -> string
                                                string ts = tb.TrimEnd('\0');
                                                reqBuf = new byte[1024];

                                                if (cmdStarted)  // record DCON cmd
                                                {
                                                    pendingCmd = 1;
                                                    // elapsed here is the time from the command's first
                                                    // character to its CR. bt then restarts, so the
                                                    // reply's elapsed time counts from that CR.
                                                    elapsed = (short)(t.GetTicks() - bt);
                                                    bt = t.GetTicks();
                                                    tempCmd = ts;

                                                    // ~** is logged at once as a host OK command and is
                                                    // not left pending, so no reply is awaited for it.
                                                    if (tempCmd == "~**")//host OK command
                                                    {
                                                        timeStamp = System.DateTime.Now;

                                                        logStr = timeStamp.ToLongTimeString() + "  ==> " + tempCmd + ",HostOK," + elapsed + " ms";
                                                        Document.TLog("OK", logStr);
                                                        System.Console.Write("Send Cmd = " + timeStamp.ToLongTimeString() + "  ==> " + tempCmd + ",HostOK," + elapsed + " ms" + "\r");

                                                        pendingCmd = 0;
                                                        timeInfo = string.Empty;
                                                        logStr = string.Empty;
                                                    }
                                                    else
                                                    {
                                                        // For other commands logStr starts with the command
                                                        // and a comma; the reply text and time are appended
                                                        // when the reply's CR arrives.
                                                        timeStamp = System.DateTime.Now;
                                                        logStr = tempCmd + ",";
                                                        System.Console.Write("Send Cmd = " + timeStamp.ToLongTimeString() + "  ==> " + tempCmd + ",");
                                                        timeInfo = string.Empty;
                                                    }

                                                    cmdStarted = false;
                                                }
                                                else  // record DCON cmd response
                                                {
                                                    // A reply resets the idle timeout count, so the
                                                    // limit counts consecutive idle timeouts only.
                                                    timeoutCnt = 0;
                                                    timeInfo = ts;
                                                    timeStamp = System.DateTime.Now;
                                                    elapsed = (short)(t.GetTicks() - bt);
                                                    logStr = logStr + timeInfo + "," + elapsed + " ms";

                                                    // errorCnt only decides whether the first error line
                                                    // starts with a newline; it resets on the next good
                                                    // reply.
                                                    if (ts.Length > 0 && ts[0] == '?')// equal to '?'
                                                    {
                                                        Document.TLog("Error Response", logStr);
                                                        if (errorCnt == 0)
                                                            System.Console.WriteLine("\nError Response ==> " + tempCmd + "," + timeInfo + "," + elapsed + " ms");
                                                        else
                                                            System.Console.WriteLine("Error Response ==> " + tempCmd + "," + timeInfo + "," + elapsed + " ms");
                                                        errorCnt++;
                                                    }
													else
													{
														errorCnt = 0;
                                                        Document.TLog("OK", logStr);
										            
														// A carriage return keeps successive OK replies on
														// one console line; after a logged command timeout,
														// a newline is used instead.
														if (repeat)
														{	
															System.Console.Write("==>" + timeInfo + "\n");
															repeat = false;
														}
														else
															System.Console.Write("==>" + timeInfo + "\r");
													}

                                                    logStr = string.Empty;
                                                    timeInfo = string.Empty;
                                                    pendingCmd = 0;
                                                }       // end of record echo infomation
                                                bytesRead = 0;
                                            }// end of if receive EOS = '\r'
                                            else
                                            {
                                                // Bytes that are neither start nor end characters
                                                // are kept only after the first command has been
                                                // seen, so a partial frame at startup is discarded.
                                                if (!recording)
                                                {
                                                    bytesRead = 0;
                                                    reqBuf[0] = 0x00;
                                                }
                                                else
                                                {
                                                    reqBuf[bytesRead] = byt[i];
                                                    bytesRead++;
                                                }
                                            }
                                        }  // end of if (byt[i] != 0x00)
                                    }// end of if (io.useProtocol == 0)
                                }// end of for...

                            } // end of if (readCount > 0)
                            else
                            {// com bytes to read are zero

                                // When no bytes have been waiting for longer than timeout since
                                // the last mark in bt, a timeout is logged, bt restarts and the
                                // loop sleeps for 1 s.
                                if (t.GetTicks() - bt > timeout)
                                {
                                    timeStamp = System.DateTime.Now;
                                    
                                    if (timeoutCnt == 0)
                                        System.Console.WriteLine("\nTimeout " + timeStamp.ToLongTimeString() + " ==> " + logStr);
                                   	else
                                   		System.Console.WriteLine("Timeout " + timeStamp.ToLongTimeString() + " ==> " + logStr);
                                    Document.TLog("Timeout", logStr);

                                    bt = t.GetTicks();
                                    
                                    timeoutCnt++;
                                    System.Threading.Thread.Sleep(1000);//wait for 1s, then continue
                                }

                            }// end of com bytes to read are zero

                        }// end of try
                        catch (IOException e)
                        {
                            EventCenter.OnIORase(io, "Exception to Read Comport data " + e.Message, "Read Comport read bytes Error");
                        }

                        // This is checked after every pass, so a timeoutLimitCnt of 0 or less ends
                        // the loop after the first pass.
                        if (timeoutCnt >= timeoutLimitCnt)
                        {
                            break;
                        }
                    } // end of Timeout wait

                }// end of if (io.useInterface == 0) //COM port
            } // end of if (client != null)
            return 1;
        }
        
        /// <summary>
        /// Listens on io's serial port and judges each DCON command cycle when the next command
        /// starts: how long the reply took, how long the whole cycle took, and whether the reply
        /// looked valid. Problem cycles are logged as Cmd Timeout, Timeout Between Cmds or Result
        /// String Error; normal cycles are logged only when logAll is set. The loop runs until the
        /// port closes and then returns 1.
        /// </summary>
        public static short LogDCON(CIO io, int cmdTimeout, int timeoutBetweenCmds, bool logAll)
        {
            HiPerfTimer t = new HiPerfTimer();
            double bt = 0;
            double respTime = 0;
            double respDelay = 0;
            double lastCmdTime = 0;
            short bytesRead = 0;
            byte[] byt;
            byte[] reqBuf = new byte[1024];
            bool cmdPending = false;     // a command was sent and no response has started yet
            bool responding = false;     // a response has started
            bool started = false;        // the first command has been seen
            string calInfo = string.Empty;
            string info = string.Empty;

            ClientInterface client = IOAPI.GetClient(io);
            bytesRead = 0;
            reqBuf[0] = 0;
            bt = t.GetTicks();
            respTime = t.GetTicks();

			if (client != null)
            {
                if (io.useInterface == 0) //COM port
                {
                    while (client._IOPort.IsOpen)
                    {
                        int readCount = 0;

                        try
                        {
                            readCount = client._IOPort.BytesToRead;
                            byt = new byte[readCount];

                            if (readCount > 0)
                            {
                                client._IOPort.Read(byt, 0, readCount);

                                for (int i = 0; i < readCount; i++)
                                {
                                    if (byt[i] != 0x00)
                                    {
                                        if (bytesRead >= reqBuf.Length - 1)
                                        {
                                            reqBuf = new byte[reqBuf.Length];
                                            bytesRead = 0;
                                        }

                                        // A command start character closes the previous cycle.
                                        // respDelay is the time from the previous command's start
                                        // to the CR of its reply, or to now if no reply started.
                                        if ((byt[i] == 0x23 || byt[i] == 0x24 || byt[i] == 0x25 || byt[i] == 0x40) || byt[i] == 0x7e)
                                        {
                                            // a new command starts: evaluate the previous command cycle
                                            if (cmdPending)
                                            {
                                                // No ! or > arrived for the previous command, so its
                                                // response time is taken as now.
                                                respTime = t.GetTicks();
                                            }
                                            // lastCmdTime becomes the previous command's start
                                            // time and bt this command's start time.
                                            lastCmdTime = bt;
                                            bt = t.GetTicks();
                                            respDelay = respTime - lastCmdTime;
                                            bytesRead = 0;
                                            reqBuf[0] = byt[i];
                                            bytesRead++;
                                            responding = false;
                                            cmdPending = true;

                                            // The first command only starts timing; there is no
                                            // earlier cycle to judge.
                                            if (!started)
                                            {
                                                started = true;
                                                bt = t.GetTicks();
                                                lastCmdTime = bt;
                                            }
                                            else
                                            {
                                                // calInfo holds the cycle's CR-terminated pieces,
                                                // each followed by two spaces, for example $01M
                                                // !01ABC. Its first space-separated token is the
                                                // command text.
                                                string[] parts = calInfo.Split(' ');
                                                // dT0 is the response delay, and dT1 is the time
                                                // from the previous command's start to now, the full
                                                // cycle.
                                                info = calInfo + ",dT0[" + respDelay.ToString() + "ms], dT1[" + (t.GetTicks() - lastCmdTime).ToString() + "ms]";

                                                // && binds tighter than ||. A cycle is a command
                                                // timeout when respDelay exceeds cmdTimeout, or when
                                                // its command is not ~** and its text contains
                                                // neither ! nor >.
                                                if (respDelay > cmdTimeout || parts[0] != "~**" && (calInfo.IndexOf("!") < 0 && calInfo.IndexOf(">") < 0))
                                                {
                                                    System.Console.WriteLine("Cmd Timeout " + info);
                                                    Document.TLog("Cmd_Timeout_DCON", info);
                                                }
                                                else if (t.GetTicks() - lastCmdTime > timeoutBetweenCmds)
                                                {
                                                    // Otherwise, a cycle longer than timeoutBetweenCmds
                                                    // is logged as a gap between commands.
                                                    System.Console.WriteLine("Timeout Between Cmds " + info);
                                                    Document.TLog("Timeout_Between_Cmds_DCON", info);
                                                }
                                                else if (info.IndexOf("?") >= 0)
                                                {
                                                    // A ? anywhere in the cycle text marks a result
                                                    // error.
                                                    System.Console.WriteLine("Result String Error Cmds " + info);
                                                    Document.TLog("Result_String_Error_Cmd_DCON", info);
                                                }
                                                else if (logAll)
                                                {
                                                    System.Console.WriteLine(info);
                                                    Document.TLog("DCON", info);
                                                }
                                            }

                                            calInfo = string.Empty;
                                        }
                                        else if (byt[i] == 0x21 || byt[i] == 0x3E)//== '!' ||'>'
                                        {
                                            // ! or > starts a reply and clears cmdPending; the
                                            // reply's CR then sets respTime.
                                            reqBuf[bytesRead] = byt[i];
                                            bytesRead++;
                                            cmdPending = false;
                                            responding = true;
                                        }
                                        else if (byt[i] == 0x0D)  //receive EOS = '\r'
                                        {
                                            reqBuf[bytesRead] = 0x00;
                                            string tb = AscArr2Str(reqBuf);			//ascii -> string
                                            string ts = tb.TrimEnd('\0');
                                            reqBuf = new byte[1024];

                                            // Every CR-terminated piece, command or reply, is
                                            // appended to the cycle text.
                                            calInfo = calInfo + ts + "  ";

                                            bytesRead = 0;
                                            if (responding)
                                            {
                                                respTime = t.GetTicks();
                                                responding = false;
                                            }
                                        }
                                        else
                                        {
                                            // Other characters, including ?, are just stored; only
                                            // ! and > count as the start of a reply.
                                            reqBuf[bytesRead] = byt[i];
                                            bytesRead++;
                                        }

                                    }  // end of if (byt[i] != 0x00)
                                }// end of for...

                            } // end of if (readCount > 0)

                        }// end of try
                        catch (IOException e)
                        {
                            // An IOException is reported and listening continues until the port
                            // closes.
                            EventCenter.OnIORase(io, "Exception to Read Comport data " + e.Message, "Read Comport read bytes Error");
                        }
                    } // end of Timeout wait

                }// end of if (io.useInterface == 0) //COM port
            } // end of if (client != null)
          return 1;
        }
        #endregion

        #region Basic functions

        /// <summary>
        /// Returns UTF-16 little-endian bytes, two per character; Str2AscArr starts from these.
        /// </summary>
        public static byte[] Str2Arr(string s)
        {
            System.Text.Encoding unicode = new System.Text.UnicodeEncoding();
            return unicode.GetBytes(s);
        }


        /// <summary>
        /// The inverse of Str2Arr, decoding the whole buffer as UTF-16 little-endian.
        /// </summary>
        public static string Arr2Str(byte[] buffer)
        {
            System.Text.Encoding unicode = new System.Text.UnicodeEncoding();
            return unicode.GetString(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Produces one byte per character; characters outside ASCII become ?, the encoder's
        /// default replacement.
        /// </summary>
        public static byte[] Str2AscArr(string s)
        {
            return System.Text.Encoding.Convert(new System.Text.UnicodeEncoding(), new System.Text.ASCIIEncoding(), Str2Arr(s));
        }

        /// <summary>
        /// Decodes ASCII bytes to a string, one character per byte. Zero bytes become \0
        /// characters, which callers strip with TrimEnd, and bytes above 0x7F become ?.
        /// </summary>
        public static string AscArr2Str(byte[] b)
        {
            return System.Text.Encoding.Unicode.GetString(System.Text.Encoding.Convert(new System.Text.ASCIIEncoding(), new System.Text.UnicodeEncoding(), b));
        }

        /// <summary>
        /// Returns the number of bytes needed for bitCnt bits, rounded up: 1 to 8 give 1, 10 and 16
        /// give 2, and 0 gives 0. Used for the data length of coil and input reads.
        /// </summary>
        public static short toByte(short bitCnt)
        {
            if (bitCnt < 7 && bitCnt > 0)
                return 1;
            else
            {
                if (bitCnt % 8 != 0)
                {
                    return (short)((bitCnt + 8) / 8);
                }
                else
                {
                    return (short)(bitCnt / 8);
                }
            }
        }

        /// <summary>
        /// Returns the first registered entry whose interfaceType equals io.useInterface and whose
        /// portIndex equals io.usePort, or null. io objects with the same keys share that one
        /// entry.
        /// </summary>
        public static ClientInterface GetClient(CIO io)
        {
            ClientInterface client = null;

            if (InterfaceContainer.Count > 0)
            {
                for (int i = 0; i < InterfaceContainer.Count; i++)
                {
                    client = InterfaceContainer[i];
                    if (client.interfaceType == io.useInterface)
                        if (client.portIndex == io.usePort)
                            return client;
                        else
                            continue;
                }
            }
            return null;
        }
        /// <summary>
        /// The same search with explicit keys; the uart_Change* methods call it with interface type
        /// 0.
        /// </summary>
        public static ClientInterface GetClient(short interfaceType, short portIndex)
        {
            ClientInterface client = null;

            if (InterfaceContainer.Count > 0)
            {
                for (int i = 0; i < InterfaceContainer.Count; i++)
                {
                    client = InterfaceContainer[i];
                    if (client.interfaceType == interfaceType)
                        if (client.portIndex == portIndex)
                            return client;
                        else
                            continue;
                }
            }

            return null;
        }
        #endregion
    }// End of class
}// End of namespace
