/*
 * STAND-IN for real I/O modules (see Simulator.cs): a Modbus analog-output module.
 */
namespace ModuleSim
{
    /// <summary>
    /// Analog outputs in the register table: holding register N (functions 6 and 16) sets
    /// channel N, in the raw counts the program writes; holding register 64 + N reads it back
    /// (function 3), where AOProtocol.Read_AO looks.
    /// </summary>
    public class ModbusAnalogOutputModule : ModbusModule
    {
        public const int ReadBack = 64;
        readonly int channels;

        public ModbusAnalogOutputModule(string name, int address, int channels) : base(name, address, ReadBack + channels)
        {
            this.channels = channels;
        }

        protected override byte[] Function(byte[] req)
        {
            byte[] reply = base.Function(req);
            for (int ch = 0; ch < channels; ch++)
                HoldingRegisters[ReadBack + ch] = HoldingRegisters[ch];
            return reply;
        }
    }
}
