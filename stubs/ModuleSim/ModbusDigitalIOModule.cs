/*
 * STAND-IN for real I/O modules (see Simulator.cs): a Modbus digital input/output module with
 * input counters and latches.
 */
namespace ModuleSim
{
    /// <summary>
    /// Digital I/O in the register table: outputs are coils 0.., inputs discrete inputs 0... Inputs
    /// changed through SetInputs also count and latch: input register N counts the rising edges of
    /// input N, coils 64 + N / 96 + N latch the inputs that went on / off. Switching coil 256 on
    /// clears the latches, coil 512 + N clears counter N (function 5), where DIOProtocol writes.
    /// </summary>
    public class ModbusDigitalIOModule : ModbusModule
    {
        public const int HighLatch = 0x40, LowLatch = 0x60, ClearLatches = 0x100, ClearCount = 0x200;
        readonly int inputs;

        public ModbusDigitalIOModule(string name, int address, int inputs) : base(name, address, ClearCount + inputs)
        {
            this.inputs = inputs;
        }

        /// <summary>The inputs change: rising edges count and latch high, falling edges latch low.</summary>
        public void SetInputs(int value)
        {
            for (int ch = 0; ch < inputs; ch++)
            {
                bool on = (value >> ch & 1) != 0;
                if (on && !DiscreteInputs[ch])
                {
                    Coils[HighLatch + ch] = true;
                    InputRegisters[ch]++;
                }
                if (!on && DiscreteInputs[ch])
                    Coils[LowLatch + ch] = true;
                DiscreteInputs[ch] = on;
            }
        }

        protected override byte[] Function(byte[] req)
        {
            byte[] reply = base.Function(req);
            for (int ch = 0; ch < inputs; ch++)
            {
                if (Coils[ClearLatches])
                    Coils[HighLatch + ch] = Coils[LowLatch + ch] = false;
                if (Coils[ClearCount + ch])
                    InputRegisters[ch] = 0;
                Coils[ClearCount + ch] = false;
            }
            Coils[ClearLatches] = false;
            return reply;
        }
    }
}
