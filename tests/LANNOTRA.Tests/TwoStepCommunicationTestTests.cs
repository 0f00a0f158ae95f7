/*
 * Drives frmDebug against the shared SimulatedLine. Test 1 (btnINITTest) queries a module held in
 * INIT mode and lists the settings it decodes in lstEvent1. It enables btnNormalTest only on
 * success. Test 2 (btnNormalTest) then reads the module's name at those settings a hundred times,
 * lists each read in lstEvent2, and ends with a result box. Every click is expected to raise
 * exactly one message box.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DCON_Utility_PC;
using LANNOTRA;
using ModuleSim;
using Xunit;

namespace LANNOTRA.Tests
{
    /// <summary>The two-step communication test (frmDebug, toolbar "debug") against the simulated line.</summary>
    public class TwoStepCommunicationTestTests : IClassFixture<SimulatedLine>, System.IDisposable
    {
        readonly SimulatedLine line;
        readonly SearchComportOption savedOption = Utility.sOption;
        readonly frmDebug debug;

        public TwoStepCommunicationTestTests(SimulatedLine line)
        {
            this.line = line;
            line.Option(1, 1, 6);
            debug = new frmDebug();
            FormDriver.Show(debug);
        }

        public void Dispose()
        {
            FormDriver.Close(debug);
            Utility.sOption = savedOption;
        }

        List<string> Lines(string list)
        {
            return FormDriver.Field<ListBox>(debug, list).Items.Cast<string>().ToList();
        }

        [Fact]
        public void Test1DecodesTheSettingsOfAModuleInInitModeAndTest2ReadsItsNameAtThemAHundredTimes()
        {
            // These settings trace into the expected lines: 0x12 shows as "18[12h]", E81 as
            // "E,8,1", and Checksum as "Enable".
            AnalogInputModule module = new AnalogInputModule("7017", 0x12, 8) { InitPin = true, Checksum = true, Firmware = "B205" };
            module.Line = LineSettings.Parse(19200, "E81");
            line.Hold(module);

            FormDriver.Box box = Assert.Single(FormDriver.Click(debug, "btnINITTest_Click"));

            Assert.Equal("INIT* to GND test OK!", box.Caption);
            // SkipWhile drops the lines before the heading; Take(7) keeps the heading and its six
            // settings.
            Assert.Equal(new[] { "Check module 7017 communication parameters as below", "Module Firmware = B205",
                "Protocol = DCON", "Net Address = 18[12h]", "Baudrate = 19200", "Data format = E,8,1", "Checksum = Enable" },
                Lines("lstEvent1").SkipWhile(l => !l.StartsWith("Check module")).Take(7));
            Assert.True(FormDriver.Field<Button>(debug, "btnNormalTest").Enabled);

            // From here the module answers only at its own settings, so Test 2 must use what Test
            // 1 decoded.
            module.InitPin = false;     // INIT* to normal, power reset
            box = Assert.Single(FormDriver.Click(debug, "btnNormalTest_Click"));

            Assert.Equal("Test Result", box.Caption);
            Assert.Contains("ret error count = 0\n", box.Text);
            List<string> reads = Lines("lstEvent2");
            Assert.Equal(100, reads.Count);
            // Each line carries an index, the id, the command $12M for address 12, the reply
            // !127017 and a time.
            Assert.All(reads, l => Assert.Matches(@"^\[\d+\] id = 7017 cmd = \$12M rec = !127017 time = .*ms, OK$", l));
        }

        [Fact]
        public void PickingAnotherPortAfterTest1LeavesTest2TheDecodedSettings()
        {
            AnalogInputModule module = new AnalogInputModule("7017", 0x12, 8) { InitPin = true };
            module.Line = LineSettings.Parse(19200, "E81");
            line.Hold(module);
            Assert.Equal("INIT* to GND test OK!", Assert.Single(FormDriver.Click(debug, "btnINITTest_Click")).Caption);

            ComboBox ports = FormDriver.Field<ComboBox>(debug, "cboComport");
            // Toggling between 0 and 1 always changes the selection, whichever port was picked.
            ports.SelectedIndex = ports.SelectedIndex == 0 ? 1 : 0;
            module.InitPin = false;
            FormDriver.Box box = Assert.Single(FormDriver.Click(debug, "btnNormalTest_Click"));

            Assert.Contains("ret error count = 0\n", box.Text);
        }

        // a module whose $AA2 reply comes back cut short, as line noise leaves it
        class ShortConfigReply : AnalogInputModule
        {
            public ShortConfigReply() : base("7017", 1, 8) { InitPin = true; }
            protected override string Command(char lead, string body)
            {
                // The reply to "$" + "2" (the $AA2 query) is a shortened "!0040"; every other
                // command gets the normal answer.
                return lead == '$' && body == "2" ? "!0040" : base.Command(lead, body);
            }
        }

        [Fact]
        public void AShortConfigReplyInTest1IsReportedAndTheNextTest1CanOpenThePort()
        {
            line.Hold(new ShortConfigReply());
            Assert.Equal("Exception at INIT* to GND test", Assert.Single(FormDriver.Click(debug, "btnINITTest_Click")).Caption);

            // A second Test 1 that succeeds shows the exception left the port free to open again.
            line.Hold(new AnalogInputModule("7017", 1, 8) { InitPin = true });
            Assert.Equal("INIT* to GND test OK!", Assert.Single(FormDriver.Click(debug, "btnINITTest_Click")).Caption);
        }

        [Fact]
        public void AModuleNotInInitModeFailsTest1AndTest2StaysDisabled()
        {
            line.Hold(new AnalogInputModule("7017", 1, 8));

            FormDriver.Box box = Assert.Single(FormDriver.Click(debug, "btnINITTest_Click"));

            Assert.Equal("INIT* to GND test failed!", box.Caption);
            // No reply arrived (rec length 0), and the box adds the advice to check INIT* and
            // power.
            Assert.Matches(@"^rec length = 0 Error code = 15 time = \d+ms\nCheck INIT\* to GND state and reset the power, then try again$", box.Text);
            Assert.Equal("INIT* to GND test failed!", Lines("lstEvent1").Last());
            Assert.False(FormDriver.Field<Button>(debug, "btnNormalTest").Enabled);
        }
    }
}
