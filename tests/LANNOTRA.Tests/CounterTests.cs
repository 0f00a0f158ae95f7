/*
 * Checks the CFProtocol counter read and clear calls against simulated counter modules on the
 * shared SimulatedLine, once with a module found with false and once with a Modbus module found
 * with true. Each test feeds pulses into the module's inputs, reads the count, clears it and reads
 * again. A last test checks that a protocol value ClearCounter_CF does not handle returns CmdError
 * and leaves the module's count alone.
 */
using LANNOTRA;
using ModuleSim;
using Xunit;

namespace LANNOTRA.Tests
{
    /// <summary>
    /// xUnit builds one SimulatedLine for the whole class and passes that same instance to each
    /// test's constructor, so every test here works on the same line.
    /// </summary>
    public class CounterTests : IClassFixture<SimulatedLine>
    {
        readonly SimulatedLine line;

        public CounterTests(SimulatedLine line)
        {
            this.line = line;
        }


        [Fact]
        public void GetCounterReadsThePulsesCountedAndClearCounterSetsItToZero()
        {
            CounterModule module = new CounterModule("7080", 1, 2);
            CIO io = line.Find(module, false);
            module.Inputs.Pulse(1, 300);
            CmdDebug p = new CmdDebug("CF");
            // Starting at -1 means a read that never wrote count could not pass the check for 300.
            int count = -1;

            Assert.Equal((short)ErrorCode.NoError, CFProtocol.GetCounter_Freq_CF(io, ref p, 1, 0, ref count));
            Assert.Equal(300, count);
            Assert.Equal((short)ErrorCode.NoError, CFProtocol.ClearCounter_CF(io, ref p, 1));
            // The second read returning 0 shows the clear reached the module, not just the local
            // variable.
            Assert.Equal((short)ErrorCode.NoError, CFProtocol.GetCounter_Freq_CF(io, ref p, 1, 0, ref count));
            Assert.Equal(0, count);
        }

        [Fact]
        public void OverModbusRTUTheCounterIsTwoRegistersLowWordFirstAndACoilClearsIt()
        {
            ModbusCounterModule module = new ModbusCounterModule("7080", 1, 2);
            CIO io = line.Find(module, true);
            // 70000 is above 65535, so it needs both registers: low word 70000 & 0xFFFF = 4464,
            // high word 1. Reading 70000 back whole checks that the halves are joined in that
            // order.
            module.Inputs.Pulse(1, 70000);
            CmdDebug p = new CmdDebug("CF");
            int count = -1;

            Assert.Equal((short)ErrorCode.NoError, CFProtocol.GetCounter_Freq_CF(io, ref p, 1, 0, ref count));
            Assert.Equal(70000, count);
            Assert.Equal((short)ErrorCode.NoError, CFProtocol.ClearCounter_CF(io, ref p, 1));
            Assert.Equal((short)ErrorCode.NoError, CFProtocol.GetCounter_Freq_CF(io, ref p, 1, 0, ref count));
            Assert.Equal(0, count);
        }

        [Fact]
        public void ClearCounterWithAProtocolOutsideItsSwitchIsACommandErrorAndSendsNothing()
        {
            CounterModule module = new CounterModule("7080", 1, 2);
            CIO io = line.Find(module, false);
            module.Inputs.Pulse(0, 5);
            // Setting useProtocol to 4 after Find makes ClearCounter_CF take no protocol branch.
            io.useProtocol = 4;
            CmdDebug p = new CmdDebug("CF");

            Assert.Equal((short)ErrorCode.CmdError, CFProtocol.ClearCounter_CF(io, ref p, 0));
            // Channel 0 still holding its 5 pulses shows no clear command reached the module.
            Assert.Equal(5u, module.Inputs.Counts[0]);
        }
    }
}
