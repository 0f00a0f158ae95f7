namespace LANNOTRA
{
    using System;
    using System.IO;
    using Microsoft.Win32;
    using System.Data;
    using System.Globalization;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Reflection;
    using System.Drawing;
    using System.Threading;
    using System.Diagnostics;
    using udpNet;
    /// <summary>
    /// Every member is static, so all callers in the process share one set of search options, one
    /// stop flag, one plugin list and one per-address search trace.
    /// </summary>
    public static class Utility
    {
        /// <summary>
        /// Reads the version of the assembly that contains this code and formats it with
        /// Version.ToString, which gives the dot-separated Major.Minor.Build.Revision form when all
        /// four parts are set.
        /// </summary>
        public static String GetVersion()
        {
            Assembly assem = Assembly.GetExecutingAssembly();
            AssemblyName assemName = assem.GetName();
            return assemName.Version.ToString();
        }
        /// <summary>
        /// Exclusive upper bound for bus addresses in SearchNormal and SearchRU, and the same size
        /// as checkSearch. SearchRU splits it at 128 into a lower half 0..127 and an upper half
        /// 128..255, and uses 255 and 128 as its wrap points.
        /// </summary>
        private const short MAX_MODBUS_ADDRESS = 256;
        /// <summary>
        /// Plugins created by LoadIO. LoadIO keeps them here so it can refuse a second plugin for
        /// the same device settings, and RemovePlugIn drops them. Plugins started by LoadDLL are
        /// never added.
        /// </summary>
        public static List<IPlugin> objList = new List<IPlugin>();
        /// <summary>
        /// Step added to the base address at the end of each address pass. GetIOName sets it to the
        /// slot count of a multi-slot unit it has just registered, so the scan can jump past the
        /// child addresses it registered too. The search loops put it back to 1 once they have
        /// applied it.
        /// </summary>
        private static short addressOffset = 1;
        private static short ruOffset = 4;
        /// <summary>
        /// Used only by SearchRU. True means the next pass probes the upper-half address (base +
        /// 128), and false means it probes the base itself. The value flips after every pass.
        /// </summary>
        private static bool jumper = true;
        /// <summary>
        /// Set to true by SearchRU after each lower-half pass and cleared again on the next
        /// upper-half pass. SearchNormal and SearchRU both reset it at the start.
        /// </summary>
        private static bool oneTurn = false;
        private static CIO searchedIO = new CIO();
        /// <summary>
        /// Its IP property is the local address UDPSearch binds the broadcast socket to, so it must
        /// be set to a usable local address before a UDP search.
        /// </summary>
        public static UDPInterface udpClient = new UDPInterface("", "", "");
        /// <summary>
        /// One entry per bus address 0..255. Each entry records which baud indices, protocols,
        /// checksum modes and framings have already produced a module at that address.
        /// ConfirmSearch fills it, VerifySearch reads it, and ResetSearchTrace empties it at the
        /// start of each search.
        /// </summary>
        private static SearchTrace[] checkSearch = new SearchTrace[256];
        public static string UseLanguage = String.Empty;
        /// <summary>
        /// Init fills this with Platform.HWID only on the four platform IDs it tests. On every
        /// other platform it stays empty.
        /// </summary>
        public static string PacName = String.Empty;
        /// <summary>
        /// Platform ID set by Init. OpenBackPlaneCom, CloseBackPlaneCom and SearchBackPlane use it
        /// to pick the port and slot range. It falls back to 0 when platform detection or port-list
        /// loading throws.
        /// </summary>
        public static short OSPlatform = 0;
        /// <summary>
        /// Settings that every serial search reads: port, address range, selected baud indices,
        /// protocol flags, checksum flags, framing flags and timeout. SearchComport and SearchRU
        /// write a normalised startAddress back into it, so their range fixes persist for later
        /// searches.
        /// </summary>
        public static SearchComportOption sOption = new SearchComportOption();
        /// <summary>
        /// The getter is true only while the backing field is set and Var.quitSearch is clear, so
        /// either path ends a running loop at its next check. The setter writes only the backing
        /// field and never touches Var.quitSearch.
        /// </summary>
        public static bool SearchRun { get { return searchRun && !Var.quitSearch; } set { searchRun = value; } }    // Stop Search sets Var.quitSearch
        static bool searchRun = false;
        /// <summary>
        /// Set by OpenCom. SearchComport, SearchNormal and SearchRU skip scanning entirely when it
        /// is false.
        /// </summary>
        public static bool PortOpen = false;
        /// <summary>
        /// The port most recently passed to OpenCom, and the port CloseCom closes.
        /// </summary>
        public static short ServicePort = 1;
        /// <summary>
        /// Static field initialisers run in text order. assem must stay above assemN, and assemN
        /// above assemName and assemVer, or those initialisers would read null and the type
        /// initialiser would throw.
        /// </summary>
        static private Assembly assem = Assembly.GetExecutingAssembly();
        static private AssemblyName assemN = assem.GetName();
        public static string assemName = assemN.Name;
        public static string assemVer = assemN.Version.ToString();
        //
        public static bool Debug = true;
        public static bool Editor = false;
        public static bool WhatsNew = true;     // config.ini [SYSTEM] whatsnew: show What's New at start
        public static bool USB = false;
        public static bool LogProtocol = false;
        public static bool RTS_TOGGLE = false;
        public static string Language = "English";
        //
        public static uint Ticks()
        {
            // Passes straight through to Platform.Ticks, so callers of Utility have one place to
            // read the tick counter.
            return Platform.Ticks();
        }
        /// <summary>
        /// Must run before the backplane helpers, which depend on OSPlatform. Var.Init runs first.
        /// Platform detection and port-list loading share one try block, so a failure in either
        /// resets OSPlatform to 0. Document.Init has its own try block, so it still runs after a
        /// platform failure.
        /// </summary>
        public static void Init()
        {
            CultureInfo ci = new System.Globalization.CultureInfo("en-US");

            Var.Init();
            try
            {
                // The platform value is cast to short and compared with the Var.Platform members
                // below. Only these four IDs copy a hardware ID into PacName.
                OSPlatform = (short)Platform.GetPlatForm();
                if ((OSPlatform == (short)Var.Platform.INPAC) || (OSPlatform == (short)Var.Platform.DcomCE) || (OSPlatform == (short)Var.Platform.BASE_87Kx) || (OSPlatform == (short)Var.Platform.hinet_8KES))
                {
                    PacName = Platform.HWID;
                }
                // This call sits in the same try block as the platform lookup. If loading the port
                // list throws, OSPlatform is reset to 0 even though detection itself succeeded.
                IOAPI.LoadPacPortList();
            }
            catch (Exception e)
            {
                OSPlatform = 0;
                Console.WriteLine("Exception to get platform ID " + e.Message);
            }
            try
            {
                Document.Init();
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception at Document Init " + e.Message);
            }
        }
        public static bool Is64bit()
        {
            return IntPtr.Size == 4;
        }
        /// <summary>
        /// Writes a per-process DWORD under a browser-emulation key in HKLM and picks the value
        /// from the Windows major and minor version. Windows versions other than the three tested
        /// get no value written. Any exception, including missing rights to write to HKLM, is
        /// caught and does not reach the caller.
        /// </summary>
        public static void IEbrowserFix()
        {
            try
            {
                RegistryKey Regkey = null;

                string subkey = "";
                if (Is64bit())
                {
                    subkey = "SOFTWARE\\Wow6432Node\\Microsoft\\Internet Explorer\\MAIN\\FeatureControl\\FEATURE_BROWSER_EMULATION";

                }
                else
                {
                    subkey = "SOFTWARE\\Microsoft\\Internet Explorer\\MAIN\\FeatureControl\\FEATURE_BROWSER_EMULATION";
                }
                // The key is opened read-only first and created only if it is missing. Creating a
                // key under HKLM needs write access to that hive.
                Regkey = Registry.LocalMachine.OpenSubKey(subkey, false);
                if (Regkey == null)
                {
                    Regkey = Registry.LocalMachine.CreateSubKey(subkey);
                }
                //
                if (Regkey != null)
                {
                    object data;
                    // The value name is a fixed executable file name. Path.GetFileName leaves it
                    // unchanged because it has no directory part.
                    string processName = "DCON_Utility_Pro.exe";
                    processName = Path.GetFileName(processName);
                    data = Regkey.GetValue(processName);
                    // Reopened writable because the first handle was read-only, and SetValue below
                    // needs write access.
                    Regkey = Registry.LocalMachine.OpenSubKey(subkey, true);
                    data = Registry.LocalMachine.CreateSubKey(subkey);
                    // View Version for your windows
                    Version WindowVersion = Environment.OSVersion.Version;
                    // Windows 7
                    if ((WindowVersion.Major == 6) & (WindowVersion.Minor == 1))
                    {
                        Regkey.SetValue(processName, 0x00002328, RegistryValueKind.DWord);
                    }
                    // Windows 8
                    else if ((WindowVersion.Major == 6) & (WindowVersion.Minor == 2))
                    {
                        Regkey.SetValue(processName, 0x00002710, RegistryValueKind.DWord);
                    }
                    // XP
                    else if ((WindowVersion.Major == 5) & (WindowVersion.Minor == 1))
                    {
                        Regkey.SetValue(processName, 0x00001F40, RegistryValueKind.DWord);
                    }
                    Regkey.Close();
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("", "", ex);
            }
        }
        /// <summary>
        /// Loads the assembly at path, creates an instance of dllName.dllClass and runs it once
        /// with no IO and the offline flag false; the instance is not kept. Assembly.CreateInstance
        /// returns null for an unknown type name, so a wrong name ends in a NullReferenceException.
        /// That exception is caught like any load error, reported through EventCenter.Raise, and
        /// the method returns false.
        /// </summary>
        public static bool LoadDLL(string path, string dllName, string dllClass)
        {
            try
            {
                Assembly assem = Assembly.LoadFrom(path);
                IPlugin plugin = (IPlugin)assem.CreateInstance(dllName + "." + dllClass);
                plugin.Execute(null, false);
                return true;
            }
            catch (Exception e)
            {
                EventCenter.Raise(e.Message, "Load DLL " + dllName + " from " + path);
                return false;
            }
        }
        /// <summary>
        /// Creates and starts at most one plugin per device. An existing plugin whose IO matches on
        /// port, baud, module ID, protocol, address, checksum, parity, data bits and stop bits
        /// counts as already loaded, and the method still returns true without loading anything.
        /// The new plugin's type name is module.moduleNameSpace + "." + module.moduleClass, and
        /// ifOffline is passed through to Execute.
        /// </summary>
        public static bool LoadIO(string path, CIO io, bool ifOffline)
        {
            try
            {
                bool ret = false;
                // The Count test only saves an empty foreach. With no plugins, ret stays false and
                // loading goes ahead.
                if (objList.Count > 0)
                {
                    foreach (IPlugin oldp in objList)
                    {
                        CIO io2 = oldp.GetIO();
                        if ((io2.usePort == io.usePort) && (io2.useBaudrate == io.useBaudrate) && (io2.module.ID == io.module.ID) && (io2.useProtocol == io.useProtocol) && (io2.netAddress == io.netAddress) && (io2.useChecksum == io.useChecksum)
                            && (io2.useParity == io.useParity) && (io2.useDataBit == io.useDataBit) && (io2.useStopBit == io.useStopBit))
                        {
                            ret = true;
                            break;
                        }
                    }
                }
                if (!ret)
                {
                    Assembly assem = Assembly.LoadFrom(path);
                    IPlugin plugin = (IPlugin)assem.CreateInstance(io.module.moduleNameSpace + "." + io.module.moduleClass);
                    // Execute runs before the plugin is added, so a plugin whose Execute throws
                    // never enters objList and a later LoadIO for the same IO tries again.
                    plugin.Execute(io, ifOffline);
                    objList.Add(plugin);
                }
                return true;
            }
            catch (Exception e)
            {
                // Runs for any exception, including a failed assembly load or type lookup, so the
                // IO's port is closed whatever step failed.
                IOAPI.uart_Close(io.usePort);
                EventCenter.Raise(path + "\n  " + e.Message, "Load IO " + io.module.ID + " from " + path);
                return false;
            }
        }
        /// <summary>
        /// Removes the first plugin whose IO matches on module ID, protocol, address, checksum,
        /// parity, data bits and stop bits. Unlike LoadIO, it does not compare port or baud rate.
        /// Returns true when a plugin was removed and false when none matched.
        /// </summary>
        public static bool RemovePlugIn(CIO io)
        {
            bool remove = false;
            int indx = 0;
            foreach (IPlugin obj in objList)
            {
                CIO io1 = obj.GetIO();
                if ((io1.module.ID == io.module.ID) && (io1.useProtocol == io.useProtocol) && (io1.netAddress == io.netAddress) && (io1.useChecksum == io.useChecksum)
                    && (io1.useParity == io.useParity) && (io1.useDataBit == io.useDataBit) && (io1.useStopBit == io.useStopBit))
                {
                    remove = true;
                    // The list changes inside the foreach. That works only because break follows
                    // at once; advancing the enumerator after the change would throw
                    // InvalidOperationException.
                    objList.RemoveAt(indx);
                    break;
                }
                indx++;
            }
            return remove;
        }
        /// <summary>
        /// Reinterprets the float's four bytes as a uint, with no numeric conversion, in the
        /// machine's byte order. For example, 1.0f gives 0x3F800000 and -2.0f gives 0xC0000000.
        /// Hex2Float reverses it.
        /// </summary>
        public static uint FloatToHex(float fVal)
        {
            UInt32[] intVal = new UInt32[1];
            float[] fArr = new float[1];
            fArr[0] = fVal;
            // Buffer.BlockCopy copies raw bytes between the two one-element arrays. 4 is the byte
            // size of both one float and one uint.
            Buffer.BlockCopy(fArr, 0, intVal, 0, 4);
            return intVal[0];
        }
        /// <summary>
        /// Picks the backplane port from OSPlatform: 0 for INPAC, and 1 for DcomCE, DcomWin32 and
        /// BASE_87Kx. It writes the choice back through the ref parameter so the caller knows which
        /// port is open; on any other platform the caller's port is used unchanged. Only a zero
        /// return from uart_Open counts as success; any other value raises an error and returns
        /// false.
        /// </summary>
        public static bool OpenBackPlaneCom(ref short port)
        {
            if (OSPlatform == (byte)Var.Platform.INPAC)
                port = 0;
            else if ((OSPlatform == (byte)Var.Platform.DcomCE) || (OSPlatform == (byte)Var.Platform.DcomWin32) || (OSPlatform == (byte)Var.Platform.BASE_87Kx))
                port = 1;
            if (IOAPI.uart_Open(port) == 0)
            {
                return true;
            }
            else
            {
                EventCenter.Raise("Can not open Backplane Comport "+port.ToString(),"Exception at OpenBackPlaneCom");
                return false;
            }
        }
        /// <summary>
        /// Selects one slot and asks its module for a name. It returns io.module.ID when the query
        /// returns 0 and the ID has at least four characters, and an empty string in every other
        /// case. It resets the whole search trace first, which also erases whatever a serial search
        /// had confirmed.
        /// </summary>
        public static string SearchBackPlane(short slot, ref CIO io)
        {
            ResetSearchTrace();
            short ret = 0;
            Platform.ChangeToSlot((byte)slot);
            ret = Protocol.GetModuleName(slot, ref io);
            if (ret == 0)
            {
                string modID = io.module.ID;
                if ((modID != String.Empty) && (modID.Length >= 4))
                {
                    return modID;
                }
                else
                {
                    return String.Empty;
                }
            }
            else
                return String.Empty;
        }
        /// <summary>
        /// Uses the same platform-to-port rule as OpenBackPlaneCom. On any other platform it closes
        /// port 0, whatever port was opened.
        /// </summary>
        public static void CloseBackPlaneCom()
        {
            short port = 0;
            if (OSPlatform == (byte)Var.Platform.INPAC)
                port = 0;
            else if ((OSPlatform == (byte)Var.Platform.DcomCE) || (OSPlatform == (byte)Var.Platform.DcomWin32) || (OSPlatform == (byte)Var.Platform.BASE_87Kx))
                port = 1;
            IOAPI.uart_Close(port);
        }
        /// <summary>
        /// Scans local slots and registers each module it finds through AddIOToSearchPort. INPAC
        /// scans from slot 0 up to the slot count on port 0. DcomCE, DcomWin32 and BASE_87Kx scan
        /// from Var.ASCENDING_RUSLOT_INITIAL_NUMBER up to and including the slot count on the
        /// internal port. Any other platform scans slots 0 to 7 on port 0. The backplane client
        /// list is cleared first, so a rescan replaces the earlier results.
        /// </summary>
        public static void SearchBackPlane()
        {
            short ret = 0;
            byte slotStart = 0;
            short portID = 0;
            byte slotEnd = 8;
            ResetSearchTrace();
            if (OSPlatform == (byte)Var.Platform.INPAC)
            {
                slotStart = 0;
                portID = 0;
                slotEnd = (byte)Platform.GetSlotCount();
            }
            else if ((OSPlatform == (byte)Var.Platform.DcomCE) || (OSPlatform == (byte)Var.Platform.DcomWin32) || (OSPlatform == (byte)Var.Platform.BASE_87Kx))
            {
                portID = (short)Var.Port.INTERNEL_COMPORT;
                slotStart = (byte)Var.ASCENDING_RUSLOT_INITIAL_NUMBER;
                slotEnd = (byte)(Platform.GetSlotCount() + 1);
            }
            // Clears before the loop so modules from an earlier scan of this port do not stay
            // listed next to the new ones.
            ClearIO((short)Var.Interface.LOCAL_BACKPLANE, portID);
            //
            for (byte slot = slotStart; slot < slotEnd; slot++)
            {
                // ChangeToSlot both selects the slot and returns a name. A non-empty name is taken
                // as a slot module without asking the module anything. An empty name falls back to
                // asking the module for its name through the protocol.
                string modName = Platform.ChangeToSlot(slot);
                CIO io = new CIO();
                io.module.ID = "";
                io.usePort = portID;
                io.useTimeout = sOption.useTimeout;
                // Every backplane slot is addressed at 115200 baud, 8 data bits, no parity, 1 stop
                // bit and no checksum, whatever sOption says.
                io.useBaudrate = (short)Var.USE_BAUDRATE_115200;
                io.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                io.useDataBit = 8;
                io.useStopBit = 1;
                io.useParity = 0;
                if (modName != String.Empty)
                {
                    io.module.ID = modName.ToString();
                    // Provisional: AddIOToSearchPort later sets moduleType again from the ID
                    // prefix, and the same applies to the ModuleType.normalIO set below.
                    io.module.moduleType = (short)ModuleType.slotIO;
                    io.slotLocate = slot;
                    // The INI is loaded here by ID and again inside AddIOToSearchPort by alias,
                    // which equals the ID except for the few IDs that method maps.
                    Document.LoadModuleINI(io.module.ID, ref io);
                    AddIOToSearchPort(io);
                }
                else
                {
                    ret = Protocol.GetModuleName(slot, ref io);
                    if (ret == 0)
                    {
                        string modID = io.module.ID;
                        io.module.moduleType = (short)ModuleType.normalIO;
                        // An ID shorter than four characters is treated as no module, and the slot
                        // is skipped.
                        if ((modID != String.Empty) && (modID.Length >= 4))
                        {
                            io.isRemote = false;
                            io.slotLocate = slot;
                            Document.LoadModuleINI(modID, ref io);
                            AddIOToSearchPort(io);
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Makes a single name query at address 1. The port depends on the platform: the internal
        /// port on DcomCE, built-in COM1 on hinet_8KES, and port 0 otherwise. The port format is
        /// set to 8 data bits, no parity and 1 stop bit before the query. Only an ID of at least
        /// four characters gets its INI loaded and is registered through AddIOToSearchPort.
        /// </summary>
        public static void SearchXVBoard()
        {
            short ret = 0;
            byte slotStart = 0;
            short portID = 0;
            byte slotEnd = 1;
            ResetSearchTrace();
            {
                slotStart = (byte)Var.ASCENDING_RUSLOT_INITIAL_NUMBER;
                if (Platform.GetPlatForm() == (int)Var.Platform.DcomCE)
                    portID = (short)Var.Port.INTERNEL_COMPORT;
                else if (Platform.GetPlatForm() == (int)Var.Platform.hinet_8KES)
                    portID = (short)Var.Port.BUILT_IN_COM1;
            }
            ClearIO((short)Var.Interface.LOCAL_BACKPLANE, portID);
            //
            string ID = string.Empty;
            CIO io = new CIO();
            io.module.ID = "";
            // PROTOCOL_SLOT is the same slot value the serial address scans give every probe.
            io.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
            io.usePort = portID;
            io.netAddress = 1;
            io.useTimeout = sOption.useTimeout;
            io.useProtocol = 1;//RTU
            io.useBaudrate = 10;//115200
            io.useDataBit = 8;
            io.useParity = 0;
            io.useStopBit = 1;
            io.useChecksum = 0;
            IOAPI.uart_ChangeFormat(portID, (byte)io.useDataBit, (byte)io.useParity, (byte)io.useStopBit);
            ret = Protocol.GetModuleName(io, ref ID);
            if (ret == 0)
            {
                string modID = io.module.ID;
                io.module.moduleType = (short)ModuleType.normalIO;
                if ((modID != String.Empty) && (modID.Length >= 4))
                {
                    Document.LoadModuleINI(modID, ref io);
                    AddIOToSearchPort(io);
                }
            }
        }

        /// <summary>
        /// Sends one discovery broadcast, then polls up to 100 times for replies and reports
        /// progress 0..99 through EventCenter.UDPSearchProgess on every pass. Each usable reply
        /// becomes a new CIO raised through EventCenter.FindIO; unlike the serial searches, it is
        /// not added to a client list or to the search trace. After StopUDPSearch the remaining
        /// passes still report progress but no longer poll or sleep.
        /// </summary>
        public static void UDPSearch()
        {
            int socket = 0;
            int ret = 0;
            SearchRun = true;
            // Binds to udpClient.IP on local port 54321, and replies are read from this same
            // socket. It is closed after the loop on both the normal path and the send-failure
            // path.
            socket = UdpSearch.CreateUDPSocket(udpClient.IP, 54321);
            string cmd = "LANNOTRA7188E,00\r";
            // The fixed request string goes to port 57188. A return above zero counts as sent;
            // anything else is raised together with the code, and the polling loop is skipped.
            ret = UdpSearch.SendUdpBroadcast(socket, cmd, cmd.Length, 57188);
            if (ret > 0)
            {
                byte[] recvBuf = new byte[1460];
                for (int i = 0; i < 100; i++)
                {
                    EventCenter.UDPSearchProgess(i);
                    if (SearchRun)
                    {

                        // A positive return means a reply is in recvBuf. Otherwise the pass sleeps
                        // 20 ms, so a search with no replies takes at least about 2 seconds (100 ×
                        // 20 ms) plus the time each check takes.
                        ret = UdpSearch.CheckUdpSearchReply(socket, recvBuf);

                        if (ret > 0)
                        {
                            string recvStr = IOAPI.AscArr2Str(recvBuf);
                            CIO searchUDPIO = new CIO();
                            // Each reply gets its own CIO, with the debug flag copied from Debug
                            // in the same way AddIOToSearchPort does for serial finds.
                            if (Debug) searchUDPIO.ifDebug = (short)Var.Enabled.ENABLED; else searchUDPIO.ifDebug = (short)Var.Enabled.DISABLED;
                            searchUDPIO.useInterface = 1;
                            searchUDPIO.slotLocate = -1;
                            // A reply is a list of comma-separated KEY=VALUE fields. With 10
                            // fields or fewer it is ignored.
                            string[] split = recvStr.Split(',');
                            bool gotIt = false;
                            if (split.Length > 10)
                            {
                                for (int j = 0; j < split.Length; j++)
                                {
                                    string[] item = split[j].Split('=');
                                    // A field without exactly one '=' is skipped and does not end
                                    // the scan of the reply.
                                    if (item.Length == 2)
                                    {
                                        switch (item[0])
                                        {
                                            // NAME is the only key that can set gotIt, and only
                                            // when Document.LoadModuleINI recognises the name. It
                                            // also sets ModbusTCP on TCP port 502 at unit address
                                            // 1; later MPORT and MBID fields override those
                                            // values.
                                            case "NAME":
                                                if (Document.LoadModuleINI(item[1], ref searchUDPIO))
                                                {
                                                    searchUDPIO.netAddress = 1;
                                                    searchUDPIO.tcpPort = 502;
                                                    searchUDPIO.useProtocol = Protocol.ModbusTCP;
                                                    searchUDPIO.module.ID = item[1];
                                                    gotIt = true;
                                                }
                                                break;
                                            case "ALIAS":
                                                searchUDPIO.module.Aliases = item[1];
                                                break;
                                            case "DHCP":
                                                break;
                                            case "IP":
                                                searchUDPIO.IP = item[1];
                                                break;
                                            case "MASK":
                                                searchUDPIO.Mask = item[1];
                                                break;
                                            case "GATEWAY":
                                                searchUDPIO.Gateway = item[1];
                                                break;
                                            case "MAC":
                                                searchUDPIO.MAC = item[1];
                                                break;
                                            case "VER":
                                                // Only the text before the first '[' is kept as
                                                // firmware, so 'AB[CD' becomes 'AB'.
                                                string[] firm = item[1].Split('[');
                                                searchUDPIO.module.Firmware = firm[0];
                                                break;
                                            case "MPORT":
                                                // MPORT sets both the TCP port and the ModbusTCP
                                                // protocol. A non-numeric value makes
                                                // Convert.ToInt16 throw FormatException, which
                                                // leaves UDPSearch.
                                                searchUDPIO.tcpPort = Convert.ToInt16(item[1]);
                                                searchUDPIO.useProtocol = Protocol.ModbusTCP;
                                                break;
                                            case "MBID":
                                                // MBID replaces the unit address of 1 that NAME set.
                                                searchUDPIO.netAddress = Convert.ToInt16(item[1]);
                                                break;
                                            default:
                                                break;
                                        }
                                        // Parsing stops at the first KEY=VALUE field unless it was
                                        // an accepted NAME, so NAME must come first. With
                                        // NAME=...,IP=...,MAC=... every field is read. With
                                        // IP=...,NAME=... parsing stops after IP and the reply is
                                        // dropped.
                                        if (!gotIt) break;
                                    }
                                }
                               
                                // Only replies whose name was accepted are announced; the others
                                // are dropped silently.
                                if (gotIt) EventCenter.FindIO(searchUDPIO);
                            }
                        }
                        else
                        {
                            Thread.Sleep(20);
                        }
                    }

                }
            }
            else
            {

                // Reached only when the broadcast send failed. The socket is still closed below.
                EventCenter.Raise("UDP Search ", "Failed error code  " + ret.ToString());
            }
            UdpSearch.CloseUDPSocket(socket);
        }
        /// <summary>
        /// Clears only the backing flag. A running UDPSearch sees it on its next pass.
        /// </summary>
        public static void StopUDPSearch()
        {
            SearchRun = false;
        }
        /// <summary>
        /// Logs SearchRun before and after clearing it, so the trace log shows whether a stop
        /// request reached a running search. The loops test SearchRun between probes, so a probe
        /// already in progress finishes first.
        /// </summary>
        public static void StopSearch()
        {
            Document.TLog("StopSearch", "aaa SearchRun =" + SearchRun.ToString());
            SearchRun = false;
            Document.TLog("StopSearch", "bbb SearchRun =" + SearchRun.ToString());
        }
        /// <summary>
        /// Also stops any running search, then closes ServicePort, the port last given to OpenCom.
        /// An exception is only written to the console.
        /// </summary>
        public static void CloseCom(int port)
        {
            try
            {
                SearchRun = false;
                IOAPI.uart_Close(ServicePort);
            }
            catch (Exception e)
            {
                Console.WriteLine("CloseCom exception " + e.ToString());
            }
        }
        /// <summary>
        /// ServicePort is updated before the open is tried, so it changes even when opening fails.
        /// A zero return sets PortOpen and waits 100 ms before reporting success. A non-zero return
        /// clears PortOpen. An exception raises an error and leaves PortOpen as it was.
        /// </summary>
        public static bool OpenCom(int port)
        {
            ServicePort = (short)port;
            try
            {
                if (IOAPI.uart_Open(ServicePort) == 0)
                {
                    PortOpen = true;
                    Thread.Sleep(100);
                    return true;
                }
                else
                {
                    PortOpen = false;
                    return false;
                }
            }
            catch (Exception e)
            {
                EventCenter.Raise(e.Message, "Can not open Backplane Comport " + port.ToString());
                return false;
            }
        }

        //
        public static bool SearchINITIO(CIO tempIO, ref string resultID, ref int errCode)
        {
            // Probes for a module at address 0 using 9600 or 115200 baud with 8N1 framing. It
            // reads the module's configuration with $002, writes it back once with a different
            // baud code, then writes the original fields again, to test that the module accepts
            // configuration writes. errCode tells the caller which stage failed: PortError,
            // ModuleIdError, ResultStrCheckError or SendCmdError. Every return after the open
            // closes the port, sets isOffline and puts the caller's netAddress back.
            short bkPort = tempIO.usePort;
            short ret = 0;
            errCode = (short)ErrorCode.NoError;
            short address = tempIO.netAddress;
            try
            {
                // Only these two baud codes open the port. For any other useBaudrate the open is
                // skipped and the queries below run on the port as it already is.
                if (tempIO.useBaudrate == (short)Var.Baudrate.BAUDRATE_9600)
                    IOAPI.uart_Open(tempIO.usePort, 9600, (byte)8, (byte)(Var.PARITY_NONE), (byte)Var.STOP_BIT_1);
                else if (tempIO.useBaudrate == (short)Var.Baudrate.BAUDRATE_115200)
                    IOAPI.uart_Open(tempIO.usePort, 115200, (byte)8, (byte)(Var.PARITY_NONE), (byte)Var.STOP_BIT_1);
            }
            catch (Exception e)
            {
                // On an open failure the port is not closed here, because it was never opened.
                errCode = (short)ErrorCode.PortError;
                tempIO.netAddress = address;
                EventCenter.Raise(e.Message, "Open Comport " + tempIO.usePort.ToString() + " failed");
                return false;
            }
            // Every command below goes to address 0, whatever address the caller set. The caller's
            // value, saved in address, is restored before each return.
            tempIO.netAddress = 0;
            tempIO.isOffline = false;
            CmdDebug cmdDebug = new CmdDebug("GetINITPin");
            bool result = false;
            String modName = String.Empty;
            String firmware = String.Empty;
            // A non-zero return means nothing answered at address 0, and the method ends with
            // ModuleIdError.
            ret = Protocol.GetModuleName(tempIO, ref resultID);
            if (ret == 0)
            {
                // Firmware and protocol support are read only after the module has answered its
                // name.
                Protocol.GetFirmware(tempIO, ref firmware);
                tempIO.module.Firmware = firmware;
                //
                byte totalAddrCnt = 0;
                byte usedAddrCnt = 0;
                cmdDebug = new CmdDebug("GetModuleProtocol");
                Protocol.GetModuleProtocol(tempIO, ref cmdDebug, ref usedAddrCnt, ref totalAddrCnt);
                // supportedProtocol receives the total-count output of GetModuleProtocol. The IO
                // is then driven as Protocol.DCON for the configuration commands, whatever
                // protocol it had.
                tempIO.supportedProtocol = totalAddrCnt;
                tempIO.useProtocol = Protocol.DCON;
                //
                Int16 errorCode = 0, len = 0;
                string response = string.Empty;
                cmdDebug = new CmdDebug("GetModuleConfig");
                byte Addr, baudrate, checksum, dataFormat;
                byte setBaudrate;
                Addr = 0; baudrate = 0; checksum = 0; dataFormat = 0;
                setBaudrate = 0;
                // $002 reads the configuration of address 00. The reply must be at least nine
                // characters long: after its first character, four two-digit hex fields are parsed
                // in order into dataFormat, Addr, baudrate and checksum. A shorter reply or
                // non-hex text throws out of this method, because only the port open is inside a
                // try.
                ret = IOAPI.doDCONCmd(tempIO, cmdDebug, ref errorCode, "$002", ref response, ref len);
                if (ret == (short)ErrorCode.NoError)
                {
                    dataFormat = Convert.ToByte(response.Substring(1, 2), 16);
                    Addr = Convert.ToByte(response.Substring(3, 2), 16);
                    baudrate = Convert.ToByte(response.Substring(5, 2), 16);
                    checksum = Convert.ToByte(response.Substring(7, 2), 16);
                    //
                    if ((baudrate & 0x3F) < (byte)Var.Baudrate.BAUDRATE_9600) setBaudrate = (byte)((baudrate & 0xC0) | (byte)Var.Baudrate.BAUDRATE_115200);
                    else setBaudrate = (byte)(baudrate - 1);
                    // setBaudrate, computed just above, keeps the top two bits of the baud field.
                    // When the low six bits are below BAUDRATE_9600 it sets them to
                    // BAUDRATE_115200; otherwise the whole byte is decreased by one. Either way
                    // the value written differs from the value read.
                    cmdDebug = new CmdDebug("SetModuleConfig");
                    // Builds %00 followed by the four fields, each as two uppercase hex digits.
                    // For example, fields 0x40, 0x01, 0x09 and 0x00 give %0040010900.
                    string dcmd = String.Format("%00{0:X2}{1:X2}{2:X2}{3:X2}", dataFormat, Addr, setBaudrate, checksum);
                    ret = IOAPI.doDCONCmd(tempIO, cmdDebug, ref errorCode, dcmd, ref response, ref len);
                    if (ret == (short)ErrorCode.NoError)
                    {
                        // The second write puts back the baud field that was read. Its result is
                        // not checked: result is already true because the first write succeeded.
                        dcmd = String.Format("%00{0:X2}{1:X2}{2:X2}{3:X2}", dataFormat, Addr, baudrate, checksum);
                        IOAPI.doDCONCmd(tempIO, cmdDebug, ref errorCode, dcmd, ref response, ref len);
                        result = true;
                        errCode = (short)ErrorCode.NoError;
                        //
                        tempIO.isOffline = true;
                        IOAPI.uart_Close(tempIO.usePort);
                        tempIO.netAddress = address;
                        return result;
                    }
                    else
                    {
                        result = false;
                        errCode = (short)ErrorCode.SendCmdError;
                        //
                        tempIO.isOffline = true;
                        IOAPI.uart_Close(tempIO.usePort);
                        tempIO.netAddress = address;
                        return result;
                    }
                }
                else
                {
                    
                    // The configuration read failed, so nothing was written to the module.
                    errCode = (short)ErrorCode.ResultStrCheckError;
                    tempIO.netAddress = address;
                    tempIO.isOffline = true;
                    //
                    IOAPI.uart_Close(tempIO.usePort);
                    return false;
                }
            }
            else
            {
                errCode = (short)ErrorCode.ModuleIdError;
                result = false;
                //
                tempIO.netAddress = address;
                tempIO.isOffline = true;
                IOAPI.uart_Close(tempIO.usePort);
                return result;
            }
        }
        /// <summary>
        /// Gives each of the 256 entries fresh zero-filled arrays for 11 baud indices and 4
        /// protocols, and clears every checksum and framing flag. With all those flags false,
        /// VerifySearch returns false for every address until ConfirmSearch records a find there.
        /// The array sizes limit useBaudrate to 0..10 and useProtocol to 0..3 for any IO that
        /// reaches VerifySearch or ConfirmSearch.
        /// </summary>
        private static void ResetSearchTrace()
        {
            for (int i = 0; i < 256; i++)
            {
                checkSearch[i].baud = new short[11];
                checkSearch[i].protocol = new short[4];
                checkSearch[i].n81 = false;
                checkSearch[i].e81 = false;
                checkSearch[i].o81 = false;
                checkSearch[i].n82 = false;
                checkSearch[i].checkEnable = false;
                checkSearch[i].checksmDisable = false;
            }
        }
        /// <summary>
        /// Exhaustive address scan. For each address from startAddress to endAddress and each
        /// selected baud index, it tries DCON without checksum, DCON with checksum, Modbus RTU and
        /// Modbus ASCII, as sOption selects. Within each group only the first framing flag that is
        /// set is tried, in the order N81, N82, even, odd. Requires OpenCom to have set PortOpen.
        /// </summary>
        public static void SearchComport()
        {
            SearchRun = true;
            short port = sOption.portNumber;
            short ret = -1;
            String resultName = string.Empty;
            ResetSearchTrace();
            if (PortOpen)
            {
                ClearIO((short)Var.Interface.COM_INTERFACE, port);
                // An inverted range is not treated as an error. startAddress is reset to 0 in
                // sOption itself, so start 10 with end 5 scans 0..5, and the change persists for
                // later searches.
                if (sOption.startAddress > sOption.endAddress)
                    sOption.startAddress = 0;
                // DCON probes index the 256-entry trace by address through GetIOName, so
                // endAddress must not exceed 255.
                for (short addr = sOption.startAddress; addr <= sOption.endAddress; addr++)
                {
                    if (!SearchRun) break;
                    for (short index = 0; index < sOption.baudrate.Count; index++)
                    {
                        if (!SearchRun) break;
                        // sOption.baudrate holds indices into Var.BaudRateSelection, not rates.
                        // The index is stored in useBaudrate and the looked-up rate is applied to
                        // the port, and the index must be 0..10 to fit the search trace.
                        int baudRateSelIndex = Convert.ToInt32(sOption.baudrate[index]);
                        int baudrateValue = Var.BaudRateSelection[baudRateSelIndex];
                        IOAPI.uart_ChangeBaudrate(port, baudrateValue);

                        // DCON is tried before RTU and ASCII. When their flags are set, all three
                        // groups run for the same address and baud.
                        if (sOption.useDCON)
                        {
                            if (sOption.noChecksum)
                            {
                                if (sOption.useN81)
                                {
                                    // break leaves the baud loop; the address loop then sees
                                    // SearchRun false and leaves too.
                                    if (!SearchRun) break;
                                    CIO tempIO = new CIO();
                                    tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                    tempIO.usePort = port;
                                    tempIO.netAddress = addr;
                                    tempIO.useTimeout = sOption.useTimeout;
                                    tempIO.useProtocol = Protocol.DCON;
                                    tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                    tempIO.useBaudrate = baudRateSelIndex;
                                    tempIO.useDataBit = 8;
                                    tempIO.useParity = (short)Var.PARITY_NONE;
                                    tempIO.useStopBit = 1;
                                    // GetIOName returns false after certain module names and on a
                                    // purge-character timeout. Storing that result in SearchRun
                                    // ends the whole search, not just this address.
                                    SearchRun = GetIOName(tempIO);
                                    if (!SearchRun) return;
                                }
                                else if (sOption.useN82)
                                {
                                    if (!SearchRun) break;
                                    CIO tempIO = new CIO();
                                    tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                    tempIO.usePort = port;
                                    tempIO.netAddress = addr;
                                    tempIO.useTimeout = sOption.useTimeout;
                                    tempIO.useProtocol = Protocol.DCON;
                                    tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                    tempIO.useBaudrate = baudRateSelIndex;
                                    tempIO.useDataBit = 8;
                                    tempIO.useParity = (short)Var.PARITY_NONE;
                                    tempIO.useStopBit = 2;
                                    SearchRun = GetIOName(tempIO);
                                    if (!SearchRun) return;
                                }
                                else if (sOption.useEven)
                                {
                                    if (!SearchRun) break;
                                    CIO tempIO = new CIO();
                                    tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                    tempIO.usePort = port;
                                    tempIO.netAddress = addr;
                                    tempIO.useTimeout = sOption.useTimeout;
                                    tempIO.useProtocol = Protocol.DCON;
                                    tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                    tempIO.useBaudrate = baudRateSelIndex;
                                    tempIO.useDataBit = 8;
                                    tempIO.useParity = (short)Var.PARITY_EVEN;
                                    tempIO.useStopBit = 1;
                                    SearchRun = GetIOName(tempIO);
                                    if (!SearchRun) return;
                                }
                                else if (sOption.useOdd)
                                {
                                    if (!SearchRun) break;
                                    CIO tempIO = new CIO();
                                    tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                    tempIO.usePort = port;
                                    tempIO.netAddress = addr;
                                    tempIO.useTimeout = sOption.useTimeout;
                                    tempIO.useProtocol = Protocol.DCON;
                                    tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                    tempIO.useBaudrate = baudRateSelIndex;
                                    tempIO.useDataBit = 8;
                                    tempIO.useParity = (short)Var.PARITY_ODD;
                                    tempIO.useStopBit = 1;
                                    SearchRun = GetIOName(tempIO);
                                    if (!SearchRun) return;
                                }
                            }
                            // Not an else: with both noChecksum and needChecksum set, each address
                            // and baud gets one DCON probe without checksum and one with it.
                            if (sOption.needChecksum)
                            {
                                if (sOption.useN81)
                                {
                                    if (!SearchRun) break;
                                    CIO tempIO = new CIO();
                                    tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                    tempIO.usePort = port;
                                    tempIO.netAddress = addr;
                                    tempIO.useTimeout = sOption.useTimeout;
                                    tempIO.useProtocol = Protocol.DCON;
                                    tempIO.useBaudrate = baudRateSelIndex;
                                    tempIO.useDataBit = 8;
                                    tempIO.useParity = (short)Var.PARITY_NONE;
                                    tempIO.useStopBit = 1;
                                    tempIO.useChecksum = (short)Var.USE_CHECKSUM_ENABLED;
                                    SearchRun = GetIOName(tempIO);
                                    if (!SearchRun) return;
                                }
                                else if (sOption.useN82)
                                {
                                    if (!SearchRun) break;
                                    CIO tempIO = new CIO();
                                    tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                    tempIO.usePort = port;
                                    tempIO.netAddress = addr;
                                    tempIO.useTimeout = sOption.useTimeout;
                                    tempIO.useProtocol = Protocol.DCON;
                                    tempIO.useBaudrate = baudRateSelIndex;
                                    tempIO.useDataBit = 8;
                                    tempIO.useParity = (short)Var.PARITY_NONE;
                                    tempIO.useStopBit = 2;
                                    tempIO.useChecksum = (short)Var.USE_CHECKSUM_ENABLED;
                                    SearchRun = GetIOName(tempIO);
                                    if (!SearchRun) return;
                                }
                                else if (sOption.useEven)
                                {
                                    if (!SearchRun) break;
                                    CIO tempIO = new CIO();
                                    tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                    tempIO.usePort = port;
                                    tempIO.netAddress = addr;
                                    tempIO.useTimeout = sOption.useTimeout;
                                    tempIO.useProtocol = Protocol.DCON;
                                    tempIO.useBaudrate = baudRateSelIndex;
                                    tempIO.useDataBit = 8;
                                    tempIO.useParity = (short)Var.PARITY_EVEN;
                                    tempIO.useStopBit = 1;
                                    tempIO.useChecksum = (short)Var.USE_CHECKSUM_ENABLED;
                                    SearchRun = GetIOName(tempIO);
                                    if (!SearchRun) return;
                                }
                                else if (sOption.useOdd)
                                {
                                    if (!SearchRun) break;
                                    CIO tempIO = new CIO();
                                    tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                    tempIO.usePort = port;
                                    tempIO.netAddress = addr;
                                    tempIO.useTimeout = sOption.useTimeout;
                                    tempIO.useProtocol = Protocol.DCON;
                                    tempIO.useBaudrate = baudRateSelIndex;
                                    tempIO.useDataBit = 8;
                                    tempIO.useParity = (short)Var.PARITY_ODD;
                                    tempIO.useStopBit = 1;
                                    tempIO.useChecksum = (short)Var.USE_CHECKSUM_ENABLED;
                                    SearchRun = GetIOName(tempIO);
                                    if (!SearchRun) return;
                                }
                            }
                        }
                        // RTU finds go straight to AddIOToSearchPort, without GetIOName. They get
                        // no VerifySearch skip and no multi-slot handling, and finding one never
                        // stops the search.
                        if (sOption.useRTU)
                        {
                            if (sOption.useN81)
                            {
                                if (!SearchRun) break;
                                CIO tempIO = new CIO();
                                tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                tempIO.usePort = port;
                                tempIO.netAddress = addr;
                                tempIO.useTimeout = sOption.useTimeout;
                                tempIO.useProtocol = Protocol.Modbus;
                                tempIO.useBaudrate = baudRateSelIndex;
                                tempIO.useDataBit = 8;
                                tempIO.useParity = (short)Var.PARITY_NONE;
                                tempIO.useStopBit = 1;
                                tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                // The RTU and ASCII paths set the port format themselves because
                                // they call Protocol.GetModuleName directly. The DCON paths leave
                                // this to GetIOName.
                                IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                ret = Protocol.GetModuleName(tempIO, ref resultName);
                                // This N81 branch accepts names of three or more characters. The
                                // other RTU branches and all ASCII branches below require more
                                // than three.
                                if ((ret == (short)ErrorCode.NoError) && (resultName.Length >= 3))
                                {
                                    tempIO.module.ID = resultName;
                                    AddIOToSearchPort(tempIO);
                                }
                            }
                            else if (sOption.useN82)
                            {
                                if (!SearchRun) break;
                                CIO tempIO = new CIO();
                                tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                tempIO.usePort = port;
                                tempIO.netAddress = addr;
                                tempIO.useTimeout = sOption.useTimeout;
                                tempIO.useProtocol = Protocol.Modbus;
                                tempIO.useBaudrate = baudRateSelIndex;
                                tempIO.useDataBit = 8;
                                tempIO.useParity = (short)Var.PARITY_NONE;
                                tempIO.useStopBit = 2;
                                tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                ret = Protocol.GetModuleName(tempIO, ref resultName);
                                if ((ret == (short)ErrorCode.NoError) && (resultName.Length > 3))
                                {
                                    tempIO.module.ID = resultName;
                                    AddIOToSearchPort(tempIO);
                                }

                            }
                            else if (sOption.useEven)
                            {
                                if (!SearchRun) break;
                                CIO tempIO = new CIO();
                                tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                tempIO.usePort = port;
                                tempIO.netAddress = addr;
                                tempIO.useTimeout = sOption.useTimeout;
                                tempIO.useProtocol = Protocol.Modbus;
                                tempIO.useBaudrate = baudRateSelIndex;
                                tempIO.useDataBit = 8;
                                tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                tempIO.useParity = (short)Var.Parity.EVEN_PARITY;
                                tempIO.useStopBit = 1;
                                IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                ret = Protocol.GetModuleName(tempIO, ref resultName);
                                if ((ret == (short)ErrorCode.NoError) && (resultName.Length > 3))
                                {
                                    tempIO.module.ID = resultName;
                                    AddIOToSearchPort(tempIO);
                                }
                            }
                            else if (sOption.useOdd)
                            {
                                if (!SearchRun) break;
                                CIO tempIO = new CIO();
                                tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                tempIO.usePort = port;
                                tempIO.netAddress = addr;
                                tempIO.useTimeout = sOption.useTimeout;
                                tempIO.useProtocol = Protocol.Modbus;
                                tempIO.useBaudrate = baudRateSelIndex;
                                tempIO.useDataBit = 8;
                                tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                tempIO.useParity = (short)Var.Parity.ODD_PARITY;
                                tempIO.useStopBit = 1;
                                IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                ret = Protocol.GetModuleName(tempIO, ref resultName);
                                if ((ret == (short)ErrorCode.NoError) && (resultName.Length > 3))
                                {
                                    tempIO.module.ID = resultName;
                                    AddIOToSearchPort(tempIO);
                                }
                            }
                        }
                        // Same shape as the RTU group, using Protocol.ModbusASCII.
                        if (sOption.useASCII)
                        {
                            if (sOption.useN81)
                            {
                                if (!SearchRun) break;
                                CIO tempIO = new CIO();
                                tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                tempIO.usePort = port;
                                tempIO.netAddress = addr;
                                tempIO.useTimeout = sOption.useTimeout;
                                tempIO.useProtocol = Protocol.ModbusASCII;
                                tempIO.useBaudrate = baudRateSelIndex;
                                tempIO.useDataBit = 8;
                                tempIO.useParity = (short)Var.Parity.NONE_PARITY;
                                tempIO.useStopBit = 1;
                                tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                ret = Protocol.GetModuleName(tempIO, ref resultName);
                                if ((ret == (short)ErrorCode.NoError) && (resultName.Length > 3))
                                {
                                    tempIO.module.ID = resultName;
                                    AddIOToSearchPort(tempIO);
                                }
                            }
                            else if (sOption.useN82)
                            {
                                if (!SearchRun) break;
                                CIO tempIO = new CIO();
                                tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                tempIO.usePort = port;
                                tempIO.netAddress = addr;
                                tempIO.useTimeout = sOption.useTimeout;
                                tempIO.useProtocol = Protocol.ModbusASCII;
                                tempIO.useBaudrate = baudRateSelIndex;
                                tempIO.useDataBit = 8;
                                tempIO.useParity = (short)Var.Parity.NONE_PARITY;
                                tempIO.useStopBit = 2;
                                tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                ret = Protocol.GetModuleName(tempIO, ref resultName);
                                if ((ret == (short)ErrorCode.NoError) && (resultName.Length > 3))
                                {
                                    tempIO.module.ID = resultName;
                                    AddIOToSearchPort(tempIO);
                                }
                            }
                            else if (sOption.useEven)
                            {
                                if (!SearchRun) break;
                                CIO tempIO = new CIO();
                                tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                tempIO.usePort = port;
                                tempIO.netAddress = addr;
                                tempIO.useTimeout = sOption.useTimeout;
                                tempIO.useProtocol = Protocol.ModbusASCII;
                                tempIO.useBaudrate = baudRateSelIndex;
                                tempIO.useDataBit = 8;
                                tempIO.useParity = (short)Var.Parity.EVEN_PARITY;
                                tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                tempIO.useStopBit = 1;
                                IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                ret = Protocol.GetModuleName(tempIO, ref resultName);
                                if ((ret == (short)ErrorCode.NoError) && (resultName.Length > 3))
                                {
                                    tempIO.module.ID = resultName;
                                    AddIOToSearchPort(tempIO);
                                }
                            }
                            else if (sOption.useOdd)
                            {
                                if (!SearchRun) break;
                                CIO tempIO = new CIO();
                                tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                tempIO.usePort = port;
                                tempIO.netAddress = addr;
                                tempIO.useTimeout = sOption.useTimeout;
                                tempIO.useProtocol = Protocol.ModbusASCII;
                                tempIO.useBaudrate = baudRateSelIndex;
                                tempIO.useDataBit = 8;
                                tempIO.useParity = (short)Var.Parity.ODD_PARITY;
                                tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                tempIO.useStopBit = 1;
                                IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                ret = Protocol.GetModuleName(tempIO, ref resultName);
                                if ((ret == (short)ErrorCode.NoError) && (resultName.Length > 3))
                                {
                                    tempIO.module.ID = resultName;
                                    AddIOToSearchPort(tempIO);
                                }

                            }
                        }
                    }
                }
            }
            // Reached when the range is exhausted, when a break leaves the loops, or when PortOpen
            // was false. The early returns inside the loops skip this line, but they only happen
            // when SearchRun is already false.
            SearchRun = false;
        }

        #region Normal Search
        public static void SearchNormal()
        {
            // Unlike SearchRU, this sets the flag itself, so a caller only needs PortOpen.
            SearchRun = true;
            short port = sOption.portNumber;
            short ret = -1;
            short ret2 = -1;
            String resultName = string.Empty;
            String resultName2 = string.Empty;
            // OldMBAddr is the base for the next pass and NewMBAddr the address probed in the
            // current pass. They are equal at the start of every pass.
            short NewMBAddr = sOption.startAddress;
            short OldMBAddr = 0;

            ResetSearchTrace();
            // Resets the shared stepping state so a phase or slot offset left by an earlier
            // SearchRU or multi-slot find cannot leak into this run.
            oneTurn = false;
            jumper = true;
            addressOffset = 1;
            if (PortOpen)
            {
                ClearIO((short)Var.Interface.COM_INTERFACE, port);
                OldMBAddr = sOption.startAddress;
                // Address-driven scan with multi-slot skipping. Unlike SearchComport, it tries
                // every selected framing: N81 and N82 as one probe with N82 preferred, then even,
                // then odd. When GetIOName reports a multi-slot unit through addressOffset, the
                // rest of that address's baud list is skipped and the base jumps by the slot
                // count.
                while (SearchRun)
                {
                    NewMBAddr = OldMBAddr;
                    // Going past endAddress is the normal end of the scan. The flag is cleared
                    // here and the next line leaves the loop.
                    if (NewMBAddr > sOption.endAddress)
                        SearchRun = false;
                    if (!SearchRun) break;
                    {
                        // The whole baud list runs for one address before the address advances, so
                        // one address is tried at every rate before the next.
                        for (short index = 0; index < sOption.baudrate.Count; index++)
                        {
                            if (!SearchRun) break;
                            int baudRateSelIndex = Convert.ToInt32(sOption.baudrate[index]);
                            int baudrateValue = Var.BaudRateSelection[baudRateSelIndex];
                            IOAPI.uart_ChangeBaudrate(port, baudrateValue);

                            if (sOption.useDCON)
                            {
                                if (sOption.noChecksum)
                                {
                                    // N81 and N82 share one probe. N82 is sent when it is
                                    // selected; GetIOName then retries at N81 and keeps N81 if the
                                    // module also answers there.
                                    if (sOption.useN81 || sOption.useN82)
                                    {
                                        if (!SearchRun) break;
                                        CIO tempIO = new CIO();
                                        tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                        tempIO.usePort = port;
                                        // addressOffset is normally 1 here, because every pass
                                        // ends by folding it into OldMBAddr, so the probe goes to
                                        // NewMBAddr itself.
                                        if (addressOffset > 1)
                                            tempIO.netAddress = (short)(NewMBAddr + addressOffset);
                                        else
                                            tempIO.netAddress = NewMBAddr;
                                        tempIO.useTimeout = sOption.useTimeout;
                                        tempIO.useProtocol = Protocol.DCON;
                                        tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                        tempIO.useBaudrate = baudRateSelIndex;
                                        tempIO.useDataBit = 8;
                                        tempIO.useParity = (short)Var.PARITY_NONE;
                                        if (sOption.useN82)
                                        {
                                            tempIO.parityIndex = (short)PairStr.N82Index;
                                            tempIO.useStopBit = 2;
                                        }
                                        else
                                        {
                                            tempIO.useStopBit = 1;
                                            tempIO.parityIndex = (short)PairStr.N81Index;
                                        }
                                        tempIO.isRemote = false;
                                        tempIO.isOffline = false;
                                        SearchRun = GetIOName(tempIO);
                                        // A value above 1 means GetIOName has just registered a
                                        // multi-slot unit and its children. break leaves the baud
                                        // loop, so no other protocol or baud is tried at this
                                        // address. jumper is read only by SearchRU.
                                        if (addressOffset > 1)
                                        {
                                            jumper = false;
                                            break;
                                        }

                                        // SearchRun already holds GetIOName's false result, so
                                        // returning here without the final assignment leaves the
                                        // same state.
                                        if (!SearchRun) return;
                                    }
                                    // Not else-if: with several framing flags set, the address is
                                    // probed in each framing in turn.
                                    if (sOption.useEven)
                                    {
                                        if (!SearchRun) break;
                                        CIO tempIO = new CIO();
                                        tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                        tempIO.usePort = port;
                                        if (addressOffset > 1)
                                            tempIO.netAddress = (short)(NewMBAddr + addressOffset);
                                        else
                                            tempIO.netAddress = NewMBAddr;
                                        tempIO.useTimeout = sOption.useTimeout;
                                        tempIO.useProtocol = Protocol.DCON;
                                        tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                        tempIO.useBaudrate = baudRateSelIndex;
                                        tempIO.useDataBit = 8;
                                        tempIO.useParity = (short)Var.PARITY_EVEN;
                                        tempIO.parityIndex = (short)PairStr.E81Index;
                                        tempIO.useStopBit = 1;
                                        tempIO.isRemote = false;
                                        tempIO.isOffline = false;
                                        SearchRun = GetIOName(tempIO);
                                        if (addressOffset > 1)
                                        {
                                            break;
                                        }
                                        if (!SearchRun) return;
                                    }
                                    if (sOption.useOdd)
                                    {
                                        if (!SearchRun) break;
                                        CIO tempIO = new CIO();
                                        tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                        tempIO.usePort = port;
                                        if (addressOffset > 1)
                                            tempIO.netAddress = (short)(NewMBAddr + addressOffset);
                                        else
                                            tempIO.netAddress = NewMBAddr;
                                        tempIO.useTimeout = sOption.useTimeout;
                                        tempIO.useProtocol = Protocol.DCON;
                                        tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                        tempIO.useBaudrate = baudRateSelIndex;
                                        tempIO.useDataBit = 8;
                                        tempIO.useParity = (short)Var.PARITY_ODD;
                                        tempIO.parityIndex = (short)PairStr.O81Index;
                                        tempIO.useStopBit = 1;
                                        tempIO.isRemote = false;
                                        tempIO.isOffline = false;
                                        SearchRun = GetIOName(tempIO);
                                        if (addressOffset > 1)
                                        {
                                            break;
                                        }
                                        if (!SearchRun) return;
                                    }
                                }
                                // Runs after the no-checksum group when both checksum flags are
                                // set, just as in SearchComport.
                                if (sOption.needChecksum)
                                {
                                    if (sOption.useN81 || sOption.useN82)
                                    {
                                        if (!SearchRun) break;
                                        CIO tempIO = new CIO();
                                        tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                        tempIO.usePort = port;
                                        if (addressOffset > 1)
                                            tempIO.netAddress = (short)(NewMBAddr + addressOffset);
                                        else
                                            tempIO.netAddress = NewMBAddr;
                                        tempIO.useTimeout = sOption.useTimeout;
                                        tempIO.useProtocol = Protocol.DCON;
                                        tempIO.useBaudrate = baudRateSelIndex;
                                        tempIO.useDataBit = 8;
                                        tempIO.useParity = (short)Var.PARITY_NONE;
                                        if (sOption.useN82)
                                        {
                                            tempIO.parityIndex = (short)PairStr.N82Index;
                                            tempIO.useStopBit = 2;
                                        }
                                        else
                                        {
                                            tempIO.parityIndex = (short)PairStr.N81Index;
                                            tempIO.useStopBit = 1;
                                        }
                                        tempIO.useChecksum = (short)Var.USE_CHECKSUM_ENABLED;
                                        tempIO.isRemote = false;
                                        tempIO.isOffline = false;
                                        SearchRun = GetIOName(tempIO);
                                        if (addressOffset > 1)
                                        {
                                            break;
                                        }
                                        if (!SearchRun) return;
                                    }
                                    if (sOption.useEven)
                                    {
                                        if (!SearchRun) break;
                                        CIO tempIO = new CIO();
                                        tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                        tempIO.usePort = port;

                                        if (addressOffset > 1)
                                            tempIO.netAddress = (short)(NewMBAddr + addressOffset);
                                        else
                                            tempIO.netAddress = NewMBAddr;
                                        tempIO.useTimeout = sOption.useTimeout;
                                        tempIO.useProtocol = Protocol.DCON;
                                        tempIO.useBaudrate = baudRateSelIndex;
                                        tempIO.useDataBit = 8;
                                        tempIO.useParity = (short)Var.PARITY_EVEN;
                                        tempIO.parityIndex = (short)PairStr.E81Index;
                                        tempIO.useStopBit = 1;
                                        tempIO.useChecksum = (short)Var.USE_CHECKSUM_ENABLED;
                                        tempIO.isRemote = false;
                                        tempIO.isOffline = false;
                                        SearchRun = GetIOName(tempIO);
                                        if (addressOffset > 1)
                                        {
                                            break;
                                        }
                                        if (!SearchRun) return;
                                    }
                                    if (sOption.useOdd)
                                    {
                                        if (!SearchRun) break;
                                        CIO tempIO = new CIO();
                                        tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                        tempIO.usePort = port;
                                        if (addressOffset > 1)
                                            tempIO.netAddress = (short)(NewMBAddr + addressOffset);
                                        else
                                            tempIO.netAddress = NewMBAddr;
                                        tempIO.useTimeout = sOption.useTimeout;
                                        tempIO.useProtocol = Protocol.DCON;
                                        tempIO.useBaudrate = baudRateSelIndex;
                                        tempIO.useDataBit = 8;
                                        tempIO.useParity = (short)Var.PARITY_ODD;
                                        tempIO.parityIndex = (short)PairStr.O81Index;
                                        tempIO.useStopBit = 1;
                                        tempIO.useChecksum = (short)Var.USE_CHECKSUM_ENABLED;
                                        tempIO.isRemote = false;
                                        tempIO.isOffline = false;
                                        SearchRun = GetIOName(tempIO);
                                        if (addressOffset > 1)
                                        {
                                            break;
                                        }
                                        if (!SearchRun) return;
                                    }
                                }
                            }
                            // RTU finds here never change addressOffset, so they neither skip
                            // addresses nor stop the scan.
                            if (sOption.useRTU)
                            {
                                if (sOption.useN81 || sOption.useN82)
                                {
                                    if (!SearchRun) break;
                                    CIO tempIO = new CIO();
                                    tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                    tempIO.usePort = port;
                                    if (addressOffset > 1)
                                        tempIO.netAddress = (short)(NewMBAddr + addressOffset);
                                    else
                                        tempIO.netAddress = NewMBAddr;
                                    tempIO.useTimeout = sOption.useTimeout;
                                    tempIO.useProtocol = Protocol.Modbus;
                                    tempIO.useBaudrate = baudRateSelIndex;
                                    tempIO.useDataBit = 8;
                                    tempIO.useParity = (short)Var.PARITY_NONE;
                                    if (sOption.useN82)
                                    {
                                        tempIO.parityIndex = (short)PairStr.N82Index;
                                        tempIO.useStopBit = 2;
                                    }
                                    else
                                    {
                                        tempIO.parityIndex = (short)PairStr.N81Index;
                                        tempIO.useStopBit = 1;
                                    }
                                    tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                    tempIO.isRemote = false;
                                    tempIO.isOffline = false;
                                    // The port is switched to the probe's framing before the
                                    // query, because the Modbus paths do not go through GetIOName.
                                    IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                    ret = Protocol.GetModuleName(tempIO, ref resultName);
                                    if ((ret == (short)ErrorCode.NoError) && (resultName.Length >= 3))
                                    {
                                        // An N82 answer is rechecked at N81. If the module also
                                        // answers at N81 it is recorded as N81; otherwise N82 is
                                        // restored and the port is set back to N82 before the
                                        // module is registered. The name from the first query is
                                        // the ID either way.
                                        if ((tempIO.useParity == (short)Var.PARITY_NONE) && (tempIO.useStopBit == 2))
                                        {
                                            if (!SearchRun) break;
                                            tempIO.parityIndex = (short)PairStr.N81Index;
                                            tempIO.useStopBit = 1;
                                            IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                            ret2 = Protocol.GetModuleName(tempIO, ref resultName2);
                                            if ((ret2 == (short)ErrorCode.NoError) && (resultName2.Length >= 3))
                                            {
                                                tempIO.useParity = (short)Var.PARITY_NONE;
                                                tempIO.useStopBit = 1;
                                                tempIO.parityIndex = (short)PairStr.N81Index;
                                            }
                                            else
                                            {
                                                tempIO.useParity = (short)Var.PARITY_NONE;
                                                tempIO.useStopBit = 2;
                                                tempIO.parityIndex = (short)PairStr.N82Index;
                                                IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                            }
                                        }
                                        tempIO.module.ID = resultName;
                                        AddIOToSearchPort(tempIO);
                                    }
                                }
                                if (sOption.useEven)
                                {
                                    if (!SearchRun) break;
                                    CIO tempIO = new CIO();
                                    tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                    tempIO.usePort = port;
                                    if (addressOffset > 1)
                                        tempIO.netAddress = (short)(NewMBAddr + addressOffset);
                                    else
                                        tempIO.netAddress = NewMBAddr;
                                    tempIO.useTimeout = sOption.useTimeout;
                                    tempIO.useProtocol = Protocol.Modbus;
                                    tempIO.useBaudrate = baudRateSelIndex;
                                    tempIO.useDataBit = 8;
                                    tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                    tempIO.useParity = (short)Var.Parity.EVEN_PARITY;
                                    tempIO.parityIndex = (short)PairStr.E81Index;
                                    tempIO.useStopBit = 1;
                                    tempIO.isRemote = false;
                                    tempIO.isOffline = false;
                                    IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                    ret = Protocol.GetModuleName(tempIO, ref resultName);
                                    if ((ret == (short)ErrorCode.NoError) && (resultName.Length >= 3))
                                    {
                                        tempIO.module.ID = resultName;
                                        AddIOToSearchPort(tempIO);
                                    }
                                }
                                if (sOption.useOdd)
                                {
                                    if (!SearchRun) break;
                                    CIO tempIO = new CIO();
                                    tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                    tempIO.usePort = port;
                                    if (addressOffset > 1)
                                        tempIO.netAddress = (short)(NewMBAddr + addressOffset);
                                    else
                                        tempIO.netAddress = NewMBAddr;
                                    tempIO.useTimeout = sOption.useTimeout;
                                    tempIO.useProtocol = Protocol.Modbus;
                                    tempIO.useBaudrate = baudRateSelIndex;
                                    tempIO.useDataBit = 8;
                                    tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                    tempIO.useParity = (short)Var.Parity.ODD_PARITY;
                                    tempIO.parityIndex = (short)PairStr.O81Index;
                                    tempIO.useStopBit = 1;
                                    tempIO.isRemote = false;
                                    tempIO.isOffline = false;
                                    IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                    ret = Protocol.GetModuleName(tempIO, ref resultName);
                                    if ((ret == (short)ErrorCode.NoError) && (resultName.Length >= 3))
                                    {
                                        tempIO.module.ID = resultName;
                                        AddIOToSearchPort(tempIO);
                                    }
                                }
                            }
                            // ASCII probes follow the same framing order and N82 recheck as the
                            // RTU group, with Protocol.ModbusASCII.
                            if (sOption.useASCII)
                            {
                                if (sOption.useN81 || sOption.useN82)
                                {
                                    if (!SearchRun) break;
                                    CIO tempIO = new CIO();
                                    tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                    tempIO.usePort = port;
                                    if (addressOffset > 1)
                                        tempIO.netAddress = (short)(NewMBAddr + addressOffset);
                                    else
                                        tempIO.netAddress = NewMBAddr;
                                    tempIO.useTimeout = sOption.useTimeout;
                                    tempIO.useProtocol = Protocol.ModbusASCII;
                                    tempIO.useBaudrate = baudRateSelIndex;
                                    tempIO.useDataBit = 8;
                                    tempIO.useParity = (short)Var.Parity.NONE_PARITY;
                                    if (sOption.useN82)
                                    {
                                        tempIO.useStopBit = 2;
                                        tempIO.parityIndex = (short)PairStr.N82Index;
                                    }
                                    else
                                    {
                                        tempIO.parityIndex = (short)PairStr.N81Index;
                                        tempIO.useStopBit = 1;
                                    }
                                    tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                    tempIO.isRemote = false;
                                    tempIO.isOffline = false;
                                    IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                    ret = Protocol.GetModuleName(tempIO, ref resultName);
                                    if ((ret == (short)ErrorCode.NoError) && (resultName.Length >= 3))
                                    {
                                        if ((tempIO.useParity == (short)Var.PARITY_NONE) && (tempIO.useStopBit == 2))
                                        {
                                            if (!SearchRun) break;
                                            tempIO.useStopBit = 1;
                                            tempIO.parityIndex = (short)PairStr.N81Index;
                                            IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                            ret2 = Protocol.GetModuleName(tempIO, ref resultName2);
                                            if ((ret2 == (short)ErrorCode.NoError) && (resultName2.Length >= 3))
                                            {
                                                tempIO.useParity = (short)Var.PARITY_NONE;
                                                tempIO.useStopBit = 1;
                                                tempIO.parityIndex = (short)PairStr.N81Index;
                                            }
                                            else
                                            {
                                                tempIO.useParity = (short)Var.PARITY_NONE;
                                                tempIO.useStopBit = 2;
                                                tempIO.parityIndex = (short)PairStr.N82Index;
                                                IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                            }
                                        }
                                        tempIO.module.ID = resultName;
                                        AddIOToSearchPort(tempIO);
                                    }
                                }
                                if (sOption.useEven)
                                {
                                    if (!SearchRun) break;
                                    CIO tempIO = new CIO();
                                    tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                    tempIO.usePort = port;
                                    if (addressOffset > 1)
                                        tempIO.netAddress = (short)(NewMBAddr + addressOffset);
                                    else
                                        tempIO.netAddress = NewMBAddr;
                                    tempIO.useTimeout = sOption.useTimeout;
                                    tempIO.useProtocol = Protocol.ModbusASCII;
                                    tempIO.useBaudrate = baudRateSelIndex;
                                    tempIO.useDataBit = 8;
                                    tempIO.useParity = (short)Var.Parity.EVEN_PARITY;
                                    tempIO.parityIndex = (short)PairStr.E81Index;
                                    tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                    tempIO.useStopBit = 1;
                                    tempIO.isRemote = false;
                                    tempIO.isOffline = false;
                                    IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                    ret = Protocol.GetModuleName(tempIO, ref resultName);
                                    if ((ret == (short)ErrorCode.NoError) && (resultName.Length >= 3))
                                    {
                                        tempIO.module.ID = resultName;
                                        AddIOToSearchPort(tempIO);
                                    }
                                }
                                if (sOption.useOdd)
                                {
                                    if (!SearchRun) break;
                                    CIO tempIO = new CIO();
                                    tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                    tempIO.usePort = port;
                                    if (addressOffset > 1)
                                        tempIO.netAddress = (short)(NewMBAddr + addressOffset);
                                    else
                                        tempIO.netAddress = NewMBAddr;
                                    tempIO.useTimeout = sOption.useTimeout;
                                    tempIO.useProtocol = Protocol.ModbusASCII;
                                    tempIO.useBaudrate = baudRateSelIndex;
                                    tempIO.useDataBit = 8;
                                    tempIO.useParity = (short)Var.Parity.ODD_PARITY;
                                    tempIO.parityIndex = (short)PairStr.O81Index;
                                    tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                    tempIO.useStopBit = 1;
                                    tempIO.isRemote = false;
                                    tempIO.isOffline = false;
                                    IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                    ret = Protocol.GetModuleName(tempIO, ref resultName);
                                    if ((ret == (short)ErrorCode.NoError) && (resultName.Length >= 3))
                                    {
                                        tempIO.module.ID = resultName;
                                        AddIOToSearchPort(tempIO);
                                    }

                                }
                            }
                        }
                    }
                    // Folds any multi-slot skip into the base. With base 1 and a 4-slot unit found
                    // there (children at 2..5), the next pass starts at 5 and addressOffset is
                    // back to 1. Without such a find, the base advances by 1. Both branches add
                    // addressOffset, and only the first resets it.
                    if (addressOffset > 1)
                    {
                        OldMBAddr = (short)(OldMBAddr + addressOffset);
                        addressOffset = 1;
                    }
                    else
                    {
                        OldMBAddr = (short)(OldMBAddr + addressOffset);
                    }

                    if (!SearchRun) break;
               
                    // After a pass whose address was 256 or more, the scan ends whatever
                    // endAddress says.
                    if (!(NewMBAddr < MAX_MODBUS_ADDRESS))
                    {
                        SearchRun = false;
                        break;
                    }
                }
            }
            SearchRun = false;
        }
        #endregion
        #region searchRU
        /* 
      * 
      oldAddr 0~127			newAddr 0x80~0xff
      */
        public static void SearchRU()
        {
            // Interleaved scan of the two address halves. Each base b is probed first as b + 128
            // and then as b itself, so from base 0 the order is 128, 0, 129, 1, 130, 2. Unlike the
            // other serial searches it never sets SearchRun to true, so the caller must set it or
            // the loop never runs; it also needs PortOpen. Most stop paths write a distinct code
            // through Document.TLog.
            short port = sOption.portNumber;
            short ret = -1;
            short ret2 = -1;
            String resultName = string.Empty;
            String resultName2 = string.Empty;
            bool scanNext = false;
            short NewMBAddr = (short)(MAX_MODBUS_ADDRESS / 2);
            short OldMBAddr = 0;
            // offset is 128, half of MAX_MODBUS_ADDRESS, and is the distance between a lower-half
            // base and its upper-half partner. NewMBAddr is recomputed before the first probe.
            short offset = (short)(MAX_MODBUS_ADDRESS / 2);

            ResetSearchTrace();
            oneTurn = false;
            jumper = true;
            addressOffset = 1;
            if (PortOpen)
            {
                ClearIO((short)Var.Interface.COM_INTERFACE, port);
                // A start address above 128 is mapped to its lower-half base, so 130 becomes 2,
                // because every base b also covers b + 128. An inverted range then resets the
                // start to 0. Both changes are written into sOption.
                if (sOption.startAddress > offset)
                    sOption.startAddress -= offset;
                if (sOption.startAddress > sOption.endAddress)
                    sOption.startAddress = 0;
                OldMBAddr = sOption.startAddress;
                while (SearchRun)
                {
                    // Upper-half pass: the probe is base + 128. When that is 256 or more, or past
                    // endAddress + 128, both addresses snap to 128. The end-of-pass rule for
                    // NewMBAddr == 128 then sets the base to 0, so scanning starts again from the
                    // bottom. Example: endAddress 2 and base 3 give 131 > 130, which snaps.
                    if (jumper)
                    {
                        NewMBAddr = (short)(OldMBAddr + offset);
                        if ((NewMBAddr >= MAX_MODBUS_ADDRESS) || (NewMBAddr > (sOption.endAddress + offset)))
                        {
                            NewMBAddr = OldMBAddr = (short)offset;
                        }
                        if (oneTurn)
                            oneTurn = false;
                        if (!SearchRun)
                        {
                            Document.TLog("StopSearch", "00033");
                            return;
                        }
                    }
                    else
                    {
                        // Lower-half pass: the probe is the base itself. A base that has climbed
                        // to 128 or more resets the next base to 0, and a probe address past
                        // endAddress ends the search.
                        NewMBAddr = OldMBAddr;
                        if (NewMBAddr >= offset)
                            OldMBAddr = 0;
                        if (NewMBAddr > sOption.endAddress)
                            SearchRun = false;
                        if (!SearchRun)
                        {
                            Document.TLog("StopSearch", "00032");
                            return;
                        }
                    }
                    if (!SearchRun)
                    {
                        Document.TLog("StopSearch", "00031");
                        return;
                    }

                    // Each pass tries every selected baud index at one address, logging the
                    // address and the position in the list before applying the rate.
                    for (short index = 0; index < sOption.baudrate.Count; index++)
                    {
                        if (!SearchRun)
                        {
                            Document.TLog("StopSearch", "00030");
                            return;
                        }
                        string msg = string.Format("SearchRun {0}, aa {1}, cc{2}", SearchRun, NewMBAddr, index);
                        Document.TLog("StopSearch", msg);
                        int baudRateSelIndex = Convert.ToInt32(sOption.baudrate[index]);
                        int baudrateValue = Var.BaudRateSelection[baudRateSelIndex];
                        IOAPI.uart_ChangeBaudrate(port, baudrateValue);
                        if (sOption.useDCON)
                        {
                            if (sOption.noChecksum)
                            {
                                if (sOption.useN81 || sOption.useN82)
                                {
                                    if (!SearchRun)
                                    {
                                        Document.TLog("StopSearch", "00029");
                                        return;
                                    }
                                    CIO tempIO = new CIO();
                                    tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                    tempIO.usePort = port;
                                    // addressOffset is above 1 here only on a lower-half pass that
                                    // follows an upper-half multi-slot find which left jumper set.
                                    // That pass then probes base + slot count instead of the base.
                                    if (addressOffset > 1)
                                        tempIO.netAddress = (short)(NewMBAddr + addressOffset);
                                    else
                                        tempIO.netAddress = NewMBAddr;
                                    tempIO.useTimeout = sOption.useTimeout;
                                    tempIO.useProtocol = Protocol.DCON;
                                    tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                    tempIO.useBaudrate = baudRateSelIndex;
                                    tempIO.useDataBit = 8;
                                    tempIO.useParity = (short)Var.PARITY_NONE;
                                    if (sOption.useN82)
                                    {
                                        tempIO.parityIndex = (short)PairStr.N82Index;
                                        tempIO.useStopBit = 2;
                                    }
                                    else
                                    {
                                        tempIO.useStopBit = 1;
                                        tempIO.parityIndex = (short)PairStr.N81Index;
                                    }
                                    tempIO.isRemote = false;
                                    tempIO.isOffline = false;
                                    // GetIOName's result goes into scanNext rather than SearchRun.
                                    // A false value returns from SearchRU at once, without
                                    // clearing SearchRun and without logging.
                                    scanNext = GetIOName(tempIO);
                                    // Only this block clears jumper on a multi-slot find. After
                                    // the break, the end-of-pass code sees jumper false and
                                    // advances the base by the slot count, and the flip makes the
                                    // next pass an upper-half one, so the paired lower probe is
                                    // skipped. Example: base 2 with a 4-slot unit answering at 130
                                    // gives a next probe at 134.
                                    if (addressOffset > 1)
                                    {
                                        jumper = false;
                                        break;
                                    }
                                    if (!SearchRun)
                                    {
                                        Document.TLog("StopSearch", "00028");
                                        return;
                                    }
                                    if (!scanNext) return;
                                }
                                if (sOption.useEven)
                                {
                                    if (!SearchRun)
                                    {
                                        Document.TLog("StopSearch", "00027");
                                        return;
                                    }
                                    CIO tempIO = new CIO();
                                    tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                    tempIO.usePort = port;
                                    if (addressOffset > 1)
                                        tempIO.netAddress = (short)(NewMBAddr + addressOffset);
                                    else
                                        tempIO.netAddress = NewMBAddr;
                                    tempIO.useTimeout = sOption.useTimeout;
                                    tempIO.useProtocol = Protocol.DCON;
                                    tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                    tempIO.useBaudrate = baudRateSelIndex;
                                    tempIO.useDataBit = 8;
                                    tempIO.useParity = (short)Var.PARITY_EVEN;
                                    tempIO.parityIndex = (short)PairStr.E81Index;
                                    tempIO.useStopBit = 1;
                                    tempIO.isRemote = false;
                                    tempIO.isOffline = false;
                                    scanNext = GetIOName(tempIO);
                                    // jumper is left unchanged here. After an upper-half find, the
                                    // following lower-half pass still runs, probing base + slot
                                    // count, and its end-of-pass step advances the base by the
                                    // slot count.
                                    if (addressOffset > 1)
                                    {
                                        break;
                                    }
                                    if (!SearchRun)
                                    {
                                        Document.TLog("StopSearch", "00026");
                                        return;
                                    }
                                    if (!scanNext) return;
                                }
                                if (sOption.useOdd)
                                {
                                    if (!SearchRun)
                                    {
                                        Document.TLog("StopSearch", "00025");
                                        return;
                                    }
                                    CIO tempIO = new CIO();
                                    tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                    tempIO.usePort = port;
                                    if (addressOffset > 1)
                                        tempIO.netAddress = (short)(NewMBAddr + addressOffset);
                                    else
                                        tempIO.netAddress = NewMBAddr;
                                    tempIO.useTimeout = sOption.useTimeout;
                                    tempIO.useProtocol = Protocol.DCON;
                                    tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                    tempIO.useBaudrate = baudRateSelIndex;
                                    tempIO.useDataBit = 8;
                                    tempIO.useParity = (short)Var.PARITY_ODD;
                                    tempIO.parityIndex = (short)PairStr.O81Index;
                                    tempIO.useStopBit = 1;
                                    tempIO.isRemote = false;
                                    tempIO.isOffline = false;
                                    scanNext = GetIOName(tempIO);
                                    if (addressOffset > 1)
                                    {
                                        break;
                                    }
                                    if (!SearchRun)
                                    {
                                        Document.TLog("StopSearch", "00024");
                                        return;
                                    }
                                    if (!scanNext) return;
                                }
                            }
                            // Runs after the no-checksum group when both checksum flags are set.
                            // Its blocks stop the pass on a multi-slot find in the same way.
                            if (sOption.needChecksum)
                            {
                                if (sOption.useN81 || sOption.useN82)
                                {
                                    if (!SearchRun)
                                    {
                                        Document.TLog("StopSearch", "00023");
                                        return;
                                    }
                                    CIO tempIO = new CIO();
                                    tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                    tempIO.usePort = port;
                                    if (addressOffset > 1)
                                        tempIO.netAddress = (short)(NewMBAddr + addressOffset);
                                    else
                                        tempIO.netAddress = NewMBAddr;
                                    tempIO.useTimeout = sOption.useTimeout;
                                    tempIO.useProtocol = Protocol.DCON;
                                    tempIO.useBaudrate = baudRateSelIndex;
                                    tempIO.useDataBit = 8;
                                    tempIO.useParity = (short)Var.PARITY_NONE;
                                    if (sOption.useN82)
                                    {
                                        tempIO.parityIndex = (short)PairStr.N82Index;
                                        tempIO.useStopBit = 2;
                                    }
                                    else
                                    {
                                        tempIO.parityIndex = (short)PairStr.N81Index;
                                        tempIO.useStopBit = 1;
                                    }
                                    tempIO.useChecksum = (short)Var.USE_CHECKSUM_ENABLED;
                                    tempIO.isRemote = false;
                                    tempIO.isOffline = false;
                                    scanNext = GetIOName(tempIO);
                                    if (addressOffset > 1)
                                    {
                                        break;
                                    }
                                    if (!SearchRun)
                                    {
                                        Document.TLog("StopSearch", "00022");
                                        return;
                                    }
                                    if (!scanNext) return;
                                }
                                if (sOption.useEven)
                                {
                                    if (!SearchRun)
                                    {
                                        Document.TLog("StopSearch", "00021");
                                        return;
                                    }
                                    CIO tempIO = new CIO();
                                    tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                    tempIO.usePort = port;

                                    if (addressOffset > 1)
                                        tempIO.netAddress = (short)(NewMBAddr + addressOffset);
                                    else
                                        tempIO.netAddress = NewMBAddr;
                                    tempIO.useTimeout = sOption.useTimeout;
                                    tempIO.useProtocol = Protocol.DCON;
                                    tempIO.useBaudrate = baudRateSelIndex;
                                    tempIO.useDataBit = 8;
                                    tempIO.useParity = (short)Var.PARITY_EVEN;
                                    tempIO.parityIndex = (short)PairStr.E81Index;
                                    tempIO.useStopBit = 1;
                                    tempIO.useChecksum = (short)Var.USE_CHECKSUM_ENABLED;
                                    tempIO.isRemote = false;
                                    tempIO.isOffline = false;
                                    scanNext = GetIOName(tempIO);
                                    if (addressOffset > 1)
                                    {
                                        break;
                                    }
                                    if (!SearchRun)
                                    {
                                        Document.TLog("StopSearch", "00020");
                                        return;
                                    }
                                    if (!scanNext) return;
                                }
                                if (sOption.useOdd)
                                {
                                    if (!SearchRun)
                                    {
                                        Document.TLog("StopSearch", "00019");
                                        return;
                                    }
                                    CIO tempIO = new CIO();
                                    tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                    tempIO.usePort = port;
                                    if (addressOffset > 1)
                                        tempIO.netAddress = (short)(NewMBAddr + addressOffset);
                                    else
                                        tempIO.netAddress = NewMBAddr;
                                    tempIO.useTimeout = sOption.useTimeout;
                                    tempIO.useProtocol = Protocol.DCON;
                                    tempIO.useBaudrate = baudRateSelIndex;
                                    tempIO.useDataBit = 8;
                                    tempIO.useParity = (short)Var.PARITY_ODD;
                                    tempIO.parityIndex = (short)PairStr.O81Index;
                                    tempIO.useStopBit = 1;
                                    tempIO.useChecksum = (short)Var.USE_CHECKSUM_ENABLED;
                                    tempIO.isRemote = false;
                                    tempIO.isOffline = false;
                                    scanNext = GetIOName(tempIO);
                                    if (addressOffset > 1)
                                    {
                                        break;
                                    }
                                    if (!SearchRun)
                                    {
                                        Document.TLog("StopSearch", "00018");
                                        return;
                                    }
                                    if (!scanNext) return;
                                }
                            }
                        }
                        // RTU probes bypass GetIOName, so they use neither the trace skip nor
                        // addressOffset, and a find only registers the module.
                        if (sOption.useRTU)
                        {
                            if (sOption.useN81 || sOption.useN82)
                            {
                                if (!SearchRun)
                                {
                                    Document.TLog("StopSearch", "00017");
                                    return;
                                }
                                CIO tempIO = new CIO();
                                tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                tempIO.usePort = port;
                                if (addressOffset > 1)
                                    tempIO.netAddress = (short)(NewMBAddr + addressOffset);
                                else
                                    tempIO.netAddress = NewMBAddr;
                                tempIO.useTimeout = sOption.useTimeout;
                                tempIO.useProtocol = Protocol.Modbus;
                                tempIO.useBaudrate = baudRateSelIndex;
                                tempIO.useDataBit = 8;
                                tempIO.useParity = (short)Var.PARITY_NONE;
                                if (sOption.useN82)
                                {
                                    tempIO.parityIndex = (short)PairStr.N82Index;
                                    tempIO.useStopBit = 2;
                                }
                                else
                                {
                                    tempIO.parityIndex = (short)PairStr.N81Index;
                                    tempIO.useStopBit = 1;
                                }
                                tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                tempIO.isRemote = false;
                                tempIO.isOffline = false;
                                IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                ret = Protocol.GetModuleName(tempIO, ref resultName);
                                if ((ret == (short)ErrorCode.NoError) && (resultName.Length >= 3))
                                {
                                    // Same N82-then-N81 recheck as in SearchNormal: a module
                                    // answering both framings is recorded as N81.
                                    if ((tempIO.useParity == (short)Var.PARITY_NONE) && (tempIO.useStopBit == 2))
                                    {
                                        if (!SearchRun)
                                        {
                                            Document.TLog("StopSearch", "00016");
                                            return;
                                        }
                                        tempIO.parityIndex = (short)PairStr.N81Index;
                                        tempIO.useStopBit = 1;
                                        IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                        ret2 = Protocol.GetModuleName(tempIO, ref resultName2);
                                        if ((ret2 == (short)ErrorCode.NoError) && (resultName2.Length >= 3))
                                        {
                                            tempIO.useParity = (short)Var.PARITY_NONE;
                                            tempIO.useStopBit = 1;
                                            tempIO.parityIndex = (short)PairStr.N81Index;
                                        }
                                        else
                                        {
                                            tempIO.useParity = (short)Var.PARITY_NONE;
                                            tempIO.useStopBit = 2;
                                            tempIO.parityIndex = (short)PairStr.N82Index;
                                            IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                        }
                                    }
                                    tempIO.module.ID = resultName;
                                    AddIOToSearchPort(tempIO);
                                    // SearchRun is checked again after every registration, so a
                                    // stop requested in the meantime ends the search before the
                                    // next probe.
                                    if (!SearchRun)
                                    {
                                        Document.TLog("StopSearch", "00015");
                                        return;
                                    }
                                }
                            }
                            if (sOption.useEven)
                            {
                                if (!SearchRun)
                                {
                                    Document.TLog("StopSearch", "00014");
                                    return;
                                }
                                CIO tempIO = new CIO();
                                tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                tempIO.usePort = port;
                                if (addressOffset > 1)
                                    tempIO.netAddress = (short)(NewMBAddr + addressOffset);
                                else
                                    tempIO.netAddress = NewMBAddr;
                                tempIO.useTimeout = sOption.useTimeout;
                                tempIO.useProtocol = Protocol.Modbus;
                                tempIO.useBaudrate = baudRateSelIndex;
                                tempIO.useDataBit = 8;
                                tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                tempIO.useParity = (short)Var.Parity.EVEN_PARITY;
                                tempIO.parityIndex = (short)PairStr.E81Index;
                                tempIO.useStopBit = 1;
                                tempIO.isRemote = false;
                                tempIO.isOffline = false;
                                IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                ret = Protocol.GetModuleName(tempIO, ref resultName);
                                if ((ret == (short)ErrorCode.NoError) && (resultName.Length >= 3))
                                {
                                    tempIO.module.ID = resultName;
                                    AddIOToSearchPort(tempIO);
                                    if (!SearchRun)
                                    {
                                        Document.TLog("StopSearch", "00013");
                                        return;
                                    }
                                }
                            }
                            if (sOption.useOdd)
                            {
                                if (!SearchRun)
                                {
                                    Document.TLog("StopSearch", "00012");
                                    return;
                                }
                                CIO tempIO = new CIO();
                                tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                tempIO.usePort = port;
                                if (addressOffset > 1)
                                    tempIO.netAddress = (short)(NewMBAddr + addressOffset);
                                else
                                    tempIO.netAddress = NewMBAddr;
                                tempIO.useTimeout = sOption.useTimeout;
                                tempIO.useProtocol = Protocol.Modbus;
                                tempIO.useBaudrate = baudRateSelIndex;
                                tempIO.useDataBit = 8;
                                tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                tempIO.useParity = (short)Var.Parity.ODD_PARITY;
                                tempIO.parityIndex = (short)PairStr.O81Index;
                                tempIO.useStopBit = 1;
                                tempIO.isRemote = false;
                                tempIO.isOffline = false;
                                IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                ret = Protocol.GetModuleName(tempIO, ref resultName);
                                if ((ret == (short)ErrorCode.NoError) && (resultName.Length >= 3))
                                {
                                    tempIO.module.ID = resultName;
                                    AddIOToSearchPort(tempIO);
                                    if (!SearchRun)
                                    {
                                        Document.TLog("StopSearch", "00011");
                                        return;
                                    }
                                }
                            }
                        }
                        // ASCII probes use the same framing order, recheck and stop checks as the
                        // RTU group, with Protocol.ModbusASCII.
                        if (sOption.useASCII)
                        {
                            if (sOption.useN81 || sOption.useN82)
                            {
                                if (!SearchRun)
                                {
                                    Document.TLog("StopSearch", "00010");
                                    return;
                                }
                                CIO tempIO = new CIO();
                                tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                tempIO.usePort = port;
                                if (addressOffset > 1)
                                    tempIO.netAddress = (short)(NewMBAddr + addressOffset);
                                else
                                    tempIO.netAddress = NewMBAddr;
                                tempIO.useTimeout = sOption.useTimeout;
                                tempIO.useProtocol = Protocol.ModbusASCII;
                                tempIO.useBaudrate = baudRateSelIndex;
                                tempIO.useDataBit = 8;
                                tempIO.useParity = (short)Var.Parity.NONE_PARITY;
                                if (sOption.useN82)
                                {
                                    tempIO.useStopBit = 2;
                                    tempIO.parityIndex = (short)PairStr.N82Index;
                                }
                                else
                                {
                                    tempIO.parityIndex = (short)PairStr.N81Index;
                                    tempIO.useStopBit = 1;
                                }
                                tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                tempIO.isRemote = false;
                                tempIO.isOffline = false;
                                IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                ret = Protocol.GetModuleName(tempIO, ref resultName);
                                if ((ret == (short)ErrorCode.NoError) && (resultName.Length >= 3))
                                {
                                    if ((tempIO.useParity == (short)Var.PARITY_NONE) && (tempIO.useStopBit == 2))
                                    {
                                        if (!SearchRun)
                                        {
                                            Document.TLog("StopSearch", "00009");
                                            return;
                                        }
                                        tempIO.useStopBit = 1;
                                        tempIO.parityIndex = (short)PairStr.N81Index;
                                        IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                        ret2 = Protocol.GetModuleName(tempIO, ref resultName2);
                                        // Checked between the N81 retry and deciding the framing,
                                        // so a stop returns without registering this module.
                                        if (!SearchRun)
                                        {
                                            Document.TLog("StopSearch", "00008");
                                            return;
                                        }
                                        if ((ret2 == (short)ErrorCode.NoError) && (resultName2.Length >= 3))
                                        {
                                            tempIO.useParity = (short)Var.PARITY_NONE;
                                            tempIO.useStopBit = 1;
                                            tempIO.parityIndex = (short)PairStr.N81Index;
                                        }
                                        else
                                        {
                                            tempIO.useParity = (short)Var.PARITY_NONE;
                                            tempIO.useStopBit = 2;
                                            tempIO.parityIndex = (short)PairStr.N82Index;
                                            IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                        }
                                    }
                                    tempIO.module.ID = resultName;
                                    AddIOToSearchPort(tempIO);
                                    if (!SearchRun)
                                    {
                                        Document.TLog("StopSearch", "00007");
                                        return;
                                    }
                                }
                            }
                            if (sOption.useEven)
                            {
                                if (!SearchRun)
                                {
                                    Document.TLog("StopSearch", "00006");
                                    return;
                                }
                                CIO tempIO = new CIO();
                                tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                tempIO.usePort = port;
                                if (addressOffset > 1)
                                    tempIO.netAddress = (short)(NewMBAddr + addressOffset);
                                else
                                    tempIO.netAddress = NewMBAddr;
                                tempIO.useTimeout = sOption.useTimeout;
                                tempIO.useProtocol = Protocol.ModbusASCII;
                                tempIO.useBaudrate = baudRateSelIndex;
                                tempIO.useDataBit = 8;
                                tempIO.useParity = (short)Var.Parity.EVEN_PARITY;
                                tempIO.parityIndex = (short)PairStr.E81Index;
                                tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                tempIO.useStopBit = 1;
                                tempIO.isRemote = false;
                                tempIO.isOffline = false;
                                IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                ret = Protocol.GetModuleName(tempIO, ref resultName);
                                if ((ret == (short)ErrorCode.NoError) && (resultName.Length >= 3))
                                {
                                    tempIO.module.ID = resultName;
                                    AddIOToSearchPort(tempIO);
                                    if (!SearchRun)
                                    {
                                        Document.TLog("StopSearch", "00004");
                                        return;
                                    }
                                }
                            }
                            if (sOption.useOdd)
                            {
                                if (!SearchRun)
                                {
                                    Document.TLog("StopSearch", "00004");
                                    return;
                                }
                                CIO tempIO = new CIO();
                                tempIO.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
                                tempIO.usePort = port;
                                if (addressOffset > 1)
                                    tempIO.netAddress = (short)(NewMBAddr + addressOffset);
                                else
                                    tempIO.netAddress = NewMBAddr;
                                tempIO.useTimeout = sOption.useTimeout;
                                tempIO.useProtocol = Protocol.ModbusASCII;
                                tempIO.useBaudrate = baudRateSelIndex;
                                tempIO.useDataBit = 8;
                                tempIO.useParity = (short)Var.Parity.ODD_PARITY;
                                tempIO.parityIndex = (short)PairStr.O81Index;
                                tempIO.useChecksum = (short)Var.USE_CHECKSUM_DISABLED;
                                tempIO.useStopBit = 1;
                                tempIO.isRemote = false;
                                tempIO.isOffline = false;
                                IOAPI.uart_ChangeFormat(port, (byte)tempIO.useDataBit, (byte)tempIO.useParity, (byte)tempIO.useStopBit);
                                ret = Protocol.GetModuleName(tempIO, ref resultName);
                                if ((ret == (short)ErrorCode.NoError) && (resultName.Length >= 3))
                                {
                                    tempIO.module.ID = resultName;
                                    AddIOToSearchPort(tempIO);
                                    if (!SearchRun)
                                    {
                                        Document.TLog("StopSearch", "00003");
                                        return;
                                    }
                                }

                            }
                        }
                    }
                    // The base advances only after a lower-half pass (jumper false), by
                    // addressOffset, which is then reset. The flip below makes upper and lower
                    // passes alternate.
                    if (!jumper)
                    {
                        oneTurn = true;
                        if (addressOffset > 1)
                        {
                            OldMBAddr = (short)(OldMBAddr + addressOffset);
                            addressOffset = 1;
                        }
                        else
                        {
                            OldMBAddr = (short)(OldMBAddr + addressOffset);
                        }
                    }
                    jumper = !jumper;
                    if (!SearchRun)
                    {
                        Document.TLog("StopSearch", "00002");
                        return;
                    }
                    // Returns only when SearchRun is already false. An address of 256 or more does
                    // not end SearchRU by itself.
                    if (!(NewMBAddr < MAX_MODBUS_ADDRESS))
                    {
                        if (!SearchRun)
                        {
                            Document.TLog("StopSearch", "00001");
                            return;
                        }
                    }
                    // Wrap rules: after probing 255 the base is set to 127, and after probing 128
                    // it is set to 0. The second rule is how the snap to 128 above restarts the
                    // scan at address 0.
                    if (NewMBAddr >= (MAX_MODBUS_ADDRESS - 1))
                    {
                        OldMBAddr = (MAX_MODBUS_ADDRESS / 2 - 1);
                    }
                    if (NewMBAddr == (MAX_MODBUS_ADDRESS / 2))
                    {
                        OldMBAddr = 0;
                    }
                }
            }
            SearchRun = false;
        }
        #endregion

        #region search core
        /// <summary>
        /// Accepts either '.' or ',' as the decimal mark by rewriting the string to whichever mark
        /// Var.provider uses, then parses with that provider. With a '.' provider, "12,5" becomes
        /// "12.5" and gives 12.5f. Grouping separators are rewritten too, so "1,234.5" becomes
        /// "1.234.5" and Convert.ToSingle throws FormatException. A null string throws at IndexOf.
        /// </summary>
        public static float Str2Float(string fStr)
        {
            float val = 0;
            String sStr = string.Empty;
            if (Var.provider.NumberDecimalSeparator == ".")
            {
                if (fStr.IndexOf(",") >= 0) sStr = fStr.Replace(',', '.'); else sStr = fStr;
                val = Convert.ToSingle(sStr, Var.provider);
            }
            else
            {
                if (fStr.IndexOf(".") >= 0) sStr = fStr.Replace('.', ','); else sStr = fStr;
                val = Convert.ToSingle(sStr, Var.provider); 
            }
            return val;
        }
        /// <summary>
        /// Pads with zeros to Numpoint integer digits and rounds to decimal_point decimals. For
        /// example, 3.14159 with Numpoint 2 and decimal_point 3 gives "03.142". decimal_point 0
        /// ignores Numpoint and always gives five digits, so 42.7 becomes "00043". Numpoint outside
        /// 1..4 with a non-zero decimal_point, or decimal_point outside 0..4, returns an empty
        /// string.
        /// </summary>
        public static String Float2Str(float fv, int Numpoint, int decimal_point)
        {
            String ret = string.Empty;
            switch (decimal_point)
            {
                case 0:
                    ret = string.Format("{0:00000}", fv);
                    break;
                case 1:
                    if (Numpoint == 1)
                        ret = string.Format("{0:0.0}", fv);
                    else if (Numpoint == 2)
                        ret = string.Format("{0:00.0}", fv);
                    else if (Numpoint == 3)
                        ret = string.Format("{0:000.0}", fv);
                    else if (Numpoint == 4)
                        ret = string.Format("{0:0000.0}", fv);
                    break;
                case 2:
                    if (Numpoint == 1)
                        ret = string.Format("{0:0.00}", fv);
                    else if (Numpoint == 2)
                        ret = string.Format("{0:00.00}", fv);
                    else if (Numpoint == 3)
                        ret = string.Format("{0:000.00}", fv);
                    else if (Numpoint == 4)
                        ret = string.Format("{0:00000.00}", fv);
                    break;
                case 3:
                    if (Numpoint == 1)
                        ret = string.Format("{0:0.000}", fv);
                    else if (Numpoint == 2)
                        ret = string.Format("{0:00.000}", fv);
                    else if (Numpoint == 3)
                        ret = string.Format("{0:000.000}", fv);
                    else if (Numpoint == 4)
                        ret = string.Format("{0:0000.000}", fv);
                    break;
                case 4:
                    if (Numpoint == 1)
                        ret = string.Format("{0:0.0000}", fv);
                    else if (Numpoint == 2)
                        ret = string.Format("{0:00.0000}", fv);
                    else if (Numpoint == 3)
                        ret = string.Format("{0:0000.0000}", fv);
                    else if (Numpoint == 4)
                        ret = string.Format("{0:00000.0000}", fv);
                    break;
            }
            // string.Format uses the current culture, so a comma decimal mark is turned back into
            // '.' to make the output the same under every culture.
            if (ret.IndexOf(",") >= 0) return ret.Replace(',', '.'); else return ret;
        }
        /// <summary>
        /// Narrower than Float2Str: Numpoint 1 gives one integer digit, and any other value gives a
        /// fixed width for each decimal_point (four digits for 1 decimal, three for 2, two for 3).
        /// Four decimals always use one integer digit. For example, 5.5 with Numpoint 2 and
        /// decimal_point 1 gives "0005.5". decimal_point outside 0..4 returns an empty string.
        /// </summary>
        public static String Double2Str(double fv, int Numpoint, int decimal_point)
        {
            String ret = string.Empty;
            switch (decimal_point)
            {
                case 0:
                    ret = string.Format("{0:00000}", fv);
                    break;
                case 1:
                    if (Numpoint == 1)
                        ret = string.Format("{0:0.0}", fv);
                    else
                        ret = string.Format("{0:0000.0}", fv);
                    break;
                case 2:
                    if (Numpoint == 1)
                        ret = string.Format("{0:0.00}", fv);
                    else
                        ret = string.Format("{0:000.00}", fv);
                    break;
                case 3:
                    if (Numpoint == 1)
                        ret = string.Format("{0:0.000}", fv);
                    else
                        ret = string.Format("{0:00.000}", fv);
                    break;
                case 4:
                    ret = string.Format("{0:0.0000}", fv);
                    break;
            }
            if (ret.IndexOf(",") >= 0) return ret.Replace(',', '.'); else return ret;
        }
        /// <summary>
        /// Returns true only when every attribute of this probe has already been confirmed at
        /// io.netAddress: the baud index, the protocol, the checksum mode and the framing class.
        /// Attributes are recorded separately, so they may come from different earlier finds.
        /// Example: finds at address 5 with (baud 3, P1, no checksum, N81) and (baud 6, P2, no
        /// checksum, even) make a probe (baud 6, P1, no checksum, N81) count as verified.
        /// netAddress must be 0..255, useBaudrate 0..10 and useProtocol 0..3.
        /// </summary>
        private static bool VerifySearch(CIO io)
        {
            short addr = io.netAddress;
            short protocol = io.useProtocol;
            short baud = (short)io.useBaudrate;
            short chksm = io.useChecksum;
            short npe = 0;
            // Framing class: 0 is no parity with 1 stop bit, 3 is no parity with 2 stop bits, 1 is
            // odd and 2 is even. Odd and even ignore the stop bits, and any other combination
            // stays in class 0.
            if ((io.useParity == (byte)Var.PARITY_NONE) && (io.useStopBit == 1)) npe = 0;
            else if ((io.useParity == (byte)Var.PARITY_NONE) && (io.useStopBit == 2)) npe = 3;
            else if ((io.useParity == (byte)Var.PARITY_ODD)) npe = 1;
            else if ((io.useParity == (byte)Var.PARITY_EVEN)) npe = 2;
            // The checks run in order and stop at the first attribute not yet recorded, so the
            // result is true only after all eight pass.
            if (checkSearch[addr].baud[baud] == (short)Var.NOT_TRY)
            {
                return false;
            }
            else if (checkSearch[addr].protocol[protocol] == (short)Var.NOT_TRY)
            {
                return false;
            }
            else if ((chksm == (short)Var.USE_CHECKSUM_DISABLED) && (!checkSearch[addr].checksmDisable))
            {
                return false;
            }
            else if ((chksm == (short)Var.USE_CHECKSUM_ENABLED) && (!checkSearch[addr].checkEnable))
            {
                return false;
            }
            else if ((npe == 0) && (!checkSearch[addr].n81))
            {
                return false;
            }
            else if ((npe == 1) && (!checkSearch[addr].o81))
            {
                return false;
            }
            else if ((npe == 2) && (!checkSearch[addr].e81))
            {
                return false;
            }
            else if ((npe == 3) && (!checkSearch[addr].n82))
            {
                return false;
            }
            else
                return true;
        }
        /// <summary>
        /// Marks each attribute of a registered IO as tried at its address, the exact counterpart
        /// of VerifySearch. AddIOToSearchPort calls it for every module, including child modules
        /// registered under their own addresses. Later DCON probes at those addresses with the same
        /// settings are then skipped by GetIOName without sending anything.
        /// </summary>
        private static void ConfirmSearch(CIO io)
        {
            short addr = io.netAddress;
            short protocol = io.useProtocol;
            short baud = (short)io.useBaudrate;
            short chksm = io.useChecksum;
            short npe = 0;
            if ((io.useParity == (byte)Var.PARITY_NONE) && (io.useStopBit == 1)) npe = 0;
            else if ((io.useParity == (byte)Var.PARITY_NONE) && (io.useStopBit == 2)) npe = 3;
            else if ((io.useParity == (byte)Var.PARITY_ODD)) npe = 1;
            else if ((io.useParity == (byte)Var.PARITY_EVEN)) npe = 2;
            if (checkSearch[addr].baud[baud] == (short)Var.NOT_TRY)
            {
                checkSearch[addr].baud[baud] = (short)Var.TRYED;
            }
            if (checkSearch[addr].protocol[protocol] == (short)Var.NOT_TRY)
            {
                checkSearch[addr].protocol[protocol] = (short)Var.TRYED;
            }
            if ((chksm == (short)Var.USE_CHECKSUM_DISABLED) && (!checkSearch[addr].checksmDisable))
            {
                checkSearch[addr].checksmDisable = true;
            }
            if ((chksm == (short)Var.USE_CHECKSUM_ENABLED) && (!checkSearch[addr].checkEnable))
            {
                checkSearch[addr].checkEnable = true;
            }
            if ((npe == 0) && (!checkSearch[addr].n81))
            {
                checkSearch[addr].n81 = true;
            }
            if ((npe == 1) && (!checkSearch[addr].o81))
            {
                checkSearch[addr].o81 = true;
            }
            if ((npe == 2) && (!checkSearch[addr].e81))
            {
                checkSearch[addr].e81 = true;
            }
            if ((npe == 3) && (!checkSearch[addr].n82))
            {
                checkSearch[addr].n82 = true;
            }
        }
        /// <summary>
        /// Probes one address with the IO's full settings, registers whatever answers and returns
        /// whether the caller should keep scanning. A probe whose settings VerifySearch already
        /// confirms returns true without any traffic. A name of three or more characters takes one
        /// of three paths: units with modules at the addresses after their own, units whose slots
        /// share the parent's address and are read from slot tables, and plain modules.
        /// </summary>
        private static bool GetIOName(CIO io)
        {
            bool scanNext = true;
            bool Verified = false;
            short ret = -1;
            short ret2 = -1;
            Verified = VerifySearch(io);
            if (Verified)
                return scanNext;
            String resultName = string.Empty;
            String resultName2 = string.Empty;
            CmdDebug cmdDebug;
            byte bitMask8K = 0;
            byte[] bitMaskRU87P8 = new byte[8];
            // The DCON probes in the search loops depend on this call to put the port into the
            // probe's framing.
            IOAPI.uart_ChangeFormat(io.usePort, (byte)io.useDataBit, (byte)io.useParity, (byte)io.useStopBit);
            ret = Protocol.GetModuleName(io, ref resultName);
            if ((ret == (short)ErrorCode.NoError) && (resultName.Length >= 3))
            {
                // An N82 answer is retried at N81 and kept as N81 if that also answers, so a
                // module answering both framings is recorded once, as N81.
                if ((io.useParity == (short)Var.PARITY_NONE) && (io.useStopBit == 2))
                {
                    io.useStopBit = 1;
                    io.parityIndex = (short)PairStr.N81Index;
                    IOAPI.uart_ChangeFormat(io.usePort, (byte)io.useDataBit, (byte)io.useParity, (byte)io.useStopBit);
                    ret2 = Protocol.GetModuleName(io, ref resultName2);
                    if ((ret2 == (short)ErrorCode.NoError) && (resultName2.Length >= 3))
                    {
                        io.useParity = (short)Var.PARITY_NONE;
                        io.useStopBit = 1;
                        io.parityIndex = (short)PairStr.N81Index;
                    }
                    else
                    {
                        io.useParity = (short)Var.PARITY_NONE;
                        io.useStopBit = 2;
                        io.parityIndex = (short)PairStr.N82Index;
                    }
                }
                //
                io.module.ID = resultName;
                String Firmware = string.Empty;
                ushort firmVal = 0;
                if (resultName != String.Empty)
                {
                    short val = -1;
                    // First path: units in this list get their firmware read, a slot count taken
                    // from their name and a slot-by-slot scan. Each slot module is registered at
                    // its own address after the unit's.
                    if ((resultName == "RU-87P1") || (resultName == "RU-87P2") || (resultName == "RU-87P4") || (resultName == "RU-87P8") || (resultName == "ET-87P4") || (resultName == "ET-87P8")
                        || (resultName == "USB-87P1") || (resultName == "USB-87P2") || (resultName == "USB-87P4") || (resultName == "USB-87P8"))
                    {
                        io.module.moduleType = (short)ModuleType.normalIO;
                        Protocol.GetFirmware(io, ref Firmware);
                        io.module.Firmware = Firmware;
                        // ToFirmware returns 0 for unreadable firmware, so the firmware-dependent
                        // address rule below then falls back to parent + i + 1.
                        firmVal = (ushort)ToFirmware(io.module.Firmware);
                        String[] hw = resultName.Split('-');
                        // The slot count is the fourth character of the part after the dash, so a
                        // part like "XYZ4" gives four slots. slotStatus is sized to that count.
                        short slotCnt = Convert.ToInt16(hw[1].Substring(3, 1));
                        io.module.slotStatus = new short[slotCnt];
                        io.module.slotCount = slotCnt;
                        //
                        if ((resultName.Substring(0, 2) == "RU") || (resultName.Substring(0, 3) == "USB"))
                        {
                            // Names starting "RU" or "USB" read DIP switches: bitMaskRU87P8[7] ==
                            // 1 turns autoConfig on, and bitMaskRU87P8[0] controls child
                            // addressing below. ET names get autoConfig without a query. If the
                            // read fails, autoConfig keeps its default and the mask stays as
                            // allocated.
                            cmdDebug = new CmdDebug("GetRUDipSwitch");
                            ret = RU87Protocol.GetRUDipSwitch(io, ref cmdDebug, ref bitMask8K, bitMaskRU87P8);
                            if (ret == (short)ErrorCode.NoError)
                            {
                                if (bitMaskRU87P8[7] == 1)
                                    io.module.autoConfig = true;
                                else
                                    io.module.autoConfig = false;
                            }
                        }
                        else if (resultName.IndexOf("ET-87P") >= 0)
                        {
                            io.module.autoConfig = true;
                        }
                        short i = 0;
                        for (i = 0; i < slotCnt; i++)
                        {
                            //
                            cmdDebug = new CmdDebug("GetHotSwapSlotStatus_" + i.ToString());
                            //
                            cmdDebug.cmdType = (short)CmdType.GET_QUIET;
                            //
                            ret = RU87Protocol.GetHotSwapSlotStatus(io, ref cmdDebug, i, ref val);
                            // A failed status read leaves that slot's status at its initial 0,
                            // which the child loop treats like a real status 0 and so reads the
                            // hot-swap slot ID.
                            if (ret == (short)ErrorCode.NoError)
                            {
                                io.module.slotStatus[i] = val;//status
                            }
                        }
                        // The parent is registered before its slots, so its trace entry and FindIO
                        // event come first.
                        AddIOToSearchPort(io);//add main sBase
                        //
                        for (i = 0; i < slotCnt; i++)
                        {
                                // Each child copies the parent's port, timeout, protocol, baud,
                                // framing, checksum and autoConfig, so it is reached with exactly
                                // the settings the parent answered to.
                                CIO io87 = new CIO();
                                io87.usePort = io.usePort;
                                io87.module.moduleType = io.module.moduleType;
                                io87.useTimeout = io.useTimeout;
                                io87.useProtocol = io.useProtocol;
                                io87.useBaudrate = io.useBaudrate;
                                io87.useDataBit = io.useDataBit;
                                io87.useParity = io.useParity;
                                io87.parityIndex = io.parityIndex;
                                io87.useChecksum = io.useChecksum;
                                io87.useStopBit = io.useStopBit;
                                io87.module.autoConfig = io.module.autoConfig;
                                io87.isOffline = false;
                                io87.isRemote = false;
                                // Child addresses: for names starting "RU" with firmware value at
                                // least 41984 (0xA400 in ToFirmware's packing), a parent at 128 or
                                // above with DIP bit 0 set puts slot i at parent + i - 128, so
                                // parent 130 gives 2, 3, 4, 5 for four slots. Every other case
                                // uses parent + i + 1, so parent 10 gives 11..14. ET and USB names
                                // never start with "RU", so they always use the second rule.
                                if (resultName.Substring(0, 2) == "RU" && firmVal >= 41984 )
                                {
                                    if (io.netAddress >= 128 && bitMaskRU87P8[0] == 1 )
                                    {
                                        io87.netAddress = (short)(io.netAddress + i - 128);
                                    }
                                    else
                                    {
                                        io87.netAddress = (short)(io.netAddress + i + 0x01);
                                    }
                                }
                                else
                                {
                                    io87.netAddress = (short)(io.netAddress + i + 0x01);
                                }
                                //
                                string slotID = string.Empty;
                                string name = string.Empty;
                                // Status 0 or 128: the slot's hot-swap ID is read and compared
                                // with the name the child address reports. A match marks the child
                                // as sitting in slot i (ru87K true), and a mismatch as not tied to
                                // a slot (slotLocate -1). If the ID read fails, the slot is
                                // skipped. Any other status queries the child address directly and
                                // registers the module as not tied to a slot. Names must be longer
                                // than three characters.
                                if ((io.module.slotStatus[i] == 0) || (io.module.slotStatus[i] == 128))
                                {
                                    cmdDebug = new CmdDebug("GetHotSwapSlotID_" + i.ToString());
                                    ret = RU87Protocol.GetHotSwapSlotID(io, ref cmdDebug, i, ref slotID);
                                    if (ret == (short)ErrorCode.NoError)
                                    {
                                        cmdDebug = new CmdDebug("Get Module Name" + i.ToString());
                                        ret = Protocol.GetModuleName(io87, ref name);
                                        if ((ret == (short)ErrorCode.NoError) && (name.Length > 3))
                                        {
                                            if (name == slotID)
                                            {
                                                io87.slotLocate = i;
                                                io87.module.ru87K = true;
                                            }
                                            else
                                            {
                                                io87.slotLocate = -1;
                                                io87.module.ru87K = false;
                                            }
                                            io87.module.ID = name;
                                            AddIOToSearchPort(io87);
                                        }

                                    }

                                }
                                else
                                {  
                                    cmdDebug = new CmdDebug("Get Module Name" + i.ToString());
                                   ret = Protocol.GetModuleName(io87, ref name);
                                   if ((ret == (short)ErrorCode.NoError) && (name.Length > 3))
                                   {
                                       io87.slotLocate = -1;
                                       io87.module.ru87K = false;
                                       io87.module.ID = name;
                                       AddIOToSearchPort(io87);
                                   }
                                }
                        }

                        // addressOffset set to the slot count tells the calling loop to step past
                        // the child addresses. ET and USB names also return false, which
                        // SearchComport and SearchNormal treat as a stop.
                        addressOffset = slotCnt;
                        if ((resultName == "ET-87P4") || (resultName == "ET-87P8")
                            || (resultName == "USB-87P1") || (resultName == "USB-87P2") || (resultName == "USB-87P4") || (resultName == "USB-87P8"))
                            scanNext = false;
                        else
                            scanNext = true;
                    }
                    else if ((resultName == "8KE4") || (resultName == "8KE8")
                        || (resultName == "8430") || (resultName == "8830") || (resultName == "8431") || (resultName == "8831")
                        || (resultName == "8441") || (resultName == "8841")
                        || (resultName == "8410") || (resultName == "8810") || (resultName == "8411") || (resultName == "8811") || (resultName == "iP-8411") || (resultName == "iP-8811"))
                    {
                        // Second path: slots share the parent's address and are identified from
                        // slot tables instead of being addressed one by one. The parent is
                        // registered before the tables are read, and addressOffset is left
                        // unchanged, so the scan does not skip addresses.
                        string subR = string.Empty;
                        short ver = 0;
                        io.module.moduleType = (short)ModuleType.normalIO;
                        #region get firmware
                        Document.TLog("", "Before GetFirmware");
                        Protocol.GetFirmware(io, ref Firmware);
                        io.module.Firmware = Firmware;
                        Document.TLog("", "Before GetFirmware");
                        #endregion
                        // Defaults to 4 and is replaced by a digit from the name: the fourth
                        // character for the names with three leading characters before the digit,
                        // the second character for the four-digit names, and the fifth character
                        // for the names with a three-character prefix.
                        short slotCnt = 4;// slot count
                        switch (resultName)
                        {
                            case "8KE4":
                            case "8KE8":
                                slotCnt = Convert.ToInt16(resultName.Substring(3, 1));
                                break;
                            case "8430":
                            case "8431":
                            case "8830":
                            case "8831":
                            case "8410":
                            case "8411":
                            case "8810":
                            case "8811":
                            case "8441":
                            case "8841":
                                slotCnt = Convert.ToInt16(resultName.Substring(1, 1));
                                break;
                            case "iP-8411":
                            case "iP-8811":
                                slotCnt = Convert.ToInt16(resultName.Substring(4, 1));
                                break;
                            default:
                                break;
                        }
                        Document.TLog("", "slot Cnt = " + slotCnt.ToString());
                        // slotStatus and slotCount are sized from the name, so the per-slot loop
                        // below runs exactly slotCnt times.
                        io.module.slotStatus = new short[slotCnt];
                        io.module.slotCount = slotCnt;
                        int HVer;
                        Document.TLog("", "Before Utility.ToFirmware");
                        // HVer uses ToFirmware's packing (first part × 0x100 + second part, both
                        // hex), so the thresholds below, such as 0xA196, 0xA304 and 0xA307,
                        // compare against that packed value. Unreadable firmware gives 0, and then
                        // only the first slot tables are read.
                        HVer = ToFirmware(io.module.Firmware);
                        Document.TLog("", "After Utility.ToFirmware HVer= " + HVer.ToString("X"));
                        Document.TLog("", "Before AddIOToSearchPort");
                        AddIOToSearchPort(io);//add main 8K
                        Document.TLog("", "After AddIOToSearchPort");
                        SlotIO si = new SlotIO();
                        cmdDebug = new CmdDebug("GetSlotIO_0");
                        // Table 0 must be read successfully, or no slot module is registered at
                        // all. Table 1 is read only for more than four slots, the type table only
                        // above 0xA196, and table 2 only above 0xA304, each filling more of si.
                        ret = i8KProtocol.GetSlotIO(io, ref cmdDebug, si, 0);
                        // 8 slot
                        if (ret == (short)ErrorCode.NoError)
                        {
                            if (io.module.slotCount > 4)
                            {
                                cmdDebug = new CmdDebug("GetSlotIO_1");
                                ret = i8KProtocol.GetSlotIO(io, ref cmdDebug, si, 1);
                            }
                            if (HVer > 0xA196)
                            {
                                cmdDebug = new CmdDebug("GetSlotType");
                                ret = i8KProtocol.GetSlotType(io, ref cmdDebug, si);
                            }
                            if (HVer > 0xA304)
                            {
                                cmdDebug = new CmdDebug("GetSlotIO_3");
                                ret = i8KProtocol.GetSlotIO(io, ref cmdDebug, si, 2);
                            }
                            // Each slot becomes a CIO at the parent's address with slotLocate n
                            // and remote8K set, which makes AddIOToSearchPort skip the
                            // offline-data load for it. Slot codes 0 and 255 are treated as empty.
                            for (short n = 0; n < slotCnt; n++)
                            {
                                //
                                CIO io8k = new CIO();
                                io8k.module.ParentFirmware = io.module.Firmware;
                                io8k.netAddress = io.netAddress;
                                io8k.usePort = io.usePort;
                                io8k.useProtocol = io.useProtocol;
                                io8k.useTimeout = io.useTimeout;
                                io8k.useChecksum = io.useChecksum;
                                io8k.useDataBit = io.useDataBit;
                                io8k.useParity = io.useParity;
                                io8k.parityIndex = io.parityIndex;
                                io8k.useStopBit = io.useStopBit;
                                io8k.module.moduleType = (short)ModuleType.slotIO;
                                io8k.useBaudrate = io.useBaudrate;
                                io8k.slotLocate = n;
                                io8k.module.remote8K = true;
                                if ((si.id[n] != 0) && (si.id[n] != 255))
                                {
                                    string slotID = string.Empty;
                                    string name = string.Empty;
                                    // Above 0xA307 the controller is asked for a slot ID string
                                    // into subR. Several ID branches below prefer that string over
                                    // the numeric code.
                                    if (HVer > 0xA307)
                                    {
                                        cmdDebug = new CmdDebug("GetMCURealSlotID");
                                        ret = i8KProtocol.GetMCURealSlotID(io8k, ref cmdDebug, ref subR);
                                    }
                                    // DI-typed slots: a few codes map to fixed names, several use
                                    // subR without its first three characters when the firmware is
                                    // new enough, and all others become "80" plus the code as two
                                    // hex digits, so code 0x42 gives "8042".
                                    if (si.type[n] == (byte)Var.I8KType.DI)
                                    {
                                        io8k.module.moduleType = 1;
                                        if (si.id[n] == 0x5F)
                                        {
                                            io8k.module.ID = "8015T";
                                        }
                                        else if (si.id[n] == 0x82)
                                        {
                                            io8k.module.ID = "8082";
                                        }
                                        else if (si.id[n] == 23)
                                        {
                                            if (HVer >= 0xA307)
                                            {
                                                if (subR != "")
                                                {
                                                    io8k.module.ID = "80" + subR.Substring(3);
                                                }
                                                else
                                                {
                                                    io8k.module.ID = "80" + si.id[n].ToString("X2");
                                                }
                                            }
                                            else
                                            {
                                                io8k.module.ID = "80" + si.id[n].ToString("X2");
                                            }
                                        }
                                        else if (si.id[n] == 24)
                                        {
                                            if (HVer >= 0xA307)
                                            {
                                                if (subR != "")
                                                {
                                                    io8k.module.ID = subR;
                                                    io8k.module.ID = "80" + subR.Substring(3);
                                                }
                                                else
                                                {
                                                    io8k.module.ID = "80" + si.id[n].ToString("X2");
                                                }
                                            }
                                        }
                                        else if (si.id[n] == 25)
                                        {
                                            if (HVer >= 0xA307)
                                            {
                                                if (subR != "")
                                                {
                                                    io8k.module.ID = "80" + subR.Substring(3);
                                                }
                                                else
                                                {
                                                    io8k.module.ID = "80" + si.id[n].ToString("X2");
                                                }
                                            }
                                            else
                                            {
                                                io8k.module.ID = "80" + si.id[n].ToString("X2");
                                            }
                                        }
                                        else if (si.id[n] == 40)
                                        {
                                            if (HVer >= 0xA431)
                                            {
                                                if (subR != "")
                                                {
                                                    io8k.module.ID = "80" + subR.Substring(3);
                                                }
                                                else
                                                {
                                                    io8k.module.ID = "80" + si.id[n].ToString("X2");
                                                }
                                            }
                                            else
                                            {
                                                io8k.module.ID = "80" + si.id[n].ToString("X2");
                                            }
                                        }
                                        else
                                        {
                                            io8k.module.ID = "80" + si.id[n].ToString("X2");
                                        }
                                        // AddIOToSearchPort's prefix rule later replaces this
                                        // moduleType with slotIO for IDs starting "80".
                                        io8k.module.moduleType = (short)ModuleType.i8K;
                                        AddIOToSearchPort(io8k);
                                    }
                                    else
                                    {
                                        // Other slots: code 127 asks the module for a jumper
                                        // setting to choose between two names, and code 128 takes
                                        // subR as the ID on newer firmware. Codes of 256 or more
                                        // become "8" plus three hex digits (0x123 gives "8123"),
                                        // and the rest become "80" plus two (0x45 gives "8045").
                                        io8k.module.moduleType = 2;
                                        if (si.id[n] == 127)
                                        {
                                            i8KProtocol.Get_8017H_Jump(io8k, ref cmdDebug, ref ver);
                                            if (ver == 1)
                                                io8k.module.ID = "8017HS";
                                            else
                                                io8k.module.ID = "8017H/HS";
                                        }
                                        else if (si.id[n] == 128)
                                        {
                                            if (HVer >= 0xA420)
                                            {
                                                if (subR != "")
                                                    io8k.module.ID = subR;
                                               
                                            }
                                            else
                                            {
                                                io8k.module.ID = "80" + si.id[n].ToString("X2");
                                            }
                                        }
                                        else
                                        {
                                            if (si.id[n] >= 256)
                                            {
                                                io8k.module.moduleType = (short)ModuleType.slotIO;
                                                io8k.module.ID = "8" + ((short)si.id[n]).ToString("X3");
                                            }
                                            else
                                            {
                                                io8k.module.moduleType = 2;
                                                io8k.module.ID = "80" + si.id[n].ToString("X2");
                                            }
                                        }
                                        AddIOToSearchPort(io8k);
                                    }

                                }
                            }
                        }
                        // Only the names in this list let the scan continue. Every other name on
                        // this path returns false.
                        if ((resultName == "8410") || (resultName == "8810") || (resultName == "8411") || (resultName == "8811") || (resultName == "iP-8411") || (resultName == "iP-8811"))
                            scanNext = true;
                        else
                            scanNext = false;
                    }
                    else
                    {
                        // Third path: the module's firmware is read, it is marked as not tied to a
                        // slot and registered. A name longer than four characters starting "PDS"
                        // or "PPDS" returns false to end the scan; every other name continues.
                        io.module.moduleType = (short)ModuleType.normalIO;
                        Protocol.GetFirmware(io, ref Firmware);
                        io.module.Firmware = Firmware;
                        io.slotLocate = -1;
                        AddIOToSearchPort(io);
                        if (resultName.Length > 4)
                        {
                            if ((resultName.Substring(0, 3) == "PDS") || (resultName.Substring(0, 4) == "PPDS"))
                                scanNext = false;
                            else
                                scanNext = true;
                        }
                        else
                            scanNext = true;
                    }
                }
            }
            else
            {
                // Any other failure keeps scanning (true); only this timeout code stops it.
                if (ret == (short)Var.COM_GET_SCAN_LINE_STATUS_PURGE_CHAR_TIMEOUT) scanNext = false;
            }
            return scanNext;
        }
        /// <summary>
        /// Empties the client list for one interface and port before a search fills it again. If no
        /// client exists for that pair, nothing happens.
        /// </summary>
        private static void ClearIO(short interfaceType, short portIndex)
        {
            ClientInterface cI = IOAPI.GetClient(interfaceType, portIndex);
            if (cI != null) cI.Clear();
        }
        /// <summary>
        /// Registration step shared by every discovery path except UDPSearch. It records the IO in
        /// the search trace, sets its alias, debug flag, firmware and INI data, sets moduleType
        /// again from the ID prefix, fills supportedProtocol and eepSet_Protocol, loads offline
        /// data for slot modules, then adds it to its client and raises EventCenter.FindIO.
        /// io.module.ID must have at least two characters, because Substring(0, 2) is taken without
        /// any check.
        /// </summary>
        private static void AddIOToSearchPort(CIO io)
        {
            String Firmware = string.Empty;
            byte protocolUsed = 0;
            byte protocolNumber = 0;
            bool loaded = false;
            short ret = 0;
            // The trace is updated first, so later probes of this address with matching settings
            // are skipped by GetIOName even if a step below throws.
            ConfirmSearch(io);
            {
                // Alias mapping: a few IDs get a fixed alternative name, depending on
                // Document.OEM, and every other ID is its own alias. The alias, not the ID, is the
                // INI key used below.
                if (Document.OEM)
                {
                    switch (io.module.ID)
                    {
                        case "M2017":
                        case "2017":
                            io.module.Aliases = "176x-IF8";
                            break;
                        default:
                            io.module.Aliases = io.module.ID;
                            break;
                    }
                }
                else
                {
                    switch (io.module.ID)
                    {
                        case "DDC6026":
                            io.module.Aliases = "M-6026U-32";
                            break;
                        default:
                            io.module.Aliases = io.module.ID;
                            break;
                    }

                }
            }
            {
                if (Debug)
                    io.ifDebug = (short)Var.Enabled.ENABLED;
                else
                    io.ifDebug = (short)Var.Enabled.DISABLED;
                // Firmware is queried again here and replaces the value the caller stored only
                // when the reply succeeds and is longer than two characters.
                ret = Protocol.GetFirmware(io, ref Firmware);
                if ((ret == (short)ErrorCode.NoError) && (Firmware.Length > 2))
                    io.module.Firmware = Firmware;
                loaded = Document.LoadModuleINI(io.module.Aliases, ref io);
                // Prefix rule: IDs starting "80", "81", "90" or "91" become slotIO and everything
                // else becomes normalIO, overriding any moduleType the caller set.
                if ((io.module.ID.Substring(0, 2) == "80") || (io.module.ID.Substring(0, 2) == "81") || (io.module.ID.Substring(0, 2) == "90") || (io.module.ID.Substring(0, 2) == "91"))
                {
                    io.module.moduleType = (short)ModuleType.slotIO;
                }
                else
                {
                    io.module.moduleType = (short)ModuleType.normalIO;
                }
            }
            #region protocol handle
            // IDs containing "ZT", "LC" or "SC", or starting "20", are marked Modbus-only without
            // a query, and eepSet_Protocol is left as it was for them.
            if ((io.module.ID.IndexOf("ZT") >= 0) || (io.module.ID.Substring(0, 2) == "20")
                || (io.module.ID.IndexOf("LC") >= 0) || (io.module.ID.IndexOf("SC") >= 0))
                io.supportedProtocol = (byte)Protocol.Modbus;
            else
            {
                // DCON IOs ask the module which protocols it supports. On failure, both fields
                // fall back to Protocol.DCON.
                if (io.useProtocol == Protocol.DCON)
                {
                    CmdDebug cmdDebug;
                    cmdDebug = new CmdDebug("GetModuleProtocol");
                    ret = Protocol.GetModuleProtocol(io, ref cmdDebug, ref protocolUsed, ref protocolNumber);
                    if (ret != (short)ErrorCode.NoError)
                    {
                        io.supportedProtocol = (byte)Protocol.DCON;
                        io.eepSet_Protocol = (byte)Protocol.DCON;
                    }
                    else
                    {
                        io.supportedProtocol = protocolNumber;
                        io.eepSet_Protocol = protocolUsed;
                    }
                }
                else
                {
                    // Non-DCON IOs read the communication parameters instead. On failure only
                    // supportedProtocol falls back to Protocol.DCON. The data-bit and framing
                    // outputs are not used.
                    byte db=0;byte npe=0;
                    CmdDebug cmdDebug;
                    cmdDebug = new CmdDebug("GetCommunicationPara");
                    ret = Protocol.GetCommunicationPara(io, ref cmdDebug, ref db, ref npe, ref protocolUsed, ref protocolNumber);
                    if (ret != (short)ErrorCode.NoError)
                    {
                        io.supportedProtocol = (byte)Protocol.DCON;
                    }
                    else
                    {
                        io.supportedProtocol = protocolNumber;
                        io.eepSet_Protocol = protocolUsed;
                    }
                }
            }
            #endregion
            // Offline data is loaded only for IOs with a slot position (slotLocate 0 or more) that
            // are not remote8K slots.
            if (io.slotLocate >= 0)
                if (!io.module.remote8K)
                    OffLineIO.GetOffLineIO(io);
            ClientInterface cI = IOAPI.GetClient(io);
            cI.Add(io);
            // FindIO is raised last, after every field above has been filled.
            EventCenter.FindIO(io);
        }
        /// <summary>
        /// Uppercase hex with Cnt as the minimum digit count, where 0 means no padding: Hex(255, 4)
        /// gives "00FF" and Hex(255, 0) gives "FF". A longer value is not truncated, and negative
        /// ints print as their 32-bit two's complement, so Hex(-1, 2) is "FFFFFFFF". Cnt outside
        /// 0..8 returns an empty string.
        /// </summary>
        public static String Hex(int data, int Cnt)
        {
            string ret = string.Empty;

            switch (Cnt)
            {
                case 0:
                    ret = string.Format("{0:X}", data);
                    break;
                case 1:
                    ret = string.Format("{0:X1}", data);
                    break;
                case 2:
                    ret = string.Format("{0:X2}", data);
                    break;
                case 3:
                    ret = string.Format("{0:X3}", data);
                    break;
                case 4:
                    ret = string.Format("{0:X4}", data);
                    break;
                case 5:
                    ret = string.Format("{0:X5}", data);
                    break;
                case 6:
                    ret = string.Format("{0:X6}", data);
                    break;
                case 7:
                    ret = string.Format("{0:X7}", data);
                    break;
                case 8:
                    ret = string.Format("{0:X8}", data);
                    break;
            }
            return ret;
        }
        /// <summary>
        /// Reverses FloatToHex by copying the uint's four bytes into a float: 0x3F800000 gives 1.0f
        /// and 0x40490FDB gives about 3.1415927f.
        /// </summary>
        public static float Hex2Float(uint hex)
        {
            float[] floatVal = new float[1];
            UInt32[] intVal = new UInt32[1];
            intVal[0] = hex;
            Buffer.BlockCopy(intVal, 0, floatVal, 0, 4);
            return floatVal[0];
        }
        /// <summary>
        /// Classifies a command by its first character only, against the five DCON lead characters.
        /// An empty string makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        public static bool IsDCON(string cmd)
        {
            string header = cmd.Substring(0, 1);
            if ((header == "$") || (header == "@") || (header == "#") || (header == "~") || (header == "%"))
                return true;
            else
                return false;
        }
        /// <summary>
        /// A Modbus ASCII frame starts with ':'. The same first-character rule and empty-string
        /// limit as IsDCON apply.
        /// </summary>
        public static bool IsASCII(string cmd)
        {
            string header = cmd.Substring(0, 1);
            if (header == ":")
                return true;
            else
                return false;
        }
        /// <summary>
        /// Packs a firmware string into one int so versions can be compared as numbers. Text
        /// without '.' or ',' is read whole as hex, so "A40B" gives 0xA40B. Otherwise the first two
        /// parts are each read as hex and combined as first × 0x100 + second, so "A4.0B" gives
        /// 0xA40B and "1.2.3" gives 0x102. Any parse error is logged and gives 0.
        /// </summary>
        public static int ToFirmware(string firm)
        {
            try
            {
                String token = string.Empty;

                if ((firm.IndexOf(".") < 0) && (firm.IndexOf(",") < 0))
                {
                    return Convert.ToInt32(firm, 16);
                }
                else
                {
                    String a1 = string.Empty;
                    String b1 = string.Empty;
                    String[] arr;
                    // The test is > 0 rather than >= 0, so a string starting with '.' takes the
                    // comma branch. Without a comma, arr[1] then throws and the result is 0.
                    if (firm.IndexOf(".") > 0)
                    {
                        arr = firm.Split('.');
                        return Convert.ToInt32(arr[0], 16) * 0x100 + Convert.ToInt32(arr[1], 16);
                    }
                    else
                    {
                        arr = firm.Split(',');
                        return Convert.ToInt32(arr[0], 16) * 0x100 + Convert.ToInt32(arr[1], 16);
                    }
                }
            }
            catch (Exception e)
            {
                Document.TLog("To Firmware Exception", e.Message);
                return 0;
            }
        }
        /// <summary>
        /// Least significant bit first: ToBitArray(6, 4) gives {0, 1, 1, 0}. Counts above 32 wrap,
        /// because C# uses only the low five bits of a uint shift count, so element 32 repeats bit
        /// 0.
        /// </summary>
        public static byte[] ToBitArray(uint value,int bitCnt)
        {
            byte[] bitArr = new byte[bitCnt];
            for (int jj = 0; jj < bitCnt; jj++)
                bitArr[jj] = (byte)((value >> jj) & 1);
            return bitArr;
        }
        /// <summary>
        /// Same bit order as ToBitArray, but writes into the caller's array, which must hold at
        /// least bitCount elements.
        /// </summary>
        public static void toBinary(uint value,short bitCount,byte[] bitArr)
        {
            for (int jj = 0; jj < bitCount; jj++)
            {
                bitArr[jj] = (byte)((value >> jj) & 1);
            }
        }
        /// <summary>
        /// Reverses ToBitArray: {0, 1, 1, 0} with bitCnt 4 gives 6. Elements are shifted and added
        /// without masking, so a stray 2 at index 1 adds 4.
        /// </summary>
        public static uint BitToLong(byte[] bitArr,int bitCnt)
        {
            uint val = 0;
            for (int jj = 0; jj < bitCnt; jj++)
                 val += (uint)bitArr[jj] << jj;
        
            return val;
        }
        /// <summary>
        /// Turns text into a bus-address string. An empty string or any non-digit gives "1", a
        /// value above 255 gives "255", and anything else is printed again without leading zeros,
        /// so "007" gives "7". A digit string too large for Int32, such as eleven nines, makes
        /// Convert.ToInt32 throw OverflowException.
        /// </summary>
        public static string GetValidAddress(string str)
        {
            bool valid = true;
            char c;
            string st = str;
            int jj=0;
            while(jj < st.Length)
            {
                c = st[jj];
                if ((c < '0') || (c > '9'))
                    valid = false;
                jj++;
            }
            if (!valid || st.Length == 0)
                return "1";
            else
            {
                if (Convert.ToInt32(str) > 0xff)
                    return "255";
                else
               return ((byte)(Convert.ToInt32(str) & 0xff)).ToString();
           }
        }

        #endregion
    }
}
