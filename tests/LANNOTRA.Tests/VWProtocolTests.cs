/*
 * Tests VWProtocol's frequency-range calls against a simulated vibrating-wire module held at
 * address 1 on a shared SimulatedLine. Each test builds a CIO for address 1 with DCON or Modbus
 * and a CmdDebug that records the command sent (cmd) and the reply (rec). The tests then check the
 * returned ErrorCode, the index read back and the module's own FreqIndex.
 */
using LANNOTRA;
using ModuleSim;
using Xunit;

namespace LANNOTRA.Tests
{
    public class VWProtocolTests : IClassFixture<SimulatedLine>
    {
        readonly SimulatedLine line;
        readonly VibratingWireModule vw = new VibratingWireModule("VW", 1);

        public VWProtocolTests(SimulatedLine line)
        {
            this.line = line;
            // xUnit makes a new class instance for each test, so each test holds a freshly built
            // module with its default state.
            line.Hold(vw);
        }

        [Fact]
        public void TheFrequencyRangeSetIsReadBack()
        {
            CIO io = SimulatedModuleIO.At(line, 1, Protocol.DCON);
            CmdDebug p = new CmdDebug("VW");
            short freqIndex = 0;

            Assert.Equal((short)ErrorCode.NoError, VWProtocol.SetVW_FreqIndex(io, ref p, 3));
            Assert.Equal((short)ErrorCode.NoError, VWProtocol.GetVW_FreqIndex(io, ref p, ref freqIndex));

            Assert.Equal(3, freqIndex);
            // p keeps only the last exchange, so rec is the Get reply, which ends in the index 3.
            Assert.Equal("!013", p.rec);
        }

        [Fact]
        public void AFrequencyIndexIsSentModuloTheFiveRanges()
        {
            CIO io = SimulatedModuleIO.At(line, 1, Protocol.DCON);
            CmdDebug p = new CmdDebug("VW");

            // 7 is outside the five ranges, and 7 mod 5 gives 2, so both the command and the
            // stored index carry 2.
            Assert.Equal((short)ErrorCode.NoError, VWProtocol.SetVW_FreqIndex(io, ref p, 7));

            Assert.Equal("$01VS2", p.cmd);
            Assert.Equal(2, vw.FreqIndex);
        }

        [Fact]
        public void ARangeReadTheModuleRefusesIsAResultStringError()
        {
            // A module of another kind answers at the same address, so the VW range query gets a
            // reply that fails the result check.
            line.Hold(new AnalogInputModule("7017", 1, 8));
            CIO io = SimulatedModuleIO.At(line, 1, Protocol.DCON);
            CmdDebug p = new CmdDebug("VW");
            short freqIndex = 4;

            Assert.Equal((short)ErrorCode.ResultStrCheckError, VWProtocol.GetVW_FreqIndex(io, ref p, ref freqIndex));

            // A failed read leaves the ref argument at its prior value.
            Assert.Equal(4, freqIndex);
        }

        [Fact]
        public void OverModbusTheRangeIsACommandErrorAndNothingIsSent()
        {
            // Presetting 1 makes an unchanged value prove that no command reached the module.
            vw.FreqIndex = 1;
            CIO io = SimulatedModuleIO.At(line, 1, Protocol.Modbus);
            CmdDebug p = new CmdDebug("VW");

            Assert.Equal((short)ErrorCode.CmdError, VWProtocol.SetVW_FreqIndex(io, ref p, 3));

            Assert.Equal(1, vw.FreqIndex);
        }
    }
}
