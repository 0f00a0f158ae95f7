/*
 * Tests DALIProtocol calls against a simulated DALI master at module address 1 whose bus holds one
 * lamp at short address 3. The checks cover the command string sent (p.cmd), the reply received
 * (p.rec) and the lamp's resulting level. xUnit makes a new instance of the class for each test,
 * so each test gets a fresh master and lamp at level 100. The constructor then puts that master on
 * the shared line and builds a DCON CIO for it.
 */
using LANNOTRA;
using ModuleSim;
using Xunit;

namespace LANNOTRA.Tests
{
    public class DALIProtocolTests : IClassFixture<SimulatedLine>
    {
        const short Gear3 = 2 * 3 + 1;      // DALI address byte of a command to short address 3
        readonly DaliMaster dali = new DaliMaster("DALI", 1, 0);
        /// <summary>
        /// The starting level 100 is 0x64, the "64" that the query test expects in the reply.
        /// </summary>
        readonly DaliMaster.Gear lamp = new DaliMaster.Gear { Level = 100 };
        readonly CIO io;

        public DALIProtocolTests(SimulatedLine line)
        {
            dali.Bus[3] = lamp;
            // Hold runs for every test, so the master built for that test is the one on the line
            // when the calls are made.
            line.Hold(dali);
            io = SimulatedModuleIO.At(line, 1, Protocol.DCON);
        }

        [Fact]
        public void APowerControlIsAnsweredAndCarriedOut()
        {
            CmdDebug p = new CmdDebug("DALI");

            // The control type 5 appears as the final "05" of the command. The lamp reaching 254
            // shows that the master acted on it, not just answered.
            Assert.Equal((short)ErrorCode.NoError, DALIProtocol.DALI_PowerControl(io, ref p, Gear3, 5));     // RECALL MAX LEVEL

            Assert.Equal("@01DC00705", p.cmd);
            Assert.Equal(254, lamp.Level);
        }

        [Fact]
        public void AControlTypeOutside0To8IsSentAsOff()
        {
            CmdDebug p = new CmdDebug("DALI");

            // 12 is outside 0..8, so the expected command ends in "00" and the lamp drops to 0.
            Assert.Equal((short)ErrorCode.NoError, DALIProtocol.DALI_PowerControl(io, ref p, Gear3, 12));

            Assert.Equal("@01DC00700", p.cmd);
            Assert.Equal(0, lamp.Level);
        }

        [Fact]
        public void AQueryIsPolledUntilTheMasterReportsItsAnswer()
        {
            CmdDebug p = new CmdDebug("DALI");
            short level = 0;

            // Only the final reply is kept in p.rec, so the check below sees the answer that ended
            // the polling.
            Assert.Equal((short)ErrorCode.NoError, DALIProtocol.DALI_GetLampLevel(io, ref p, Gear3, ref level));

            Assert.Equal(100, level);
            Assert.Equal("!016405", p.rec);      // answer 0x64, status 5: answer got data
        }

        [Fact]
        public void ALampLevelSetIsReadBack()
        {
            CmdDebug p = new CmdDebug("DALI");
            short level = 0;

            Assert.Equal((short)ErrorCode.NoError, DALIProtocol.DALI_SetLampLevel(io, ref p, Gear3, 200));
            Assert.Equal((short)ErrorCode.NoError, DALIProtocol.DALI_GetLampLevel(io, ref p, Gear3, ref level));

            Assert.Equal(200, level);
        }

        [Fact]
        public void SceneIndex16IsSentAsGoToScene0AndNotAsReset()
        {
            CmdDebug p = new CmdDebug("DALI");

            // Only the command string is checked here, not the return code. Index 16 must end the
            // command in "10".
            DALIProtocol.DALI_GoToSecene(io, ref p, Gear3, 16);

            Assert.Equal("@01DC00710", p.cmd);
        }

        [Fact]
        public void AQueryThatGetsNoAnswerFailsAndLeavesTheLevelAlone()
        {
            CmdDebug p = new CmdDebug("DALI");
            short level = 42;

            // 2 * 5 + 1 addresses short address 5, where no gear was placed on the bus. The query
            // gets no answer and must return an error without writing level.
            Assert.NotEqual((short)ErrorCode.NoError, DALIProtocol.DALI_GetLampLevel(io, ref p, 2 * 5 + 1, ref level));

            Assert.Equal(42, level);
        }
    }
}
