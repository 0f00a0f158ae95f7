/*
 * Exercises DIOProtocol's digital I/O calls against simulated modules on one SimulatedLine shared
 * by the class. The calls covered are output writes and read-backs, input reads, DI counters,
 * latches and edges, filter times, power-on values, watchdog settings and PIR settings. Modules
 * come from line.Find with false, Modbus modules from Find with true, offline modules from
 * SimulatedModuleIO.OfflineInSlot1, and AnsweringModule instances that reply with fixed strings
 * from their Replies table. Each test checks the returned ErrorCode together with the module's
 * state, the value read back or p.rec. Several error tests rely on xUnit failing the test if a
 * call throws, so a returned code is the only passing outcome.
 */
using LANNOTRA;
using ModuleSim;
using Xunit;

namespace LANNOTRA.Tests
{
    public class DigitalIOTests : IClassFixture<SimulatedLine>
    {
        readonly SimulatedLine line;

        public DigitalIOTests(SimulatedLine line)
        {
            this.line = line;
        }


        [Fact]
        public void WriteDOSetsTheOutputsThatReadDOReadsBackAndReadDIReadsTheInputs()
        {
            // Inputs 0xA5 is binary 1010 0101, giving the bit array checked below.
            DigitalIOModule module = new DigitalIOModule("7055", 1, 8) { Inputs = 0xA5 };
            CIO io = line.Find(module, false);
            CmdDebug p = new CmdDebug("DO");
            uint outputs = 0, inputs = 0;
            byte[] outputBits = new byte[8], inputBits = new byte[8];

            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.WriteDO(io, ref p, 0x3C));
            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.ReadDO(io, ref p, ref outputs, outputBits));
            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.ReadDI(io, ref p, ref inputs, inputBits));

            Assert.Equal(0x3Cu, outputs);
            // Index i of the array is bit i, lowest first: 0x3C = 0011 1100 sets bits 2 to 5,
            // giving {0,0,1,1,1,1,0,0}.
            Assert.Equal(new byte[] { 0, 0, 1, 1, 1, 1, 0, 0 }, outputBits);
            Assert.Equal(0xA5u, inputs);
            // 0xA5 sets bits 0, 2, 5 and 7, giving {1,0,1,0,0,1,0,1}.
            Assert.Equal(new byte[] { 1, 0, 1, 0, 0, 1, 0, 1 }, inputBits);
        }

        [Fact]
        public void WriteDOAnsweredWithExclamationInsteadOfGreaterThanIsAResultStringError()
        {
            // With HostWatchdogTimeout set, the module is expected to answer "!01" where a write
            // expects '>'. The call must then report ResultStrCheckError and the outputs must keep
            // their 0x01.
            DigitalIOModule module = new DigitalIOModule("7055", 1, 8) { Outputs = 0x01, HostWatchdogTimeout = true };
            CIO io = line.Find(module, false);
            CmdDebug p = new CmdDebug("DO");

            Assert.Equal((short)ErrorCode.ResultStrCheckError, DIOProtocol.WriteDO(io, ref p, 0x3C));
            Assert.Equal("!01", p.rec);
            Assert.Equal(0x01, module.Outputs);
        }

        [Fact]
        public void DICounterAndLatchesFollowTheInputEdgesAndClear()
        {
            DigitalIOModule module = new DigitalIOModule("7055", 1, 8);
            CIO io = line.Find(module, false);
            // Input sequence 0x01, 0x00, 0x03. Channel 0 rises twice, so its count is 2, and falls
            // once. Channel 1 rises once and never falls. That gives a high latch of 0x03 and a
            // low latch of 0x01.
            module.SetInputs(0x01);
            module.SetInputs(0x00);
            module.SetInputs(0x03);
            CmdDebug p = new CmdDebug("DI");
            uint count = 0, high = 0, low = 0;
            byte[] bits = new byte[8];

            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.ReadDICnt(io, ref p, 0, ref count));
            Assert.Equal(2u, count);
            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.ClearDICnt(io, ref p, 0));
            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.ReadDICnt(io, ref p, 0, ref count));
            Assert.Equal(0u, count);
            // The second argument picks the latch: 1 reads the one holding 0x03 (rises) and 0 the
            // one holding 0x01 (falls), as the assertion below pairs them.
            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.ReadDILatch(io, ref p, 1, ref high, bits));
            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.ReadDILatch(io, ref p, 0, ref low, bits));
            Assert.Equal(new uint[] { 0x03, 0x01 }, new[] { high, low });
            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.ClearDILatch(io, ref p));
            // After ClearDILatch the high latch reads 0 even though channels 0 and 1 are still
            // high, so the latch holds past edges, not the current level.
            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.ReadDILatch(io, ref p, 1, ref high, bits));
            Assert.Equal(0u, high);
        }

        [Fact]
        public void OverModbusRTUOutputsAreCoilsAndInputsDiscreteInputs()
        {
            ModbusDigitalIOModule module = new ModbusDigitalIOModule("7055", 1, 8);
            CIO io = line.Find(module, true);
            // The inputs are set before any call, so ReadDI must see 0xA5 while WriteDO's 0x3C
            // goes only to the outputs.
            module.SetInputs(0xA5);
            CmdDebug p = new CmdDebug("DO");
            uint outputs = 0, inputs = 0;
            byte[] bits = new byte[8];

            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.WriteDO(io, ref p, 0x3C));
            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.ReadDO(io, ref p, ref outputs, bits));
            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.ReadDI(io, ref p, ref inputs, bits));

            Assert.Equal(new uint[] { 0x3C, 0xA5 }, new[] { outputs, inputs });
        }

        [Fact]
        public void OverModbusRTUTheDICounterIsAnInputRegisterAndTheLatchesCoils()
        {
            ModbusDigitalIOModule module = new ModbusDigitalIOModule("7055", 1, 8);
            CIO io = line.Find(module, true);
            // Channel 2 (0x04) rises twice and falls once, so its count is 2 and both latches read
            // 0x04.
            module.SetInputs(0x04);
            module.SetInputs(0x00);
            module.SetInputs(0x04);
            CmdDebug p = new CmdDebug("DI");
            uint count = 0, high = 0, low = 0;
            byte[] bits = new byte[8];

            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.ReadDICnt(io, ref p, 2, ref count));
            Assert.Equal(2u, count);
            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.ClearDICnt(io, ref p, 2));
            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.ReadDICnt(io, ref p, 2, ref count));
            Assert.Equal(0u, count);
            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.ReadDILatch(io, ref p, 1, ref high, bits));
            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.ReadDILatch(io, ref p, 0, ref low, bits));
            Assert.Equal(new uint[] { 0x04, 0x04 }, new[] { high, low });
            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.ClearDILatch(io, ref p));
            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.ReadDILatch(io, ref p, 0, ref low, bits));
            Assert.Equal(0u, low);
        }

        [Fact]
        public void OverModbusRTUTheDICounterEdgesSetAreReadBackForEveryDIChannel()
        {
            // 0x81 sets bit 0 and bit 7, the first and the last of the 8 DI channels, so the
            // read-back shows both ends of the mask are kept.
            ModbusDigitalIOModule module = new ModbusDigitalIOModule("7050", 1, 8);      // 8 DI, 7 DO
            CIO io = line.Find(module, true);
            CmdDebug p = new CmdDebug("DI");
            uint edge = 0;

            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.Set_DICnt_Edge(io, ref p, 0x81));
            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.Get_DICnt_Edge(io, ref p, ref edge));
            Assert.Equal(0x81u, edge);
        }

        [Fact]
        public void OverModbusRTUWithoutATableTheWatchdogSetWritesTheWholeTimeoutAndEnablesIt()
        {
            ModbusDigitalIOModule module = new ModbusDigitalIOModule("7055", 1, 8);
            CIO io = line.Find(module, true);
            CmdDebug p = new CmdDebug("WDT");

            Assert.False(Document.LoadModReg(io));      // no Modbus table: SetWDTTimer sends its own frames
            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.SetWDTTimer(io, ref p, 300, 1));
            // The whole 300 must land in holding register 0x1E8, and enable 1 must set coil 0x103.
            Assert.Equal(300, module.HoldingRegisters[0x1E8]);
            Assert.True(module.Coils[0x103]);
        }

        [Fact]
        public void AnOfflinePIRReadWhoseCommandIsNotInTheOfflineTableIsATimeoutAndThrowsNothing()
        {
            // OfflineInSlot1 hands the lambda a CIO for an offline 7051 with firmware "B2.00", and
            // the checks run inside it.
            SimulatedModuleIO.OfflineInSlot1("7051", "B2.00", false, io =>
            {
                CmdDebug p = new CmdDebug("PIR");
                short delay = 0, status = 0;
                uint value = 0;
                byte[] bits = new byte[8];

                Assert.Equal((short)ErrorCode.TimeOut, DIOProtocol.GetPIR_ONDelayTime(io, ref p, ref delay));
                Assert.Equal((short)ErrorCode.TimeOut, DIOProtocol.GetDIChAlarmConig(io, ref p, ref value, bits));
                // The same value and bits are passed for both outputs because only the return code
                // is checked here.
                Assert.Equal((short)ErrorCode.TimeOut, DIOProtocol.ReadDIAlarmStatus(io, ref p, ref status, ref value, ref value, bits, bits));
            });
        }

        [Fact]
        public void AnOfflineDIFilterTimeSetIsReadBack()
        {
            SimulatedModuleIO.OfflineInSlot1("7051", "B2.00", false, io =>
            {
                CmdDebug p = new CmdDebug("DI");
                short filter = 0;

                // 0x0A is set and must come back unchanged from the offline module.
                Assert.Equal((short)ErrorCode.NoError, DIOProtocol.SetDIFIlterTime(io, ref p, 0x0A));
                Assert.Equal((short)ErrorCode.NoError, DIOProtocol.GetDIFIlterTime(io, ref p, ref filter));
                Assert.Equal(0x0A, filter);
            });
        }

        [Fact]
        public void The16ChannelPowerOnValueOfAn87057WithAFirmwareVersionWithoutADotIsRead()
        {
            // The firmware string has no dot and the power-on value 0x1234 needs more than 8 bits.
            // doCh is set to 16 on io.module below so the read covers all 16 channels.
            DigitalIOModule module = new DigitalIOModule("87057", 1, 16) { Firmware = "A205", PowerOnValue = 0x1234 };
            CIO io = line.Find(module, false);
            io.module.doCh = 16;
            CmdDebug p = new CmdDebug("DO");
            uint powerOn = 0;

            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.GetDOPowerON(io, ref p, ref powerOn, new byte[16]));
            Assert.Equal(0x1234u, powerOn);
        }

        [Fact]
        public void APWMStartNoModuleAnswersIsATimeoutAndThrowsNothing()
        {
            // Hold with no modules leaves nothing to answer at address 1, so the PWM start must
            // end in TimeOut.
            line.Hold();
            CIO io = SimulatedModuleIO.At(line, 1, Protocol.DCON);
            CmdDebug p = new CmdDebug("PWM");

            Assert.Equal((short)ErrorCode.TimeOut, DIOProtocol.SetPWMStart(io, ref p, 1));
        }

        [Fact]
        public void APIRSetOrGetThatTheModuleAnswersWithAnythingButExclamationIsAResultStringError()
        {
            AnsweringModule module = new AnsweringModule("PIR130");
            // Every command in this list is answered with ">". Each set or get below expects a
            // reply starting with '!', so each returns ResultStrCheckError.
            foreach (string command in new[] { "$LC7C005", "$LC9C001", "$LC8C0", "~SF0A", "$LC01", "$LC1", "$LCBC003", "@AS03" })
                module.Replies[command] = ">";
            CIO io = line.Find(module, false);
            CmdDebug p = new CmdDebug("PIR");
            short delay = 0;

            Assert.Equal((short)ErrorCode.ResultStrCheckError, DIOProtocol.SetPIR_ONDelayTime(io, ref p, 5));
            Assert.Equal((short)ErrorCode.ResultStrCheckError, DIOProtocol.SetPIR_BuzzerMode(io, ref p, 1));
            Assert.Equal((short)ErrorCode.ResultStrCheckError, DIOProtocol.GetPIR_ONDelayTime(io, ref p, ref delay));
            Assert.Equal((short)ErrorCode.ResultStrCheckError, DIOProtocol.SetDIFIlterTime(io, ref p, 0x0A));
            Assert.Equal((short)ErrorCode.ResultStrCheckError, DIOProtocol.SetDIConnection(io, ref p, 1));
            Assert.Equal((short)ErrorCode.ResultStrCheckError, DIOProtocol.GetDIConnection(io, ref p, ref delay));
            Assert.Equal((short)ErrorCode.ResultStrCheckError, DIOProtocol.Set_PIR_Sensitivity(io, ref p, 3));
            Assert.Equal((short)ErrorCode.ResultStrCheckError, DIOProtocol.SetDIChShortCircuitAlarmConig(io, ref p, 3));
        }

        [Fact]
        public void TheShortCircuitStatusAndTheDIEnableMaskAreReadAsHexDigits()
        {
            AnsweringModule module = new AnsweringModule("PIR130");
            // After "!01" the digit C = 1100 marks channels 2 and 3, read as 0xC.
            module.Replies["$B"] = "!01C";          // channels 2 and 3 shorted
            // 0x1F marks channels 0 to 4, matching the diCh of 5 set on the module below.
            module.Replies["$D"] = "!011F";
            CIO io = line.Find(module, false);
            io.module.diCh = 5;
            CmdDebug p = new CmdDebug("DI");
            uint shorted = 0, enabled = 0;
            byte[] bits = new byte[8];

            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.ReadDIShortCircuit(io, ref p, ref shorted, bits));
            Assert.Equal(0xCu, shorted);
            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.GetEnableDICh(io, ref p, ref enabled, bits));
            Assert.Equal(0x1Fu, enabled);
        }

        [Fact]
        public void SettingTheOnDelayOfAPIR130WithFirmware131OrOlderIsACommandError()
        {
            SimulatedModuleIO.OfflineInSlot1("PIR130", "1.20", false, io =>
            {
                CmdDebug p = new CmdDebug("PIR");

                // Firmware "1.20" is at or below 1.31, so SetONDelayTime must refuse with
                // CmdError.
                Assert.Equal((short)ErrorCode.CmdError, DIOProtocol.SetONDelayTime(io, ref p, 100));
            });
        }

        [Fact]
        public void TheWatchdogTimerOfAModuleSetWithThreeHexDigitsIsReadWithThree()
        {
            AnsweringModule module = new AnsweringModule("8411");
            // After "!01", '1' is the enable flag and "123" is the time as three hex digits. 0x123
            // is 291 tenths of a second.
            module.Replies["~2"] = "!011123";       // enabled, 0x123 tenths of a second
            CIO io = line.Find(module, false);
            CmdDebug p = new CmdDebug("WDT");
            short time = 0, enable = 0;

            Assert.Equal((short)ErrorCode.NoError, DIOProtocol.GetWDTTimer(io, ref p, ref time, ref enable));
            Assert.Equal(new short[] { 1, 0x123 }, new[] { enable, time });
        }

        [Fact]
        public void SettingTheWatchdogOfAModuleInASlotIsACommandErrorAndThrowsNothing()
        {
            SimulatedModuleIO.OfflineInSlot1("87016", "B1.00", false, io =>
            {
                // Marking the module as slotIO after OfflineInSlot1 builds it is what makes
                // SetWDTTimer return CmdError.
                io.module.moduleType = (short)ModuleType.slotIO;
                CmdDebug p = new CmdDebug("WDT");

                Assert.Equal((short)ErrorCode.CmdError, DIOProtocol.SetWDTTimer(io, ref p, 0xFF, 1));
            });
        }

        [Fact]
        public void OverModbusRTUWithoutATableTheWatchdogOverwriteFlagIsNotSupportedAndNoCoilIsTouched()
        {
            ModbusDigitalIOModule module = new ModbusDigitalIOModule("7055", 1, 8);
            CIO io = line.Find(module, true);
            CmdDebug p = new CmdDebug("WDT");
            short overwrite = 0;

            Assert.Equal((short)ErrorCode.CmdError, DIOProtocol.SetWDTOverWrite(io, ref p, 1));
            // Coil 0 staying false shows the refused overwrite call wrote nothing.
            Assert.False(module.Coils[0]);
            Assert.Equal((short)ErrorCode.CmdError, DIOProtocol.GetWDTOverwrite(io, ref p, ref overwrite));
        }

        [Fact]
        public void OverModbusRTUAFailedDIAlarmModeWriteIsReported()
        {
            // The third argument 0x106 leaves this module without coil 0x106. SetDIAlarmMode is
            // expected to set coil 0x105 and still report an error.
            ModbusModule module = new ModbusModule("7051", 1, 0x106);      // no coil 0x106, the alarm mode
            CIO io = line.Find(module, true);
            CmdDebug p = new CmdDebug("DI");

            Assert.NotEqual((short)ErrorCode.NoError, DIOProtocol.SetDIAlarmMode(io, ref p, (byte)'L'));
            Assert.True(module.Coils[0x105]);
        }
    }
}
