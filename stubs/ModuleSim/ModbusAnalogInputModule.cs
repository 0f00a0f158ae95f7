/*
 * STAND-IN for real I/O modules (see Simulator.cs): a Modbus RTU or Modbus ASCII analog-input
 * module.
 */
using System;

namespace ModuleSim
{
    /// <summary>
    /// Analog inputs in engineering units (Values) read as input registers (function 4): register
    /// N holds channel N as a two's-complement count of its type code's range, the range's top
    /// at 32767 and, for a range reaching below zero, its bottom at -32768; a reading above the
    /// range is 0x7FFF, below it 0x8000. The type codes are AnalogInputModule.Ranges.
    /// </summary>
    public class ModbusAnalogInputModule : ModbusModule
    {
        public double[] Values;
        public int TypeCode = 0x08;

        public ModbusAnalogInputModule(string name, int address, int channels) : base(name, address, channels)
        {
            Values = new double[channels];
        }

        protected override byte[] Function(byte[] req)
        {
            if (req[1] == 4)
                for (int i = 0; i < Values.Length; i++)
                    InputRegisters[i] = (ushort)Count(Values[i]);
            return base.Function(req);
        }

        short Count(double v)
        {
            AnalogInputModule.Range r = AnalogInputModule.RangeOf(TypeCode);
            if (v > r.Max)
                return 0x7FFF;
            if (v < r.Min)
                return -32768;
            if (v < 0)
                return (short)Math.Round(v / -r.Min * 32768);
            return (short)Math.Round(v / r.Max * 32767);
        }
    }
}
