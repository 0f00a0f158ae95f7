/*
 * Makes the library see a backplane controller. A socat pty pair joins the library's COM1 device
 * path to an in-process Simulator that plays the slot modules. The HKLM values and the
 * PACNET_SLOTS table that the platform detection reads are written into a per-process folder. The
 * constructor saves the platform and Utility values before Utility.Init runs, and Dispose puts
 * them back after closing the port, stopping the simulator and socat, and deleting the folder.
 * Hold sets the table and the slot array together. Search gathers what one Utility.SearchBackPlane
 * run reports.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using LANNOTRA;
using Microsoft.Win32;
using ModuleSim;

namespace LANNOTRA.Tests
{
    /// <summary>
    /// A WES controller with a backplane, as the README's stand-in setting makes it: the registry
    /// values Platform.GetPlatForm reads, in a registry folder of the tests' own; the PACNET
    /// stand-in's table (PACNET_SLOTS); and the serial slot modules on the backplane port COM1
    /// (/dev/ttyUSB1), played in-process by the module simulator's Backplane. The library starts
    /// on it through Utility.Init. Dispose puts back the PC platform, the registry folder, the
    /// PACNET setting and the library state the tests change.
    /// </summary>
    public class SimulatedBackplane : IDisposable
    {
        /// <summary>
        /// Must stay in step with portPath, which is fixed to /dev/ttyUSB1.
        /// </summary>
        public const short Port = 1;
        public readonly Simulator Sim;
        public readonly ModuleSim.Backplane Slots;
        public readonly string Folder;
        /// <summary>
        /// The simulator writes to this through the TextWriter.Synchronized wrapper set up in the
        /// constructor.
        /// </summary>
        public readonly StringWriter Traffic = new StringWriter();
        readonly string portPath = "/dev/ttyUSB1", simPath, table, oldMachineStore, oldAutoConfigPath;
        readonly Process socat;
        /// <summary>
        /// Snapshot taken at field initialisation, before the constructor opens the port, so
        /// Dispose removes only the interfaces added while the fixture lived.
        /// </summary>
        readonly List<ClientInterface> oldPorts = new List<ClientInterface>(IOAPI.InterfaceContainer);
        readonly int oldOSID, oldSlotCount;
        readonly string oldHWID, oldCPUName, oldHardwareType, oldPacName;
        readonly short oldOSPlatform;
        readonly bool oldDebug;

        public SimulatedBackplane()
        {
            // The process id in the name keeps test processes that run at the same time in
            // separate folders.
            Folder = "/tmp/backplane-tests-" + Process.GetCurrentProcess().Id;
            Directory.CreateDirectory(Folder + "/auto_config");
            simPath = Folder + "/modulesim";
            table = Folder + "/backplane.conf";
            // Two linked ptys in raw mode, so bytes written at one link come out at the other
            // unchanged.
            socat = Process.Start("socat", string.Format("pty,link={0},rawer pty,link={1},rawer", portPath, simPath));
            // Waits at most 50 × 20 ms = 1 s for both links; if they never appear, the loop just
            // ends.
            for (int i = 0; i < 50 && !(File.Exists(portPath) && File.Exists(simPath)); i++)
                Thread.Sleep(20);
            // Hold writes Slots.SelectionFile into the table's backplane line, so the table and
            // the simulator name the same file.
            Slots = new ModuleSim.Backplane(Folder + "/selected-slot");
            Sim = new Simulator(simPath, portPath, new ModuleSim.Module[] { Slots });
            Sim.Log = TextWriter.Synchronized(Traffic);
            Sim.Start();

            // Saved before UseMachineStore and Utility.Init, so Dispose can restore the values the
            // tests started with.
            oldOSID = Platform.OSID;
            oldSlotCount = Platform.SlotCount;
            oldHWID = Platform.HWID;
            oldCPUName = Platform.CPUName;
            oldHardwareType = Platform.HardwareType;
            oldOSPlatform = Utility.OSPlatform;
            oldPacName = Utility.PacName;
            oldDebug = Utility.Debug;
            // From here on, HKLM reads and writes go to Folder/registry.
            oldMachineStore = UseMachineStore(Folder + "/registry");
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\LANNOTRA\OS"))
                k.SetValue("OSType", "WES7");
            using (RegistryKey k = Registry.LocalMachine.CreateSubKey(@"HARDWARE\MODULETYPE"))
            {
                k.SetValue("CPU", "x86");
                k.SetValue("HWID", "XP8741");
            }
            Environment.SetEnvironmentVariable("PACNET_SLOTS", table);
            // Writes a 4-slot table with no cards and empties every simulated slot, so the file
            // exists before Init reads PACNET_SLOTS.
            Hold(4, "");

            // Runs only after the registry keys and the table are in place, so platform detection
            // finds them.
            Utility.Init();
            Utility.Debug = false;
            oldAutoConfigPath = Document.autoConfigPath;
            // Points at the folder created at the start; the path keeps its trailing slash.
            Document.autoConfigPath = Folder + "/auto_config/";
            EventCenter.ExceptionEvent += OnException;
            EventCenter.SearchingEvent += OnSearching;
            EventCenter.doIOConfigEvent += OnIOConfig;
            EventCenter.IOExceptionEvent += OnIOException;
            // Search opens the port again before each run.
            IOAPI.uart_Open(Port);
        }

        static void OnException(string source, string msg) { }
        static void OnSearching(CIO io) { }
        static void OnIOConfig(CIO io, int grade, string title, string message) { }
        static void OnIOException(CIO io, string source, string msg) { }

        // Mono keeps HKLM under MONO_REGISTRY_PATH, by default /etc/mono/registry, and reads that
        // path once per process: point it at another folder (and forget the open HKLM root).
        static string UseMachineStore(string folder)
        {
            // Reflection into Mono's private KeyHandler: machine_store holds the folder, and
            // key_to_handler caches one handler per open root key.
            Type handler = typeof(object).Assembly.GetType("Microsoft.Win32.KeyHandler");
            BindingFlags flags = BindingFlags.Static | BindingFlags.NonPublic;
            string old = (string)handler.GetProperty("MachineStore", flags | BindingFlags.Public).GetValue(null);
            handler.GetField("machine_store", flags).SetValue(null, folder);
            lock (handler)
                ((Hashtable)handler.GetField("key_to_handler", flags).GetValue(null)).Remove(Registry.LocalMachine);
            return old;
        }

        /// <summary>
        /// The backplane has count slots: the PACNET table's card lines, and the serial modules
        /// given by slot number (null for none).
        /// </summary>
        public void Hold(int count, string cards, params DconModule[] modules)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(string.Format("backplane {0} {1}", count, Slots.SelectionFile));
            sb.AppendLine(cards);
            lock (Sim.Modules)
            {
                for (int i = 0; i < Slots.Slots.Length; i++)
                {
                    Slots.Slots[i] = i < modules.Length ? modules[i] : null;
                    if (Slots.Slots[i] != null)
                        sb.AppendLine(string.Format("slot sim {0} {1}", modules[i].Name, i));
                }
            }
            // Written after the slot array, so the table never names a module the simulator lacks.
            File.WriteAllText(table, sb.ToString());
        }

        /// <summary>Runs the backplane search as frmMain starts it; the modules reported through FindIOEvent.</summary>
        public List<CIO> Search()
        {
            List<CIO> found = new List<CIO>();
            // Removed in the finally block, so a search that throws leaves no handler behind.
            EventCenter.IOFoundEventHandler onFound = io => found.Add(io);
            EventCenter.FindIOEvent += onFound;
            try
            {
                IOAPI.uart_Open(Port);
                // Cleared so that a stop request from an earlier search does not end this one.
                Var.quitSearch = false;
                Utility.PortOpen = true;
                Utility.SearchBackPlane();
            }
            finally
            {
                EventCenter.FindIOEvent -= onFound;
            }
            return found;
        }

        public void Dispose()
        {
            // The port is closed before the simulator and socat go away.
            IOAPI.uart_Close(Port);
            IOAPI.InterfaceContainer.RemoveAll(c => !oldPorts.Contains(c));
            Sim.Stop();
            socat.Kill();
            socat.WaitForExit();
            File.Delete(portPath);
            EventCenter.ExceptionEvent -= OnException;
            EventCenter.SearchingEvent -= OnSearching;
            EventCenter.doIOConfigEvent -= OnIOConfig;
            EventCenter.IOExceptionEvent -= OnIOException;

            Environment.SetEnvironmentVariable("PACNET_SLOTS", null);
            // These deletes must come before UseMachineStore switches back, or they would hit the
            // original store.
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\LANNOTRA");
            Registry.LocalMachine.DeleteSubKeyTree("HARDWARE");
            UseMachineStore(oldMachineStore);
            Platform.OSID = oldOSID;
            Platform.SlotCount = oldSlotCount;
            Platform.HWID = oldHWID;
            Platform.CPUName = oldCPUName;
            Platform.HardwareType = oldHardwareType;
            Utility.OSPlatform = oldOSPlatform;
            Utility.PacName = oldPacName;
            Utility.Debug = oldDebug;
            // Reloaded after the platform values are restored, so the port list matches them
            // again.
            IOAPI.LoadPacPortList();
            Document.autoConfigPath = oldAutoConfigPath;
            Document.configArr = null;
            // Clears the first 8 slot entries of the offline tables.
            for (int i = 0; i < 8; i++)
            {
                OffLineIO.slotID[i] = null;
                OffLineIO.AutoConfigTitle[i] = null;
                OffLineIO.AutoConfigCmd[i] = null;
            }
            // The recursive delete also removes the registry folder, the table, the simulator's
            // pty link and auto_config.
            Directory.Delete(Folder, true);
        }
    }
}
