/*
 * Runs I752NProtocol commands over a simulated DCON line. The cases are a converter that takes a
 * new start address, a module that refuses that command, the exact text of the checksum read, and
 * a converter flagged offline. The SetStartAA helper subscribes to EventCenter.updateAddressEvent
 * for the length of one call, so a test can see which addresses were reported. The handler is
 * removed in finally, so later tests on the shared fixture don't add to this list.
 */
using System.Collections.Generic;
using System.IO;
using LANNOTRA;
using ModuleSim;
using Xunit;

namespace LANNOTRA.Tests
{
    public class I752NProtocolTests : IClassFixture<SimulatedLine>
    {
        readonly SimulatedLine line;

        public I752NProtocolTests(SimulatedLine line)
        {
            this.line = line;
        }

        // Calls SetStartAA with an UpdateAddress handler; the addresses it was raised with.
        static List<byte> SetStartAA(CIO io, byte aa, out short ret)
        {
            List<byte> raised = new List<byte>();
            EventCenter.ChangeAddressHandler onUpdate = address => raised.Add(address);
            EventCenter.updateAddressEvent += onUpdate;
            try
            {
                CmdDebug p = new CmdDebug("I752N");
                ret = I752NProtocol.SetStartAA(io, ref p, aa);
            }
            finally
            {
                // Unsubscribed even if SetStartAA throws; otherwise the static event would keep
                // recording into this list.
                EventCenter.updateAddressEvent -= onUpdate;
            }
            return raised;
        }

        [Fact]
        public void TheStartAddressSetMovesTheConverterAndIsReported()
        {
            SerialConverter converter = new SerialConverter("I752N", 1);
            line.Hold(converter);
            short ret;

            List<byte> raised = SetStartAA(SimulatedModuleIO.At(line, 1, Protocol.DCON), 0x05, out ret);

            Assert.Equal((short)ErrorCode.NoError, ret);
            Assert.Equal(new byte[] { 0x05 }, raised);
            // The simulated converter's own address became 5, not only the returned code.
            Assert.Equal(5, converter.Address);
        }

        [Fact]
        public void AStartAddressTheModuleRefusesIsAResultStringErrorAndNotReported()
        {
            line.Hold(new AnalogInputModule("7017", 1, 8));
            short ret;

            // A 7017 is not a converter, so this call goes to a module that refuses the command.
            List<byte> raised = SetStartAA(SimulatedModuleIO.At(line, 1, Protocol.DCON), 0x05, out ret);

            Assert.Equal((short)ErrorCode.ResultStrCheckError, ret);      // "?01"
            // No update is raised when the reply is refused, so listeners hear only of addresses a
            // module accepted.
            Assert.Empty(raised);
        }

        [Fact]
        public void ReadingTheChecksumSendsTheReadCommandWithoutAValue()
        {
            line.Hold(new SerialConverter("I752N", 1));
            CIO io = SimulatedModuleIO.At(line, 1, Protocol.DCON);
            CmdDebug p = new CmdDebug("I752N");
            byte checksum = 1;
            StringWriter sent = new StringWriter();
            // Log captures each exchange the simulator sees. It is reset in finally so other tests
            // on the shared fixture don't write into this writer.
            line.Sim.Log = sent;
            try
            {
                I752NProtocol.GetChecksum(io, ref p, ref checksum);
            }
            finally
            {
                line.Sim.Log = null;
            }

            Assert.Contains(" $01K\\r -> ", sent.ToString());      // a read: no value that would set it
        }

        [Fact]
        public void ACommandOnAnOfflineConverterSendsNothingAndThrowsNothing()
        {
            // No Hold here: the offline flag alone must keep the command off the line, whatever
            // the fixture holds.
            CIO io = SimulatedModuleIO.At(line, 1, Protocol.DCON);
            io.isOffline = true;
            CmdDebug p = new CmdDebug("I752N");
            int baud = 0;

            // NoError, with baud still at its starting 0, shows the call returned without reading
            // any reply.
            Assert.Equal((short)ErrorCode.NoError, I752NProtocol.GetCOMBaud(io, ref p, 2, ref baud));
            Assert.Equal(0, baud);
        }
    }
}
