/*
 * Checks that the found-device list survives a trip through system/io.ini. A search over the
 * simulated line is saved by Document.SaveSearchIOInfo and read back by Document.LoadSearchIOInfo
 * into IOAPI.InterfaceContainer. IOAPI.InterfaceContainer is static, so both tests copy its
 * interfaces aside and clear it before loading. A finally block then puts the interfaces back for
 * the tests that follow. The second test writes io.ini by hand to check that the order of the
 * interfaces in the file is kept when it loads.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LANNOTRA;
using ModuleSim;
using Xunit;

namespace LANNOTRA.Tests
{
    /// <summary>
    /// The SimulatedLine fixture is made once and shared by every test in the class, so each test
    /// places its own modules with Hold.
    /// </summary>
    public class FoundDeviceListTests : IClassFixture<SimulatedLine>
    {
        readonly SimulatedLine line;

        public FoundDeviceListTests(SimulatedLine line)
        {
            this.line = line;
        }

        /// <summary>
        /// Flattens one CIO into a string holding its id, address, slot and description, its
        /// AI/DI/DO channel counts and its baud, parity, stop bit and timeout. A found list and a
        /// loaded list can then be compared row by row without relying on equality of CIO objects.
        /// </summary>
        static string Row(CIO io, string id)
        {
            return string.Format("{0} {1} {2} {3} {4}/{5}/{6} {7} {8}{9} {10}", id, io.netAddress, io.slotLocate, io.module.ioDescr,
                io.module.aiCh, io.module.diCh, io.module.doCh, io.useBaudrate, io.useParity, io.useStopBit, io.useTimeout);
        }

        [Fact]
        public void SaveSearchIOInfoWritesTheFoundModulesToIoIniAndLoadSearchIOInfoReadsThemBack()
        {
            line.Hold(new AnalogInputModule("7017", 1, 8), new DigitalIOModule("7050", 2, 7));
            line.Option(1, 2, 6);
            List<CIO> found = line.Search(Utility.SearchNormal);
            string ioIni = Path.Combine(Platform.GetAppPath(), "system", "io.ini");
            // Deleted first so the assertions read only what this save wrote.
            File.Delete(ioIni);

            Assert.True(Document.SaveSearchIOInfo());

            // The saved DeviceName carries an "I-" before the module ID, here I-7050 for the 7050.
            Assert.Contains("DeviceName=I-7050", File.ReadAllLines(ioIni));
            List<ClientInterface> open = new List<ClientInterface>(IOAPI.InterfaceContainer);
            IOAPI.InterfaceContainer.Clear();
            try
            {
                Assert.True(Document.LoadSearchIOInfo());
                // Single: the load must give exactly one interface on the simulated port, and its
                // modules must match the search in order.
                ClientInterface loaded = IOAPI.InterfaceContainer.Single(ifc => ifc.portIndex == line.Port);
                Assert.Equal(found.Select(io => Row(io, io.module.ID)), loaded.Cast<CIO>().Select(io => Row(io, io.module.ID)));
            }
            finally
            {
                IOAPI.InterfaceContainer.Clear();
                IOAPI.InterfaceContainer.AddRange(open);
            }
        }

        [Fact]
        public void AnIPInterfaceInTheSavedListKeepsItsPlaceAndTheSerialOneAfterItLoads()
        {
            string ioIni = Path.Combine(Platform.GetAppPath(), "system", "io.ini");
            // Interface_00 is the IP one (InterfaceType=1) with no devices. Interface_01 is the
            // serial one on the simulated port, with one I-7017 at NetID 1.
            File.WriteAllText(ioIni, "[Driver]\nInterfaceCount=2\n[Interface_00]\nInterfaceType=1\nIP=127.0.0.1\nDeviceCount=0\n"
                + "[Interface_01]\nInterfaceType=0\nPort=" + line.Port + "\nBaudrate=9600\nDeviceCount=1\n"
                + "[Interface_01_Device_000]\nDeviceName=I-7017\nNetID=1\nSlot=-1\nIOType=-1\n");
            List<ClientInterface> open = new List<ClientInterface>(IOAPI.InterfaceContainer);
            IOAPI.InterfaceContainer.Clear();
            try
            {
                Assert.True(Document.LoadSearchIOInfo());
                // Interface types in load order: the IP interface stays first and the serial one
                // second.
                Assert.Equal(new short[] { 1, 0 }, IOAPI.InterfaceContainer.Select(ifc => ifc.interfaceType));
                Assert.Equal("7017", Assert.Single(IOAPI.GetClient(0, line.Port).Cast<CIO>()).module.ID);
            }
            finally
            {
                IOAPI.InterfaceContainer.Clear();
                IOAPI.InterfaceContainer.AddRange(open);
            }
        }
    }
}
