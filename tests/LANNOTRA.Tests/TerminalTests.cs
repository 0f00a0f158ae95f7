/*
 * Drives frmTerminal on the shared SimulatedLine the way a user would. Each test sets combo boxes
 * or txtCmd and clicks btnSendCmd through FormDriver. It then checks txtRec, lstEvent, the message
 * boxes raised, or the simulator log. The constructor sets the options for address 1 and baud code
 * 6, shows the form with 9600 picked, and sends the log to a per-test writer. Dispose reverses
 * these steps. Modules get their line settings through At, so they match the terminal's 9600 N81.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DCON_Utility_PC;
using LANNOTRA;
using ModuleSim;
using Xunit;

namespace LANNOTRA.Tests
{
    /// <summary>The terminal (frmTerminal, toolbar "terminal") against the simulated line.</summary>
    public class TerminalTests : IClassFixture<SimulatedLine>, System.IDisposable
    {
        readonly SimulatedLine line;
        /// <summary>
        /// Read at construction, before line.Option replaces Utility.sOption.
        /// </summary>
        readonly SearchComportOption savedOption = Utility.sOption;
        readonly frmTerminal terminal;
        /// <summary>
        /// If this stays empty, no byte reached the line.
        /// </summary>
        readonly StringWriter traffic = new StringWriter();

        public TerminalTests(SimulatedLine line)
        {
            this.line = line;
            line.Option(1, 1, 6);
            terminal = new frmTerminal();
            FormDriver.Show(terminal);
            Combo("cboBaudrate").SelectedItem = "9600";
            line.Sim.Log = traffic;
        }

        public void Dispose()
        {
            line.Sim.Log = null;
            FormDriver.Close(terminal);
            Utility.sOption = savedOption;
        }

        ComboBox Combo(string name)
        {
            return FormDriver.Field<ComboBox>(terminal, name);
        }

        TextBox Text(string name)
        {
            return FormDriver.Field<TextBox>(terminal, name);
        }

        static T At<T>(T m, int baud, string format) where T : Module
        {
            m.Line = LineSettings.Parse(baud, format);
            return m;
        }

        // picks the protocol, the model's ID and the address, then the named command of lstCmd
        void Pick(int protocol, string id, int address, string command)
        {
            Combo("cboProtocol").SelectedIndex = protocol;
            Combo("cboModel").SelectedItem = "7K Series";
            Combo("cboIOList").SelectedItem = id;
            // The slot index serves as the address: 5 gives "$055FF" for CHANNEL_ENABLE_STATUS.
            Combo("cboSlot").SelectedIndex = address;
            ListBox lstCmd = FormDriver.Field<ListBox>(terminal, "lstCmd");
            // A name that lstCmd does not list gives -1, which leaves no command picked.
            lstCmd.SelectedIndex = lstCmd.Items.IndexOf(command);
        }

        string Send(string command)
        {
            // With null, the command that Pick placed in txtCmd is sent.
            if (command != null)
                Text("txtCmd").Text = command;
            // FormDriver.Click returns the message boxes shown; an empty list means none came up.
            Assert.Empty(FormDriver.Click(terminal, "btnSendCmd_Click"));
            return Text("txtRec").Text;
        }

        [Fact]
        public void ACommandPickedOrTypedGoesToTheModuleAndItsReplyShowsForDconModbusRtuAndModbusAscii()
        {
            // The RTU module sits at address 3 with DI 0 set; the ASCII module sits at address 4
            // with DI 1 set.
            ModbusModule rtu = At(new ModbusModule("7055", 3, 8), 9600, "N81");
            ModbusModule ascii = At(new ModbusModule("7053", 4, 16) { Ascii = true }, 9600, "N81");
            rtu.DiscreteInputs[0] = ascii.DiscreteInputs[1] = true;
            line.Hold(At(new AnalogInputModule("7017", 1, 8), 9600, "N81"), rtu, ascii);

            Pick(0, "7017", 5, "CHANNEL_ENABLE_STATUS");
            Assert.Equal("$055FF", Text("txtCmd").Text);
            // The typed "$01M" replaces the picked command and goes to the 7017 at address 1.
            Assert.Equal("!017017", Send("$01M"));

            Pick(1, "7055", 3, "READ_DI");
            // Address 03, function 02, start 0000, count 0008.
            Assert.Equal("03 02 00 00 00 08", Text("txtCmd").Text);
            // Address 03, function 02, one data byte 01 (DI 0 on), then the two CRC bytes.
            Assert.Equal("03 02 01 01 61 F0 ", Send(null));

            Pick(2, "7053", 4, "READ_DI");
            // Count 0x10 = 16 inputs of the 7053.
            Assert.Equal(":040200000010", Text("txtCmd").Text);
            // Data bytes 02 00 (DI 1 on). LRC: 04+02+02+02+00 = 0x0A, and its two's complement is
            // F6.
            Assert.Equal(":0402020200F6", Send(null));
        }

        [Fact]
        public void APickedChannelCommandAddressesItsOwnChannel()
        {
            // The channel in the command follows the name: CH9 gives C9, CH3 gives S3, and CH1
            // gives P1.
            Pick(0, "7019Z", 5, "CH9_TEMPERATURE_OFFSET");
            Assert.Equal("@05A2C9T00", Text("txtCmd").Text);
            Pick(0, "7024U", 5, "CH3_AO_SAFE_VALUE_EEP");
            Assert.Equal("~056S3+00.000", Text("txtCmd").Text);
            Pick(0, "7026", 5, "CH1_AO_POWER_ON_VALUE_EEP");
            Assert.Equal("~056P1+00.000", Text("txtCmd").Text);
        }

        [Fact]
        public void EachCommandSentListsItsLineInTheEventList()
        {
            line.Hold(At(new AnalogInputModule("7017", 1, 8), 9600, "N81"));
            ListBox events = FormDriver.Field<ListBox>(terminal, "lstEvent");

            Send("$01M");

            string listed = Assert.Single(events.Items.Cast<string>());
            Assert.Contains("[ $01M ]; [ !017017 ]", listed);
            Assert.EndsWith("==>OK", listed);
        }

        [Fact]
        public void ACommandWithoutTheShapeOfItsProtocolIsNotSent()
        {
            line.Hold(At(new AnalogInputModule("7017", 1, 8), 9600, "N81"), At(new ModbusModule("7055", 1, 8), 9600, "N81"));

            Combo("cboProtocol").SelectedIndex = 0;
            // Each input here is rejected before sending; the empty log at the end shows that
            // nothing was written.
            Assert.Equal("", Send("$01M $01M"));
            Combo("cboProtocol").SelectedIndex = 1;
            Assert.Equal("", Send("01 46"));
            Combo("cboProtocol").SelectedIndex = 2;
            Assert.Equal("", Send("014600"));

            Assert.Equal("", traffic.ToString());
        }

        [Fact]
        public void AnRtuCommandWithATokenThatIsNotHexIsACommandStringFormatError()
        {
            line.Hold(At(new ModbusModule("7055", 1, 8), 9600, "N81"));
            Combo("cboProtocol").SelectedIndex = 1;
            Text("txtCmd").Text = "01 4G 00";

            // A non-hex token raises exactly one box, and nothing is written to the line.
            FormDriver.Box box = Assert.Single(FormDriver.Click(terminal, "btnSendCmd_Click"));

            Assert.Equal("Command String Format Error", box.Text);
            Assert.Equal("", traffic.ToString());
        }

        [Fact]
        public void TheOthersModelListsTheOtherModules()
        {
            Combo("cboModel").SelectedItem = "Others";

            Assert.Contains("DDC6026", Combo("cboIOList").Items.Cast<string>());
        }

        [Fact]
        public void ATimeoutThatIsNotANumberSendsWithTheOptionsTimeout()
        {
            line.Hold(At(new AnalogInputModule("7017", 1, 8), 9600, "N81"));
            Combo("cboTimeout").Text = "abc";

            // The reply still arrives, so the unparsable text fell back to a working timeout.
            Assert.Equal("!017017", Send("$01M"));
        }

        [Fact]
        public void ACommandNoModuleAnswersShowsTheTimeoutText()
        {
            line.Hold(At(new AnalogInputModule("7017", 1, 8), 9600, "N81"));

            // No module holds address 02.
            Assert.Equal("TimeOut", Send("$02M"));
        }
    }
}
