using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LANNOTRA;
using ModuleSim;
using udpNet;
using Xunit;

namespace LANNOTRA.Tests
{
    /// <summary>
    /// Utility.UDPSearch on loopback: the search string goes to 127.0.0.1, where the simulator's
    /// network modules answer (stubs/ModuleSim/UdpResponder.cs).
    /// </summary>
    public class UDPSearchTests : IDisposable
    {
        readonly string savedAddress = UdpSearch.DestinationAddress;
        readonly bool savedSearchRun = Utility.SearchRun;
        /// <summary>
        /// Locked because in the stop test the search raises progress on its own thread while the
        /// test polls LastProgress.
        /// </summary>
        readonly List<int> progress = new List<int>();
        readonly List<string> raised = new List<string>();

        public UDPSearchTests()
        {
            UdpSearch.DestinationAddress = "127.0.0.1";
            Var.quitSearch = false;
            EventCenter.UDPSearchEvent += OnProgress;
            EventCenter.ExceptionEvent += OnException;
        }

        public void Dispose()
        {
            EventCenter.UDPSearchEvent -= OnProgress;
            EventCenter.ExceptionEvent -= OnException;
            UdpSearch.DestinationAddress = savedAddress;
            Utility.SearchRun = savedSearchRun;
        }

        void OnProgress(int cntIndex)
        {
            lock (progress)
                progress.Add(cntIndex);
        }

        void OnException(string source, string msg)
        {
            raised.Add(source + " " + msg);
        }

        int LastProgress
        {
            // Gives -1 until the first progress event.
            get { lock (progress) return progress.Count == 0 ? -1 : progress[progress.Count - 1]; }
        }

        // the modules the search reports through FindIOEvent
        static List<CIO> Search()
        {
            List<CIO> found = new List<CIO>();
            EventCenter.IOFoundEventHandler onFound = io => found.Add(io);
            EventCenter.FindIOEvent += onFound;
            try
            {
                Utility.UDPSearch();
            }
            finally
            {
                EventCenter.FindIOEvent -= onFound;
            }
            return found;
        }

        [Fact]
        public void UDPSearchReportsEachSimulatedNetworkModuleAsModbusTCPWithItsSettings()
        {
            UdpResponder modules = new UdpResponder(new[]
            {
                new NetworkModule("ET-7017", "192.168.0.11") { Alias = "Boiler", ModbusId = 3, MAC = "00:0D:E0:00:00:11", Firmware = "B107" },
                new NetworkModule("ET-7017", "192.168.0.12") { ModbusPort = 5020, Mask = "255.255.0.0", Gateway = "192.168.0.254" },
                new NetworkModule("ET-9999", "192.168.0.13"),       // no module INI for its NAME
            });
            modules.Start();
            List<CIO> found;
            try
            {
                found = Search();
            }
            finally
            {
                modules.Stop();
            }

            // The module without an INI raises exactly one exception and yields no CIO.
            Assert.StartsWith("Can not find ET-9999.ini", Assert.Single(raised));
            Assert.Equal(new[]
                {
                    "ET-7017 Boiler 192.168.0.11 255.255.255.0 127.0.0.1 00:0D:E0:00:00:11 B107 502 3 2 1",
                    "ET-7017  192.168.0.12 255.255.0.0 192.168.0.254 00:0D:E0:00:00:01 B100 5020 1 2 1",
                },
                found.Select(io => string.Join(" ", io.module.ID, io.module.Aliases, io.IP, io.Mask, io.Gateway, io.MAC,
                    io.module.Firmware, io.tcpPort, io.netAddress, io.useProtocol, io.useInterface)));
            Assert.Equal("Ethernet 8-channel analog input (Modbus TCP)", found[0].module.ioDescr);
            // One progress event per poll, numbered 0 to 99.
            Assert.Equal(Enumerable.Range(0, 100), progress);
        }

        [Fact]
        public void NoReplyWithinTheWaitGivesAnEmptyResult()
        {
            Stopwatch watch = Stopwatch.StartNew();

            List<CIO> found = Search();

            Assert.Empty(found);
            Assert.Empty(raised);
            // Progress still reaches 99 even when nothing answers.
            Assert.Equal(99, LastProgress);
            Assert.InRange(watch.ElapsedMilliseconds, 1900, 10000);     // 100 polls 20 ms apart
        }

        [Fact]
        public void StopUDPSearchEndsARunningSearch()
        {
            Thread search = new Thread(() => Search());
            search.Start();
            // Waits up to 400 × 5 ms = 2 s for step 5.
            for (int i = 0; i < 400 && LastProgress < 5; i++)
                Thread.Sleep(5);
            // The upper bound of 90 makes sure the search is still running when it is stopped.
            Assert.InRange(LastProgress, 5, 90);
            Stopwatch watch = Stopwatch.StartNew();

            Utility.StopUDPSearch();

            Assert.True(search.Join(1000));
            Assert.InRange(watch.ElapsedMilliseconds, 0, 500);
            // A stopped run still reports the final step 99.
            Assert.Equal(99, LastProgress);
        }

        [Fact]
        public void AReadFromAFoundNetworkModuleThatAnswersEveryTryWithTheWrongReplyFails()
        {
            // A port in 15000–15999 chosen from the process id.
            TcpListener server = new TcpListener(IPAddress.Loopback, 15000 + Process.GetCurrentProcess().Id % 1000);
            server.Start();
            Thread answer = new Thread(() =>
            {
                using (TcpClient c = server.AcceptTcpClient())
                {
                    NetworkStream s = c.GetStream();
                    byte[] req = new byte[260];
                    // Each reply copies the transaction id (bytes 0–1) and the unit id. It gives
                    // protocol 0 and length 6, then function 6, register 0 and value 1.
                    while (s.Read(req, 0, req.Length) > 0)      // a write-single-register echo, not the read's reply
                        s.Write(new byte[] { req[0], req[1], 0, 0, 0, 6, req[6], 6, 0, 0, 0, 1 }, 0, 12);
                }
            });
            answer.Start();
            CIO io = new CIO();
            io.useInterface = 1;
            io.useProtocol = Protocol.ModbusTCP;
            io.netAddress = 1;
            io.IP = "127.0.0.1";
            io.tcpPort = (short)((IPEndPoint)server.LocalEndpoint).Port;
            io.useTimeout = 300;
            CmdDebug p = new CmdDebug("AI");
            ushort value = 0;
            try
            {
                Assert.True(io.OpenTCP());
                // Every try gets the function-6 echo, so the read ends with an error code.
                Assert.NotEqual((short)ErrorCode.NoError, ModFun.modReadInt(io, ref p, 4, 0, ref value));
            }
            finally
            {
                // Closing the client makes the server's Read return 0, so the answer thread ends
                // before Join.
                io.CloseTCP();
                server.Stop();
                answer.Join();
            }
        }
    }
}
