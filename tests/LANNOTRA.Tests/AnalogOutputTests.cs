/*
 * Writes and reads back analog outputs of simulated 7024 modules over DCON and Modbus RTU through
 * AOProtocol, and checks the values, the commands built and the simulated outputs. Other tests use
 * SimulatedModuleIO.OfflineInSlot1 to set up an offline slot module whose power-on values come
 * from the OffLineIO command table, so they are read without sending anything.
 */
using System.IO;
using LANNOTRA;
using ModuleSim;
using Xunit;

namespace LANNOTRA.Tests
{
    public class AnalogOutputTests : IClassFixture<SimulatedLine>
    {
        readonly SimulatedLine line;

        public AnalogOutputTests(SimulatedLine line)
        {
            this.line = line;
        }


        [Fact]
        public void WriteAOSetsTheOutputAndReadAOReadsItBack()
        {
            AnalogOutputModule module = new AnalogOutputModule("7024", 1, 4);
            CIO io = line.Find(module, false);
            CmdDebug p = new CmdDebug("AO");
            float value = 0;
            int raw = 0;

            Assert.Equal((short)ErrorCode.NoError, AOProtocol.Write_AO(io, ref p, 1, 0, 5.5f, 0));
            Assert.Equal((short)ErrorCode.NoError, AOProtocol.Read_AO(io, ref p, 1, 0, ref value, ref raw));

            Assert.Equal(5.5f, value);
            // Only channel 1 of the four outputs changes.
            Assert.Equal(new[] { 0, 5.5, 0, 0 }, module.Outputs);
        }

        [Fact]
        public void OverModbusRTUTheRawValueWrittenIsReadBack()
        {
            ModbusAnalogOutputModule module = new ModbusAnalogOutputModule("7024", 1, 4);
            CIO io = line.Find(module, true);
            CmdDebug p = new CmdDebug("AO");
            float value = 0;
            int raw = 0;

            // Channel 2 with the fourth argument 2: what reaches holding register 2 is the raw
            // argument 0x1234, not the value 0.
            Assert.Equal((short)ErrorCode.NoError, AOProtocol.Write_AO(io, ref p, 2, 2, 0, 0x1234));
            Assert.Equal((short)ErrorCode.NoError, AOProtocol.Read_AO(io, ref p, 2, 2, ref value, ref raw));

            Assert.Equal(0x1234, raw);
            Assert.Equal(0x1234, module.HoldingRegisters[2]);
        }

        [Fact]
        public void AChannelTheModuleLacksIsAnsweredWithQuestionMarkWhichIsAResultStringError()
        {
            AnalogOutputModule module = new AnalogOutputModule("7024", 1, 4);
            CIO io = line.Find(module, false);
            CmdDebug p = new CmdDebug("AO");

            // The 4-channel module has no channel 5, so the simulator answers '?'. The command
            // sent formats 5.5 as "+05.500".
            Assert.Equal((short)ErrorCode.ResultStrCheckError, AOProtocol.Write_AO(io, ref p, 5, 0, 5.5f, 0));
            Assert.Equal("#015+05.500", p.cmd);
        }

        [Fact]
        public void OfflineReadAOTakesThePowerOnValueFromTheOfflineTableWithoutSending()
        {
            // Hold with no modules, so nothing on the line could answer; together with the log,
            // this shows the read never sends.
            line.Hold();
            StringWriter sent = new StringWriter();
            line.Sim.Log = sent;
            try
            {
                SimulatedModuleIO.OfflineInSlot1("7024", "A0.00", true, io =>
                {
                    int index = -1;
                    // Puts a stored answer for channel 3's power-on value into the offline table;
                    // Read_AO then takes the value from it.
                    OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref index, "7E", "CH3_AO_POWER_ON_VALUE_EEP", "6P3-04.500");
                    CmdDebug p = new CmdDebug("AO");
                    float value = 0;
                    int raw = 0;

                    Assert.Equal((short)ErrorCode.NoError, AOProtocol.Read_AO(io, ref p, 3, 0, ref value, ref raw));

                    Assert.Equal(-4.5f, value);
                    // The reply is rebuilt from the stored text, giving "!02-04.500" and the value
                    // -4.5.
                    Assert.Equal("!02-04.500", p.rec);
                    Assert.Equal("", sent.ToString());
                });
            }
            finally
            {
                line.Sim.Log = null;
            }
        }

        [Fact]
        public void GetPowerOnOfARemoteSlotModuleWithADecimalStoredValueKeepsTheCallersPowerOnQuery()
        {
            SimulatedModuleIO.OfflineInSlot1("7024", "A0.00", true, io =>
            {
                io.isRemote = true;
                io.FF = 2;
                int index = -1;
                OffLineIO.SetCmd(io, io.netAddress, io.slotLocate, ref index, "23", "CH3_AO_FOR_POWER", "3-04.500");
                // caller keeps the original object, so Assert.Same can show that p was not
                // replaced by the call.
                CmdDebug caller = new CmdDebug("AO"), p = caller;
                float value = 0;
                int raw = 0;

                Assert.Equal((short)ErrorCode.NoError, AOProtocol.GetPowerOn_AO(io, ref p, 0, 3, ref value, ref raw));

                Assert.Same(caller, p);
                // The command recorded is the caller's own power-on query for address 02 and
                // channel 3, even though the value comes from the stored decimal text.
                Assert.Equal("$0273", p.cmd);
                Assert.Equal(-4.5f, value);
            });
        }

        [Fact]
        public void AFourDigitHexPowerOnValueOfAnOffline87024CKeepsItsTopDigit()
        {
            SimulatedModuleIO.OfflineInSlot1("87024C", "A0.00", false, io =>
            {
                io.module.aoCh = 4;
                CmdDebug p = new CmdDebug("AO");
                int index = -1;

                // Raw value 0x1ABC has four hex digits; the stored command keeps the leading 1 as
                // "01ABC".
                Assert.Equal((short)ErrorCode.NoError, AOProtocol.SetPowerOn_AO(io, ref p, 2, 0, 0x1ABC, 0));
                Assert.Equal("2301ABC3EF", OffLineIO.GetCmd(io.slotLocate, "CH0_AO_FOR_POWER", ref index));
            });
        }

        [Fact]
        public void OverModbusRTUANegativeOutputIsReadBackNegative()
        {
            ModbusAnalogOutputModule module = new ModbusAnalogOutputModule("7024", 1, 4);
            CIO io = line.Find(module, true);
            CmdDebug p = new CmdDebug("AO");
            float value = 0, last = 0;
            int raw = 0;

            Assert.Equal((short)ErrorCode.NoError, AOProtocol.Write_AO(io, ref p, 1, 0, -5, 0));
            Assert.Equal((short)ErrorCode.NoError, AOProtocol.Read_AO(io, ref p, 1, 0, ref value, ref raw));
            // Both the current output and the last output read back as -5, not as a large positive
            // number.
            Assert.Equal((short)ErrorCode.NoError, AOProtocol.Read_LastAO(io, ref p, 1, 0, ref last, ref raw));

            Assert.Equal(new[] { -5f, -5f }, new[] { value, last });
        }
    }
}
