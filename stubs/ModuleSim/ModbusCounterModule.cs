/*
 * STAND-IN for real I/O modules (see Simulator.cs): a Modbus counter/frequency module.
 */
namespace ModuleSim
{
    /// <summary>
    /// Counter inputs (see PulseInputs) in the register table: holding registers 2N and 2N + 1
    /// hold counter N, low word first (function 3, as CFProtocol.GetCounter_Freq_CF reads it);
    /// switching coil 132 + N on (function 5) clears counter N.
    /// </summary>
    public class ModbusCounterModule : ModbusModule
    {
        public const int ClearCoil = 132;
        public readonly PulseInputs Inputs;

        public ModbusCounterModule(string name, int address, int channels) : base(name, address, ClearCoil + channels)
        {
            Inputs = new PulseInputs(channels);
        }

        protected override byte[] Function(byte[] req)
        {
            Inputs.Advance();
            for (int ch = 0; ch < Inputs.Counts.Length; ch++)
            {
                HoldingRegisters[2 * ch] = (ushort)Inputs.Counts[ch];
                HoldingRegisters[2 * ch + 1] = (ushort)(Inputs.Counts[ch] >> 16);
            }
            byte[] reply = base.Function(req);
            for (int ch = 0; ch < Inputs.Counts.Length; ch++)
            {
                if (Coils[ClearCoil + ch])
                    Inputs.Clear(ch);
                Coils[ClearCoil + ch] = false;
            }
            return reply;
        }
    }
}
