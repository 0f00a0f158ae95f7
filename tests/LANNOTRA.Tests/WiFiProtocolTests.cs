/*
 * Tests WiFiProtocol's mode, SSID and password calls over Modbus against a simulated module built
 * by the "wifi" factory in Config.Kinds. The assertions read the module's holding registers
 * directly. This checks how values are laid out on the wire and that refused input leaves the
 * registers at zero.
 */
using LANNOTRA;
using ModuleSim;
using Xunit;

namespace LANNOTRA.Tests
{
    public class WiFiProtocolTests : IClassFixture<SimulatedLine>
    {
        /// <summary>
        /// The factory result is cast to ModbusModule so the tests can inspect HoldingRegisters.
        /// </summary>
        readonly ModbusModule wifi = (ModbusModule)Config.Kinds["wifi"]("WIFI", 1, 0);
        readonly CIO io;

        public WiFiProtocolTests(SimulatedLine line)
        {
            line.Hold(wifi);
            io = SimulatedModuleIO.At(line, 1, Protocol.Modbus);
        }

        [Fact]
        public void TheWiFiModeSetIsReadBack()
        {
            CmdDebug p = new CmdDebug("WiFi");
            short mode = 0;

            Assert.Equal((short)ErrorCode.NoError, WiFiProtocol.SetWiFi_Mode(io, ref p, 2));
            Assert.Equal((short)ErrorCode.NoError, WiFiProtocol.GetWiFi_Mode(io, ref p, ref mode));

            Assert.Equal(2, mode);
            // The mode value lands directly in holding register 641.
            Assert.Equal(2, wifi.HoldingRegisters[641]);
        }

        [Fact]
        public void TheSsidSetIsReadBackWholeAndAShorterOneWrittenAfterItReplacesIt()
        {
            CmdDebug p = new CmdDebug("WiFi");
            string ssid = string.Empty;

            Assert.Equal((short)ErrorCode.NoError, WiFiProtocol.SetWifi_SSID(io, ref p, "abcdefghijklmnopqrst"));
            Assert.Equal((short)ErrorCode.NoError, WiFiProtocol.GetWifi_SSID(io, ref p, ref ssid));
            Assert.Equal("abcdefghijklmnopqrst", ssid);

            // The shorter SSID must read back exactly, with no leftover tail from the 20-character
            // one written before it.
            WiFiProtocol.SetWifi_SSID(io, ref p, "home");
            WiFiProtocol.GetWifi_SSID(io, ref p, ref ssid);
            Assert.Equal("home", ssid);
        }

        [Fact]
        public void AnSsidLongerThan32CharactersOrWithChineseTextIsRefusedUnsent()
        {
            CmdDebug p = new CmdDebug("WiFi");

            // The first value is one character over the 32-character limit, and the second is
            // non-ASCII text. Both return DataError before anything is sent.
            Assert.Equal((short)ErrorCode.DataError, WiFiProtocol.SetWifi_SSID(io, ref p, new string('a', 33)));
            Assert.Equal((short)ErrorCode.DataError, WiFiProtocol.SetWifi_SSID(io, ref p, "家里"));

            // Register 693 still being zero shows that neither refused SSID wrote anything.
            Assert.Equal(0, wifi.HoldingRegisters[693]);
        }

        [Fact]
        public void AWpaPasswordIsWrittenAfterItsLengthTwoCharactersAWordAndReadBack()
        {
            CmdDebug p = new CmdDebug("WiFi");
            string pwd = string.Empty;

            // The password is set for security mode 2 and then read back with the same mode.
            Assert.Equal((short)ErrorCode.NoError, WiFiProtocol.SetWifi_Password(io, ref p, 2, "secret7"));
            Assert.Equal((short)ErrorCode.NoError, WiFiProtocol.GetWifi_Password(io, ref p, 2, ref pwd));

            // Worked layout: 650 holds the length 7 in its high byte and 's' (0x73) in its low
            // byte. The pairs "ec", "re" and "t7" follow, with the first character of each pair in
            // the high byte.
            Assert.Equal(new ushort[] { 0x0773, 0x6563, 0x7265, 0x7437 },
                new[] { wifi.HoldingRegisters[650], wifi.HoldingRegisters[651], wifi.HoldingRegisters[652], wifi.HoldingRegisters[653] });
            Assert.Equal("secret7", pwd);
        }

        [Fact]
        public void APasswordForASecurityModeOtherThanWepOrWpaIsRefusedUnsent()
        {
            CmdDebug p = new CmdDebug("WiFi");

            // Mode 0 is refused with DataError. Registers 642, 643 and 650 staying zero show that
            // nothing was written.
            Assert.Equal((short)ErrorCode.DataError, WiFiProtocol.SetWifi_Password(io, ref p, 0, "secret"));

            Assert.Equal(0, wifi.HoldingRegisters[642]);
            Assert.Equal(0, wifi.HoldingRegisters[643]);
            Assert.Equal(0, wifi.HoldingRegisters[650]);
        }
    }
}
