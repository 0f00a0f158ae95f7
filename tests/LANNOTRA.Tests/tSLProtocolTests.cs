/*
 * Tests tSLProtocol reads over Modbus against a plain ModbusModule named STACKLIGHT at address 1.
 * Each test presets registers in the simulated module and then checks the value the protocol call
 * returns.
 */
using LANNOTRA;
using ModuleSim;
using Xunit;

namespace LANNOTRA.Tests
{
    public class tSLProtocolTests : IClassFixture<SimulatedLine>
    {
        readonly ModbusModule light = new ModbusModule("STACKLIGHT", 1, 1024);
        readonly CIO io;

        public tSLProtocolTests(SimulatedLine line)
        {
            line.Hold(light);
            io = SimulatedModuleIO.At(line, 1, Protocol.Modbus);
        }

        [Fact]
        public void TheDIFilterIsReadFromTheModule()
        {
            // The DI filter is taken from holding register 0xC9.
            light.HoldingRegisters[0xC9] = 25;
            CmdDebug p = new CmdDebug("StackLight");
            short filter = 0;

            Assert.Equal((short)ErrorCode.NoError, tSLProtocol.GetStackLightDI_Filter(io, ref p, ref filter));

            Assert.Equal(25, filter);
        }

        [Fact]
        public void ACombinatorialTimeIsTwoInputRegistersLowWordFirstFrom6WithFourInputsElseFrom8()
        {
            // Channel 1's time lies two registers past the base, low word first. From base 6,
            // 0x1234<<16 | 0x5678 gives 0x12345678. From base 8, 0x0001<<16 | 0x0002 gives
            // 0x00010002.
            light.InputRegisters[6 + 2] = 0x5678;
            light.InputRegisters[7 + 2] = 0x1234;
            light.InputRegisters[8 + 2] = 0x0002;
            light.InputRegisters[9 + 2] = 0x0001;
            CmdDebug p = new CmdDebug("StackLight");
            uint time = 0;

            // The module's diCh decides the base: 4 inputs start at register 6 and 8 inputs start
            // at register 8.
            io.module.diCh = 4;
            Assert.Equal((short)ErrorCode.NoError, tSLProtocol.GetStackLight_CombinatorialTime(io, ref p, 1, ref time));
            Assert.Equal(0x12345678u, time);

            io.module.diCh = 8;
            Assert.Equal((short)ErrorCode.NoError, tSLProtocol.GetStackLight_CombinatorialTime(io, ref p, 1, ref time));
            Assert.Equal(0x00010002u, time);
        }
    }
}
