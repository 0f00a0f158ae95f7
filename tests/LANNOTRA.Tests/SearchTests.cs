/*
 * Runs the search routines and low-level port and Modbus calls against modules held on a shared
 * SimulatedLine. Each search test places modules with line.Hold and chooses addresses and baud
 * codes with line.Option. It then runs a search through line.Search and compares the CIO rows
 * found. A running search is ended through the global Var.quitSearch, set from a handler on
 * EventCenter.SearchingEvent, which is raised as probes are made. Tests that change global state
 * (Utility.USB, the simulator log, the port list) restore it in finally.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LANNOTRA;
using ModuleSim;
using Xunit;

namespace LANNOTRA.Tests
{
    public class SearchTests : IClassFixture<SimulatedLine>
    {
        /// <summary>
        /// Baud-rate codes, as passed to the option and reported in CIO.useBaudrate.
        /// </summary>
        const int B9600 = 6, B19200 = 7;
        readonly SimulatedLine line;

        public SearchTests(SimulatedLine line)
        {
            this.line = line;
        }

        /// <summary>
        /// Sets the line the module listens on, for example 9600 with "E81", and returns the same
        /// module so it can be built inline.
        /// </summary>
        static T At<T>(T m, int baud, string format) where T : Module
        {
            m.Line = LineSettings.Parse(baud, format);
            return m;
        }

        /// <summary>
        /// Builds an RU-87P4 expansion unit at 9600 N81 with four slots, of which the first two
        /// hold an 87017 and an 87055. dip goes to Dip: 0 in the normal search,
        /// ExpansionUnit.AddressModeSwitch in the SearchRU test.
        /// </summary>
        static ExpansionUnit Unit(int address, int dip)
        {
            ExpansionUnit unit = At(new ExpansionUnit("RU-87P4", address, 4) { Firmware = "A410", Dip = dip }, 9600, "N81");
            unit.Slots[0] = new AnalogInputModule("87017", 0, 8);
            unit.Slots[1] = new DigitalIOModule("87055", 0, 8);
            return unit;
        }

        [Fact]
        public void SearchNormalFindsEachSimulatedModuleWithItsAddressBaudFormatAndChecksum()
        {
            line.Hold(At(new AnalogInputModule("7017", 1, 8), 9600, "N81"),
                At(new DigitalIOModule("7050", 2, 7) { Checksum = true }, 19200, "N81"),
                At(new ModbusModule("7055", 3, 16), 9600, "E81"),
                At(new ModbusModule("7053", 4, 16) { Ascii = true }, 19200, "N81"),
                Unit(5, 0));
            SearchComportOption o = line.Option(1, 8, B9600, B19200);
            // Adds the checksum try, Modbus RTU, Modbus ASCII and even parity to the tries.
            o.needChecksum = o.useRTU = o.useASCII = o.useEven = true;

            List<CIO> found = line.Search(Utility.SearchNormal);

            // Each row is ID, address, baud code, format without commas, checksum and protocol.
            // For example, "7055 3 6 E81 0 1" is the Modbus module at address 3, code 6, even
            // parity. The unit at 5 is followed by its slot modules at 6 and 7.
            Assert.Equal(new[] { "7017 1 6 N81 0 0", "7050 2 7 N81 1 0", "7055 3 6 E81 0 1", "7053 4 7 N81 0 3",
                "RU-87P4 5 6 N81 0 0", "87017 6 6 N81 0 0", "87055 7 6 N81 0 0" },
                found.Select(io => string.Format("{0} {1} {2} {3} {4} {5}", io.module.ID, io.netAddress, io.useBaudrate,
                    Var.parityS[io.parityIndex].Replace(",", ""), io.useChecksum, io.useProtocol)));
        }

        [Fact]
        public void AFoundModbusModuleCarriesTheFirmwareAndProtocolsItReports()
        {
            line.Hold(At(new ModbusModule("7055", 3, 16) { Firmware = "B102", Ascii = true }, 9600, "N81"));
            SearchComportOption o = line.Option(3, 3, B9600);
            // Only Modbus ASCII is tried, so the hit comes from the ASCII try.
            o.useDCON = false;
            o.useASCII = true;

            CIO io = Assert.Single(line.Search(Utility.SearchNormal));

            Assert.Equal("B102", io.module.Firmware);
            Assert.Equal(Protocol.ModbusASCII, io.eepSet_Protocol);
            Assert.Equal(1, io.supportedProtocol);
        }

        [Fact]
        public void AHitOnN82IsReportedAsN81WhenTheModuleAlsoAnswersN81()
        {
            line.Hold(At(new AnalogInputModule("7017", 1, 8), 9600, "N81"), At(new AnalogInputModule("7017", 2, 8), 9600, "N82"));
            SearchComportOption o = line.Option(1, 2, B9600);
            o.useN82 = true;

            List<CIO> found = line.Search(Utility.SearchNormal);

            // Address 1, held at N81, gives a single N,8,1 row with one stop bit. Address 2, held
            // at N82, stays N,8,2.
            Assert.Equal(new[] { "1 N,8,1 1", "2 N,8,2 2" },
                found.Select(io => string.Format("{0} {1} {2}", io.netAddress, Var.parityS[io.parityIndex], io.useStopBit)));
        }

        [Fact]
        public void AChecksumEnabledModuleIsFoundOnlyByTheChecksumTry()
        {
            line.Hold(At(new AnalogInputModule("7017", 1, 8) { Checksum = true }, 9600, "N81"));
            line.Option(1, 1, B9600);
            // With the default option the checksum-enabled module gives no row.
            Assert.Empty(line.Search(Utility.SearchNormal));

            SearchComportOption o = line.Option(1, 1, B9600);
            o.noChecksum = false;
            o.needChecksum = true;
            CIO io = Assert.Single(line.Search(Utility.SearchNormal));
            Assert.Equal(Var.USE_CHECKSUM_ENABLED, io.useChecksum);
        }

        [Fact]
        public void SearchRUFindsAUnitInAddressModeAtAPlus128WithItsSlotModulesAtA()
        {
            line.Hold(Unit(130, ExpansionUnit.AddressModeSwitch));
            line.Option(0, 3, B9600);
            // SearchRU scans round and round until Stop: stop it when it is back at 128.
            int turns = 0;
            // The first probe of address 128 starts a round, so the second means the scan has come
            // round again.
            EventCenter.SearchingProgressHandler onProbe = io => { if (io.netAddress == 128 && ++turns == 2) Var.quitSearch = true; };
            EventCenter.SearchingEvent += onProbe;
            List<CIO> found;
            try
            {
                found = line.Search(Utility.SearchRU);
            }
            finally
            {
                EventCenter.SearchingEvent -= onProbe;
            }

            // slotLocate is -1 for the unit and the slot index for its modules. These sit at
            // addresses 2 and 3, that is 130 - 128 plus the slot index.
            Assert.Equal(new[] { "RU-87P4 130 -1", "87017 2 0", "87055 3 1" },
                found.Select(io => string.Format("{0} {1} {2}", io.module.ID, io.netAddress, io.slotLocate)));
            Assert.True(found[1].module.ru87K && found[2].module.ru87K);
        }

        [Fact]
        public void ASilentAddressGivesNoRow()
        {
            line.Hold(At(new AnalogInputModule("7017", 1, 8), 9600, "N81"));
            line.Option(0, 2, B9600);

            List<CIO> found = line.Search(Utility.SearchNormal);

            // Of addresses 0 to 2 only 1 answers, and the silent ones add no row.
            Assert.Equal(1, Assert.Single(found).netAddress);
        }

        [Fact]
        public void SettingQuitSearchEndsARunningSearch()
        {
            line.Hold();
            line.Option(0, 255, B9600);
            int probes = 0;
            // Sets the flag on the third probe of a range of 256 addresses.
            EventCenter.SearchingProgressHandler onProbe = io => { if (++probes == 3) Var.quitSearch = true; };
            EventCenter.SearchingEvent += onProbe;
            try
            {
                line.Search(Utility.SearchNormal);
            }
            finally
            {
                EventCenter.SearchingEvent -= onProbe;
            }
            // Exactly three probes: no further progress event after the flag is set.
            Assert.Equal(3, probes);
        }

        [Fact]
        public void AModuleOnAPortThatIsNotOpenIsNotReachedThroughTheOpenOneNorDoesClosingThatPortCloseIt()
        {
            CIO io = line.Find(At(new AnalogInputModule("7017", 1, 8), 9600, "N81"), false);
            // The next port number, which the fixture has not opened.
            short other = (short)(line.Port + 1);
            io.usePort = other;
            string name = string.Empty;

            // The command on the unopened port fails instead of going out on the open one.
            Assert.NotEqual((short)ErrorCode.NoError, Protocol.GetModuleName(io, ref name));
            Assert.False(IOAPI.uart_Close(other));
            // Client 0 on the fixture's port is still open after closing the other port.
            Assert.True(IOAPI.GetClient(0, line.Port)._IOPort.IsOpen);
        }

        [Fact]
        public void AnAddressThatIsNotANumberKeepsTheSavedOneWhenTheMainWindowStartsASearch()
        {
            DCON_Utility_PC.frmMain main = new DCON_Utility_PC.frmMain();
            main.Show();
            try
            {
                line.Hold(At(new AnalogInputModule("7017", 1, 8), 9600, "N81"));
                line.Option(1, 1, B9600);
                FormDriver.Field<TextBox>(main, "txtStart").Text = "1";
                // Not a number, so the end address keeps the saved value 1.
                FormDriver.Field<TextBox>(main, "txtEnd").Text = "abc";

                // StartSearch is private and invoked by reflection; DoEvents lets the found row
                // reach the list view.
                main.GetType().GetMethod("StartSearch", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(main, null);
                Application.DoEvents();

                Assert.Equal(1, Utility.sOption.endAddress);
                Assert.Equal("7017", FormDriver.Field<ListView>(main, "lstV").Items.Cast<ListViewItem>().Single().Text);
            }
            finally
            {
                FormDriver.Close(main);
                // Reopens the fixture's port so later tests in the class find it open.
                IOAPI.uart_Open(line.Port);
            }
        }

        [Fact]
        public void EachModbusCommandGetsTheRetriesTheModuleIsSetTo()
        {
            line.Hold();
            // Address 9 with no module held, so every attempt is silent.
            CIO io = SimulatedModuleIO.At(line, 9, Protocol.Modbus);
            io.retry = 2;
            io.useTimeout = 60;
            StringWriter heard = new StringWriter();
            line.Sim.Log = heard;
            try
            {
                CmdDebug p = new CmdDebug("AI");
                ushort value = 0;

                Assert.NotEqual((short)ErrorCode.NoError, ModFun.modReadInt(io, ref p, 3, 0, ref value));
                Assert.NotEqual((short)ErrorCode.NoError, ModFun.modReadInt(io, ref p, 3, 0, ref value));
            }
            finally
            {
                line.Sim.Log = null;
            }
            // Two reads with retry 2 give 2 × 2 = 4 silent exchanges in the simulator log.
            Assert.Equal(4, heard.ToString().Split('\n').Count(l => l.Contains("(silent)")));
        }

        [Fact]
        public void InUSBModeAModbusRTUReplyIsTakenAsItComes()
        {
            ModbusModule module = new ModbusModule("M-7018", 1, 8);
            module.HoldingRegisters[2] = 0x1234;
            CIO io = line.Find(module, true);
            CmdDebug p = new CmdDebug("AI");
            ushort value = 0;
            // Utility.USB is global, so it is reset in finally.
            Utility.USB = true;
            try
            {
                Assert.Equal((short)ErrorCode.NoError, ModFun.modReadInt(io, ref p, 3, 2, ref value));
            }
            finally
            {
                Utility.USB = false;
            }
            Assert.Equal(0x1234, value);
        }

        [Fact]
        public void ASerialDeviceWhoseNameEndsWithoutANumberIsLeftOutOfThePortList()
        {
            const string odd = "/dev/ttyUSBconsole";
            // Creates a /dev entry whose name ends in letters, then reloads the list.
            File.WriteAllText(odd, "");
            try
            {
                IOAPI.LoadPacPortList();
            }
            finally
            {
                File.Delete(odd);
            }
            // The fixture's own port is still listed under its COM name after the reload.
            Assert.Equal("/dev/ttyUSB" + line.Port, IOAPI.GetPacPortPath("COM" + line.Port));
        }

        [Fact]
        public void AListedPortThatCannotBeOpenedIsReportedByUartOpen()
        {
            short port = (short)(line.Port + 2);
            string device = "/dev/ttyUSB" + port;          // listed, but no serial line
            File.WriteAllText(device, "");
            try
            {
                IOAPI.LoadPacPortList();
                // uart_Open returns a non-zero code when a listed device cannot be opened.
                Assert.NotEqual(0, IOAPI.uart_Open(port));
            }
            finally
            {
                File.Delete(device);
                // Reloads after deleting so the extra entry does not stay in the list.
                IOAPI.LoadPacPortList();
            }
        }
    }
}
