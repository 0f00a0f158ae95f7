using LANNOTRA;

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
    }
}
