using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using LANNOTRA;
using ModuleSim;
using Xunit;

namespace LANNOTRA.Tests
{
    /// <summary>
    /// A socat pty pair with the module simulator (stubs/ModuleSim) in-process on one end and the
    /// library's port on the other (/dev/ttyUSB&lt;n&gt;, listed as COM&lt;n&gt;), plus no-op handlers
    /// for the events the search raises.
    /// </summary>
    public class SimulatedLine : IDisposable
    {
        public readonly short Port;
        public readonly Simulator Sim;
        readonly string portPath, simPath;
        readonly Process socat;

        public SimulatedLine()
        {
            Port = (short)(100 + Process.GetCurrentProcess().Id % 900);
            portPath = "/dev/ttyUSB" + Port;
            simPath = "/tmp/modulesim-tests-" + Port;
            socat = Process.Start("socat", string.Format("pty,link={0},rawer pty,link={1},rawer", portPath, simPath));
            for (int i = 0; i < 50 && !(File.Exists(portPath) && File.Exists(simPath)); i++)
                Thread.Sleep(20);
            Sim = new Simulator(simPath, portPath, new Module[0]);
            Sim.Start();

            Var.Init();
            IOAPI.LoadPacPortList();
            Utility.Debug = false;
            EventCenter.ExceptionEvent += OnException;
            EventCenter.SearchingEvent += OnSearching;
            EventCenter.doIOConfigEvent += OnIOConfig;
            EventCenter.IOExceptionEvent += OnIOException;
            IOAPI.uart_Open(Port);
        }

        static void OnException(string source, string msg) { }
        static void OnSearching(CIO io) { }
        static void OnIOConfig(CIO io, int grade, string title, string message) { }
        static void OnIOException(CIO io, string source, string msg) { }

        /// <summary>The simulator holds these modules from now on.</summary>
        public void Hold(params Module[] modules)
        {
            lock (Sim.Modules)
            {
                Sim.Modules.Clear();
                Sim.Modules.AddRange(modules);
            }
        }

        /// <summary>Search options for this port: DCON without checksum, N81, the given baud codes.</summary>
        public SearchComportOption Option(short start, short end, params int[] baudCodes)
        {
            SearchComportOption o = new SearchComportOption();
            o.portNumber = Port;
            o.startAddress = start;
            o.endAddress = end;
            o.useTimeout = 60;
            o.baudrate.Clear();
            foreach (int code in baudCodes)
                o.baudrate.Add(code);
            Utility.sOption = o;
            return o;
        }

        /// <summary>
        /// The module as the program gets it: found by a search at its address, 9600, DCON or
        /// Modbus RTU, its INI loaded.
        /// </summary>
        public CIO Find(Module module, bool rtu)
        {
            Hold(module);
            SearchComportOption o = Option((short)module.Address, (short)module.Address, 6);
            o.useDCON = !rtu;
            o.useRTU = rtu;
            o.useTimeout = 300;
            return Assert.Single(Search(Utility.SearchNormal));
        }

        /// <summary>Runs one search as frmMain starts it; the modules reported through FindIOEvent.</summary>
        public List<CIO> Search(Action search)
        {
            List<CIO> found = new List<CIO>();
            EventCenter.IOFoundEventHandler onFound = io => found.Add(io);
            EventCenter.FindIOEvent += onFound;
            try
            {
                Var.quitSearch = false;
                Utility.PortOpen = true;
                Utility.SearchRun = true;
                search();
            }
            finally
            {
                EventCenter.FindIOEvent -= onFound;
                Var.quitSearch = false;
            }
            return found;
        }

        public void Dispose()
        {
            IOAPI.uart_Close(Port);
            Sim.Stop();
            socat.Kill();
            socat.WaitForExit();
            File.Delete(portPath);
            File.Delete(simPath);
            EventCenter.ExceptionEvent -= OnException;
            EventCenter.SearchingEvent -= OnSearching;
            EventCenter.doIOConfigEvent -= OnIOConfig;
            EventCenter.IOExceptionEvent -= OnIOException;
        }
    }
}
