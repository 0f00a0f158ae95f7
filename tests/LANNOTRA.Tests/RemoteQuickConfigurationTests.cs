/*
 * Runs the remote quick configuration plug-in against a simulated 7017 on a shared SimulatedLine.
 * It opens the plug-in's modal window through Utility.LoadDLL and clicks its buttons from a
 * WinForms timer that fires inside that window's message loop. SearchAndApply collects what the
 * window shows, Record captures the frames the simulator hears during the apply, and
 * ReadConfiguration then asks the module for its configuration directly. The tests change global
 * state (search option, config path, OffLineIO tables). Each instance therefore snapshots those
 * values in its field initializers, and Dispose puts them back after the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LANNOTRA;
using ModuleSim;
using Xunit;

namespace LANNOTRA.Tests
{
    /// <summary>
    /// The remote INIT* quick configuration plug-in (UI_Remote.dll) as the program loads it,
    /// driven from a timer inside its modal window, over a simulated module in INIT mode.
    /// </summary>
    public class RemoteQuickConfigurationTests : IClassFixture<SimulatedLine>, IDisposable
    {
        readonly SimulatedLine line;
        /// <summary>
        /// Field initializers run when xUnit builds the instance for each test, before the
        /// constructor body. These fields thus hold the global values as they were before this
        /// test.
        /// </summary>
        readonly SearchComportOption savedOption = Utility.sOption;
        readonly string savedPath = Document.remoteConfigPath;
        readonly List<string> savedTitles = OffLineIO.AutoConfigTitle[0], savedCmds = OffLineIO.AutoConfigCmd[0];
        readonly string savedID = OffLineIO.slotID[0], savedOldPath = OffLineIO.oldPath, savedOldFile = OffLineIO.oldFile;
        readonly bool savedUseDefault = OffLineIO.useDefaultINI;
        readonly List<string> frames = new List<string>();

        /// <summary>
        /// The line is shared by all tests in the class. Option(0, 0) runs after the snapshot, so
        /// whatever it changes in Utility.sOption is reverted by Dispose.
        /// </summary>
        public RemoteQuickConfigurationTests(SimulatedLine line)
        {
            this.line = line;
            line.Option(0, 0);
        }

        public void Dispose()
        {
            // Detaches the log first so the simulator no longer writes into a finished test's
            // writer.
            line.Sim.Log = null;
            Utility.sOption = savedOption;
            Document.remoteConfigPath = savedPath;
            OffLineIO.AutoConfigTitle[0] = savedTitles;
            OffLineIO.AutoConfigCmd[0] = savedCmds;
            OffLineIO.slotID[0] = savedID;
            OffLineIO.oldPath = savedOldPath;
            OffLineIO.oldFile = savedOldFile;
            OffLineIO.useDefaultINI = savedUseDefault;
        }

        /// <summary>What the window showed after a search and an apply.</summary>
        class Shown
        {
            public string Module, Comment, Status;
            public List<string> Results = new List<string>();
        }

        /// <summary>
        /// Searches nested controls too and takes the first match. A missing name throws
        /// IndexOutOfRangeException, which SearchAndApply catches and reports.
        /// </summary>
        static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        // the frames the simulator gets while the action runs
        void Record(Action action)
        {
            // Wrapped with TextWriter.Synchronized so writes from any thread are serialized.
            // frames grows over every call in a test, one entry per non-empty line.
            StringWriter log = new StringWriter();
            line.Sim.Log = TextWriter.Synchronized(log);
            action();
            line.Sim.Log = null;
            frames.AddRange(log.ToString().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
        }

        // loads the plug-in as the toolbar button does, searches, runs between, applies the chosen file
        Shown SearchAndApply(Action between)
        {
            Shown shown = new Shown();
            Exception failure = null;
            // Ticks every 100 ms on the UI thread; until the form named RemoteConfig is open, the
            // tick just returns.
            Timer driver = new Timer { Interval = 100 };
            driver.Tick += delegate
            {
                Form window = Application.OpenForms["RemoteConfig"];
                if (window == null)
                    return;
                // Stopped before the clicks so the steps run only once.
                driver.Stop();
                try
                {
                    Find<Button>(window, "search").PerformClick();
                    shown.Module = Find<Label>(window, "module").Text;
                    between();
                    Record(() => Find<Button>(window, "apply").PerformClick());
                    shown.Comment = Find<TextBox>(window, "comment").Text;
                    shown.Status = Find<Label>(window, "status").Text;
                    shown.Results.AddRange(Find<ListBox>(window, "results").Items.Cast<string>());
                }
                catch (Exception e)
                {
                    // The exception is kept, not rethrown, so the window still closes and LoadDLL
                    // can return; it is asserted afterwards.
                    failure = e;
                }
                window.Close();
            };
            driver.Start();
            bool loaded;
            try
            {
                // Blocks while the modal window is open; the timer's tick is what closes it.
                loaded = Utility.LoadDLL(Platform.GetAppPath() + @"\system\ioLib\UI_Remote.dll", "LANNOTRA", "RemoteConfig");
            }
            finally
            {
                driver.Dispose();
            }
            Assert.True(loaded);
            Assert.Null(failure);
            return shown;
        }

        // "$AA2" at the given line settings: "!AATTCCFF"
        string ReadConfiguration(int baudCode, short address, short checksum)
        {
            // Opens the fixture's port at Var.BaudRateSelection[baudCode] with 8 data bits and 1
            // stop bit, then asks once with a 300 ms timeout and returns the reply as received,
            // leading "!" included.
            IOAPI.uart_Open(line.Port, Var.BaudRateSelection[baudCode], 8, 0, 1);
            CIO io = new CIO();
            io.usePort = line.Port;
            io.useBaudrate = baudCode;
            io.useDataBit = 8;
            io.useStopBit = 1;
            io.useChecksum = checksum;
            io.netAddress = address;
            io.useTimeout = 300;
            io.retry = 1;
            short size = 0, wT = 0;
            string rec = string.Empty;
            // The address is written as two hex digits: 0x10 sends "$102", address 0 sends "$002".
            IOAPI.doDCONCmd(io, new CmdDebug("GetModuleConfig"), ref size, string.Format("${0:X2}2", address), ref rec, ref wT);
            return rec;
        }

        [Fact]
        public void TheShippedFileSetsTheModuleInInitModeWhichAnswersAtItsNewSettingsAfterAPowerReset()
        {
            AnalogInputModule module = new AnalogInputModule("7017", 1, 8) { InitPin = true, SupportedProtocol = 1 };
            line.Hold(module);

            Shown shown = SearchAndApply(delegate { });

            Assert.Equal("Found: ID 7017   Firmware A100   Protocol DCON (can be set to Modbus RTU)", shown.Module);
            Assert.Contains("Sample quick configuration of a remote 7017: address 10h, 19200 N,8,1, checksum enabled,", shown.Comment);
            Assert.Contains("   Address 10h (16), 19200, N,8,1, checksum enabled, type code 07h, protocol DCON", shown.Comment);
            // Runs of spaces in each result row are collapsed before comparing, so column padding
            // does not matter.
            Assert.Equal(new[] { "C00 MODULE_CONFIG %0010070740 OK", "C01 CHANNEL_ENABLE_STATUS $0050F OK" },
                shown.Results.Select(r => string.Join(" ", r.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))));
            Assert.Equal(Var.remoteConfigInfo, shown.Status);
            // During the apply, a frame to address 00 was answered with "!01".
            Assert.Contains(frames, f => f.Contains("$00P0\\r -> !01\\r"));
            // While INIT is held, the module still answers at address 00, baud code 6 and no
            // checksum, yet reports address 10h in its reply.
            Assert.Equal("!10070740", ReadConfiguration(6, 0, 0));
            Assert.Equal(0x0F, module.ChannelEnable);

            module.InitPin = false;     // INIT* released, power reset
            // After INIT is released, it answers at the new settings: address 10h, baud code 7 and
            // checksum on.
            Assert.Equal("!10070740", ReadConfiguration(7, 0x10, 1));
        }

        [Fact]
        public void AModuleStoredAt1200WithEvenParityIsFoundInInitModeAndKeepsItsSettings()
        {
            AnalogInputModule module = new AnalogInputModule("7017", 1, 8) { InitPin = true, Line = LineSettings.Parse(1200, "E81") };
            line.Hold(module);
            CIO io = SimulatedModuleIO.At(line, 0, Protocol.DCON);
            string id = string.Empty;
            int err = 0;

            // Var.ErrorCodeStr[err] is the message shown if the search fails.
            Assert.True(Utility.SearchINITIO(io, ref id, ref err), Var.ErrorCodeStr[err]);

            Assert.Equal("7017", id);
            // The search must not rewrite the module's stored line settings.
            Assert.Equal("1200 E81", module.Line.ToString());
        }

        [Fact]
        public void AModuleThatLeftInitModeBeforeTheApplyIsRefusedAfterTheInitPinCheck()
        {
            AnalogInputModule module = new AnalogInputModule("7017", 1, 8) { InitPin = true, SupportedProtocol = 1 };
            line.Hold(module);

            // INIT is released after the search and before the apply.
            Shown shown = SearchAndApply(delegate { module.InitPin = false; });

            Assert.Equal("The module does not answer in INIT mode.\n" + Var.remoteINIConfigError, shown.Status);
            Assert.Empty(shown.Results);
            // The only frame heard is one at 9600 N81 to address 00 that got no answer; no
            // configuration command follows it.
            Assert.Equal(new[] { "9600 N81 $00M\\r -> (silent)" }, frames);
            // Settings stay at address 01, read at baud code 6 without checksum.
            Assert.Equal("!01080600", ReadConfiguration(6, 1, 0));
        }

        [Fact]
        public void ACommandLineWithABadFormatIsReportedAndTheFileIsNotSent()
        {
            // Copy folder named after the fixture's port. The trailing slash is needed because
            // file names are appended by plain concatenation, as with savedPath.
            string folder = Path.Combine(Path.GetTempPath(), "remote_config-" + line.Port) + "/";
            Directory.CreateDirectory(folder);
            // Copies the shipped R0_7017.ini, changing only the value of C01.
            File.WriteAllLines(folder + "R0_7017.ini", File.ReadAllLines(savedPath + "R0_7017.ini")
                .Select(l => l == "C01=2450F21F" ? "C01=2A50F21F" : l));
            Document.remoteConfigPath = folder;
            AnalogInputModule module = new AnalogInputModule("7017", 1, 8) { InitPin = true };
            line.Hold(module);
            try
            {
                Shown shown = SearchAndApply(delegate { });

                Assert.Contains("   C01  CHANNEL_ENABLE_STATUS    2A50F21F   <- bad format", shown.Comment);
                Assert.Equal(new[] { "C01  CHANNEL_ENABLE_STATUS  2A50F21F: bad format, not sent" }, shown.Results);
                Assert.Equal("1 command(s) of R0_7017.ini have a bad format: nothing was sent.", shown.Status);
                // One bad line stops the whole file: no frame reaches the simulator.
                Assert.Empty(frames);
                Assert.Equal("!01080600", ReadConfiguration(6, 0, 0));
            }
            finally
            {
                // Removes the copy; remoteConfigPath itself is put back by Dispose.
                Directory.Delete(folder, true);
            }
        }
    }
}
