/*
 * Runs AIProtocol calls against simulated analog input modules, reached over DCON or Modbus RTU
 * through the shared SimulatedLine, and checks the returned error codes, the out values and the
 * state the simulated module ends in. Each test builds a module, has line.Find hand back a CIO for
 * it, and passes a CmdDebug by ref. The call leaves the command sent and the reply received in
 * that CmdDebug, and some tests start it as null, so the call must create it. Other tests set
 * offline, remote-slot or data-logger fields on the CIO by hand, to reach paths that send nothing
 * or that the simulator can only refuse.
 */
using System.IO;
using System.Threading;
using LANNOTRA;
using ModuleSim;
using Xunit;

namespace LANNOTRA.Tests
{
    public class AnalogInputTests : IClassFixture<SimulatedLine>
    {
        /// <summary>
        /// Type code passed to every read and given to each simulated module, so the library and
        /// the simulator agree on the input range.
        /// </summary>
        const short KThermocouple = 0x0F;
        readonly SimulatedLine line;

        public AnalogInputTests(SimulatedLine line)
        {
            this.line = line;
        }


        /// <summary>
        /// A fresh 8-channel DCON module at address 1 for each test, so values set in one test
        /// never reach another.
        /// </summary>
        static AnalogInputModule Dcon7018()
        {
            return new AnalogInputModule("7018", 1, 8) { TypeCode = KThermocouple };
        }

        static ModbusAnalogInputModule Modbus7018()
        {
            return new ModbusAnalogInputModule("M-7018", 1, 8) { TypeCode = KThermocouple };
        }

        [Fact]
        public void ReadAIGivesTheSimulatedChannelInEngineeringUnitsOverDcon()
        {
            AnalogInputModule module = Dcon7018();
            module.Values[3] = 250.5;
            CIO io = line.Find(module, false);
            CmdDebug p = null;
            float f = 0;
            short h = 0;

            // ReadAI creates p itself, since it starts as null. Over DCON the command is '#' with
            // address 01 and channel 3, and the simulator's reading comes back unchanged as 250.5.
            Assert.Equal((short)ErrorCode.NoError, AIProtocol.ReadAI(io, ref p, 3, (short)ReadingFormat.EngDec, KThermocouple, ref f, ref h));
            Assert.Equal("#013", p.cmd);
            Assert.Equal(250.5f, f);
        }

        [Fact]
        public void ReadAIGivesTheSimulatedChannelInEngineeringUnitsOverModbusRtu()
        {
            ModbusAnalogInputModule module = Modbus7018();
            module.Values[3] = -100;
            CIO io = line.Find(module, true);
            CmdDebug p = null;
            float f = 0;
            short h = 0;

            // Over Modbus RTU the raw register comes back in h: -100 is held as -12136, and f
            // converts it back to -100 within one decimal.
            Assert.Equal((short)ErrorCode.NoError, AIProtocol.ReadAI(io, ref p, 3, (short)ReadingFormat.EngHex, KThermocouple, ref f, ref h));
            Assert.Equal(-12136, h);
            Assert.Equal(-100.0, f, 1);
        }

        [Theory]
        [InlineData(2000, ErrorCode.ExceedInputRange)]
        [InlineData(-300, ErrorCode.UnderInputRange)]
        public void AnOutOfRangeDconReplyGivesTheRangeError(double reading, ErrorCode expected)
        {
            AnalogInputModule module = Dcon7018();
            module.Values[0] = reading;
            CIO io = line.Find(module, false);
            CmdDebug p = null;
            float f = 0;
            short h = 0;

            // The simulator answers a reading outside the range with the text asserted below.
            // ReadAI turns ">+9999" into ExceedInputRange and ">-0000" into UnderInputRange.
            Assert.Equal((short)expected, AIProtocol.ReadAI(io, ref p, 0, (short)ReadingFormat.EngDec, KThermocouple, ref f, ref h));
            Assert.Equal(reading > 0 ? ">+9999" : ">-0000", p.rec);
        }

        [Theory]
        [InlineData(2000, ErrorCode.ExceedInputRange, true)]
        [InlineData(-300, ErrorCode.UnderInputRange, true)]
        [InlineData(2000, ErrorCode.ExceedInputRange, false)]
        public void AnOutOfRangeModbusRegisterGivesTheRangeErrorWithOrWithoutAModbusTable(double reading, ErrorCode expected, bool withTable)
        {
            ModbusAnalogInputModule module = Modbus7018();
            module.Values[1] = reading;
            CIO io = line.Find(module, true);
            string dir = Platform.GetAppPath() + "/cmd_Config/modbus";
            string table = dir + "/M-7018.ini";
            // The directory is deleted afterwards only if this test created it, so a folder that
            // already existed survives.
            bool madeDir = !Directory.Exists(dir);
            Directory.CreateDirectory(dir);
            // without a table the channel is read from input register <channel>
            if (withTable)
                File.WriteAllText(table, "[READ_CH0_AI]\nfunCode=4\nsubCode=65535\nrefAddr=0\n");
            // In both cases h is set to the extreme of a signed 16-bit value, 0x7FFF above the
            // range or -32768 below it. The finally block removes the table, so later Modbus tests
            // read without one.
            try
            {
                CmdDebug p = null;
                float f = 0;
                short h = 0;

                Assert.Equal((short)expected, AIProtocol.ReadAI(io, ref p, 1, (short)ReadingFormat.EngHex, KThermocouple, ref f, ref h));
                Assert.Equal(reading > 0 ? 0x7FFF : -32768, h);
            }
            finally
            {
                File.Delete(table);
                if (madeDir)
                    Directory.Delete(dir);
            }
        }

        [Fact]
        public void AQuestionMarkReplyGivesResultStrCheckError()
        {
            CIO io = line.Find(Dcon7018(), false);
            CmdDebug p = null;
            float f = 0;
            short h = 0;

            // the simulated module has no channel 8: it answers "?01"
            Assert.Equal((short)ErrorCode.ResultStrCheckError, AIProtocol.ReadAI(io, ref p, 8, (short)ReadingFormat.EngDec, KThermocouple, ref f, ref h));
            Assert.Equal("#018", p.cmd);
        }

        [Fact]
        public void AnOfflineModuleReadsZeroWithoutSending()
        {
            AnalogInputModule module = Dcon7018();
            module.Values[0] = 100;
            CIO io = line.Find(module, false);
            // Offline is set after Find, so the module exists and holds a value, and any traffic
            // would reach the log.
            io.isOffline = true;
            StringWriter traffic = new StringWriter();
            line.Sim.Log = traffic;
            try
            {
                CmdDebug p = null;
                // Both outputs start at 1, so that reading 0 afterwards proves the call overwrote
                // them.
                float f = 1;
                short h = 1;

                Assert.Equal((short)ErrorCode.NoError, AIProtocol.ReadAI(io, ref p, 0, (short)ReadingFormat.EngDec, KThermocouple, ref f, ref h));
                // Gives the simulator thread time to log anything that might have been sent before
                // the empty log is checked.
                Thread.Sleep(100);
                Assert.Equal(0f, f);
                Assert.Equal(0, h);
                Assert.Equal("", traffic.ToString());
            }
            finally
            {
                line.Sim.Log = null;
            }
        }

        [Fact]
        public void ThermocoupleOpenDetectionSetIsReadBack()
        {
            AnalogInputModule module = Dcon7018();
            CIO io = line.Find(module, false);
            CmdDebug p = new CmdDebug("");
            short enabled = 0;

            // Enabling detection and reading it back both go to the simulator; the module's
            // OpenWireDetection flag shows that the set arrived.
            Assert.Equal((short)ErrorCode.NoError, AIProtocol.Set_Thermocouple_EnDetection(io, ref p, 1));
            Assert.Equal((short)ErrorCode.NoError, AIProtocol.Get_Thermocouple_EnDetection(io, ref p, ref enabled));
            Assert.Equal(1, enabled);
            Assert.True(module.OpenWireDetection);
        }

        [Fact]
        public void SetSingleEndedOfASlotModuleInARemoteUnitSendsTheSlotCommand()
        {
            // The module is held at address 1 without Find; SimulatedModuleIO.At builds the CIO,
            // which is then turned into slot module 2 of a remote unit.
            line.Hold(Dcon7018());
            CIO io = SimulatedModuleIO.At(line, 1, Protocol.DCON);
            io.module.moduleType = (short)ModuleType.slotIO;
            io.module.remote8K = true;
            io.slotLocate = 2;
            CmdDebug p = new CmdDebug("");

            // the simulator has no remote unit: the module at the unit's address answers "?01"
            Assert.Equal((short)ErrorCode.ResultStrCheckError, AIProtocol.Set17ZSingleEnded(io, ref p, 1));
            // The command names the unit's address 01, slot 2 and the single-ended value 1.
            Assert.Equal("@01S2S1", p.cmd);
        }

        [Fact]
        public void AnOfflineDataLoggerGivesAReplyErrorWithoutSending()
        {
            // A bare CIO that no simulated module answers: offline, in no slot, at address 1Ah,
            // with moduleType -1 and remote8K set.
            CIO io = new CIO();
            io.isOffline = true;
            io.slotLocate = -1;
            io.netAddress = 0x1A;
            io.module.moduleType = -1;
            io.module.remote8K = true;
            CmdDebug p = new CmdDebug("");
            short light = 7;

            // The getter fails without touching light, which keeps its 7.
            Assert.Equal((short)ErrorCode.ResultStrCheckError, AIProtocol.GetDL30xBackLight(io, ref p, ref light));
            Assert.Equal(7, light);
            Assert.Equal((short)ErrorCode.ResultStrCheckError, AIProtocol.SetDLSampleMode(io, ref p, 1));
            // The setter still builds its command, with the address written as hex "1A", even
            // though it fails.
            Assert.Equal("@1ADLC1", p.cmd);
        }

        [Fact]
        public void AClimateModuleOffsetIsWrittenInHundredthsToItsOwnRegisterOverModbusRtu()
        {
            // 460 registers, so that registers 450 and 451 exist. ID is changed to CL212 after
            // Find, which sends the offset to that model's register.
            ModbusAnalogInputModule module = new ModbusAnalogInputModule("M-7018", 1, 460) { TypeCode = KThermocouple };
            module.HoldingRegisters[450] = 1234;    // the CL212's humidity offset
            CIO io = line.Find(module, true);
            io.module.ID = "CL212";
            CmdDebug p = new CmdDebug("");
            double offset = 0;

            // 0.29 is stored in hundredths as 29 in register 451, and register 450 beside it keeps
            // its 1234; reading back divides by 100 again.
            Assert.Equal((short)ErrorCode.NoError, AIProtocol.SetDL30xTemperatureOffset(io, ref p, 0.29));
            Assert.Equal(29, module.HoldingRegisters[451]);
            Assert.Equal(1234, module.HoldingRegisters[450]);
            Assert.Equal((short)ErrorCode.NoError, AIProtocol.GetDL30xTemperatureOffset(io, ref p, ref offset));
            Assert.Equal(0.29, offset, 2);
        }

        [Fact]
        public void ANegativeTemperatureAlarmLimitIsWrittenInTenthsOverModbusRtuWithoutAModbusTable()
        {
            // 0xE2 registers make 0xE1, the one the limit lands in, the last of them.
            ModbusAnalogInputModule module = new ModbusAnalogInputModule("M-7018", 1, 0xE2) { TypeCode = KThermocouple };
            CIO io = line.Find(module, true);
            CmdDebug p = new CmdDebug("");

            Assert.Equal((short)ErrorCode.NoError, AIProtocol.Set_SC_TemperatureAlarmLimit(io, ref p, 1, -12.5f));
            // -12.5 in tenths is -125, stored as its 16-bit two's complement.
            Assert.Equal(unchecked((ushort)-125), module.HoldingRegisters[0xE1]);
        }

        [Fact]
        public void ANegativeSensorReadingOverModbusRtuStaysNegative()
        {
            ModbusAnalogInputModule module = Modbus7018();
            module.Values[3] = -100;    // input register 3 holds -12136
            CIO io = line.Find(module, true);
            CmdDebug p = new CmdDebug("");
            float ai = 0;

            // The raw -12136 from input register 3 is read as hundredths, -121.36, keeping its
            // sign.
            Assert.Equal((short)ErrorCode.NoError, AIProtocol.GetCH_SensorAI(io, ref p, 0, 3, ref ai));
            Assert.Equal(-121.36f, ai, 2);
        }

        [Fact]
        public void OverModbusRtuAFailedReadOfTheChannelAlarmModeIsReported()
        {
            // A plain ModbusModule has no analog behaviour; only coil 140h is set.
            ModbusModule module = new ModbusModule("M-7018", 1, 0x150);     // alarm enable coils, no mode coils
            module.Coils[0x140] = true;
            CIO io = line.Find(module, true);
            CmdDebug p = new CmdDebug("");
            short mode = 0;

            // Only a failure is required here, not any particular error code.
            Assert.NotEqual((short)ErrorCode.NoError, AIProtocol.GetAI_ChAlarmMode(io, ref p, 0, ref mode));
        }

        [Fact]
        public void DisablingBothAlarmsOfOneChannelOrOneAlarmOfAllOverModbusRtuClearsJustThose()
        {
            ModbusModule module = new ModbusModule("7005", 1, 0x150);
            module.Coils[0x141] = module.Coils[0x149] = true;            // channel 1: high and low alarm on
            CIO io = line.Find(module, true);
            CmdDebug p = new CmdDebug("");

            // With -1 first and 1 second, both of channel 1's alarm coils, 141h and 149h, are
            // cleared.
            Assert.Equal((short)ErrorCode.NoError, AIProtocol.DisableAI_Alarm(io, ref p, -1, 1));
            Assert.False(module.Coils[0x141]);
            Assert.False(module.Coils[0x149]);

            io.module.aiCh = 8;                                            // no 7005.ini ships: its eight channels
            for (int coil = 0x140; coil < 0x150; coil++)
                module.Coils[coil] = true;                                 // every high and low alarm on
            // With 0 first and -1 second, coils 148h to 14Fh are cleared across all eight
            // channels, while 140h to 147h stay set.
            Assert.Equal((short)ErrorCode.NoError, AIProtocol.DisableAI_Alarm(io, ref p, 0, -1));
            for (int coil = 0x140; coil < 0x150; coil++)
                Assert.Equal(coil < 0x148, module.Coils[coil]);            // all low alarms off, the high ones kept
        }

        [Fact]
        public void TheAlarmDOChannelsReadThroughAModbusTableAreGivenPerChannelToo()
        {
            ModbusModule module = new ModbusModule("M-7018", 1, 0x20);
            module.HoldingRegisters[0x10] = 0x0201;                      // high alarm: DO1, low alarm: DO0
            CIO io = line.Find(module, true);
            // Marking the pool as loaded and as backed by a file makes the library use the single
            // entry added below instead of loading a table from disk.
            io.modPool.hasLoaded = io.modPool.hasFile = true;
            io.modPool.Add(new ModbusReg { cmdName = "READ_" + Var.CHStr(0) + "ALARM_DO_CHANNELS", funCode = 3, refAddr = 0x10, hasRecorded = true });
            CmdDebug p = new CmdDebug("");
            short hi = 0, lo = 0;
            byte[] hiBits = new byte[8], loBits = new byte[8];

            // 0x0201 splits into a high byte 02h for hi and a low byte 01h for lo. Each is also
            // spread into eight per-DO flags, so hi's bit 1 sets hiBits[1] and lo's bit 0 sets
            // loBits[0].
            Assert.Equal((short)ErrorCode.NoError, AIProtocol.GetAIAlarmDOCh_HiLo(io, ref p, 0, ref hi, ref lo, hiBits, loBits));
            Assert.Equal(new short[] { 2, 1 }, new[] { hi, lo });
            Assert.Equal(new byte[] { 0, 1, 0, 0, 0, 0, 0, 0 }, hiBits);
            Assert.Equal(new byte[] { 1, 0, 0, 0, 0, 0, 0, 0 }, loBits);
        }
    }
}
