/*
 * Tests BLEProtocol against a simulated Modbus module with 1024 registers, checking how MAC
 * addresses, passwords and device counts are packed into its registers. xUnit builds a new
 * instance for each test, so every test gets a fresh module, held on the shared line and reached
 * through a CIO at address 1.
 */
using LANNOTRA;
using ModuleSim;
using Xunit;

namespace LANNOTRA.Tests
{
    public class BLEProtocolTests : IClassFixture<SimulatedLine>
    {
        readonly ModbusModule ble = new ModbusModule("BLE", 1, 1024);
        readonly CIO io;

        public BLEProtocolTests(SimulatedLine line)
        {
            line.Hold(ble);
            io = SimulatedModuleIO.At(line, 1, Protocol.Modbus);
        }

        [Fact]
        public void TheMasterMacIsReadFromItsThreeInputRegistersHighByteFirst()
        {
            // The three words are joined high byte first, giving six bytes and so the MAC asserted
            // below.
            ble.InputRegisters[0x260] = 0x000D;
            ble.InputRegisters[0x261] = 0xE012;
            ble.InputRegisters[0x262] = 0x34AB;
            CmdDebug p = new CmdDebug("BLE");
            string mac = string.Empty;

            Assert.Equal((short)ErrorCode.NoError, BLEProtocol.GetBLE_Master_MAC(io, ref p, ref mac));

            Assert.Equal("00:0D:E0:12:34:AB", mac);
        }

        [Fact]
        public void ADevicePasswordIsWrittenTwoCharactersAWordAndReadBack()
        {
            CmdDebug p = new CmdDebug("BLE");
            string pwd = string.Empty;

            Assert.Equal((short)ErrorCode.NoError, BLEProtocol.SetBLE_Device_Password(io, ref p, "abc12"));
            Assert.Equal((short)ErrorCode.NoError, BLEProtocol.GetBLE_Password(io, ref p, ref pwd));

            // Two ASCII characters go into each register, the first in the high byte: "ab" is
            // 6162h, and the odd last character "2" is padded with a zero low byte.
            Assert.Equal(new ushort[] { 0x6162, 0x6331, 0x3200 },
                new[] { ble.HoldingRegisters[0x267], ble.HoldingRegisters[0x268], ble.HoldingRegisters[0x269] });
            Assert.Equal("abc12", pwd);
        }

        [Fact]
        public void APasswordOfMoreThanSixCharactersIsRefusedUnsent()
        {
            CmdDebug p = new CmdDebug("BLE");

            // Seven characters do not fit the three registers, so the call returns DataError and
            // writes nothing.
            Assert.Equal((short)ErrorCode.DataError, BLEProtocol.SetBLE_Device_Password(io, ref p, "abcdefg"));

            Assert.Equal(0, ble.HoldingRegisters[0x267]);
        }

        [Fact]
        public void ADeviceCountAbove999IsWrittenAs999()
        {
            CmdDebug p = new CmdDebug("BLE");

            Assert.Equal((short)ErrorCode.NoError, BLEProtocol.SetBLE_Device_Num(io, ref p, 1200));

            // 1200 is clamped to the maximum 999 before it is written to register 26Bh.
            Assert.Equal(999, ble.HoldingRegisters[0x26B]);
        }
    }
}
