using System;
using System.Collections.Generic;
using LANNOTRA;
using ModuleSim;
using Xunit;

namespace LANNOTRA.Tests
{
    /// <summary>
    /// The CIO a caller holds for a module the search found on the simulated line: 9600 N81, no
    /// checksum, the module itself (not a slot).
    /// </summary>
    static class SimulatedModuleIO
    {
        public static CIO At(SimulatedLine line, short address, short protocol)
        {
            CIO io = new CIO();
            io.usePort = line.Port;
            io.netAddress = address;
            io.useProtocol = protocol;
            io.useBaudrate = (int)Var.Baudrate.BAUDRATE_9600;
            io.useDataBit = 8;
            io.useStopBit = 1;
            io.useTimeout = 300;
            io.slotLocate = (short)Var.Slot.PROTOCOL_SLOT;
            io.module.moduleType = (short)ModuleType.normalIO;
            return io;
        }

        /// <summary>
        /// Runs test on an offline module (address 2) in slot 1 with the offline command table
        /// GetOffLineIO gives it, its module INI loaded first if withIni, then puts back what slot
        /// 1 held.
        /// </summary>
        public static void OfflineInSlot1(string id, string firmware, bool withIni, Action<CIO> test)
        {
            const short slot = 1;
            List<string> titles = OffLineIO.AutoConfigTitle[slot], cmds = OffLineIO.AutoConfigCmd[slot];
            string savedId = OffLineIO.slotID[slot];
            try
            {
                CIO io = new CIO();
                io.isOffline = true;
                io.slotLocate = slot;
                io.netAddress = 2;
                io.module.moduleType = (short)ModuleType.normalIO;
                io.module.ID = id;
                io.module.Firmware = firmware;
                if (withIni)
                    Assert.True(Document.LoadModuleINI(io.module.ID, ref io));
                Assert.True(OffLineIO.GetOffLineIO(io));
                test(io);
            }
            finally
            {
                OffLineIO.AutoConfigTitle[slot] = titles;
                OffLineIO.AutoConfigCmd[slot] = cmds;
                OffLineIO.slotID[slot] = savedId;
            }
        }
    }

    /// <summary>
    /// A DCON module that answers the commands in Replies (lead and body, "$B" for "$01B") with the
    /// reply given, as a device whose commands the simulator does not model would; the rest as a
    /// digital I/O module.
    /// </summary>
    class AnsweringModule : DigitalIOModule
    {
        public readonly Dictionary<string, string> Replies = new Dictionary<string, string>();

        public AnsweringModule(string name) : base(name, 1, 8)
        {
        }

        protected override string Command(char lead, string body)
        {
            string reply;
            return Replies.TryGetValue(lead + body, out reply) ? reply : base.Command(lead, body);
        }
    }
}
